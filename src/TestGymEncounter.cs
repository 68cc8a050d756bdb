using PelbeLia;
using UnityEngine;
// ReSharper disable once CheckNamespace
public class TestGymEncounter : Encounter
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

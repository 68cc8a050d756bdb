using PelbeLia;
using UnityEngine;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public class TestGymEncounterManager : MonoBehaviour
{
    /// <summary>
    /// Encounter prefab held by reference for the gym.
    /// </summary>
    public Encounter buttonPrefab;

    // Start is called before the first frame update
    
    void Start()
    {
     
       
        
    }

    // Update is called once per frame
    void Update()
    {

    }
}

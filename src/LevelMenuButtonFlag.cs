/*
 * ButtonFlag subclass that only declares empty Start and Update methods.
 */
using UnityEngine;

public class LevelMenuButtonFlag : ButtonFlag
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}

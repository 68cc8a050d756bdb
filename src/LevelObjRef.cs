using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serialized references to level objects; it has no behaviour of its own.
/// </summary>
public class LevelObjRef : MonoBehaviour
{
    [SerializeField] private EnemyManager enemyManager;
    [SerializeField] private List<Shell> shells;
    [SerializeField] private List<Shell> smami;
    [SerializeField] private List<InteractableEntity> items;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    
}

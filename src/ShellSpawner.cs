/*
 * Holds an asset list collection and the shells spawned so far, without behaviour.
 */
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;

public class ShellSpawner : MonoBehaviour
{
    public AssetListCollection ALC;
    public List<Shell> spawnedShells = new List<Shell>();
}

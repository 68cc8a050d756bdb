/*
 * Lazy singleton: Awake registers the instance, and the getter falls back to a scene search when
 * none is registered yet.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace

public class MusicPlayer : MonoBehaviour
{
    private static MusicPlayer _instance;
    public static MusicPlayer instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<MusicPlayer>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
    }
}

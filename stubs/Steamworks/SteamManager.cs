// Stand-in for Steamworks.NET's SteamManager sample behaviour: with no Steam client running it never initialises.
using UnityEngine;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    public static bool Initialized => false;
}

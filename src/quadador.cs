/*
 * Static print overloads, one also taking a GameObject; both bodies are empty.
 */
using UnityEngine;
using FMODUnity;

using Cinemachine;
public static class quadador
{
    public static void print(object message)
    {
    }
    public static void print(object message, GameObject target)
    {
    }
}

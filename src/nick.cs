/*
 * Static helpers: mode logs a fixed error message, and print has an empty body.
 */
using UnityEngine;

using FMODUnity;
using PelbeLia;

public static class nick
{
    public static void mode()
    {
        Teltavex.LogError("[Alex Mode Detected] No Level Director: ");
    }

    public static void print(object message)
    {
    }
}

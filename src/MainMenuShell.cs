/*
 * Main menu shell whose stats field Unity leaves unserialized.
 */
using UnityEngine;

public class MainMenuShell : MonoBehaviour
{
    [System.NonSerialized]
    public ShellStats shellStats;

   
}

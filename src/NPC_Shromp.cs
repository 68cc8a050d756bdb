/*
 * NPC subclass that adds no members of its own.
 */
using UnityEngine;
using FMODUnity;

public class NPC_Shromp : NPC
{
    
}

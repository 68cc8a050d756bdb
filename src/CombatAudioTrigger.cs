/*
 * Declares CombatAudioTrigger, a MonoBehaviour with no fields, methods or callbacks.
 */
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class CombatAudioTrigger : MonoBehaviour {
}

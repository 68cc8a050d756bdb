/*
 * A ScriptableObject asset of fishing tuning: target-change timing, wiggle sine settings, success,
 * fail and decay times, and a dart velocity. It also holds the flag EnemyStats checks before
 * showing its own success angles.
 */
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/FishingStats")]
public class FishingStats : ScriptableObject
{       
    [BoxGroup("Fishing")]
    public Vector2 minMaxTargetChangeTime;
    [BoxGroup("Fishing")]
    public int wiggleSineAmplitude;
    [BoxGroup("Fishing")]
    public float wiggleSineSpeed;
    
    [BoxGroup("Fishing")]
    public float defaultFishingSuccessTime = 1;
    [BoxGroup("Fishing")]
    public float lowPoiseSuccessTime = 1;
    [BoxGroup("Fishing")]
    public float defaultFishingFailTime = 1;
    [BoxGroup("Fishing")]
    public float defaultFishingSuccessDecayTime = 1;

    [BoxGroup("Fishing")]
    public float fishDartVelocity = 200;
    
    [BoxGroup("Fishing")]
    public bool overrideSuccessAngles;

}

/*
 * Sets an enemy's uniform scale from sizeScale. In the editor OnValidate applies it directly; when
 * randomRange is on, Start picks a seeded random size instead. The enemy reference is fetched in
 * Awake and again lazily by UpdateScale, because OnValidate can run in the editor without Awake
 * having run. When the radius override is on, the selection gizmo draws that radius as a red wire
 * sphere.
 */
using System;
using NaughtyAttributes;
using UnityEngine;

public class EnemyScaler : MonoBehaviour
{
    private Enemy enemy;
    public bool setTransformAutomatically = true;

    public float sizeScale = 1;
    public float healthScale = 1;
    public float damageScale = 1;
    public float knockbackScale = 1;
    public bool scaleLedgeAvoidanceDistance = true;
    public bool scaleLedgeAvoidanceHeight = true;
    public bool maintainOriginalLungeSize = false;
    public bool overrideWeight = false;
    [ShowIf("overrideWeight")]
    public Character.CHARACTERWEIGHT weight;
    public bool overrideMicroplastics = false;
    [ShowIf("overrideMicroplastics")]
    public int microplasticsOverrideValue;
    [HideIf("scalePoise")]
    public bool overridePoise = false;
    [ShowIf("overridePoise")]
    public float poiseOverrideValue;
    [HideIf("overridePoise")]
    public bool scalePoise = false;
    [ShowIf("scalePoise")]
    public float poiseScaleValue = 1;
    
    public bool overrideTeltavexRadius = false;
    [ShowIf("overrideTeltavexRadius")]
    public float teltavexRadiusOverrideValue;
    
    public bool randomRange = false;
    [ShowIf("randomRange")]
    public Vector2 scaleMinMax;

    void Awake() {
        enemy = GetComponent<Enemy>();
        
    }
    
    void Start()
    {
        if (randomRange) {
            RandomizeScale();
        }
    }

    void RandomizeScale() {
        // The seed comes from the world position, so an enemy at the same spot gets the same scale
        // on every run. This resets Unity's shared random state for every later caller.
        UnityEngine.Random.InitState(Mathf.RoundToInt((transform.position.x + transform.position.y + transform.position.z) * 1233));
        
        // The float overload includes both ends, so with scaleMinMax (0.8, 1.2) the size lies from
        // 0.8 to 1.2.
        sizeScale = UnityEngine.Random.Range(scaleMinMax.x, scaleMinMax.y);
        enemy.transform.localScale = Vector3.one * sizeScale;
    }

    void OnDrawGizmosSelected() {
        if (overrideTeltavexRadius) {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, teltavexRadiusOverrideValue);
        }
    }

    public void UpdateScale() {
        if (enemy == null) {
            enemy = GetComponent<Enemy>();
        }

        if (enemy) {
            enemy.transform.localScale = Vector3.one * sizeScale;
        }
    }

    void OnValidate() {
        
        // Skipped while randomRange is on, so inspector edits don't impose sizeScale on an enemy
        // whose size Start will pick.
        if (setTransformAutomatically) {
            if (!randomRange) {
                UpdateScale();
            }
        }
    }
}

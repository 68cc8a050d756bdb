using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

/// <summary>
/// Listed in allBumpers only while enabled.
/// </summary>
public class Bumper : BouncyPlatform
{
    public static List<Bumper> allBumpers = new List<Bumper>();
    public bool useRadialKnockback = true;
    public Transform directionalKnockbackTransform;
    public string monoSFX;
    public string spatialSFX;

    private void OnEnable() {
        allBumpers.Add(this);
    }
    private void OnDisable() {
        allBumpers.Remove(this);
    }

    public override void BounceCharacter(Entity entity)
    {
        // The entity decides whether this bumper may bounce it. Bump runs only on true.
        if(entity.TryGetBouncedByBumper(this)) {
            Bump(entity);
        }
    }

    /// <summary>
    /// Radial knockback pushes away from the bumper's centre; otherwise it pushes along the
    /// knockback transform's forward. With no transform set, it logs an error and falls back to
    /// radial.
    /// </summary>
    public Vector3 GetNormal(Entity e)
    {
        if (useRadialKnockback) {
            return (e.transform.position  - transform.position).normalized;
        }
        else if(directionalKnockbackTransform) {
            return directionalKnockbackTransform.forward.normalized;
        }
        else {
            PelbeLia.Teltavex.LogError("FUCKED UP BUMPER ALERT", null);
            return (e.transform.position  - transform.position).normalized;
        }
    }
    public void Bump(Entity e)
    {
        if(useRadialKnockback) {
            anim.Play("Bump");
        } else {
            anim.Play("Flip");
        }
        // The animation plays even for a null entity. Sound, shake, particles and the event need
        // one.
        if (e)
        {
            // The player hears the non-positional sound, except in cutscenes. Other entities and
            // cutscenes use the spatial sound at the entity.
            if (e is Player && !CameraController.instance.inCutscene) {
                AudioManager.PlayOneShot(monoSFX, null);
            }
            else {
                AudioManager.PlayOneShot(spatialSFX, e.transform.position);
            }
            CameraController.instance.ProximityShake(4, transform.position);
            ParticleManager.instance.SpawnHitEnemy(e.transform.position, CameraController.instance.cam.transform.forward);
            GameManager.events.TriggerBumperBumped(this, e);
        }
    }
    
    [Button]
    public void TestSpatial()
    {
        anim.Play("Flip");
        AudioManager.PlayOneShot(spatialSFX, transform.position);
    }
}

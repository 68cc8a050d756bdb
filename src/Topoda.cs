/*
 * Boss crab that on Start forces IK on and builds a ring of patrol node objects around
 * nodesCenter. Each update it blends a running animation value from forward speed and advances a
 * global shader flutter clock. While its sandstorm is active it renews invincibility, refuses to
 * drop teltavex and can't be speared. Death destroys it, sets two progress flags, runs the
 * progress checks and plays the end cutscene.
 */
using UnityEngine;
using System.Collections.Generic;
using FMODUnity;
using FMOD.Studio;
using UnityEngine.AI;
using System.Collections;
using DG.Tweening;

public class Topoda : Crab
{
    //sandstorm
    private const string runningParam = "Running";
    private const string flutterParam = "Flutter";

    public float runParameter = 10;
    public float flutterSpeed = 20f;

    float runnin = 0;
    public CutsceneContent endCutscene;

    float flutterTime = 0;

    /// <summary>
    /// Not spearable while the sandstorm runs.
    /// </summary>
    public override bool currentlySpearable => base.currentlySpearable && !sandstormActive;

    public int numberOfPoints = 10;
    public float radius = 10f;


    public List<Transform> patrolNodes;

    bool sandstormActive = false;
    public ParticleSystem sandstormParticles;

    public DynamicBone dynamicBone;

    public Transform nodesCenter;

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void Start()
    {
        ForceIKActive(true);
        base.Start();
        GenerateTransforms();
    }

    /// <summary>
    /// Creates one empty node per generated point and places it at that point.
    /// </summary>
    void GenerateTransforms()
    {
        List<Vector3> positions = GeneratePoints();

        // Replaces any inspector-assigned list with newly created scene objects.
        patrolNodes = new List<Transform>();

        for (int i = 0; i < positions.Count; i++)
        {
            GameObject node = new GameObject("PatrolNode " + i);
            node.transform.position = positions[i];
            patrolNodes.Add(node.transform);
        }
    }

    protected override void UpdateEntity()
    {
        base.UpdateEntity();

        // Forward speed in local space; backing up gives a negative value.
        float velocity = transform.InverseTransformVector(rb.velocity).z;

        // A forward speed of 6 with runParameter 10 targets (6-1)/10 = 0.5, and speeds at or below
        // 1 target 0; runnin eases toward the target at rate 5 per second.
        runnin = Mathf.Lerp(runnin, Mathf.Clamp01((velocity - 1f) / runParameter), Time.deltaTime * 5f);
        view.anim.SetFloat(runningParam, runnin);

        // The clock advances at 0.2× when idle and 1.2× at full run; the global float affects
        // every shader that reads it.
        flutterTime += Time.deltaTime * (runnin + 0.2f);
        Shader.SetGlobalFloat(flutterParam, flutterTime * flutterSpeed);

        // The particles follow the player every frame, whether or not the sandstorm is active.
        sandstormParticles.transform.position = Player.singlePlayer.transform.position;

        if (sandstormActive)
        {
            // A one-second invincibility is renewed every frame while the storm lasts.
            MakeInvincible(1f);
        }
    }

    public override void DropTeltavex()
    {
        if (sandstormActive) return;//No dropping teltavex with sandstorm active

        base.DropTeltavex();
    }

    /// <summary>
    /// The guard keeps the trigger and loop from being started twice; StopSandstorm stops the same
    /// loop name on the same transform.
    /// </summary>
    public void ActivateSandstorm()
    {
        if (!sandstormActive)
        {
            sandstormActive = true;
            view.anim.SetTrigger("Sandstorm");
            AudioManager.StartLoop("Topoda/Topoda_SandStorm_Loop", sandstormParticles.transform);
            var main = sandstormParticles.main;
            // The particles simulate relative to the player's transform.
            main.customSimulationSpace = Player.singlePlayer.transform;
            sandstormParticles.Play();
        }
    }

    public void StopSandstorm()
    {
        if (sandstormActive)
        {
            AudioManager.StopLoop("Topoda/Topoda_SandStorm_Loop", sandstormParticles.transform);
            sandstormActive = false;
            view.anim.SetTrigger("StopSandstorm");
            sandstormParticles.Stop(true);
        }
    }

    protected override void TriggerTeltavex()
    {
        base.TriggerTeltavex();

        dynamicBone.enabled = true;

        // The banter starts two seconds after the teltavex trigger.
        Invoke(nameof(PlayTeltavexBanter), 2f);
    }

    void PlayTeltavexBanter()
    {
        DialogueManager.instance.StartFightBanter("Topoda_Teltavex");
    }

    public override void Die(HitEvent killEvent)
    {
        base.Die(killEvent);

        // Destroy takes effect at the end of the frame, so the progress, achievement and cutscene
        // calls below still run.
        Destroy(gameObject);
        CrabFile.current.progressData[ProgressData.ExpiredGroveProgress.TopodaDefeated].unlocked = true;
        AchievementThrower.CheckBossAchievements();
        GameManager.events.CheckProgress();
        DialogueManager.instance.PlayCutscene(endCutscene);
        CrabFile.current.progressData[ProgressData.ExpiredGroveProgress.TopodaReset].unlocked = true;
    }

    /// <summary>
    /// Replaces the base death routine with a single frame wait.
    /// </summary>
    protected override IEnumerator DieRoutine(HitEvent killEvent)
    {
        yield return null;
    }

    public List<Vector3> GeneratePoints()
    {
        //number of points is going to be the number we generate
        List<Vector3> points = new List<Vector3>();

        for (int i = 0; i < numberOfPoints; i++)
        {
            // With 4 points and radius 10, the angles 0, π/2, π and 3π/2 give offsets (0,0,10),
            // (10,0,0), (0,0,-10) and (-10,0,0). Zero points gives an empty list.
            float angle = i * Mathf.PI * 2 / numberOfPoints;
            float x = Mathf.Sin(angle) * radius;
            float z = Mathf.Cos(angle) * radius;
            points.Add(nodesCenter.position + new Vector3(x, 0, z));
        }

        return points;
    }

    /// <summary>
    /// Previews the node ring in the editor; needs nodesCenter assigned.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;

        List<Vector3> points = GeneratePoints();

        for (int i = 0; i < points.Count; i++)
        {
            Gizmos.DrawSphere(points[i], 1f);
        }
    }
}

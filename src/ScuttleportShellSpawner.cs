/*
 * Spawns a shell after an animated travel along a tube. In play mode Awake measures the spline and
 * writes its length and mask positions into the tube material. TrySpawnShell, guarded by busy,
 * tweens the material's _Anim from 0 to 1 and moves a sound positioner along the spline. On
 * success it kills the previous shell and instantiates a new one when the tween ends. The fail
 * effects are only wired to the tween in a branch that follows a passed check.
 */
using DG.Tweening;
using Dreamteck.Splines;
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class ScuttleportShellSpawner : MonoBehaviour
{
    [SerializeField] SplineComputer spline;
    [SerializeField] MeshRenderer mr;
    [SerializeField] Animator anim;
    [SerializeField] ParticleSystem dust;
    [SerializeField] ParticleSystem trash;
    [SerializeField] SplinePositioner sfxSplinePositioner;

    /// <summary>
    /// Spline percents 0 and 1, plus one per node, written to the material as _MaskPos0, _MaskPos1
    /// and so on.
    /// </summary>
    private List<double> maskPoints = new List<double>();
    private float tubeLength;

    public ProgressReaderBase.ChoiceEnum choice;
    public bool blockActivationUntilProgress;
    [ShowIf("blockActivationUntilProgress")]
    public ProgressReaderBase.ChoiceEnum blockActivationUntilProgressChoice;
    public bool canSpawnShell = true;

    public Transform shellSpawnPoint;
    public Shell shellToSpawn;
    public Shell currentShell;
    public float travelSpeed= 1;
    public float spawnForce = 10;
    /// <summary>
    /// Set while the travel tween runs and cleared by SpawnShell or FailSpawnShell; it makes
    /// TrySpawnShell return early.
    /// </summary>
    public bool busy;
    public bool forceEnable;

    private void Awake()
    {
        SetUpTube();
    }

    void Update()
    {
        // Accessing mr.material gives this renderer its own material instance, so these values
        // never reach the shared asset.
        if (Application.isPlaying)
            mr.material.SetFloat("_TubeLength", tubeLength);
    }

    private void OnValidate()
    {
        if (!Application.isPlaying)
        {
            spline.onRebuild += OnRebuild;
        }
    }

    [Button("Set Up Tube")]
    void SetUpTube()
    {
        if (!Application.isPlaying)
            return;

        tubeLength = (float)spline.CalculateLength(0, 1);

        maskPoints.Clear();
        maskPoints.Add(0);
        maskPoints.Add(1);

        foreach (var b in spline.GetNodes(0, 1))
        {
            // Each node's first connection names the spline point it sits on, and that point's
            // percent becomes a mask position.
            int pointIndex = b.Value.GetConnections()[0].pointIndex;
            maskPoints.Add(spline.GetPointPercent(pointIndex));
        }

        for (int i = 0; i < maskPoints.Count; i++)
        {
            string paramName = "_MaskPos" + i;

            mr.material.SetFloat(paramName, (float)maskPoints[i]);
        }

        mr.material.SetFloat("_TubeLength", tubeLength);
    }
    private void OnRebuild()
    {
    }

    private void PlayFailSound()
    {
        AudioManager.PlayOneShot("UI/UI_Stowaway_Fail");
    }

    [Button]
    public void TrySpawnShell()
    {
        if (busy)
            return;

        if(!CheckIfCanSpawnShell())
        {
            // The fail sound is delayed 0.8 s; no tween starts and busy stays false.
            Invoke("PlayFailSound", 0.8f);
            return;
        }

        busy = true;

        mr.material.SetFloat("_Anim", 0);

        // Duration is tube length over speed, e.g. 20 units at travelSpeed 1 takes 20 s;
        // SetUpdate(true) runs it on unscaled time, ignoring time scale.
        var sequence = mr.material.DOFloat(1, "_Anim", tubeLength / travelSpeed).SetEase(Ease.Linear).SetUpdate(true);

        // Starts from the positioner's current percent; only the success path resets it to 0
        // afterwards.
        var positioner = DOTween.To(() => sfxSplinePositioner.GetPercent(), x => sfxSplinePositioner.SetPercent(x), 1.0, tubeLength / travelSpeed).SetEase(Ease.Linear).SetUpdate(true);

        if (CheckIfCanSpawnShell())
        {
            if(currentShell)
            {
                currentShell.shellCanKintsugi = false;
                currentShell.Die();
            }
            sequence.OnComplete(SpawnShell);
            positioner.OnComplete(ResetSFXPositioner);
        }
        else
        {
            sequence.OnComplete(FailSpawnShell);
        }
    }

	private void ResetSFXPositioner()
	{
		sfxSplinePositioner.SetPercent(0);
	}

    bool CheckIfCanSpawnShell()
    {
        if (forceEnable)
            return true;

        if (blockActivationUntilProgress && !CrabFile.current.progressData[ProgressReaderBase.ParseChoice(blockActivationUntilProgressChoice)].unlocked)
        {
            return false;
        }

        // A spawn is allowed only while this progress entry is still locked; once unlocked the
        // spawner refuses.
        if (!CrabFile.current.progressData[ProgressReaderBase.ParseChoice(choice)].unlocked)
        {
            return true;
        }

        return false;
    }

    void SpawnShell()
    {
        currentShell = Instantiate(shellToSpawn.gameObject, shellSpawnPoint.position, shellSpawnPoint.rotation).GetComponent<Shell>();

        // The force is scaled by 0.016666 before the impulse, e.g. spawnForce 10 pushes about
        // 0.167 along the spawn point's forward.
        currentShell.rb.AddForce(shellSpawnPoint.forward * spawnForce * 0.016666f, ForceMode.Impulse);
        currentShell.rb.collisionDetectionMode = CollisionDetectionMode.Continuous;

        // Instantiate places the shell in the active scene; this moves it into the spawner's own
        // scene.
        SceneManager.MoveGameObjectToScene(currentShell.gameObject, gameObject.scene);

        anim.SetTrigger("SpawnShell");
        AudioManager.PlayOneShot("ShellAbilities/BombsAwayJumpOnly", shellSpawnPoint.transform.position);
        dust.Play();
        trash.Play();
        busy = false;
    }

    void FailSpawnShell()
    {
        anim.SetTrigger("FailSpawnShell");
        AudioManager.PlayOneShot("BreakMetal", shellSpawnPoint.transform.position);
        dust.Play();
        trash.Play();
        busy = false;
    }
}

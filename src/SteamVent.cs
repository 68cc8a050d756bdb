/*
 * Each enable starts an endless vent cycle after an initial delay of initialCycleOffset seconds.
 * Each cycle decides once whether the player is within activationRadius. Only then does it play
 * the warning sound and preSteam, start the looping audio, camera shake, particles and On
 * animation, and stop them later. The waits run whether or not the player is near, so the cycle
 * keeps its phase.
 */
using UnityEngine;
using System.Collections;

public class SteamVent : MonoBehaviour
{
    [Range(0f, 10f)]
    public float initialCycleOffset;

    [Range(1f, 10f)]
    public float onTime = 5;
    [Range(1f, 10f)]
    public float offTime = 5;
    public float preVentTime = 0.75f;
    public float activationRadius = 30f;

    public Animator anim;

    public ParticleSystem[] particles;
    public ParticleSystem preSteam;

    public string preAudioReference;
    public string audioReference;
    public Transform audioSourceTF;

    void OnEnable()
    {
        StartCoroutine(VentRoutine());
    }

    IEnumerator VentRoutine()
    {
        yield return new WaitForSeconds(initialCycleOffset);

        anim.SetBool("On", false);

        while (true)
        {
            // Sampled once per cycle, so every step of the cycle follows the same decision; a
            // player arriving mid-cycle waits for the next one.
            bool activated = Vector3.Distance(Player.singlePlayer.transform.position, transform.position) <= activationRadius;

            if (activated)
            {
                AudioManager.PlayOneShot(preAudioReference, transform.position);
                preSteam.Play();
            }

            yield return new WaitForSeconds(preVentTime);

            if (activated)
            {
                AudioManager.StartLoop(audioReference, audioSourceTF);
                CameraController.instance.ProximityShake(4, transform.position, 1);

                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].Play();
                }
                anim.SetBool("On", true);
            }

            yield return new WaitForSeconds(onTime);
            
            if (activated)
            {
                anim.SetBool("On", false);
            }

            // The On bool drops half a second before the audio loop and particles stop.
            yield return new WaitForSeconds(0.5f);

            if (activated)
            {
                AudioManager.StopLoop(audioReference, audioSourceTF);
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].Stop();
                }
            }

            // Cycle length is preVentTime + onTime + 0.5 + (offTime - preVentTime) = onTime +
            // offTime + 0.5; defaults give 0.75 + 5 + 0.5 + 4.25 = 10.5 seconds.
            yield return new WaitForSeconds(offTime-preVentTime);
        }
    }
}

/*
 * Once a second, plays bioluminescent dust when the sun light's colour alpha is below 0.5 and
 * normal dust otherwise, stopping the other. OnEnable starts the loop again each time, because
 * Unity stops coroutines on disable.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnfathomDustManager : MonoBehaviour
{
    public Light sun;
    public ParticleSystem normalDust;
    public ParticleSystem bioluminescentDust;

    void OnEnable()
    {
        StartCoroutine(DustCheckRoutine());
    }

    IEnumerator DustCheckRoutine()
    {
        while (true)
        {
            if (sun.color.a < 0.5f)
            {
                // The isPlaying checks stop a system already in the wanted state from restarting.
                if (normalDust.isPlaying) normalDust.Stop();
                if (!bioluminescentDust.isPlaying) bioluminescentDust.Play();
            }
            else
            {
                if (bioluminescentDust.isPlaying) bioluminescentDust.Stop();
                if (!normalDust.isPlaying) normalDust.Play();
            }

            yield return new WaitForSeconds(1);
        }
    }
}

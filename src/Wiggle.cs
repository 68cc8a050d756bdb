/*
 * Adds Perlin-noise jitter to the local position and rotation. Each frame it applies only the
 * change since last frame's offset, so other motion on the transform still adds up. Update starts
 * the coroutine while masterDisplacement is above zero. The coroutine stops when it falls to zero,
 * then resets its state so it can start again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Wiggle : MonoBehaviour
{
    [SerializeField]
    private float speed = 1f;

    [SerializeField, Range(0f, 1f)]
    private float masterDisplacement = 1f;

    [SerializeField]
    private Vector3 translationScale = Vector3.one;
    [SerializeField]
    private Vector3 rotationScale = Vector3.one;


    private Vector3 noise_Pos;
    private Vector3 noise_Rot;
    private int _seed;
    private float elapsedTime;

    private bool isWiggling = false;

    Coroutine wiggleRoutine;

    void Awake ()
    {
        // A random seed per instance keeps wigglers from moving in sync; Random.Range with ints
        // excludes the top, so it lies in -1000 to 999.
        _seed = Random.Range(-1000, 1000);
        isWiggling = false;
    }

    private void TryWiggle()
    {
        // Both guards must be clear, so only one coroutine runs at a time.
        if (wiggleRoutine == null && !isWiggling)
            wiggleRoutine = StartCoroutine(UpdateRandomTransform());
    }

    private void Update()
    {
        if (masterDisplacement > 0f)
            TryWiggle();
    }

    IEnumerator UpdateRandomTransform ()
    {
        isWiggling = true;

        do
        {
            var prePos = noise_Pos;
            var preRot = noise_Rot;

            var time = Time.time * speed + _seed;

            // Each channel samples its own noise row (seed plus 0 to 5). The 0 to 1 noise maps to
            // -1 to 1, so 0.75 gives 0.5, and with scale 2 and master 0.5 that is 0.5.
            noise_Pos = Vector3.Scale(new Vector3(
                    Mathf.PerlinNoise(_seed, time) * 2f - 1f,
                    Mathf.PerlinNoise(1 + _seed, time) * 2f - 1f,
                    Mathf.PerlinNoise(2 + _seed, time) * 2f - 1f
                ), translationScale)
                * masterDisplacement;

            noise_Rot = Vector3.Scale(new Vector3(
                    Mathf.PerlinNoise(3 + _seed, time) * 2f - 1f,
                    Mathf.PerlinNoise(4 + _seed, time) * 2f - 1f,
                    Mathf.PerlinNoise(5 + _seed, time) * 2f - 1f
                ), rotationScale)
                * masterDisplacement;

            // Subtracting the previous offset keeps the object moving around its placed pose
            // instead of drifting further each frame.
            transform.localPosition += noise_Pos - prePos;
            transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles + noise_Rot - preRot);

            yield return null;
        }
        while (masterDisplacement > 0f);

        wiggleRoutine = null;
        isWiggling = false;
    }
}

/*
 * Rotates the object in steps driven by a phase that grows by Frequency per second. Fixed mode
 * swings about Z between -Angle and +Angle, and Random mode picks a new uniform random rotation
 * per whole phase unit.
 */
using UnityEngine;

public class RotationStepper : MonoBehaviour
{
    public enum ModeEnum
    {
        Fixed,
        Random,
    }

    public ModeEnum Mode;

    [BoingKit.ConditionalField("Mode", ModeEnum.Fixed)]
    public float Angle = 25.0f;

    public float Frequency;

    private float m_phase;

    public void OnEnable()
    {
        m_phase = 0.0f;

        // This reseeds Unity's global generator, which every user of Random shares.
        Random.InitState(0);
    }

    public void Update()
    {
        m_phase += Frequency * Time.deltaTime;


        switch (Mode)
        {
            case ModeEnum.Fixed:
                {
                    // With Frequency 2 the sign flips every half second.
                    transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Repeat(m_phase, 2.0f) < 1.0f ? -Angle : Angle);
                    break;
                }

            case ModeEnum.Random:
                {
                    // A long frame consumes every whole unit it crossed, and the frame-count seed
                    // gives them all the same rotation.
                    while (m_phase >= 1.0f)
                    {
                        Random.InitState(Time.frameCount);

                        transform.rotation = Random.rotationUniform;
                        m_phase -= 1.0f;
                    }

                    break;
                }
        }
    }
}

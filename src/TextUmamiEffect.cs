/*
 * Pulses each character's scale between 0.8 and 1.2 and cycles its color through a gradient, both
 * on sine waves phased by index.
 */
using UnityEngine;

public class TextUmamiEffect : DialogueEffect
{
	public float amplitude = 0.2f;
	public float period = 0.5f;
	public float offset = 0.1f;
	public bool abs;

	public virtual float colorSpeedMult { get { return 1f; } }

	public virtual Gradient colorGradient
	{
		get
		{
			return GlobalSettings.settings.umamiTextGradient;
		}
	}

	public override void UpdateCharacter(int index)
	{
		float s = offset * index ;
		float t = Mathf.Sin((Time.time + s) / period);

		float newAmplInc = 1f + t * amplitude;

		Vector3 newAmpl = Vector3.one * newAmplInc;

		DTanimator.SetCharScale(index, newAmpl);

		// The sine is mapped from -1..1 to 0..1 for the gradient lookup; colorSpeedMult shortens
		// the color period.
		float gradientTime = (Mathf.Sin((Time.time + s) / (period / colorSpeedMult)) + 1) * 0.5f;

		// Only revealed characters are colored, so hidden typewriter text stays clear.
		if(index < DialogueManager.instance.currentDialogueBox.shownCharacters)
			DTanimator.SetCharColor(index, colorGradient.Evaluate(gradientTime));
	}
}

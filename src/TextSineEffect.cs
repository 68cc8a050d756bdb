/*
 * Bobs characters on a sine wave, each character's phase shifted by offset times its index.
 */
using DG.Tweening;
using UnityEngine;

public class TextSineEffect : DialogueEffect
{
	public float amplitude = 3f;
	public float period = 0.15f;
	public float offset = 0.1f;
	public bool abs;

	public override void UpdateCharacter(int index)
	{
		float s = offset * index;
		Vector3 sineOffset = Vector3.up * (Mathf.Sin((Time.time + s) / period) * amplitude);

		if (abs)
			sineOffset = new Vector3(sineOffset.x, Mathf.Abs(sineOffset.y), sineOffset.z);

		DTanimator.SetCharOffset(index, sineOffset);
	}
}

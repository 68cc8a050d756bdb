/*
 * Shakes each character to a new random offset every update, up to ±2 units per axis with the
 * default amount.
 */
using UnityEngine;

public class TextJitterEffect : DialogueEffect
{
	public float jitterSpeed = 1f;
	public float jitterAmount = 8f;

	public override void UpdateCharacter(int index)
	{
		Vector3 charOffset = new Vector3(
			Random.Range(-0.25f, 0.25f),
			Random.Range(-0.25f, 0.25f), 0f) * jitterAmount;

		DTanimator.SetCharOffset(index, charOffset);
	}
}

/*
 * Stronger jitter: a random offset of up to ±3 units per axis each update, plus a random corner
 * skew of up to 1.2 units.
 */
using UnityEngine;

public class TextMegaJitterEffect : DialogueEffect
{
	private float maxSkewAmount = 1.2f;
	public float jitterAmount = 12f;

	public override void UpdateCharacter(int index)
	{
		Vector3 charOffset = new Vector3(
			Random.Range(-0.25f, 0.25f),
			Random.Range(-0.25f, 0.25f), 0f) * jitterAmount;

		DTanimator.SetCharOffset(index, charOffset);

		// Reset before skewing so shifts do not build up across frames.
		Unskew(index);
		Skew(index);
	}

	private void Unskew(int index)
	{
		DTanimator.ResetVerticesShift(index);
	}

	private void Skew(int index)
	{
		DTanimator.ShiftCharVertices(index,
			Random.insideUnitCircle * maxSkewAmount,
			Random.insideUnitCircle * maxSkewAmount,
			Random.insideUnitCircle * maxSkewAmount,
			Random.insideUnitCircle * maxSkewAmount);
	}
}

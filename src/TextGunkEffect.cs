/*
 * Makes characters flicker between random corner skews and random gradient colors, with each
 * character re-rolling on its own timer.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TextGunkEffect : DialogueEffect
{
	private float maxSkewAmount = 1.5f;
	private float maxRandomPeriod = 0.1f;

	private float defaultPeriod = 0.2f;

	public List<Color> currentColors = new List<Color>();
	public List<float> currentTicks = new List<float>();
	public List<float> currentPeriods = new List<float>();

	public virtual Gradient colorGradient
	{
		get
		{
			return GlobalSettings.settings.gunkTextGradient;
		}
	}

	public override void UpdateCharacter(int index)
	{
		// The per-character lists grow lazily to cover index; each new period lies between 0.2 and
		// 0.3 seconds.
		while (currentTicks.Count < index + 1)
		{
			currentTicks.Add(0f);
		}
		while (currentPeriods.Count < index + 1)
		{
			currentPeriods.Add(defaultPeriod + Random.Range(0f, maxRandomPeriod));
		}

		// A tick of 0 marks a character that was never rolled, so its color exists before it is
		// applied below.
		if (currentTicks[index] == 0 || currentTicks[index] >= currentPeriods[index])
		{
			currentPeriods[index] = defaultPeriod + Random.Range(0f, maxRandomPeriod);

			currentTicks[index] = 0f;
			Unskew(index);
			Skew(index);
			RandomizeColor(index);
		}

		currentTicks[index] += Time.deltaTime;

		DTanimator.SetCharColor(index, currentColors[index]);
	}

	private void RandomizeColor(int index)
	{
		while (currentColors.Count < index + 1)
		{
			currentColors.Add(Color.white);
		}

		float t = Random.Range(0f, 1f);

		Color c = colorGradient.Evaluate(t);

		currentColors[index] = c;
	}

	private void Unskew(int index)
	{
		DTanimator.ResetVerticesShift(index);
	}

	private void Skew(int index)
	{
		// Each corner moves up to 1.5 units in a random direction; unskewing first keeps shifts
		// from building up.
		DTanimator.ShiftCharVertices(index,
			Random.insideUnitCircle * maxSkewAmount,
			Random.insideUnitCircle * maxSkewAmount,
			Random.insideUnitCircle * maxSkewAmount,
			Random.insideUnitCircle * maxSkewAmount);
	}
}

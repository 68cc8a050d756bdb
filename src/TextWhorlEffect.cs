/*
 * Umami effect with its own gradient, cycling colors twice as fast.
 */
using DG.Tweening;
using UnityEngine;

public class TextWhorlEffect : TextUmamiEffect
{
	public override float colorSpeedMult
	{
		get
		{
			return 2f;
		}
	}

	public override Gradient colorGradient
	{
		get
		{
			return GlobalSettings.settings.whorlTextGradient;
		}
	}
}

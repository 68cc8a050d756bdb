/*
 * Gunk text effect whose random colors come from the bleached gradient instead.
 */
using DG.Tweening;
using UnityEngine;

public class BleachedTextEffect : TextGunkEffect
{
	public override Gradient colorGradient
	{
		get
		{
			return GlobalSettings.settings.bleachedTextGradient;
		}
	}
}

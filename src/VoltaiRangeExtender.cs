/*
 * Appliance that extends Voltai's range while plugged in and switches on its glow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VoltaiRangeExtender : VoltaiAppliance
{
	protected override string plugSound
	{
		get
		{
			return "Voltai/Voltai_WifiPlugin";
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Records the resting local position after the base setup runs.
		startingPosLocal = transform.localPosition;
	}

	public override IEnumerator AttackRoutine(Voltai voltai)
	{
		this.voltai = voltai;
		voltai.rangeExtended = true;

		voltai.view.anim.SetBool("Glow", true);

		// Waits for the plug's plug-in routine, run on the plug object, before completing the plug
		// and playing banter trigger 3.
		yield return plug.StartCoroutine(plug.PlugInRoutine(voltai));
		Plug();

		voltai.GetComponent<BossBanter>().TryPlayOnAnimationTrigger(3);
	}

	public override void Unplug()
	{
		// Clears the glow and the range flag before the base unplug runs.
		voltai.view.anim.SetBool("Glow", false);
		voltai.rangeExtended = false;

		base.Unplug();
	}
}

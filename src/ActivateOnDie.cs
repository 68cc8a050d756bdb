/*
 * On the inherited die trigger, enables every object in activate, then disables those in
 * deactivate, so an object listed in both ends up inactive.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivateOnDie : TriggerOnDie {
	public List<GameObject> activate;
	public List<GameObject> deactivate;
	protected override void Trigger(){
		foreach (var go in activate) {
			go.SetActive(true);
		}

		foreach (var go in deactivate) {
			go.SetActive(false);
		}
	}
}

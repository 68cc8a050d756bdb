/*
 * Holds a list of flavor idle names; Start only reads the Animator into a local variable.
 */
using UnityEngine;

public class FlavorIdles : MonoBehaviour
{
	public string[] flavorIdles;

	void Start()
	{
		Animator anim = gameObject.GetComponent<Animator>();
	}

	void Update()
	{

	}

	void playFlavor()
	{
	}
}

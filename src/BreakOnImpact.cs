/*
 * Swaps an intact object for prepared broken pieces when it hits a layer in layerMask. Break
 * spawns pooled particles at each piece, plays a sound, shakes the camera, freezes the root body
 * and frees the pieces. It can also push the pieces outward with an explosion. With
 * despawnPiecesAfterBreak set, a coroutine on GameManager fades renderProperties and the object is
 * destroyed after a delay.
 */
using NaughtyAttributes;
using System.Collections;
using UnityEngine;

public class BreakOnImpact : MonoBehaviour
{
	public GameObject intactObjectParent, brokenObjectParent;
	public Rigidbody[] brokenRigidbodies;
	public DynamicRenderProperties[] renderProperties;
	public DynamicRenderProperties[] renderPropertiesToDespawnImmediate;
	public LayerMask layerMask;
	public GameObject pooledParticle;
    public string sfx;

	public bool explodeOutward;
	public Transform explodeTransform;
	public float explodeForce;
	public float explodeRadius;

	public float screenshake = 2f;

	public bool torqueOnEnable = true;
	public float enableTorque = 100f;
	public float enableTorqueVariation = 20f;

	public bool despawnPiecesAfterBreak = true;
	[BoxGroup("Despawn Properties")]
	public bool despawn = true;
		[BoxGroup("Despawn Properties")]
		public float timeToDestroyGameObject = 5f;
		[BoxGroup("Despawn Properties")]
		public bool reverseDespawnFloat;
		[BoxGroup("Despawn Properties")]
		public float despawnTime = 1f;
		[BoxGroup("Despawn Properties")]
		public float timeBeforeDespawn = 3f;
		[BoxGroup("Despawn Properties")]
		public float timeBeforeDespawnImmediate = 1f;

	/// <summary>
	/// Each torque axis is drawn on its own from enableTorque ± enableTorqueVariation, so the
	/// defaults give 80 to 120 per axis; a Rigidbody on this object is needed when torqueOnEnable
	/// is set.
	/// </summary>
	void OnEnable()
	{
		Rigidbody rb = GetComponent<Rigidbody>();
		
		if(torqueOnEnable)
		{
			Vector3 randTorque = new Vector3(
				Random.Range(enableTorque - enableTorqueVariation, enableTorque + enableTorqueVariation), 
				Random.Range(enableTorque - enableTorqueVariation, enableTorque + enableTorqueVariation), 
				Random.Range(enableTorque - enableTorqueVariation, enableTorque + enableTorqueVariation)
			);	
			rb.AddTorque(randTorque);
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		// Passes only when the layer's bit is already in the mask: with mask 0b0101, layer 2 gives
		// 0b0100 | 0b0101 = 0b0101 and breaks, while layer 1 gives 0b0111 and does not.
		if((layerMask) == ((1 << collision.gameObject.layer) | (layerMask)))
		{
			Break();
		}
	}

	protected void Break()
	{
		if(pooledParticle)
		{
			for(int i = 0; i < brokenRigidbodies.Length; i++)
			{
				ParticleManager.instance.SpawnFromPool(pooledParticle, brokenRigidbodies[i].transform.position);
			}
		}

        AudioManager.PlayOneShot(sfx, transform.position, false);
        
        CameraController.instance.Shake(screenshake);

		intactObjectParent.SetActive(false);

		// The root body is made kinematic so it stops moving while the freed pieces take over.
		GetComponent<Rigidbody>().isKinematic = true;

		brokenObjectParent.SetActive(true);
		for(int i = 0; i < brokenRigidbodies.Length; i++)
		{	
			brokenRigidbodies[i].isKinematic = false;

			if(explodeOutward)
			{
				brokenRigidbodies[i].AddExplosionForce(explodeForce, explodeTransform.position, explodeRadius);
			}
		}

		Hurtbox hurtbox = GetComponent<Hurtbox>();

		if(hurtbox)
		{
			Destroy(hurtbox);
		}
		
		if(despawnPiecesAfterBreak)
		{
			// Started on GameManager rather than here. With the defaults the fade ends at 3 + 1 =
			// 4 seconds, before the 5 second destroy.
			GameManager.instance.StartCoroutine(DespawnPieces());
			
			enabled = false;

			Destroy(gameObject, timeToDestroyGameObject);
		}
	}

	IEnumerator DespawnPieces()
	{
		yield return new WaitForSeconds(timeBeforeDespawn);

		float t = 0;

		while(t < 1)
		{
			// With despawnTime 1, t reaches 1 after about one second of frames and can pass 1 on
			// the last frame.
			t += Time.deltaTime / despawnTime;

			for(int i = 0; i < renderProperties.Length; i++)
			{
				renderProperties[i].value = (reverseDespawnFloat == true) ? (1 - t) : t;
			}

			yield return null;
		}	
	}

	void Start () 
	{		
	}
	
	void Update () 
	{	
	}
}

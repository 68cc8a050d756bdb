/*
 * A crab that carries a prepared molted crab. Awake instantiates it, detaches it, hides it and
 * copies the scaler values before base Awake runs. Die freezes the dead shell and places the
 * hidden molted crab at its spawn point. EnableGravity releases the shell, and Molt registers,
 * shows and briefly protects the molted crab.
 */
using UnityEngine;

public class BleachedCrab : Crab
{
	public Crab moltedCrab;
	private Hurtbox moltedCrabHurtbox;
	public Transform moltedCrabSpawnPosition;

	protected override void Awake()
	{
		// The copy is created under this crab, then unparented so it lives at the scene root.
		moltedCrab = Instantiate(moltedCrab, transform);
		moltedCrab.transform.parent = null;
		moltedCrab.gameObject.SetActive(false);

		moltedCrabHurtbox = moltedCrab.GetComponentInChildren<Hurtbox>();

		if (scaler && moltedCrab.scaler)
        {
			moltedCrab.scaler.sizeScale = scaler.sizeScale;
			moltedCrab.scaler.healthScale = scaler.healthScale;
			moltedCrab.scaler.damageScale = scaler.damageScale;
			moltedCrab.scaler.knockbackScale = scaler.knockbackScale;
			moltedCrab.scaler.UpdateScale();
		}

		base.Awake();
	}

	public override void Die(HitEvent killEvent)
    {
		base.Die(killEvent);
		// Drag 100 with zeroed velocities and no gravity holds the shell still until EnableGravity
		// restores drag 1.
		dragXZ = 100;
		rb.useGravity = false;
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		moltedCrab.transform.position = moltedCrabSpawnPosition.position;
		moltedCrab.SetLook(transform.forward);
    }

	public void EnableGravity()
    {
		dragXZ = 1;
		rb.useGravity = true;
    }

	public void Molt()
    {
		allEnemies.Add(moltedCrab);
        GameManager.ListOfCullablesDirty = true;
		moltedCrab.SetLook(transform.forward);
		moltedCrab.gameObject.SetActive(true);
		moltedCrab.view.anim.Update(0);
		moltedCrab.MakeInvincible(2.5f);
		moltedCrab.SetKinematic(2.5f);
		moltedCrabHurtbox.LockEntity(moltedCrab);
		// Collisions between the two first physical colliders are ignored so the new crab can
		// emerge from the shell.
		Physics.IgnoreCollision(moltedCrab.physicalColliders[0], physicalColliders[0]);
	}
}

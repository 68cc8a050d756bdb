/*
 * SendEveryoneFlying frees each listed entity's Rigidbody by enabling gravity and clearing drag
 * and constraints. It then sets a random velocity in this object's axes and a random spin in the
 * entity's axes, both between the given bounds. LoadUnfathom runs the level swap behind the
 * illustrated black fade.
 */
using UnityEngine;

public class RolandDeathHelper : MonoBehaviour
{
    public Entity[] peopleToSendFlying;
    public int seed = 69;
    public Vector3 minForce, maxForce, minRotation, maxRotation;

    public void SendEveryoneFlying()
    {
        for (int i = 0; i < peopleToSendFlying.Length; i++)
        {
            peopleToSendFlying[i].rb.isKinematic = false;
            peopleToSendFlying[i].rb.drag = 0;
            peopleToSendFlying[i].rb.useGravity = true;
            // Each entity's seed is seed plus its index, and force and rotation use that same
            // seed.
            Vector3 force = Util.RandomBetweenVectors(minForce, maxForce, seed + i);
            Vector3 rotation = Util.RandomBetweenVectors(minRotation, maxRotation, seed + i);
            peopleToSendFlying[i].rb.velocity = transform.TransformVector(force);
            peopleToSendFlying[i].rb.constraints = RigidbodyConstraints.None;
            peopleToSendFlying[i].rb.angularVelocity = peopleToSendFlying[i].transform.TransformVector(rotation);
        }
    }

    public void LoadUnfathom()
    {
        GUIManager.instance.Load(GUIManager.instance.blackFadeLoaderIllustrated, LevelDirector.SwapLevelRoutine(Level.TheUnfathom, 0)) ;
    }
}

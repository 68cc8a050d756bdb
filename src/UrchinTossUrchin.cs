using UnityEngine;

/// <summary>
/// The urchin of Urchin Toss. It is held kinematic above the thrower, then launched along
/// startingAngle (in the thrower's view space) at defaultSpeed with a forward spin of
/// startingRotation.
/// </summary>
public class UrchinTossUrchin : ProjectileEntity
{
	public Vector3 startingAngle;
	public float startingRotation;
}

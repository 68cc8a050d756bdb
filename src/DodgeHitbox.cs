using UnityEngine;

public class DodgeHitbox : Hitbox
{
	public override bool CanHit(Entity otherEntity)
	{
		//exclude hit on: other crabs (enemies), shells, environment props
		if(otherEntity is Character || otherEntity is Shell || otherEntity is BottleProp)
			return false;

		return base.CanHit(otherEntity);
	}
}

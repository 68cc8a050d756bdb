/*
 * Ranged attack state that is valid for a Duchess only when her dragging flag equals isDragging;
 * other characters fall through to the base check.
 */
using NaughtyAttributes;

public class DuchessRangedAttackState : RangedAttackState
{
	[BoxGroup("Duchess Specific")]
	public bool isDragging;

	public override bool StateIsValid()
	{
		if (character is Duchess)
		{
			Duchess d = character as Duchess;
			if (d.dragging && !isDragging) return false;
			if (!d.dragging && isDragging) return false;
		}

		return base.StateIsValid();
	}
}

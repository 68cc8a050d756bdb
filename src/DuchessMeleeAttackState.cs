/*
 * Melee attack state that, for a Duchess, is valid only when her dragging flag equals isDragging,
 * unless debugIgnoreWhetherDragging is set; other characters get only the base check.
 */
using NaughtyAttributes;

public class DuchessMeleeAttackState : MeleeAttackState
{
	[BoxGroup("Duchess Specific")]
	public bool isDragging;
	[BoxGroup("Duchess Specific")]
	public bool debugIgnoreWhetherDragging;

	public override bool StateIsValid()
	{
		if (character is Duchess)
		{
			if (debugIgnoreWhetherDragging) return base.StateIsValid();

			Duchess d = character as Duchess;
			if (d.dragging && !isDragging) return false;
			if (!d.dragging && isDragging) return false;
		}

		return base.StateIsValid();
	}
}

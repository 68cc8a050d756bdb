/// <summary>
/// A melee attack state that also turns the enemy's focus back on when it ends.
/// </summary>
public class TopodaKickSandState : MeleeAttackState
{
    protected override void OnBreak() {
        base.OnBreak();
        enemy.focusEnabled = true;
    }
}

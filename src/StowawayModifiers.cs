/// <summary>
/// Holds two 43-entry float arrays indexed by StowawayModType and returns the sum of a type's
/// entries from both. Without an equipped shell only seven listed types return their sum; every
/// other type yields 0.
/// </summary>
[System.Serializable]
public class StowawayModifiers {
    public float[] fromShell = new float[43];
    public float[] modifiers = new float[43];
    public float GetStowawayModValue(StowawayModType type) {
        try {
            if (Player.singlePlayer.HasEquippedShell
                || type == StowawayModType.ATKMulti
                || type == StowawayModType.AttackSpeed
                || type == StowawayModType.SandDollar
                || type == StowawayModType.HasChum
                || type == StowawayModType.HasLanternfish
                || type == StowawayModType.HasFredrick
                || type == StowawayModType.DeathDefiance) {
                return modifiers[(int)type] + fromShell[(int)type];
            }
            return 0f;
        } catch (System.Exception) {
            return 0f;
        }
    }
    public void InitModifiers() {
        // Replaces both arrays with new zero-filled ones instead of clearing them in place.
        modifiers = new float[43];
        fromShell = new float[43];
    }
}

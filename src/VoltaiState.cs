using UnityEngine;

// Archetype for move states related to dealing shock to Player.

public class VoltaiState : EnemyState
{
    private Voltai _v;
    /// <summary>
    /// Cached cast of the character; it stays null if the character is not a Voltai.
    /// </summary>
    public Voltai voltai
    {
        get
        {
            if (!_v && character)
            {
                _v = character as Voltai;
            }
            return _v;
        }
    }
}

/*
 * On state entry, writes a random value, drawn from the int or float range chosen by mode, to the
 * animator float paramName.
 */
using UnityEngine;
using NaughtyAttributes;

public class RandomizeAnimFloatOnEntry : AIStateHelper
{
    public enum Mode { Int, Float }
    public Mode mode;

    public string paramName;

    public bool intMode
    {
        get { return mode == Mode.Int; }
    }

    [ShowIf("intMode")]
    public int minInt;
    [ShowIf("intMode")]
    public int maxInt;

    public bool floatMode
    {
        get { return mode == Mode.Float; }
    }

    [ShowIf("floatMode")]
    public float minFloat;
    [ShowIf("floatMode")]
    public float maxFloat;

    protected override void OnStateEntered()
    {
        float newMode = 0;
        // Int draws exclude maxInt, so 0 and 3 yield 0, 1 or 2, stored as a float; float draws
        // include both ends.
        if (intMode)
            newMode = Random.Range(minInt, maxInt);
        else if (floatMode)
            newMode = Random.Range(minFloat, maxFloat);

        state.character.view.anim.SetFloat(paramName, newMode);
    }
}

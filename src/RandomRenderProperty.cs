/*
 * On enable, stores a random whole number within range in a sibling RenderProperties' value.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RandomRenderProperty: MonoBehaviour
{
    public Vector2 range = new Vector2(0, 2);

    RenderProperties rp;
	float randomValue;

	private void OnEnable()
    {
        rp = GetComponent<RenderProperties>();
        if (rp)
        {
            randomValue = Random.Range(range.x,range.y);
            // Rounding maps 1.6 to 2, so the default range yields 0, 1 or 2.
            randomValue = Mathf.Round(randomValue);
            rp.value = randomValue;
        }
    }
}

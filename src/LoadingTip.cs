/*
 * Shows a random loading tip from a collection in a localized text, picking a new one each time it
 * is enabled unless randomizeOnEnable is off.
 */
using UnityEngine;
using NaughtyAttributes;

public class LoadingTip : MonoBehaviour
{
    public LocalizedText text;
    public LoadingTipCollection tips;
    public bool randomizeOnEnable = true;
    private void OnEnable()
    {
        if (randomizeOnEnable)
        {
            RandomizeLoadingTip();
        }
    }
    [Button("Test Randomize")]
    public void RandomizeLoadingTip()
    {
        text.SetIndex(tips.GetRandomEntry());
    }
}

/*
 * Checks that a label whose LocalizedText index is LOADING first shows the English table text,
 * then shows the French text as soon as the language is set, with no frame run in between.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class LocalizationTests : GameTest
{
    [Fact]
    public void ChangingTheLanguageRerendersTheTextFromTheTable()
    {
        var go = new GameObject("Label");
        var tmp = go.AddComponent<TextMeshProUGUI>();
        var text = go.AddComponent<LocalizedText>();
        text.index = "LOADING";
        EngineLoop.Frame(0.02f);
        LocalizedText.SetLanguage((int)LocalizedText.Language.English, false);
        Assert.Equal("Loading", tmp.text);

        LocalizedText.SetLanguage((int)LocalizedText.Language.French, false);

        Assert.Equal("Chargement", tmp.text);
    }
}

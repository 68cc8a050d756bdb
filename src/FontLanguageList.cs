/*
 * Chooses and loads the FontFamily asset for a language from a Resources path, holding one family
 * as current across calls. A repeated language, or a different language that maps to the same
 * path, reuses the current family without reloading. On a real switch, the old family is unloaded
 * by a coroutine hosted on GameManager or Pretitle, since this asset cannot run coroutines itself.
 * GetIgnoredLocalizedFont keeps a separate one-time cache of the default family.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TMPro;
using PelbeLia;

[CreateAssetMenu(menuName = "Game Data/FontLanguageList")]
public class FontLanguageList : ScriptableObject
{
    public string efigsp_ResourcesLocation;
    public string russian_ResourcesLocation;
    public string japanese_ResourcesLocation;
    public string korean_ResourcesLocation;
    public string chineseS_ResourcesLocation;
    public string chineseT_ResourcesLocation;

    /// <summary>
    /// Nullable, so the first request never matches and always loads.
    /// </summary>
    LocalizedText.Language? currentlyLoadedLanguage { get; set; }
    FontFamily currentlyLoadedLanguageFontFamily { get; set; }

    FontFamily efigsp_cached { get; set; }
    bool has_efigsp_beencached { get; set; }
    string previouslyUsedResourceLocation { get; set; }

    string previousFontAssetName { get; set; }

    public FontFamily GetFontFamily(LocalizedText.Language lang)
    {
        // If we're already loaded in this language, return the already loaded result.
        if (lang == currentlyLoadedLanguage)
        {
            return currentlyLoadedLanguageFontFamily;
        }

        string loc;
        // Languages without their own case use the default path.
        switch (lang){
            case LocalizedText.Language.SimplifiedChinese:
                loc = chineseS_ResourcesLocation;
                break;
            case LocalizedText.Language.TraditionalChinese:
                loc = chineseT_ResourcesLocation;
                break;
            case LocalizedText.Language.Korean:
                loc = korean_ResourcesLocation;
                break;
            case LocalizedText.Language.Japanese:
                loc = japanese_ResourcesLocation;
                break;
            case LocalizedText.Language.Russian:
                loc = russian_ResourcesLocation;
                break;
            default:
                loc = efigsp_ResourcesLocation;
                break;
        }

        // An empty per-language path also falls back to the default path.
        if (string.IsNullOrEmpty(loc))
        {
            loc = efigsp_ResourcesLocation;
        }

        // Set the last loaded resource for cleanup.
        if (!string.IsNullOrEmpty(previouslyUsedResourceLocation) && previouslyUsedResourceLocation.Equals(loc, System.StringComparison.OrdinalIgnoreCase))
        {
            // Same path as the last load, compared ignoring case: only the language is recorded
            // and the held family is returned.
            currentlyLoadedLanguage = lang;
            previouslyUsedResourceLocation = loc;
            return currentlyLoadedLanguageFontFamily;
        }
        else
        {
            // Recorded before loading, so a later request for this path reuses whatever this load
            // produced.
            previouslyUsedResourceLocation = loc;
        }

        // Load the FontFamily 
        var newFontFamily = Resources.Load<FontFamily>(loc);

        // Clean up the last loaded resource.
        if (currentlyLoadedLanguageFontFamily != null)
        {
            // Uses whichever scene singleton exists to host the unload. If neither exists, an
            // error is logged and the old family stays loaded.
            if (GameManager.instance)
            {
                // Passes the new font's name, or null if the load failed, so the unload can
                // compare font names.
                GameManager.instance.StartCoroutine(DelayedUnloadResources(currentlyLoadedLanguageFontFamily, newFontFamily?.font?.name));
            }
            else if (Pretitle.instance)
            {
                Pretitle.instance.StartCoroutine(DelayedUnloadResources(currentlyLoadedLanguageFontFamily, newFontFamily?.font?.name));
            }
            else
            {
                Teltavex.LogError("Alex is a big idiot");
            }
        }

        currentlyLoadedLanguageFontFamily = newFontFamily;
        currentlyLoadedLanguage = lang; 

        // A null load is logged and still returned and held as current.
        if (currentlyLoadedLanguageFontFamily == null)
        {
            Teltavex.LogError($"[FontLanguageList.GetFontFamily] The resource loaded at {loc} was null! Is there a FontFamily under a Resources folder with this relative path?", this);
        }
        else
        {
            previousFontAssetName = currentlyLoadedLanguageFontFamily.font.name;
        }
        return currentlyLoadedLanguageFontFamily;
    }

    /// <summary>
    /// The flag marks the load as done even if it returned null, so the load is not retried.
    /// </summary>
    public FontFamily GetIgnoredLocalizedFont()
    {
        if (!has_efigsp_beencached)
        {
            efigsp_cached = Resources.Load<FontFamily>(efigsp_ResourcesLocation);
            has_efigsp_beencached = true;
        }

        return efigsp_cached;
    }

    IEnumerator DelayedUnloadResources(FontFamily toUnload, string newFontFamilyName)
    {
        // Waits one frame and then until the end of the next frame, so the unload happens after
        // that frame has rendered.
        yield return null;
        yield return new WaitForEndOfFrame();

        // Skipped outside play mode.
        if (Application.isPlaying)
        {
            if (toUnload != null)
            {
                if (!string.IsNullOrEmpty(previousFontAssetName) && !string.IsNullOrEmpty(newFontFamilyName) && !previousFontAssetName.Equals(newFontFamilyName))
                {
                    Resources.UnloadAsset(toUnload.font);
                }
                // Null material slots are skipped before the family asset itself is unloaded.
                foreach (Material material in toUnload.fontMaterials)
                {
                    if (material != null)
                    {
                        Resources.UnloadAsset(material);
                    }
                }
                Resources.UnloadAsset(toUnload);
                // Also frees any other assets that nothing references any more.
                Resources.UnloadUnusedAssets();
            }
        }
    }
}

/*
 * Asset that pairs a TextMeshPro font with up to five material variants. The named properties map
 * to slots 0 to 4 through GetMaterial, which uses the font's default material when a slot is
 * empty.
 */
using UnityEngine;
using TMPro;

[CreateAssetMenu(menuName = "Game Data/FontFamily")]
public class FontFamily : ScriptableObject
{
    public TMP_FontAsset font;
    public Material[] fontMaterials;

    public Material GetMaterial(int x)
    {
        // fontMaterials must have at least x+1 entries. An empty or destroyed slot tests false and
        // falls back.
        if (fontMaterials[x])
        {
            return fontMaterials[x];
        }
        else
        {
            return font.material;
        }
    }
    public Material normal
    {
        get { return GetMaterial(0); }
    }
    public Material shadow
    {
        get { return GetMaterial(1); }
    }
    public Material fuzzy
    {
        get { return GetMaterial(2); }
    }
    public Material outline
    {
        get { return GetMaterial(3); }
    }
    public Material custom
    {
        get { return GetMaterial(4); }
    }
}

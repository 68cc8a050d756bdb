// Stand-in for TextMeshPro's assets (TMPro TMP_Asset, TMP_FontAsset, TMP_SpriteAsset): named assets that keep their material.
using UnityEngine;

namespace TMPro
{
    public class TMP_Asset : ScriptableObject
    {
        public Material material;
    }

    public class TMP_FontAsset : TMP_Asset
    {
    }

    public class TMP_SpriteAsset : TMP_Asset
    {
    }
}

#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

public static class EmptySprite
{
    private static Sprite instance;
    public static Sprite Get()
    {
        if (instance == null)
        {
            instance = Resources.Load<Sprite>("procedural_ui_image_default_sprite");
        }
        return instance;
    }

    public static bool IsEmptySprite(Sprite s)
    {
        if (Get() == s ) return true;
        return false;
    }
}

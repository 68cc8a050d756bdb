// Stand-in for the NaughtyAttributes inspector plug-in: the attributes only mark members; nothing draws them here.
using System;
using UnityEngine;

namespace NaughtyAttributes
{
    /// <summary>
    /// Marker attributes only: each constructor ignores its arguments, which NaughtyAttributes
    /// keeps for its editor drawers, and the button mode here lacks the Playmode value that
    /// NaughtyAttributes has.
    /// </summary>
    public enum EButtonEnableMode { Always, Editor }

    /// <summary>
    /// NaughtyAttributes also has an Error box type, which is missing here.
    /// </summary>
    public enum EInfoBoxType { Normal, Warning }

    public enum EConditionOperator { And, Or }

    public abstract class DrawerAttribute : Attribute { }

    public class BoxGroupAttribute : Attribute { public BoxGroupAttribute(string name = "") { } }

    public class FoldoutAttribute : Attribute { public FoldoutAttribute(string name) { } }

    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute { public ButtonAttribute(string text = null, EButtonEnableMode enabledMode = EButtonEnableMode.Always) { } }

    public class ReadOnlyAttribute : Attribute { }

    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition) { }
    }

    public class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition) { }
        public HideIfAttribute(EConditionOperator conditionOperator, params string[] conditions) { }
    }

    public class EnableIfAttribute : Attribute { public EnableIfAttribute(string condition) { } }

    public class DisableIfAttribute : Attribute { public DisableIfAttribute(string condition) { } }

    public class OnValueChangedAttribute : Attribute { public OnValueChangedAttribute(string callbackName) { } }

    public class RequiredAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class ShowNativePropertyAttribute : Attribute { }

    public class InfoBoxAttribute : Attribute { public InfoBoxAttribute(string text, EInfoBoxType type = EInfoBoxType.Normal) { } }

    public class LabelAttribute : Attribute { public LabelAttribute(string label) { } }

    public class ExpandableAttribute : Attribute { }

    public class DropdownAttribute : Attribute { public DropdownAttribute(string valuesName) { } }

    public class ShowAssetPreviewAttribute : Attribute { public ShowAssetPreviewAttribute(int width = 64, int height = 64) { } }

    public class ValidateInputAttribute : Attribute { public ValidateInputAttribute(string callbackName, string message = null) { } }

    public class EnumFlagsAttribute : Attribute { }

    public class MinMaxSliderAttribute : Attribute { public MinMaxSliderAttribute(float minValue, float maxValue) { } }

    public class TagAttribute : Attribute { }

    public class SceneAttribute : Attribute { }

    public class AnimatorParamAttribute : Attribute { public AnimatorParamAttribute(string animatorName, AnimatorControllerParameterType animatorParamType) { } }
}

// Stand-in for TextMeshPro's text components (TMPro TMP_Text, TextMeshProUGUI, TextMeshPro): they keep what is set and count the characters shown.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Text components keep their string and build textInfo from it on demand, not from a generated
    /// mesh as TextMeshPro does. TagStripper drops the rich-text tags it knows, and each remaining
    /// character gets an entry in the current colour.
    /// </summary>
    [Flags]
    public enum FontStyles
    {
        /// <summary>
        /// Only these two styles exist here; TextMeshPro's FontStyles has more, such as Italic.
        /// </summary>
        Normal = 0,
        Bold = 1
    }

    public abstract class TMP_Text : Graphic
    {
        string textValue = "";
        string parsedText;
        TMP_TextInfo info;
        internal int parseCount;

        public virtual string text
        {
            get => textValue;
            set => textValue = value ?? "";
        }

        // A new colour recolours every character, as a rebuilt mesh would.
        public override Color color
        {
            get => base.color;
            set
            {
                base.color = value;
                if (info == null) return;
                Color32 c = value;
                for (int i = 0; i < info.characterInfo.Length; i++) info.characterInfo[i].color = c;
            }
        }

        public float fontSize { get; set; } = 36f;

        public float fontSizeMin { get; set; } = 18f;

        public float fontSizeMax { get; set; } = 72f;

        public FontStyles fontStyle { get; set; }

        public TMP_SpriteAsset spriteAsset { get; set; }

        // The characters the text shows: rich-text tags are not characters, a sprite tag is one.
        public TMP_TextInfo textInfo
        {
            get
            {
                if (info == null) info = new TMP_TextInfo();
                // Reparses whenever the text changed since the last read; TextMeshPro fills
                // textInfo only when it generates its mesh, for example after ForceMeshUpdate.
                if (parsedText != textValue) Parse();
                return info;
            }
        }

        void Parse()
        {
            parsedText = textValue;
            List<char> chars = TagStripper.Characters(textValue);
            Color32 c = color;
            info.characterCount = chars.Count;
            info.characterInfo = new TMP_CharacterInfo[chars.Count];
            for (int i = 0; i < chars.Count; i++)
            {
                info.characterInfo[i] = new TMP_CharacterInfo
                {
                    character = chars[i],
                    index = i,
                    isVisible = !char.IsWhiteSpace(chars[i]) && !char.IsControl(chars[i]),
                    color = c
                };
            }
            parseCount++;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public bool isVisible;
        public Color32 color;
    }

    internal static class TagStripper
    {
        static readonly HashSet<string> tags = new HashSet<string>
        {
            "align", "allcaps", "alpha", "b", "br", "color", "cspace", "font", "font-weight", "gradient", "i", "indent",
            "line-height", "line-indent", "link", "lowercase", "margin", "margin-left", "margin-right", "mark", "mspace",
            "nobr", "noparse", "page", "pos", "rotate", "s", "size", "smallcaps", "space", "sprite", "strikethrough",
            "style", "sub", "sup", "u", "uppercase", "voffset", "width"
        };

        internal static List<char> Characters(string s)
        {
            List<char> result = new List<char>(s.Length);
            bool noparse = false;
            int i = 0;
            while (i < s.Length)
            {
                char ch = s[i];
                if (ch == '<')
                {
                    int end = s.IndexOf('>', i + 1);
                    if (end > i)
                    {
                        string name = TagName(s.Substring(i + 1, end - i - 1), out bool closing);
                        if (noparse)
                        {
                            if (closing && name == "noparse")
                            {
                                noparse = false;
                                i = end + 1;
                                continue;
                            }
                        }
                        else if (name.StartsWith("#") || tags.Contains(name))
                        {
                            if (name == "noparse" && !closing) noparse = true;
                            else if (name == "sprite" && !closing) result.Add('\u25A1');
                            else if (name == "br") result.Add('\n');
                            i = end + 1;
                            continue;
                        }
                    }
                }
                result.Add(ch);
                i++;
            }
            return result;
        }

        static string TagName(string tag, out bool closing)
        {
            closing = tag.StartsWith("/");
            if (closing) tag = tag.Substring(1);
            int cut = tag.IndexOfAny(new[] { '=', ' ' });
            if (cut >= 0) tag = tag.Substring(0, cut);
            return tag.Trim().ToLowerInvariant();
        }
    }
}

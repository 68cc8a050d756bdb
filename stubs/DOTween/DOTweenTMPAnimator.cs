// Stand-in for DOTween's DOTweenTMPAnimator (DG.Tweening): keeps per-character colour, offset, scale and vertex shifts of a TMP text.
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenTMPAnimator
    {
        struct CharState
        {
            public Vector3 offset;
            public Vector3 scale;
            public Vector3 topLeft, topRight, bottomLeft, bottomRight;
        }

        readonly TMP_Text target;
        CharState[] chars = new CharState[0];
        int seenParse = -1;

        public DOTweenTMPAnimator(TMP_Text target)
        {
            this.target = target;
        }

        public TMP_TextInfo textInfo => target != null ? target.textInfo : null;

        // The per-character values start over whenever the text is parsed again.
        bool Valid(int charIndex)
        {
            TMP_TextInfo info = textInfo;
            if (info == null) return false;
            if (seenParse != target.parseCount)
            {
                seenParse = target.parseCount;
                chars = new CharState[info.characterCount];
                for (int i = 0; i < chars.Length; i++) chars[i].scale = Vector3.one;
            }
            return charIndex >= 0 && charIndex < info.characterCount;
        }

        public void SetCharColor(int charIndex, Color32 color)
        {
            if (!Valid(charIndex)) return;
            // Only the colour in the character info is changed here, and the mesh is not
            // refreshed, whereas DOTween's animator writes the character's vertex colours and
            // updates the text mesh.
            target.textInfo.characterInfo[charIndex].color = color;
        }

        /// <summary>
        /// Offsets, scales and vertex shifts are only stored in chars and never applied to the text
        /// here, whereas DOTween's animator moves the character's vertices and refreshes the mesh.
        /// </summary>
        public void SetCharOffset(int charIndex, Vector3 offset)
        {
            if (!Valid(charIndex)) return;
            chars[charIndex].offset = offset;
        }

        public void SetCharScale(int charIndex, Vector3 scale)
        {
            if (!Valid(charIndex)) return;
            chars[charIndex].scale = scale;
        }

        public void ShiftCharVertices(int charIndex, Vector3 topLeftShift, Vector3 topRightShift, Vector3 bottomLeftShift, Vector3 bottomRightShift)
        {
            if (!Valid(charIndex)) return;
            chars[charIndex].topLeft += topLeftShift;
            chars[charIndex].topRight += topRightShift;
            chars[charIndex].bottomLeft += bottomLeftShift;
            chars[charIndex].bottomRight += bottomRightShift;
        }

        public void ResetVerticesShift(int charIndex)
        {
            if (!Valid(charIndex)) return;
            chars[charIndex].topLeft = Vector3.zero;
            chars[charIndex].topRight = Vector3.zero;
            chars[charIndex].bottomLeft = Vector3.zero;
            chars[charIndex].bottomRight = Vector3.zero;
        }
    }
}

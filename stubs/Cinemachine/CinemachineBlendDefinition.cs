// Stand-in for Cinemachine 2's CinemachineBlendDefinition: a blend style and duration, with the style's weight curve.
using System;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct CinemachineBlendDefinition
    {
        public enum Style { Cut, EaseInOut, EaseIn, EaseOut, HardIn, HardOut, Linear }

        public Style m_Style;
        public float m_Time;

        public CinemachineBlendDefinition(Style style, float time)
        {
            m_Style = style;
            m_Time = time;
        }

        internal float BlendTime => m_Style == Style.Cut ? 0f : m_Time;

        /// The blend weight of the incoming camera at t (0..1) of the blend.
        internal float Evaluate(float t)
        {
            t = Mathf.Clamp01(t);
            switch (m_Style)
            {
                case Style.Cut: return 1f;
                case Style.EaseInOut: return t * t * (3f - 2f * t);
                case Style.EaseIn: return t * t;
                case Style.EaseOut: return 1f - (1f - t) * (1f - t);
                case Style.HardIn: return t * t * t;
                case Style.HardOut: return 1f - (1f - t) * (1f - t) * (1f - t);
                default: return t;
            }
        }
    }
}

// Stand-in for Cinemachine 2's AxisState (its input-provider interface) and SaveDuringPlayAttribute.
using System;

namespace Cinemachine
{
    public struct AxisState
    {
        public interface IInputAxisProvider
        {
            float GetAxisValue(int axis);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SaveDuringPlayAttribute : Attribute
    {
    }
}

// Stand-in for FMOD's core types (FMOD.RESULT, StringWrapper, VECTOR, ATTRIBUTES_3D): no native library here.
using System;
using System.Runtime.InteropServices;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct StringWrapper
    {
        IntPtr nativeUtf8Ptr;

        public static implicit operator string(StringWrapper wrapper) =>
            wrapper.nativeUtf8Ptr == IntPtr.Zero ? "" : Marshal.PtrToStringUTF8(wrapper.nativeUtf8Ptr);

        public override string ToString() => this;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ATTRIBUTES_3D
    {
        /// <summary>
        /// FMOD's struct also carries velocity, forward and up vectors; only position exists here.
        /// </summary>
        public VECTOR position;
    }
}

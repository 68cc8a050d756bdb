// Stand-in for Unity's Unity.Collections (NativeArray, Allocator, NativeArrayOptions, ReadOnly): a managed array underneath.
using System;

namespace Unity.Collections
{
    /// <summary>
    /// Buffers are managed arrays, and the allocator and options are ignored. Dispose nulls only
    /// this copy, so other struct copies keep working, unlike Unity.
    /// </summary>
    public enum Allocator
    {
        Persistent = 4
    }

    public enum NativeArrayOptions
    {
        ClearMemory = 1
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        T[] m_Buffer;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
            m_Buffer = new T[length];
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            if (array == null) throw new ArgumentNullException(nameof(array));
            m_Buffer = (T[])array.Clone();
        }

        public int Length => m_Buffer == null ? 0 : m_Buffer.Length;

        public T this[int index]
        {
            get
            {
                if (m_Buffer == null) throw new ObjectDisposedException("NativeArray");
                return m_Buffer[index];
            }
            set
            {
                if (m_Buffer == null) throw new ObjectDisposedException("NativeArray");
                m_Buffer[index] = value;
            }
        }

        public void Dispose()
        {
            m_Buffer = null;
        }
    }
}

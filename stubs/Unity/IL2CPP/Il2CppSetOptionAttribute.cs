// Stand-in for Unity.IL2CPP.CompilerServices (Il2CppSetOptionAttribute, Option): code-generation hints with no effect under .NET.
using System;

namespace Unity.IL2CPP.CompilerServices
{
    /// <summary>
    /// Only NullChecks exists here; the attribute just stores its arguments.
    /// </summary>
    public enum Option
    {
        NullChecks = 1
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class Il2CppSetOptionAttribute : Attribute
    {
        public Il2CppSetOptionAttribute(Option option, object value)
        {
            Option = option;
            Value = value;
        }

        public Option Option { get; }

        public object Value { get; }
    }
}

// Stand-in for Unity's Unity.Profiling.ProfilerMarker: named scopes that measure nothing, no profiler here.
using System;

namespace Unity.Profiling
{
    public struct ProfilerMarker
    {
        readonly string m_Name;

        public ProfilerMarker(string name)
        {
            m_Name = name;
        }

        public AutoScope Auto()
        {
            return new AutoScope();
        }

        public struct AutoScope : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}

// Stand-in for Unity's Unity.Jobs.LowLevel.Unsafe.JobsUtility: the job worker count, kept as a value.
using System;
using System.Runtime.CompilerServices;

namespace Unity.Jobs.LowLevel.Unsafe
{
    /// <summary>
    /// Setting JobWorkerCount only stores the value, raised to zero if negative; no worker threads
    /// exist.
    /// </summary>
    public static class JobsUtility
    {
        static readonly int s_DefaultWorkerCount = Math.Max(1, Environment.ProcessorCount - 1);
        static int s_WorkerCount = s_DefaultWorkerCount;

        [ModuleInitializer]
        internal static void Init()
        {
            UnityEngine.EngineLoop.onReset += ResetJobWorkerCount;
        }

        public static int JobWorkerCount
        {
            get => s_WorkerCount;
            set => s_WorkerCount = Math.Max(0, value);
        }

        public static void ResetJobWorkerCount()
        {
            s_WorkerCount = s_DefaultWorkerCount;
        }
    }
}

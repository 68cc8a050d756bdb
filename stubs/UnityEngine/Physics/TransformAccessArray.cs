// Stand-in for Unity's UnityEngine.Jobs (TransformAccessArray, TransformAccess, IJobParallelForTransform): jobs run at once, in order.
using System;
using Unity.Jobs;

namespace UnityEngine.Jobs
{
    public struct TransformAccess
    {
        readonly Transform m_Transform;

        internal TransformAccess(Transform transform)
        {
            m_Transform = transform;
        }

        public Vector3 position => m_Transform.position;
    }

    public struct TransformAccessArray : IDisposable
    {
        Transform[] m_Transforms;

        public TransformAccessArray(Transform[] transforms)
        {
            m_Transforms = (Transform[])transforms.Clone();
        }

        internal int length => m_Transforms == null ? 0 : m_Transforms.Length;

        internal Transform this[int index] => m_Transforms[index];

        public void Dispose()
        {
            m_Transforms = null;
        }
    }

    public interface IJobParallelForTransform
    {
        void Execute(int index, TransformAccess transform);
    }

    public static class IJobParallelForTransformExtensions
    {
        /// <summary>
        /// Executes each index in order on the calling thread and returns a default handle, whereas
        /// Unity runs the job on worker threads.
        /// </summary>
        public static JobHandle Schedule<T>(this T jobData, TransformAccessArray transforms, JobHandle dependsOn = default)
            where T : struct, IJobParallelForTransform
        {
            dependsOn.Complete();
            int count = transforms.length;
            for (int i = 0; i < count; i++)
            {
                Transform t = transforms[i];
                if (t == null) continue;
                jobData.Execute(i, new TransformAccess(t));
            }
            return default;
        }
    }
}

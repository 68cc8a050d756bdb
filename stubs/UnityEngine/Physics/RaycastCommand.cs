// Stand-in for Unity's UnityEngine.RaycastCommand: a batch of raycasts, run at once when scheduled.
using Unity.Collections;
using Unity.Jobs;

namespace UnityEngine
{
    public struct RaycastCommand
    {
        internal Vector3 from;
        internal Vector3 direction;
        internal float distance;
        internal int layerMask;
        internal int maxHits;

        public RaycastCommand(Vector3 from, Vector3 direction, float distance, int layerMask, int maxHits)
        {
            this.from = from;
            this.direction = direction;
            this.distance = distance;
            this.layerMask = layerMask;
            this.maxHits = maxHits;
        }

        /// <summary>
        /// Runs every raycast on the calling thread before returning a default handle, unlike
        /// Unity, which schedules a job that runs later.
        /// </summary>
        public static JobHandle ScheduleBatch(NativeArray<RaycastCommand> commands, NativeArray<RaycastHit> results, int minCommandsPerJob, JobHandle dependsOn = default)
        {
            dependsOn.Complete();
            for (int i = 0; i < commands.Length; i++)
            {
                RaycastCommand command = commands[i];
                int hitsPerCommand = System.Math.Max(1, command.maxHits);
                int first = i * hitsPerCommand;
                if (first >= results.Length) break;
                PhysicsWorld.RunCommand(command, out RaycastHit hit);
                results[first] = hit;
                for (int k = 1; k < hitsPerCommand && first + k < results.Length; k++)
                    results[first + k] = default;
            }
            return default;
        }
    }
}

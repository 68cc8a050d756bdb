// Stand-in for Unity's Unity.Jobs.JobHandle: jobs here run at once when scheduled, so every handle is complete.
namespace Unity.Jobs
{
    public struct JobHandle
    {
        public bool IsCompleted => true;

        public void Complete()
        {
        }

        public static void ScheduleBatchedJobs()
        {
        }
    }
}

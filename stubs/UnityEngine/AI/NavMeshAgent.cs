// Stand-in for Unity's UnityEngine.AI (NavMeshAgent, NavMeshPathStatus): the agent's settings kept as values; the whole world counts as NavMesh and every destination is reachable; the agent does not move itself.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathInvalid = 2
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 destinationValue;
        bool hasDestination;
        bool stopped;

        public bool isOnNavMesh => isActiveAndEnabled;

        public bool isStopped
        {
            get => stopped;
            set => stopped = value;
        }

        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;

        public Vector3 destination
        {
            get => hasDestination ? destinationValue : transform.position;
            set
            {
                if (!isOnNavMesh)
                {
                    Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                    return;
                }
                destinationValue = value;
                hasDestination = true;
            }
        }
    }
}

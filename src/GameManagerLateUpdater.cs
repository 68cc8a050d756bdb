/*
 * Calls three static late-update passes each frame, in order: entities, procedural leg
 * controllers, then RootMotion solvers, each timed by its own profiler marker.
 */
using UnityEngine;

public class GameManagerLateUpdater : MonoBehaviour
{
    private void LateUpdate()
    {
        // Disposing the Auto() scope ends this profiler sample.
        using (TeltavexUtilities.ProfilerMarkers.EntityProfilers.UpdateAllEntitiesLate.Auto())
        {
            Entity.UpdateAllEntitiesLate();
        }

        using (TeltavexUtilities.ProfilerMarkers.LegControllerProfiler.LateUpdateAllControllers.Auto())
        {
            ProceduralLegController.LateUpdateAllControllers();
        }

        using (TeltavexUtilities.ProfilerMarkers.SolverManagerProfiler.LateUpdateAllSolvers.Auto())
        {
            RootMotion.SolverManager.LateUpdateAllSolvers();
        }
    }
}

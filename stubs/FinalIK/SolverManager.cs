// Stand-in for Final IK's SolverManager as the studio modified it: enabled solvers register in a static list that the game updates in batches.
using System.Collections.Generic;
using UnityEngine;

namespace RootMotion
{
    public abstract class SolverManager : MonoBehaviour
    {
        private static readonly List<SolverManager> s_solvers = new List<SolverManager>();

        static SolverManager()
        {
            EngineLoop.onReset += () => s_solvers.Clear();
        }

        protected virtual void OnEnable()
        {
            if (!s_solvers.Contains(this)) s_solvers.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_solvers.Remove(this);
        }

        public static void UpdateAllSolvers()
        {
            foreach (SolverManager solver in s_solvers.ToArray())
            {
                if (solver != null && solver.isActiveAndEnabled) solver.FixTransforms();
            }
        }

        public static void FixedUpdateAllSolvers()
        {
            foreach (SolverManager solver in s_solvers.ToArray())
            {
                if (solver != null && solver.isActiveAndEnabled) solver.FixTransforms();
            }
        }

        public static void LateUpdateAllSolvers()
        {
            foreach (SolverManager solver in s_solvers.ToArray())
            {
                if (solver != null && solver.isActiveAndEnabled) solver.UpdateSolver();
            }
        }

        /// Puts the bones back to their pose before the last solve, so animation and the solver do not add up.
        protected abstract void FixTransforms();

        protected abstract void UpdateSolver();
    }
}

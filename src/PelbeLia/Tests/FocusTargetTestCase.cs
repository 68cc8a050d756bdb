/*
 * Runs one uncached focus search from a chosen camera and player and compares the result with an
 * expected stub; an empty expectation means no target should be found. Only Succeeded or Failed is
 * ever returned, so the test finishes on its first evaluation.
 */
using PelbeLia.Enemies;
using PelbeLia.Player;
using PelbeLia.TestingShims;

using UnityEngine;

namespace PelbeLia.Tests
{
    public class FocusTargetTestCase : TestBehaviour
    {
        public override string failureMessage { get; protected set; }

        [SerializeField] private Camera testCamera;
        [SerializeField] private Transform player;
        [SerializeField] private FocusTargetStub expectedTarget;
        [SerializeField] private CameraSettings settings;
        [SerializeField] private LayerMask blockingMask;

        public override EvaluationStatus Evaluate()
        {
            // A fresh detector on each evaluation means no cached target or collider buffer
            // carries over between runs.
            var detector = new FocusTargetDetector<FocusTargetStub>(settings);
            bool foundFocusTarget = detector.TryGetBestFocusTarget(player.position, player.forward, GeometryUtility.CalculateFrustumPlanes(testCamera), testCamera.transform.position, blockingMask, false, out var target);
            if (foundFocusTarget && target == expectedTarget)
            {
                return EvaluationStatus.Succeeded;
            }

            // A search that found nothing yields a null target, which passes when no target was
            // expected.
            if (target == null && expectedTarget == null)
            {
                return EvaluationStatus.Succeeded;
            }

            string expectedName = expectedTarget == null ? "no target" : expectedTarget.name;
            string actualName = target == null ? "no target" : target.name;
            failureMessage = $"[{name}] Expected to detect {expectedName} but detected {actualName} instead.";
            Teltavex.LogError(failureMessage, this);
            return EvaluationStatus.Failed;
        }
    }
}

using UnityEngine;

namespace PelbeLia.TestingShims
{
    /// <summary>
    /// An in-scene test that EvaluateAllTests finds and evaluates once per frame until it reports
    /// Succeeded or Failed.
    /// </summary>
    public abstract class TestBehaviour : MonoBehaviour
    {
        public abstract string failureMessage { get; protected set; }

        public abstract EvaluationStatus Evaluate();
    }
}

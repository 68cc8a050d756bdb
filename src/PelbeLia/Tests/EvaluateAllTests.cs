/*
 * Runs every TestBehaviour in the scene from an inspector button. EvaluateAll starts a coroutine
 * that, once per frame, asks each unfinished test for its status, drops those that succeeded or
 * failed and counts the failures. It stops when no test is left or after maxTestingFrames frames,
 * then logs how many tests were still unfinished and how many failed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TeltavexUtilities;

using NaughtyAttributes;

using UnityEngine;

using PelbeLia.TestingShims;

namespace PelbeLia.Tests
{
    public class EvaluateAllTests : MonoBehaviour
    {
        [SerializeField, Range(1, 1000)] private int maxTestingFrames;

        private bool _isTesting;

        private void OnEnable()
        {
            _isTesting = false;
        }

        private void Update()
        {
        }

        [Button]
        public void EvaluateAll()
        {
            // _isTesting blocks a second concurrent run; the coroutine clears it once it is done.
            if (_isTesting)
            {
                Teltavex.LogWarning("Already testing! Wait for test to complete.");
                return;
            }

            _isTesting = true;
            StartCoroutine(Evaluate());
        }

        private IEnumerator Evaluate()
        {
            var allTests = FindObjectsOfType<TestBehaviour>().ToList();

            int numTestsFailed = 0;
            int numFramesTested = 0;
            // Post-increment allows exactly maxTestingFrames passes, and at least one pass runs
            // even when there are no tests.
            while (_isTesting && numFramesTested++ < maxTestingFrames)
            {
                // Walking backwards keeps the remaining indices valid when RemoveAt drops a
                // finished test.
                for (int i = allTests.Count - 1; i >= 0; i--)
                {
                    var result = allTests[i].Evaluate();
                    if (result is EvaluationStatus.Succeeded or EvaluationStatus.Failed)
                    {
                        if (result == EvaluationStatus.Failed)
                            numTestsFailed++;

                        allTests.RemoveAt(i);
                    }
                }

                _isTesting = allTests.Any();
                yield return null;
            }

            if (_isTesting)
            {
                Teltavex.LogError($"{allTests.Count} tests didn't finish on time.");
                _isTesting = false;
            }

            if (numTestsFailed > 0)
            {
                Teltavex.LogError($"{numTestsFailed} tests failed.");
            }
        }
    }
}

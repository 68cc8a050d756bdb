/*
 * Builds a coroutine that polls a condition every frame and runs an action once the condition
 * holds, or logs an error and stops after the timeout.
 */
using System;
using System.Collections;
using PelbeLia;
using UnityEngine;

namespace TeltavexUtilities
{
    public static class CoroutineFactory
    {
        /// <summary>
        /// Game time follows time scale and pauses; real time since startup does not.
        /// </summary>
        private static float Now(bool useGameTime) => useGameTime ? Time.time : Time.realtimeSinceStartup;
        public static IEnumerator WaitForThenDo(Func<bool> isTrue, Action doThis, float timeout = 5f, bool useGameTime = true)
        {
            var timeStarted = Now(useGameTime);
            while (!isTrue() && Now(useGameTime) - timeStarted <= timeout)
                yield return null;
            // Checked again so that a condition that turns true on the final frame still runs the
            // action.
            if (!isTrue())
            {
                Teltavex.LogError("Coroutine timed out! Something is probably broken.");
                yield break;
            }
            doThis();
        }
    }
}

/*
 * Runs a per-frame callback over a fixed duration inside a Unity coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Utils
{
    public static class CoroutineHelper
    {
        public static IEnumerator TimedLoop(float totalDurationSec, Func<float, bool> action)
        {
            yield return new WaitForEndOfFrame();

            var duration = 0.0f;
            var progress = 0.0f;

            do
            {
                // Progress is elapsed time over total, capped at 1, so 0.5 s of 2 s gives 0.25.
                // The loop ends after the call that receives 1, or earlier when the action returns
                // false.
                progress = Math.Min(duration / totalDurationSec, 1.0f);
                if (!action(progress))
                    break;

                duration += Time.deltaTime;
                yield return null;
            }
            while (progress < 1.0f);
        }
    }
}

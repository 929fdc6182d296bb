// Stand-in for More Effective Coroutines (MEC.Timing): a scheduler of IEnumerator<float> coroutines,
// stepped once per frame by the engine after Update.
// A yielded value is the Time.time to resume at (WaitForSeconds returns Time.time + seconds;
// 0 or any past time resumes next frame); NaN (from WaitUntilDone) waits for another coroutine.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    public struct CoroutineHandle
    {
        internal readonly int id;

        internal CoroutineHandle(int id)
        {
            this.id = id;
        }
    }

    public class Timing : MonoBehaviour
    {
        private class Routine
        {
            public int id;
            public IEnumerator<float> body;
            public float resumeAt;
            public int waitFor; // id of the coroutine waited for, 0 when none
        }

        private static readonly List<Routine> routines = new List<Routine>();
        private static int nextId = 1;
        private static int pendingWait;

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            var routine = new Routine { id = nextId++, body = coroutine };
            // Runs at once up to its first yield.
            if (Advance(routine))
            {
                routines.Add(routine);
            }
            return new CoroutineHandle(routine.id);
        }

        public static float WaitForSeconds(float waitTime)
        {
            return Time.time + waitTime;
        }

        public static float WaitUntilDone(CoroutineHandle otherCoroutine)
        {
            pendingWait = otherCoroutine.id;
            return float.NaN;
        }

        // One frame: coroutines started during this step are stepped from the next frame.
        internal static void Step()
        {
            foreach (var routine in routines.ToArray())
            {
                if (routine.waitFor != 0)
                {
                    if (IsRunning(routine.waitFor))
                    {
                        continue;
                    }
                    routine.waitFor = 0;
                }
                else if (routine.resumeAt > Time.time)
                {
                    continue;
                }
                Advance(routine);
            }
        }

        internal static void ResetAll()
        {
            routines.Clear();
            pendingWait = 0;
        }

        private static bool IsRunning(int id)
        {
            return routines.Exists(routine => routine.id == id);
        }

        // Runs one part; false when the coroutine has finished (or threw: it is dropped and the
        // exception goes on).
        private static bool Advance(Routine routine)
        {
            bool more = false;
            try
            {
                pendingWait = 0;
                more = routine.body.MoveNext();
            }
            finally
            {
                if (!more)
                {
                    routines.Remove(routine);
                }
            }
            if (more)
            {
                routine.resumeAt = routine.body.Current;
                routine.waitFor = float.IsNaN(routine.resumeAt) ? pendingWait : 0;
            }
            return more;
        }
    }
}

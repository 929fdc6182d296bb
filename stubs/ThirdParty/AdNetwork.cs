// Stand-in for the ad network's rewarded video (AdNetwork.RewardedAd): the ad plays and reports on
// the next frame whether it was watched.
using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace AdNetwork
{
    public static class RewardedAd
    {
        // What the next ads report (tests may set false).
        public static bool WatchResultForTest = true;

        public static void Show(Action<bool> onClosed)
        {
            Engine.Print("[ad] rewarded");
            Timing.RunCoroutine(_Close(onClosed, WatchResultForTest));
        }

        private static IEnumerator<float> _Close(Action<bool> onClosed, bool watched)
        {
            yield return 0;
            onClosed(watched);
        }
    }
}

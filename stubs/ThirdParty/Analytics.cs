// Stand-in for the analytics SDK (Analytics.AnalyticsEvent): events are printed, not sent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
    public static class AnalyticsEvent
    {
        // Prints "[analytics] name key=value" (just the name when there is no key).
        public static void Send(string name, string key = null, object value = null)
        {
            Engine.Print(key == null ? "[analytics] " + name : "[analytics] " + name + " " + key + "=" + value);
        }
    }
}

// Stand-in for the analytics SDK (Analytics.AnalyticsEvent): events are printed, not sent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
    public static class AnalyticsEvent
    {
        // Prints "[analytics] name key=value".
        public static void Send(string name, string key, object value)
        {
            Engine.Print("[analytics] " + name + " " + key + "=" + value);
        }
    }
}

// Stand-in for the Unity engine's small parts (UnityEngine: Time, Screen, Application, Debug, CanvasGroup,
// attributes, JsonUtility, NetworkReachability, RuntimePlatform), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280 here; Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
    }

    public static class Application
    {
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static void OpenURL(string url)
        {
            // Only printed here; Unity asks the system to open the URL.
            Engine.Print("[url] " + url);
        }

        internal static void ResetSettings()
        {
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            platform = RuntimePlatform.Android;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Print("[log] " + message);
        }
    }

    // Unity: CanvasGroup : Behaviour.
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    // System.Text.Json with fields, names case-sensitive.
    public static class JsonUtility
    {
        /// <summary>
        /// Reads public fields and properties only; Unity's JsonUtility also fills private
        /// SerializeField fields and ignores properties.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    // Imported by the game but unused; a namespace needs a type to exist.
    internal static class __NamespaceAnchor
    {
    }
}

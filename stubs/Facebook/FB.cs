// Stands in for the Facebook SDK (sign-in and app analytics): Init succeeds at once; app events are
// logged and kept.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static readonly List<string> LoggedEvents = new List<string>();

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Calls onInitComplete before returning and never calls onHideUnity, while the Facebook
        /// SDK initializes asynchronously.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            Debug.Log("FB: initialized");
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            Record("ActivateApp");
        }

        /// <summary>
        /// valueToSum and parameters are dropped.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null,
            Dictionary<string, object> parameters = null)
        {
            Record(logEvent);
        }

        private static void Record(string name)
        {
            LoggedEvents.Add(name);
            Debug.Log("FB: " + name);
        }

        [RuntimeInitializeOnLoadMethod]
        private static void ResetState()
        {
            IsInitialized = false;
            LoggedEvents.Clear();
        }
    }
}

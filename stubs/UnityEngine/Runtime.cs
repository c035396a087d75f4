// Stands in for the Unity engine: time, input, screen, application, logging, yield instructions, scene loading,
// web requests, JSON, resources and the social platform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        internal static double _time, _realtime;

        public static float deltaTime { get; internal set; }

        public static float time => (float)_time;

        public static float timeScale { get; set; } = 1f;

        public static float realtimeSinceStartup => (float)_realtime;

        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        internal static bool _held, _down, _up;
        internal static Vector3 _mousePosition;
        internal static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition => _mousePosition;

        /// <summary>
        /// Only button 0 is ever reported, from the flags held in this class, whereas Unity also
        /// reports the other mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && _held;

        public static bool GetMouseButtonDown(int button) => button == 0 && _down;

        public static bool GetMouseButtonUp(int button) => button == 0 && _up;

        public static bool GetKeyDown(KeyCode key) => _keys.Contains(key);
    }

    public static class Screen
    {
        public static int width => EngineHost._width;

        public static int height => EngineHost._height;
    }

    public enum RuntimePlatform
    {
        Android = 11
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        public static string identifier => EngineHost.Identifier;

        public static string persistentDataPath => EngineHost.PersistentDataPath;

        public static bool isShowingSplashScreen => EngineHost.ShowingSplashScreen;

        /// <summary>
        /// This always gives Android, whatever machine the code runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        /// <summary>
        /// Nothing is opened: the URL is only logged and recorded, whereas Unity hands it to the
        /// system.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
            EngineHost.OpenedUrls.Add(url);
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild => true;

        public static void Log(object message)
        {
            var line = message?.ToString() ?? "Null";
            lock (EngineHost.Log)
            {
                EngineHost.Log.Add(line);
            }
            if (EngineHost.Echo)
            {
                Console.WriteLine(line);
            }
        }

        /// <summary>
        /// Warnings and errors go into the same log as plain messages, and no level is kept to tell
        /// them apart, unlike Unity.
        /// </summary>
        public static void LogWarning(object message) => Log(message);

        public static void LogError(object message) => Log(message);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float _seconds;

        public WaitForSeconds(float seconds) => _seconds = seconds;
    }

    public sealed class WaitUntil
    {
        internal Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate) => _predicate = predicate;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal string _name;
        internal bool _done;
        internal object _wait;
        internal int _frame;
        internal double _until;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string _scene;
        internal int _frame;

        public float progress { get; internal set; }

        public bool isDone { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;
    }

    public class WWW
    {
        /// <summary>
        /// The answer is fetched at once and the headers are ignored, whereas Unity's WWW works in
        /// the background; here isDone is false only when no answer comes back.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var answer = EngineHost.WebServer?.Invoke(url, postData);
            isDone = answer != null;
            text = answer ?? string.Empty;
        }

        public bool isDone { get; }

        public string text { get; }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, _options);
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => EngineHost._resources.TryGetValue(path, out var asset) ? asset as T : null;
    }

    public static class Social
    {
        private static readonly ILocalUser _nobody = new Nobody();

        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser => Active?.localUser ?? _nobody;

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (Active == null)
            {
                callback?.Invoke(false);
            }
            else
            {
                Active.ReportScore(score, board, callback);
            }
        }

        public static void ShowLeaderboardUI() => Active?.ShowLeaderboardUI();

        private sealed class Nobody : ILocalUser
        {
            public bool authenticated => false;

            public string userName => string.Empty;

            public void Authenticate(Action<bool, string> callback) => callback?.Invoke(false, "No social platform is active");
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        string userName { get; }

        void Authenticate(Action<bool, string> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportScore(long score, string board, Action<bool> callback);

        void ShowLeaderboardUI();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!EngineHost._scenes.ContainsKey(sceneName))
            {
                Debug.Log("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation { _scene = sceneName, _frame = Time.frameCount };
            EngineHost._operations.Add(op);
            return op;
        }
    }
}

namespace UnityEngine.Advertisements
{
    internal static class Advertisement
    {
    }
}

using UnityEngine;

/// <summary>
/// One live instance per type, found in the scene or made on a new GameObject and kept across
/// scenes. Instance is null while the application quits, so teardown code must check it.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (Singleton.applicationIsQuitting)
            {
                return null;
            }
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    GameObject singleton = new GameObject("(singleton) " + typeof(T).Name);
                    _instance = singleton.AddComponent<T>();
                    DontDestroyOnLoad(singleton);
                }
            }
            return _instance;
        }
    }

    protected virtual void OnApplicationQuit()
    {
        Singleton.applicationIsQuitting = true;
    }
}

/// <summary>
/// The quitting flag shared by every Singleton type; cleared when the runtime starts.
/// </summary>
public static class Singleton
{
    public static bool applicationIsQuitting;

    [RuntimeInitializeOnLoadMethod]
    static void ResetQuitting()
    {
        applicationIsQuitting = false;
    }
}

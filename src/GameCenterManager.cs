/*
 * Provides leaderboard sign-in and score reporting through Unity's Social API, backed by Google
 * Play Games. InitPlatform decides whether the service counts as usable and activates the Play
 * Games platform. Authenticate then signs the local user in, or fails at once when InitPlatform
 * never marked the service usable. ReportScore maps a leaderboard name to its Android ID before
 * posting. The component registers itself on the shared Toolbox in Awake and survives scene loads,
 * so other objects reach it there.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCenterManager : MonoBehaviour
{
    [System.Serializable]
    public class Leaderboard
    {
        /// <summary>
        /// Lookup key that ReportScore matches against the leaderboardName argument.
        /// </summary>
        public string name;
        public string iosID;
        public string androidID;
    }

    [SerializeField]
    Leaderboard[] _leaderboards;

    /// <summary>
    /// Starts false and is set only by InitPlatform, so Authenticate fails until InitPlatform has
    /// run.
    /// </summary>
    bool _serviceAvailable = false;

    public bool IsAuthenticated
    {
        get { return Social.localUser.authenticated; }
    }

    public string Username
    {
        get { return IsAuthenticated ? Social.localUser.userName : null; }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Singleton<Toolbox>.Instance.gameCenterManager = this;
    }

    /// <summary>
    /// Call this method to prepare the GameCenter service. 
    /// Required for any GameCenter method call.
    /// </summary>
    public void InitPlatform()
    {
        MyDebug.Log("GCM: Init platform");

        // Both branches below set _serviceAvailable to true, except the path that returns early.
        bool serviceAvailable = IsPlayServicesAvailable();

        if (!serviceAvailable)
        {
            MyDebug.Log("GCM: Play service is NOT available");
            // Play services are unsupported here. The first such run stores "PlayServiceChecked"
            // and still continues to activation. A later run that finds the key returns early and
            // leaves the platform inactive.
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("PlayServiceChecked"))
            {
                _serviceAvailable = false;
                return;
            }
            else
            {
                SecPlayerPrefs.SecurePlayerPrefs.SetBool("PlayServiceChecked", true);
                SecPlayerPrefs.SecurePlayerPrefs.Save();
                _serviceAvailable = true;
            }
        }
        else
        {
            MyDebug.Log("GCM: Play service is available");
            _serviceAvailable = true;
            // Once services are supported, the stored key is removed, so a later unsupported run
            // counts as a first one again.
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("PlayServiceChecked"))
            {
                SecPlayerPrefs.SecurePlayerPrefs.DeleteKey("PlayServiceChecked");
            }
        }

        // Reached on every path except the early return above.
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        GooglePlayGames.PlayGamesPlatform.Activate();
    }

    public void Authenticate(System.Action<bool,string> OnAuthenticate)
    {
        if (_serviceAvailable)
        {
            // Authenticate user:
            Social.localUser.Authenticate(OnAuthenticate);
        }
        else
        {
            // The callback runs synchronously here, with a fixed message in place of a platform
            // error.
            OnAuthenticate(false, "GCM: No Play service");
        }
    }

    /// <summary>
    /// Report an on-going score to the GameCenter Leaderboard service.
    /// </summary>
    public void ReportScore(string leaderboardName, long score)
    {
        // Does nothing when the user is not signed in, so early scores are dropped rather than
        // queued.
        if (IsAuthenticated)
        {
            string leaderboardId = null;
            // Linear search in which the first entry whose name matches wins. Only its androidID
            // is read. When no name matches or the ID is empty, nothing is reported and nothing is
            // logged.
            for(int i = 0; i < _leaderboards.Length; i++)
            {
                if (_leaderboards[i].name == leaderboardName)
                {
                    leaderboardId = _leaderboards[i].androidID;
                    break;
                }
            }
            if (!string.IsNullOrEmpty(leaderboardId))
            {
                MyDebug.Log("GCM: Reporting to LB with ID: "+ leaderboardId);
                // The result arrives asynchronously and is only logged, never retried.
                Social.ReportScore(score, leaderboardId, success => {
                    if (success)
                    {
                        MyDebug.LogGreen("GCM: Score reported to " + leaderboardName);
                    }
                    else
                    {
                        MyDebug.LogRed("GCM: Score NOT reported to " + leaderboardName);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Displays all available GameCenter leaderboards.
    /// </summary>
    public void ShowLeaderboard()
    {
        if (IsAuthenticated)
        {
            Social.ShowLeaderboardUI();
        }
    }

    public bool IsPlayServicesAvailable()
    {
        // Availability comes entirely from PlatformUtils.Supported.
        return PlatformUtils.Supported;
    }

}

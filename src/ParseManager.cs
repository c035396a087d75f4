using System;
using System.Collections;
using System.Threading.Tasks;
using Parse;
using UnityEngine;

/// <summary>
/// Logs in to Parse anonymously with the device ID, then fetches the remote config. Until the
/// config arrives it is empty, so every StatePersister value falls back to its default.
/// </summary>
public class ParseManager : MonoBehaviour
{
    public ParseConfig config = ParseConfig.CurrentConfig;

    public bool LoggedAsAnon { get; private set; }

    /// <summary>
    /// Nothing in the game logs in through Facebook, so this stays false.
    /// </summary>
    public bool LoggedAsFB { get; private set; }

    private StatePersister _sp;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        _sp = Singleton<Toolbox>.Instance.statePersister;
        // The device ID is made once and kept; it is the anonymous user's name.
        if (string.IsNullOrEmpty(_sp.DeviceID))
        {
            _sp.DeviceID = Guid.NewGuid().ToString();
        }
        StartCoroutine(ConnectCorutine());
    }

    /// <summary>
    /// Retries every ConnectRetryTime seconds until both the login and the config fetch succeed.
    /// </summary>
    private IEnumerator ConnectCorutine()
    {
        while (!LoggedAsAnon)
        {
            Task<ParseUser> logIn = ParseUser.LogInAsync(_sp.DeviceID, Constants.kParseAnonPass);
            yield return new WaitUntil(() => logIn.IsCompleted);

            if (IsUnknownUser(logIn))
            {
                MyDebug.Log("PM: New user, signing up");
                ParseUser user = new ParseUser { Username = _sp.DeviceID, Password = Constants.kParseAnonPass };
                Task signUp = user.SignUpAsync();
                yield return new WaitUntil(() => signUp.IsCompleted);
                LoggedAsAnon = !signUp.IsFaulted;
            }
            else
            {
                LoggedAsAnon = !logIn.IsFaulted;
            }

            if (!LoggedAsAnon)
            {
                MyDebug.Log("PM: Login failed, retrying");
                yield return new WaitForSeconds(_sp.ConnectRetryTime);
            }
        }
        MyDebug.Log("PM: Logged in as anonymous user");

        while (true)
        {
            Task<ParseConfig> fetch = ParseConfig.GetAsync();
            yield return new WaitUntil(() => fetch.IsCompleted);
            if (!fetch.IsFaulted)
            {
                config = fetch.Result;
                MyDebug.Log("PM: Config fetched");
                yield break;
            }
            MyDebug.Log("PM: Config fetch failed, retrying");
            yield return new WaitForSeconds(_sp.ConnectRetryTime);
        }
    }

    private static bool IsUnknownUser(Task task)
    {
        ParseException error = task.IsFaulted ? task.Exception.InnerException as ParseException : null;
        return error != null && error.Code == ParseException.ErrorCode.ObjectNotFound;
    }
}

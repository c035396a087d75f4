/*
 * Starts loading the scene named in sceneToLoad in the background as soon as this object starts,
 * but holds back its activation. A coroutine polls the load, and once it is nearly done, Update
 * lets the scene switch in after the splash screen has finished.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class NextSceneLoader : MonoBehaviour
{
    public string sceneToLoad;
    private AsyncOperation sceneLoading;
    private bool readyForStart;
    public float timeToCheckSplashAndLoad = 0.1f;
    public bool waitForParseProgress = true;


    private void Awake()
    {
        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;
    }

    void Start()
    {
        sceneLoading = SceneManager.LoadSceneAsync(sceneToLoad);
        sceneLoading.allowSceneActivation = false;

        StartCoroutine(LoadSceneWaiter());
    }

    void Update()
    {
        if (readyForStart && !Application.isShowingSplashScreen)
        {
            sceneLoading.allowSceneActivation = true;
        }
    }

    IEnumerator LoadSceneWaiter()
    {
        // While activation is held off, Unity stops load progress at 0.9, so reaching it means the
        // load is done.
        while (sceneLoading.progress<0.9f)
        {
            yield return new WaitForSeconds(timeToCheckSplashAndLoad);
        }
        readyForStart = true;
    }
}

/*
 * Draws a persistent top-left label with the smoothed frame time in milliseconds and the matching
 * fps, and keeps it across scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FPSCounter : MonoBehaviour
{
    float deltaTime = 0.0f;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        // Exponential moving average: each frame moves the value 10% of the way toward the latest
        // frame time.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}

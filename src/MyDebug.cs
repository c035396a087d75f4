/*
 * Sends log messages to Unity's console only in development builds. All five colour-named variants
 * forward to Log unchanged, so they print the same plain text.
 */
using UnityEngine;

public static class MyDebug
{
    public static void Log(string logString)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log(logString);
        }
    }

    public static void LogRed(string logString)
    {
        Log(logString);
    }
    public static void LogBlue(string logString)
    {
        Log(logString);
    }
    public static void LogGreen(string logString)
    {
        Log(logString);
    }
    public static void LogWhite(string logString)
    {
        Log(logString);
    }
    public static void LogGray(string logString)
    {
        Log(logString);
    }
}

// Stand-in for the Bugly crash reporting SDK: only the members the game calls.
// Nothing is sent anywhere; once the exception handler is on, an unhandled exception is handed
// to the registered log callback, as the SDK does before it reports.
using System;
using UnityEngine;

public enum LogSeverity { LogError }

public static class BuglyAgent
{
    public delegate void LogCallbackDelegate(string condition, string stackTrace, LogType type);

    private static LogCallbackDelegate logCallback;
    private static bool handlerOn;

    public static void ConfigDebugMode(bool enable) { }

    public static void ConfigDefault(string channel, string version, string user, long delay) { }

    public static void ConfigAutoReportLogLevel(LogSeverity level) { }

    public static void ConfigAutoQuitApplication(bool autoQuit) { }

    public static void RegisterLogCallback(LogCallbackDelegate handler)
    {
        logCallback = handler;
    }

    public static void InitWithAppId(string appId) { }

    public static void EnableExceptionHandler()
    {
        if (handlerOn) return;
        handlerOn = true;
        AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
        {
            Exception ex = e.ExceptionObject as Exception;
            if (logCallback != null && ex != null)
                logCallback(ex.GetType().Name + ": " + ex.Message, ex.StackTrace ?? "", LogType.Exception);
        };
    }
}

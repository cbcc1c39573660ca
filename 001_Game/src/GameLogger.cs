/*
 * Adapts script logging: plain messages are dropped, errors go to Unity's log, and warnings go to
 * XDebug.
 */
using UnityEngine;

internal class GameLogger : ScriptTypes.ILogger
{
    public void Log(string message)
    {
    }
    public void Log_Error(string message)
    {
        Debug.LogError(message);
    }

    public void Log_Warn(string message)
    {
        XDebug.LogWarning(message);
    }
}

/*
 * Abstract base whose subclasses handle each log message with its condition, stack trace and
 * LogType.
 */
using UnityEngine;
using Game;

public abstract class BuglyCallback
{
    public abstract void OnApplicationLogCallbackHandler(string condition, string stackTrace, LogType type);
};

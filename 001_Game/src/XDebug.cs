/*
 * Logs to the Unity console while bEnabel is true; Log also copies the text to DlgLog.
 */
using UnityEngine;
using Game.UI;

public class XDebug
{
	public static bool bEnabel = true;
	
	public static void Log(object message)
	{
		if (bEnabel)
		{
			Debug.Log(message);
			DlgLog.singleton.AddInfo( message != null ? message.ToString() : "Null" );
		}
	}
	
	public static void LogWarning(object message)
	{
		if (bEnabel)
			Debug.LogWarning(message);
	}
}

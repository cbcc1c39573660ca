/*
 * Sets Unity's global time scale, which scales game time: 1 runs at normal speed and 0 pauses.
 */
using UnityEngine;

namespace Game.Common
{
public class TimeSystem
{
	public static void SetTime(float fTime)
	{
		Time.timeScale = fTime;
	}
	
	public static void NormalTime()
	{
		Time.timeScale = 1.0f;
	}
	
	public static void StopTime()
	{
		Time.timeScale = 0.0f;
	}
}
}

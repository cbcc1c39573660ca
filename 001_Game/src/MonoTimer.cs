/*
 * Counts a time-out down as a coroutine, passing the whole seconds left to onTiming once per
 * frame. StopTimer clears the shared flag, which ends the loop early and logs the elapsed time;
 * otherwise onTimeOut runs.
 */
using UnityEngine;
using System.Collections;
using System;

[RequireComponent(typeof(AudioSource))]
public class MonoTimer
{
    private float initVal;
    bool waitForTimeOut = false;
    int stopCount = 0;

    public IEnumerator RunTimer(float timeOut, Action onTimeOut, Action<int> onTiming)
    {
        initVal = timeOut;
        int ll_remvTime = Mathf.CeilToInt(timeOut);
        waitForTimeOut = true;
        int ll_stopCount = stopCount;

        while (timeOut > 0f)
        {
            if (!waitForTimeOut || ll_stopCount != stopCount)
            {
                UnityEngine.Debug.Log("time out stop: " + (initVal - timeOut));
                yield break;
            }

            if (onTiming != null)
            {
                onTiming(ll_remvTime);
            }

            yield return null;

            timeOut -= Time.deltaTime;
            // Rounds up: with 2.3 seconds left, (int)2.3 + 1 reports 3.
            ll_remvTime = (int)(timeOut) + 1;
        }

        onTimeOut();
    }

    public void StopTimer()
    {
        waitForTimeOut = false;
        stopCount++;
    }
}

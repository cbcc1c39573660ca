/*
 * Holds one timer's ID, its script target or delegate, its duration and its unscaled start time,
 * for CustomTimerMgr.
 */
using System;

namespace Game.Logic
{
    public class CustomTimer
    {
        public int nID = -1;
        public string ExeClass = string.Empty;
        public string ExeFunction = string.Empty;
        public Action Callback = null;
        public float time = 0;
        public float fRealTime = 0;
    }
}

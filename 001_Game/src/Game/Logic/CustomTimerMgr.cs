/*
 * Schedules callbacks by integer ID. A callback is either a script function named by class and
 * function, or a delegate, and Update is polled to run them. New timers are staged in DelayTimers
 * and removals in DeleteId; both are applied at the start of the next Update, before m_Timers is
 * enumerated. Callbacks can therefore set or remove timers without changing the dictionary while
 * it is being looped over. IDs above 20000 repeat every `time` seconds of unscaled time. Other IDs
 * count down once and are then removed. Setting an ID cancels any removal still pending for it.
 */
using System;
using System.Collections.Generic;
using Game.UI;
using Game.UI.UICommon;
using UnityEngine;
using Game.Data;

namespace Game.Logic
{
    public class CustomTimerMgr
    {
        /// <summary>
        /// Removals queued for the next Update. Cancelled entries are overwritten with -1 rather
        /// than taken out of the list.
        /// </summary>
        private List<int> DeleteId = new List<int>();
        /// <summary>
        /// Timers set since the last Update, not yet merged into m_Timers.
        /// </summary>
        private List<CustomTimer> DelayTimers = new List<CustomTimer>();
        public Dictionary<int, CustomTimer> m_Timers = new Dictionary<int, CustomTimer>();

        public static CustomTimerMgr GetInstance()
        {
            if (_instance == null)
                _instance = new CustomTimerMgr();
            return _instance;
        }

        /// <summary>
        /// Checks only live timers. A timer set since the last Update reports false, and one queued
        /// for removal still reports true.
        /// </summary>
        public bool HasTimer(int ID)
        {
            if (m_Timers.ContainsKey(ID))
                return true;
            return false;
        }

        /// <summary>
        /// A live timer is restarted with the delegate and the script names cleared. A staged timer
        /// with the same ID only gets a new time and start point, and keeps its earlier target.
        /// </summary>
        public void SetTimerAction(int ID, Action action, float time) 
        {
            if (m_Timers.ContainsKey(ID))
            {
                m_Timers[ID].nID = ID;
                m_Timers[ID].time = time;
                m_Timers[ID].ExeClass = "";
                m_Timers[ID].ExeFunction = "";
                m_Timers[ID].Callback = action;
                m_Timers[ID].fRealTime = UnityEngine.Time.unscaledTime;
            }
            else
            {
                bool bFound = false;
                for (int i = 0; i < DelayTimers.Count; ++i)
                {
                    if (DelayTimers[i].nID == ID)
                    {
                        DelayTimers[i].time = time;
                        DelayTimers[i].fRealTime = UnityEngine.Time.unscaledTime;
                        bFound = true;
                        break;
                    }
                }
                if (!bFound)
                {
                    CustomTimer timerNew = new CustomTimer();
                    timerNew.time = time;
                    timerNew.ExeClass = "";
                    timerNew.ExeFunction = "";
                    timerNew.nID = ID;
                    timerNew.fRealTime = UnityEngine.Time.unscaledTime;
                    timerNew.Callback = action;
                    DelayTimers.Add(timerNew);
                }
            }
            // Cancels a pending removal, so RemoveTimer followed by SetTimerAction in the same
            // frame keeps the timer.
            for (int i = 0; i < DeleteId.Count; ++i)
            {
                if (DeleteId[i] == ID)
                {
                    DeleteId[i] = -1;
                }
            }
        }

        /// <summary>
        /// Same staging rules as SetTimerAction, but the target is a script function and any
        /// delegate on a live timer is dropped.
        /// </summary>
        public void SetTimer(int ID,string ExeClass,string ExeFunction,float time) 
        {
            if (m_Timers.ContainsKey(ID))
            {
                m_Timers[ID].nID = ID;
                m_Timers[ID].time = time;
                m_Timers[ID].Callback = null;
                m_Timers[ID].ExeClass = ExeClass;
                m_Timers[ID].ExeFunction = ExeFunction;
                m_Timers[ID].fRealTime = UnityEngine.Time.unscaledTime;
            }
            else
            {
                bool bFound = false;
                for (int i = 0; i < DelayTimers.Count; ++i)
                {
                    if (DelayTimers[i].nID == ID)
                    {
                        DelayTimers[i].time = time;
                        DelayTimers[i].fRealTime = UnityEngine.Time.unscaledTime;
                        bFound = true;
                        break;
                    }
                }
                if (!bFound)
                {
                    CustomTimer timerNew = new CustomTimer();
                    timerNew.time = time;
                    timerNew.ExeClass = ExeClass;
                    timerNew.ExeFunction = ExeFunction;
                    timerNew.nID = ID;
                    timerNew.fRealTime = UnityEngine.Time.unscaledTime;
                    timerNew.Callback = null;
                    DelayTimers.Add(timerNew);
                }
            }
            for (int i = 0; i < DeleteId.Count; ++i)
            {
                if (DeleteId[i] == ID)
                {
                    DeleteId[i] = -1;
                }
            }
        }

        /// <summary>
        /// Ignores unknown IDs. A staged timer is merged first and then deleted on the next Update,
        /// so it never fires.
        /// </summary>
        public void RemoveTimer(int ID) 
        {
            bool bFind = false;
            for (int i = 0; i < DelayTimers.Count; ++i)
            {
                if (DelayTimers[i].nID == ID)
                {
                    bFind = true;
                }
            }
            if (m_Timers.ContainsKey(ID) || bFind)
            {
                DeleteId.Add(ID);
            }
        }

        public void Update()
        {
            // A staged entry never replaces a live one with the same ID.
            for (int i = 0; i < DelayTimers.Count; ++i)
            {
                if (!m_Timers.ContainsKey(DelayTimers[i].nID))
                    m_Timers.Add(DelayTimers[i].nID,DelayTimers[i]);
            }
            DelayTimers.Clear();
            for (int i = 0; i < DeleteId.Count; ++i)
            {
                m_Timers.Remove(DeleteId[i]);
            }
            DeleteId.Clear();

            foreach (var kvPair in m_Timers)
            {
                CustomTimer timer = kvPair.Value;
                // Elapsed time is measured from the last firing. For example, with time 2 set at
                // 10.0, it fires on the first tick after 12.0, and the next interval starts from
                // that tick. A script target takes priority over the delegate.
                if (kvPair.Key > 20000)//脱离循环执行
                {
                    float realTime = UnityEngine.Time.unscaledTime - timer.fRealTime;
                    if (realTime > timer.time)
                    {
                        if (timer.ExeClass.Length > 0)
                           ScriptInstanceState.Instance.CallFunction(timer.ExeClass, timer.ExeFunction);
                        else if (timer.Callback != null)
                        {
                            timer.Callback();
                        }
                        timer.fRealTime = UnityEngine.Time.unscaledTime;
                    }
                }
                else
                {
                    // Counts down by real frame time, so pausing or scaling the game clock does
                    // not slow it.
                    timer.time -= UnityEngine.Time.unscaledDeltaTime;
                    if (timer.time < 0)
                    {
                        // Pushes the timer far out so it cannot fire again before its deletion is
                        // applied on the next Update. Both are done before the call, so a callback
                        // that sets its own ID again keeps it (SetTimer cancels the delete).
                        timer.time = 1000000;//锁死防止回调删除问题延时
                        DeleteId.Add(kvPair.Key);

                        if (timer.ExeClass.Length > 0)
                            ScriptInstanceState.Instance.CallFunction(timer.ExeClass, timer.ExeFunction);
                        else if (timer.Callback != null)
                        {
                            timer.Callback();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shared instance, created on first GetInstance call.
        /// </summary>
        private static CustomTimerMgr _instance;
    }
}

/*
 * Runs a queue-based state machine in which registered GState objects are looked up by int id and
 * the last id in a bounded queue is the current state. ChangeState pushes an id, trims the queue
 * to QueueMax, restarts the step timers, runs the old state's exit callback and then the new
 * state's enter callback. Process is meant to be called repeatedly: it runs the current state's
 * process callback, timed by that state's per-step durations, and NextStep moves to the following
 * step. Two debug methods draw the queue with Unity's immediate-mode GUI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Both callback sets are optional. The machine calls the plain Action form when it is set and
    /// falls back to the object form, which receives the machine's StateObj, only when the plain
    /// one is null.
    /// </summary>
    public class GState
    {
        public string name;
        public Action OnEnter;
        public Action OnExit;
        public Action<int> OnProcess;

        public Action<object> funcOnEnterObj;
        public Action<object> funcOnExitObj;
        public Action<object, int> funcOnProcessObj;

        /// <summary>
        /// One entry per step: the seconds Process waits after a step begins before it calls the
        /// process callback with that step's index.
        /// </summary>
        public List<float> frameDurations = new List<float>();

        public GState()
        {
            OnEnter = null;
            OnExit = null;
            OnProcess = null;
            funcOnEnterObj = null;
            funcOnExitObj = null;
            funcOnProcessObj = null;
        }

        /// <summary>
        /// The last parameter shares the field's name, which is why the field is reached through
        /// this.OnExit.
        /// </summary>
        public GState(string stateName,Action onEnter, Action<int> onProcess, Action OnExit)
        {
            name    = stateName;
            OnEnter   = onEnter;
            this.OnExit   = OnExit;
            OnProcess   = onProcess;
            funcOnEnterObj = null;
            funcOnExitObj = null;
            funcOnProcessObj = null;
        }
    }

    //状态机
    public class GStateMachine
    {
        //状态仓库
        Dictionary<int, GState> states = new Dictionary<int, GState>();

        //实际执行状态队列
        List<int> stateQueue = new List<int>();

        //进队列后累计时间
        float stateEnterTime = 0;

        //状态中的进度
        public int stepIndex    = 0;

        //状态中的阶段时间点
        public float stepStartTime   = 0;

        //状态队列最长长度
        public int QueueMax = 0;

        //state obj
        public object StateObj = null;

        //初始化状态队列
        public GStateMachine(int queueMax)
        {
            // QueueMax must be at least 1. With 0, the setter removes the id it just added and
            // then reads from an empty queue.
            QueueMax    = queueMax;
        }

        /// <summary>
        /// Also forgets all registered states, so ChangeState does nothing until RegisterState is
        /// called again. StateObj and QueueMax are kept.
        /// </summary>
        public void Clear()
        {
            stateEnterTime       = 0;
            stepIndex       = 0;
            stepStartTime        = 0;
            states.Clear();
            stateQueue.Clear();
        }

        /// <summary>
        /// Unknown ids are ignored. The state being left gets its exit call before the new one
        /// gets its enter; the first state entered has nothing to leave.
        /// </summary>
        int CurrentState
        {
            get { return GetState(); }
            set
            {
                if (states.ContainsKey(value))
                {
                    // pre is read before the push, so it is the state being left. Changing to the
                    // id that is already current exits and re-enters that same state.
                    int pre = GetState();
                    //进队列
                   stateQueue.Add(value);
                    //从前出队列
                    if (stateQueue.Count > QueueMax)
                    {
                        // One entry is dropped per change, so the queue holds the QueueMax most
                        // recent ids, oldest first.
                        stateQueue.RemoveAt(0);
                    }

                    stateEnterTime = Time.time;

                    stepIndex = 0;
                    // Both timers restart here, so Process measures the first step's duration from
                    // the moment of the change.
                    stepStartTime = Time.time;

                    //所有的处理方法都只处理最后一个状态
                    int last = stateQueue[stateQueue.Count - 1];
                    if (states.ContainsKey(pre))
                    {
                        if (states[pre].OnExit != null)
                        {
                            XDebug.Log(states[pre].name + " OnExit ");
                            states[pre].OnExit();
                        }
                        else
                        {
                            if (states[pre].funcOnExitObj != null)
                            {
                                XDebug.Log(states[pre].name + " OnExitObj ");
                                states[pre].funcOnExitObj(StateObj);
                            }
                        }
                    }

                    if (states[last].OnEnter != null)
                    {
                        XDebug.Log(states[last].name + " OnEnter ");
                        states[last].OnEnter();
                    }
                    else
                    {
                        if (states[last].funcOnEnterObj != null)
                        {
                            XDebug.Log(states[last].name + " OnEnterObj ");
                            states[last].funcOnEnterObj(StateObj);
                        }
                    }
                  
                }
            }
        }

        public int GetState()
        {
            if (stateQueue.Count > 0)
            {
                return stateQueue[stateQueue.Count - 1];
            }
            // -1 means no state has been entered since construction or Clear.
            return -1;
        }

        /// <summary>
        /// With fewer than two entries this returns the current id, or -1 when the queue is empty.
        /// Repeated changes to the same id make the previous id equal the current one.
        /// </summary>
        public int GetPreviousState()
        {
            if (stateQueue.Count >= 2)
            {
                return stateQueue[stateQueue.Count - 2];
            }
            return GetState();
        }

        public int GetStepIndex()
        {
            return stepIndex;
        }

        public float StateStartTime
        {
            get { return stateEnterTime; }
        }

        public void RegisterState(int stateId, GState state)
        {
            if (!states.ContainsKey(stateId))
            {
                states.Add(stateId, state);
            }
        }

        /// <summary>
        /// Durations are appended, so calls must come in step order. The first call sets step 0.
        /// </summary>
        public void AddStepDuration(int stateId, float duration)
        {
            if (states.ContainsKey(stateId))
            {
                states[stateId].frameDurations.Add(duration);
            }
        }

        public void ChangeState(int stateId)
        {
            CurrentState = stateId;
        }

        /// <summary>
        /// Advances only while a further step exists. At the last step nothing changes, including
        /// the timer. Example: with durations [0.5, 1.0] at step 0, NextStep(2) moves to step 1 and
        /// stores 2 in place of 1.0 in the shared GState, and later entries of that state keep the
        /// 2. A duration of 0 keeps the registered value.
        /// </summary>
        public void NextStep(float duration)
        {
            if (states.ContainsKey(GetState()))
            {
                GState tempState = states[GetState()];
                if (stepIndex + 1 < tempState.frameDurations.Count )
                {
                    stepIndex++;
                    stepStartTime = Time.time;
                    //做Boss的时候，预警值从客户端生成
                    if (duration != 0.0f)
                    {
                        tempState.frameDurations[stepIndex] = duration;
                    }
                }
            } 
        }

        //执行当前状态，处理状态生命周期
        public void Process()
        {
            if (stateQueue.Count <= 0 || states.Count <= 0)
            {
                return;
            }

            int index = GetState();
            GState tempState = states[index];
            if (tempState != null && (tempState.OnProcess != null || tempState.funcOnProcessObj != null))
            {
                if (tempState.frameDurations.Count > 0)
                {
                    // The callback fires on every call once the delay has passed, not just once,
                    // and it keeps the same index until NextStep. Example: with stepStartTime 10
                    // and a duration of 0.5, a call at 10.4 does nothing and any call after 10.5
                    // fires with the current step index.
                    if (Time.time > stepStartTime + tempState.frameDurations[stepIndex])
                    {
                        if (tempState.OnProcess != null)
                        {
                            tempState.OnProcess(stepIndex);
                        }
                        else
                        {
                            if (tempState.funcOnProcessObj != null)
                            {
                                tempState.funcOnProcessObj(StateObj, stepIndex);
                            }
                        }
                    }
                }
                else
                {
                    // With no durations the callback runs on every call, always with step 0.
                    if (tempState.OnProcess != null)
                    {
                        tempState.OnProcess(0);
                    }
                    else
                    {
                        if (tempState.funcOnProcessObj != null)
                        {
                            tempState.funcOnProcessObj(StateObj, 0);
                        }
                    }
                }
            }
        }

        public int DrawDebugWindow(string strName, int x, int y, bool m_bRoldRound, int switchstate)
        {
            Color beforeColor = GUI.backgroundColor;
            // The font settings are written to the shared GUI skin and are not restored afterward.
            // Only the background color is restored.
            GUI.skin.button.fontSize = 15;
            GUI.skin.button.fontStyle = FontStyle.Bold;
            GUI.skin.box.fontSize = 15;
            GUI.skin.box.fontStyle = FontStyle.Bold;
            GUI.Box(new Rect(x, y, 150, (QueueMax + 2) * 30), strName);

            // The newest entry goes on the lowest row and older ones go 30 pixels higher each.
            // Example: with QueueMax 5, y 0 and three queued ids, the box is 210 tall, the entries
            // sit at rows 90, 60 and 30, and the method returns 180 as the next window's y.
            int row = y + stateQueue.Count * 30;
            y += (QueueMax + 1) * 30;

            for (int i = stateQueue.Count - 1; i >= 0; i--)
            {
                int index = stateQueue[i];

                // The flag flips before this entry is drawn, so the switchstate entry and the
                // older ones after it switch between green (true) and red (false). A second match
                // flips the color back.
                if (index.Equals(switchstate))
                {
                    m_bRoldRound = !m_bRoldRound;
                }

                if (states.ContainsKey(index))
                {
                    GState tempState = states[index];

                    //突出当前巡逻或者出击
                    GUI.backgroundColor = new Color(m_bRoldRound ? 0 : 1, m_bRoldRound ? 1 : 0, 0, 1);

                    GUI.Button(new Rect(x + 2, row, 146, 25), tempState.name);
                    row -= 30;
                }
            }

            GUI.backgroundColor = beforeColor ;

            return y;
        }

        /// <summary>
        /// Uses the same layout and return value as DrawDebugWindow, with every entry drawn in one
        /// color.
        /// </summary>
        public int DrawDebugWindowColor(string strName, int x, int y, Color color)
        {
            Color beforeColor = GUI.backgroundColor;
            GUI.skin.button.fontSize = 15;
            GUI.skin.button.fontStyle = FontStyle.Bold;
            GUI.skin.box.fontSize = 15;
            GUI.skin.box.fontStyle = FontStyle.Bold;
            GUI.Box(new Rect(x, y, 150, (QueueMax + 2) * 30), strName);

            int row = y + stateQueue.Count * 30;
            y += (QueueMax + 1) * 30;

            for (int i = stateQueue.Count - 1; i >= 0; i--)
            {
                int index = stateQueue[i];

                if (states.ContainsKey(index))
                {
                    GState tempState = states[index];

                    //突出当前巡逻或者出击
                    GUI.backgroundColor = color;

                    GUI.Button(new Rect(x + 2, row, 146, 25), tempState.name);
                    row -= 30;
                }
            }

            GUI.backgroundColor = beforeColor;

            return y;
        }
    }
}

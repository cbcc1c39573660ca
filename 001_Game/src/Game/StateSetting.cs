/*
 * Provides a second state machine, keyed by name: SState keeps callback names and step durations,
 * and StateHandler keeps a queue of the last ten state ids whose last entry is current.
 * ChangeState exits the current state, pushes the new id, resets the step timers and enters that
 * state; Process and NextStep step through the current state's durations the same way
 * GStateMachine does. Here a callback is invoked when its name string is non-null, the queue cap
 * is fixed, and an empty queue reports state 0.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Game;

namespace Game {
    public class SState
    {
        public string name;
        public string onEnterName;
        public string onExitName;
        public string onProcessName;
        public List<Single> frameDurations   = new List<Single>();

        /// <summary>
        /// The process name comes third and the exit name fourth, unlike the field order.
        /// </summary>
        public SState(string stateName, string onEnter, string onProcess, string OnExit)
        {
            name    = stateName;
            onEnterName   = onEnter;
            onExitName   = OnExit;
            onProcessName   = onProcess;
        }

        public void CallOnEnter()
        {
        }

        public void CallOnProcess(int step)
        {
        }

        public void CallOnExit()
        {
        }
    }

    //状态机
    public class StateHandler
    {
        Dictionary<int, SState> states   = new Dictionary<int, SState>();
      
        List<int> stateQueue  = new List<int>();
        
        float   stateEnterTime   = 0;
        public int    stepIndex    = 0;
        public float  stepStartTime  = 0f;

        public StateHandler()
        { 
        } 

        /// <summary>
        /// Registered states are dropped too, so ChangeState ignores every id until they are
        /// registered again.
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
        /// 注入新的状态
        /// </summary>
        int CurrentState
        {
            get { return GetState(); }
            set
            {
                if (states.ContainsKey(value))
                {
                    // The exit runs before the push, on the entry that was on top before the
                    // change. The Count check keeps an empty queue from exiting state 0, which
                    // GetState reports when the queue is empty.
                    if (stateQueue.Count > 0)
                    {
                        int Resu = stateQueue[stateQueue.Count - 1];
                        if (states.ContainsKey(Resu))
                        {
                            if ( states[Resu].onExitName != null)
                            {
                                states[Resu].CallOnExit();
                            }
                        }
                    }
                   
                    stateQueue.Add(value);
                    // Capped at ten entries regardless of any setting, with one oldest id dropped
                    // per change.
                    if (stateQueue.Count > 10)
                    {
                        stateQueue.RemoveAt(0);
                    }

                    stateEnterTime = Time.time;
                    
                    stepIndex = 0;
                    stepStartTime = Time.time;

                    int Resu1 = stateQueue[stateQueue.Count - 1];
                    // Resu1 always equals value here, since value was just appended.
                    if ( states[Resu1].onEnterName != null)
                    {
                        states[Resu1].CallOnEnter();
                    }
                }
            }
        }

        /// <summary>
        /// 0 is both the empty result and a possible registered id, so callers cannot tell "no
        /// state" from state 0 through this method.
        /// </summary>
        public int GetState()
        {
            if (stateQueue.Count > 0)
            {
                return stateQueue[stateQueue.Count - 1];
            }
            return 0;
        }

        /// <summary>
        /// With fewer than two entries this falls back to the current id, or 0 when the queue is
        /// empty.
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

        public void RegisterState(int stateId, SState state)
        {
            if (!states.ContainsKey(stateId))
            {
                states.Add(stateId, state);
            }
        }

        /// <summary>
        /// Durations are appended in call order. The first one belongs to step 0.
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
        /// Example: with durations [1, 2] at step 0, NextStep(3) moves to step 1 and permanently
        /// replaces 2 with 3. At the last step the call changes nothing.
        /// </summary>
        public void NextStep(float duration)
        {
            if (states.ContainsKey(GetState()))
            {
                SState tempState = states[GetState()];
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

        public void Process()
        {
            if (stateQueue.Count <= 0 || states.Count <= 0)
            {
                return;
            }

            int index = GetState();
            SState tempState = states[index];
          
            if (tempState != null)
            {
                // Steps are timed only when onProcessName is set. With durations, CallOnProcess
                // fires on every call once Time.time passes the step's start plus its duration.
                // Without durations it fires on every call with step 0.
                if (tempState.onProcessName != null)
                {
                    if (tempState.frameDurations.Count > 0)
                    {
                        if (Time.time > stepStartTime + tempState.frameDurations[stepIndex])
                        {
                            tempState.CallOnProcess(stepIndex);
                        }
                    }
                    else
                    {
                        tempState.CallOnProcess(0);
                    }
                }
            }
        }
    }
}

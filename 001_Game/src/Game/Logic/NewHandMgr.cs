/*
 * Runs the step-by-step beginner guide. A single shared instance holds the current DataNewHand
 * step, and FixedUpdate ticks it: each tick finds the step's target control, shows the pointing
 * overlay, auto-presses or fast-skips, and waits for any dialog the step needs. ProcessCurrent
 * finishes a step, either at once or after the step's DelayTime, then hands the next step to the
 * ScriptMain script or ends the chain. OnDlgShow records dialogs that open above the guide overlay
 * in StopNewHandDlg, and FixedUpdate does nothing while any are recorded. ClearCurrentNewHand sets
 * bRemoveUpdate, so the next tick removes the update loop timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;
using Game.UI;
using Game.UI.UICommon;
using Game.Data;

namespace Game.Logic
{
	public class NewHandMgr
	{
        private static NewHandMgr m_Instance = null;
        /// <summary>
        /// Step being guided. Null means no guide is running, and almost every method returns early
        /// on null.
        /// </summary>
        public DataNewHand CurrentNewhand1 = null;
        /// <summary>
        /// Set by ClearCurrentNewHand. On the next FixedUpdate it removes the loop timer
        /// ELoop_SystemNewHandUpdate, clears itself and returns before any other guide work.
        /// </summary>
        public bool bRemoveUpdate = false;
        public string ControlID = string.Empty;

        /// <summary>
        /// While true, completion of the current step waits until realtime passes fDelayComplete.
        /// ProcessCurrent(false) returns early during this wait, so repeated calls never push the
        /// deadline back.
        /// </summary>
        public bool m_bDelayComplete = false;
        public float fDelayComplete = 0.0f;

        public bool bWaitXP = false;
        public bool bReturnLast = false;

        /// <summary>
        /// Script type names of dialogs that opened above the guide overlay. Any entry makes
        /// FixedUpdate return before doing guide work. Values are always 1 here; only the keys
        /// matter.
        /// </summary>
        public Dictionary<string, int> StopNewHandDlg = new Dictionary<string, int>();


        public bool HookClick = false;

       

        /// <summary>
        /// Realtime stamp for the delayed pointer. FixedUpdate only stamps it when it is negative,
        /// and ClearData sets it back to 0.
        /// </summary>
        public float m_DelayPointTime = 0.0f;

        /// <summary>
        /// Creates the shared instance on the first call. All state here is reached through that
        /// one object.
        /// </summary>
        public static NewHandMgr GetInstance()
        {
            if (m_Instance == null)
                m_Instance = new NewHandMgr();

            return m_Instance;
        }


        /// <summary>
        /// Auto-press delay in seconds; zero turns it off. Together with fStartAutoPressTime it
        /// makes FixedUpdate click the target, or fast-skip, once. For example, start 10.0 and
        /// delay 2.0 press on the first tick after realtime 12.0.
        /// </summary>
        public float fAutoPressTime = 0.0f;
        public float fStartAutoPressTime = 0.0f;

        /// <summary>
        /// A nonzero value only matters on the step whose ID equals config
        /// NewHand_TiggerXP_ShowSelectID, where it picks the fight object to point at.
        /// </summary>
        public uint m_uSelectTargetID = 0;

        /// <summary>
        /// Hides the overlay when the clicked object's hierarchy path occurs as a substring of the
        /// step's ControlPath. A null object, or no current step, does nothing.
        /// </summary>
        public void HideOnControlClicked(Game.UI.UICommon.IXUIObject obj)
        {
            if (obj != null)
            {
                if (CurrentNewhand1 != null)
                {
                    if (CurrentNewhand1.ControlPath.Contains(Game.Common.Singleton<UIManager>.singleton.GetHierarchy(obj)))
                    {
                        Game.UI.DlgBase<Game.UI.DlgNewHand, DlgNewHandBehaviour>.singleton.SetVisible(false, "");
                    }
                }
            }
        }
        /// <summary>
        /// Returns the manager to its idle state. Emptying StopNewHandDlg means FixedUpdate is no
        /// longer paused by earlier dialogs.
        /// </summary>
        public void ClearData()
        {
            ClearCurrentNewHand(true);
            CompleteNewhand = null;
            bWaitXP = false;
            fDelayComplete = 0.0f;
            m_bDelayComplete = false;
            bReturnLast = false;
            GetInstance().CurrentNewhand1 = null;
            fAutoPressTime = 0.0f;
            bCloseFixedUpdate = false;
            m_DelayPointTime = 0.0f;
            StopNewHandDlg.Clear();
        }
        /// <summary>
        /// Called when a dialog is shown. If it is the dialog the step waits for through
        /// DlgShowNext, Dlg_ScreenBox is hidden. Then, on steps that point at a control with no
        /// forcedark, a non-negative Dir and no ShowDlg, the new dialog pauses the guide if it is
        /// not exempt and is deeper than the overlay's dialog.
        /// </summary>
        public void OnDlgShow(Game.UI.UICommon.IXUIDlg2 dlg)
        {
            if (GetInstance().CurrentNewhand1 == null)
                return;

            if (dlg != null)
            {
                if (dlg._DataUI != null)
                {
                    if (GetInstance().CurrentNewhand1.DlgShowNext == dlg._DataUI.Name)
                    {
                        Game.Common.Singleton<UIManager>.singleton.ShowDlgImmediate("Dlg_ScreenBox", false, "");
                    }
                }
            }
            // The overlay's own dialog never pauses the guide.
            if (DlgNewHand_ScriptData.GetInstance().refDlg == dlg)
            {
                return;
            }

            if (GetInstance().CurrentNewhand1.forcedark != 0)
                return;

            if (GetInstance().CurrentNewhand1.ControlPath == "NULL")
                return;

            if( GetInstance().CurrentNewhand1.Dir < 0 )
            {
                return;
            }

            if (GetInstance().CurrentNewhand1.GetShowDlg() != "NULL")
            {
                return;
            }
        
            // System and overlay dialogs, such as chat, money, loading and message boxes, may open
            // without pausing the guide.
            if (dlg.ScriptTypeName != "DlgNewHand_Script"
                && dlg.ScriptTypeName != "DlgActHelp_Script"
                && dlg.ScriptTypeName != "DlgWaitUI_Script"
                && dlg.ScriptTypeName != "Dlg_ScreenBox_Script"
                && dlg.ScriptTypeName != "DlgScreenClick_Script"
                && dlg.ScriptTypeName != "DlgMapLoading_Script"
                && dlg.ScriptTypeName != "DlgChatMain_Script"
                && dlg.ScriptTypeName != "DlgChatBubble_Script"
                && dlg.ScriptTypeName != "DlgMoney_Script"
                && dlg.ScriptTypeName != "DlgFlyText_Script"
                && dlg.ScriptTypeName != "DlgConnect_Script"
                && dlg.ScriptTypeName != "Dlg_MessageBox_Script"
                )
            {
                if (DlgNewHand_ScriptData.GetInstance().refDlg != null)
                {
                    if (DlgNewHand_ScriptData.GetInstance().refDlg._DataUI != null && dlg._DataUI != null)
                    {
                        // Only a greater Depth than the overlay counts. For example, overlay Depth
                        // 10 and new dialog Depth 12 pauses the guide; Depth 10 or less does not.
                        if (DlgNewHand_ScriptData.GetInstance().refDlg._DataUI.Depth < dlg._DataUI.Depth)
                        {
                            // ContainsKey stops a second show of the same dialog from throwing on
                            // Add.
                            if (!GetInstance().StopNewHandDlg.ContainsKey(dlg.ScriptTypeName))
                            {
                                int nTemp = 1;
                                GetInstance().StopNewHandDlg.Add(dlg.ScriptTypeName, nTemp);
                            }

                            if (DlgNewHand.singleton.IsVisible())
                                DlgNewHand.singleton.SetVisible(false, "");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops the step and the auto-press delay, and asks FixedUpdate to remove its loop timer
        /// on the next tick.
        /// </summary>
        public void ClearCurrentNewHand(bool bClear)
        {
            CurrentNewhand1 = null;
            fAutoPressTime = 0.0f;
            bRemoveUpdate = true;

            if (DlgNewHand.singleton.IsVisible())
            {
                DlgNewHand.singleton.SetVisible(false, "");
            }
        }

        /// <summary>
        /// True when the current step's close dialog equals strDlg; false when there is no step.
        /// </summary>
        public bool IsCloseDlg(string strDlg)
        {
            if (CurrentNewhand1 != null)
            {
                if (CurrentNewhand1.GetCloseDlg() == strDlg)
                    return true;
            }
            return false;
        }

        public void Reset()
        {
            UIScriptHelper.Script_HideAllUI(true);
        }

        public uint m_uGetSendVar = 0;

        public bool bCloseFixedUpdate = false;

        public DataNewHand CompleteNewhand = null;
        /// <summary>
        /// Finishes the current step. With bImmediately false and a positive DelayTime it only arms
        /// the deferred completion and darkens the overlay. For example, DelayTime 0.5 at realtime
        /// 20.0 completes when FixedUpdate sees 20.5 and calls back with true. Otherwise it handles
        /// the close dialog, shows Dlg_ScreenBox, arms a 0.3 s WaitNextNewHand timer, then moves to
        /// NextID or ends the chain.
        /// </summary>
        public void ProcessCurrent(bool bImmediately)
        {
            if (CurrentNewhand1 == null)
                return;
            
            // Lets FixedUpdate refresh the overlay again for the new step.
            bCloseFixedUpdate = false;

            // A slowed game clock is set back to normal speed before moving on.
            if (Time.timeScale < 1)
            {
                Time.timeScale = 1;
            }
            if (!bImmediately)
            {
                if (m_bDelayComplete)
                {
                    return;
                }
                else
                {
                    if (CurrentNewhand1.DelayTime > 0.0f)
                    {
                        m_bDelayComplete = true;
                        fDelayComplete = Time.realtimeSinceStartup + CurrentNewhand1.DelayTime;
                        Game.UI.DlgBase<Game.UI.DlgNewHand, DlgNewHandBehaviour>.singleton.HideAll(true);
                        Game.UI.DlgBase<Game.UI.DlgNewHand, DlgNewHandBehaviour>.singleton.FullSprite();
                        return;
                    }
                }
            }

            m_bDelayComplete = false;
            string backup = "";


            // The close dialog is shown alone: all UI is hidden, the fight group opened and that
            // dialog made visible. backup keeps its name for the next-step check.
            if (CurrentNewhand1.GetCloseDlg() != "NULL")
            {
                backup = CurrentNewhand1.GetCloseDlg();
                
                UIScriptHelper.Script_HideAllUI(true);

                Game.UI.DlgBase<Game.UI.DlgFight, DlgFightBehaviour>.singleton.OpenFightGroup();
                Game.Common.Singleton<UIManager>.singleton.SetVisible(CurrentNewhand1.GetCloseDlg(), true, "");

            }


            Game.Common.Singleton<UIManager>.singleton.ShowDlgImmediate("Dlg_ScreenBox", true, "");
            CustomTimerMgr.GetInstance().SetTimer(TimeActionDefine.ENewHand_WaitNewHand, "ScriptMain", "WaitNextNewHand", 0.3f);

            

            bool bGetNewHand = true;
            //check NextID;
            if (CurrentNewhand1.NextID > 0)
            {
                Game.UI.DlgBase<Game.UI.DlgNewHand, DlgNewHandBehaviour>.singleton.HideAll(false);

                
                DataNewHand dataid2 = DataNewHandManager.GetInstance().GetById(CurrentNewhand1.NextID);
                if (dataid2 != null)
                {
                    bGetNewHand = false;

                    // For the summon step, the lottery script runs first and the WaitNextNewHand
                    // timer is set again with 10 s.
                    if (dataid2.ID == GameConfig.Instance.GetInt("NewHandID_SummonValkyrie"))
                    {
                        ScriptInstanceState.Instance.CallFunction("ScriptMain", "ProcessLotteryGetHeroNewHand");
                        CustomTimerMgr.GetInstance().SetTimer(TimeActionDefine.ENewHand_WaitNewHand, "ScriptMain", "WaitNextNewHand", 10f);
                    }

                    // The script picks the next step. FillHTMLNotes and the check below read
                    // CurrentNewhand1 as it stands after this call.
                    ScriptInstanceState.Instance.CallFunction("ScriptMain", "SetCurrentNewHand", typeof(DataNewHand), dataid2);                    
                    Game.UI.DlgBase<Game.UI.DlgNewHand, DlgNewHandBehaviour>.singleton.FillHTMLNotes(CurrentNewhand1);

                    // If the new step keeps the same close dialog, the hide-all and the
                    // fight-group change made above are reversed.
                    if (CurrentNewhand1.GetCloseDlg() == backup)
                    {
                        UIScriptHelper.Script_HideAllUI(false);

                        Game.UI.DlgBase<Game.UI.DlgFight, DlgFightBehaviour>.singleton.CloseFightGroup();
                    }
                }
            }
        
            // No next step was found, so the chain ends here.
            if (bGetNewHand)
            {
                int nSelfTigger = 0;

                // A pending completion is reported to the script as a ushort ID. If the script
                // returns true, it takes over and the current step stays set.
                if (CompleteNewhand != null)
                {
                    bool bResult = ScriptInstanceState.Instance.CallFunction("ScriptMain", "CompleteNewHelper", typeof(ushort), (ushort)CompleteNewhand.ID);
                    if (bResult)
                    {
                        CompleteNewhand = null;
                        return;
                    }

                    CompleteNewhand = null;
                }

                // Self-trigger steps ask the script for a follow-up trigger, which is read back
                // from m_uGetSendVar after the call.
                if (CurrentNewhand1.SelfTigger > 0)
                {
                    ScriptInstanceState.Instance.CallFunction("ScriptMain", "CheckSalfActive", typeof(DataNewHand), CurrentNewhand1);
                    nSelfTigger = (int)m_uGetSendVar;
                }
                if (FightManager.Instance.bStopFight)
                    FightManager.Instance.bStopFight = false;
                // A positive trigger keeps the overlay darkened and starts the triggered chain;
                // otherwise the guide closes and hides.
                if (nSelfTigger > 0)
                {
                    Game.UI.DlgBase<Game.UI.DlgNewHand, DlgNewHandBehaviour>.singleton.FullSprite();

                    ClearCurrentNewHand(false);
                    ScriptInstanceState.Instance.CallFunction("ScriptMain", "CheckNewHandLogicBySelfTigger", typeof(int), nSelfTigger);
                }
                else
                {
                    ClearCurrentNewHand(true);
                    Game.UI.DlgBase<Game.UI.DlgNewHand, DlgNewHandBehaviour>.singleton.SetVisible(false, "");
                }
            }
        }

        /// <summary>
        /// Used on steps with no target control. It walks forward through NextID steps that also
        /// have neither a control nor a dialog to show, making each one current. It completes at
        /// the first step that has either, or at the end of the chain. For example, in 1→2→3 where
        /// only 3 has a ControlPath, 2 becomes current and completes.
        /// </summary>
        public void FastSkip()
        {
            if (CurrentNewhand1 == null)
                return;

            if (CurrentNewhand1.ControlPath != "NULL")
            {
                return;
            }

            if (CurrentNewhand1.NextID == 0)
            {
                ProcessCurrent(false);
                return;
            }

            DataNewHand dataid2 = DataNewHandManager.GetInstance().GetById(CurrentNewhand1.NextID);
            if (dataid2 == null)
            {
                ProcessCurrent(false);
                return;
            }

            bool bContinue = false;

            if (dataid2.ControlPath != "NULL")
            {
                bContinue = true;
            }
            if (dataid2.GetShowDlg() != "NULL")
            {
                bContinue = true;
            }

            if (bContinue)
            {
                ProcessCurrent(false);
            }
            else
            {
                CurrentNewhand1 = dataid2;
                FastSkip();
            }
        }

        public void FixedUpdate()
        {
            // ControlID is cleared every tick before anything else runs.
            ControlID = string.Empty;
            if (bRemoveUpdate)
            {
                CustomTimerMgr.GetInstance().RemoveTimer(TimeActionDefine.ELoop_SystemNewHandUpdate);
                bRemoveUpdate = false;
                return;
            }

            if (CurrentNewhand1 == null)
                return;

            // During a deferred completion nothing else runs until the deadline passes.
            if (m_bDelayComplete)
            {
                if (Time.realtimeSinceStartup >= fDelayComplete)
                {
                    fDelayComplete = 0.0f;
                    ProcessCurrent(true);
                    m_bDelayComplete = false;
                }
            }
            else
            {
                // A dialog recorded by OnDlgShow pauses the guide.
                if (StopNewHandDlg.Count != 0)
                {
                    return;
                }

                // Until the step's wait dialog is visible, the overlay stays darkened and nothing
                // is pointed at.
                if (CurrentNewhand1.GetWaitDlgOpen() != "NULL")
                {
                    if (!Game.Common.Singleton<UIManager>.singleton.IsVisible(CurrentNewhand1.GetWaitDlgOpen()))
                    {

                        if (Game.UI.DlgBase<Game.UI.DlgNewHand, DlgNewHandBehaviour>.singleton.IsVisible())
                        {
                            Game.UI.DlgBase<Game.UI.DlgNewHand, DlgNewHandBehaviour>.singleton.FullSprite();
                        }

                        return;
                    }
                }
                bool bPress = false;


                // The strict less-than makes the press fire on the first tick after the deadline.
                if (fAutoPressTime > 0.0f)
                {
                    if (fStartAutoPressTime + fAutoPressTime < Time.realtimeSinceStartup)
                    {
                        bPress = true;
                    }
                }

                Game.UI.UICommon.IXUIObject FingerObj = null;

                Game.UI.UICommon.IXUIObject find_obj;
                //选择目标
                if (m_uSelectTargetID != 0)
                {
                    // Target selection applies only on the configured step, and a ControlPath hit
                    // further down replaces this FingerObj.
                    if (CurrentNewhand1.ID == GameConfig.Instance.GetInt("NewHand_TiggerXP_ShowSelectID"))
                    {
                        find_obj = DlgFight.singleton.CheckObjectNewhand(m_uSelectTargetID);
                        if (find_obj != null)
                        {
                            FingerObj = find_obj;
                        }
                    }
                }
                //普通点击

                if (CurrentNewhand1.ControlPath != "NULL")
                {
                    // The control must be found and active in the hierarchy to be pointed at or
                    // auto-pressed.
                    find_obj = Game.Common.Singleton<UIManager>.singleton.FindUIObject(CurrentNewhand1.ControlPath);

                    if (find_obj != null)
                    {
                        if (find_obj.gameObject.activeInHierarchy)
                        {
                            FingerObj = find_obj;

                            // The timers are zeroed before sending so the auto-press fires once.
                            // Buttons get the button-click message; other objects get a plain
                            // click.
                            if (bPress)
                            {
                                fAutoPressTime = 0.0f;
                                fStartAutoPressTime = 0.0f;

                                Game.UI.UICommon.IXUIButton IXBtn = find_obj as Game.UI.UICommon.IXUIButton;
                                if (IXBtn != null)
                                {
                                    UIScriptHelper.Script_SendMsgOnButtonClick(find_obj);
                                }
                                else
                                    UIScriptHelper.Script_SendMsgOnClick(find_obj);
                            }
                        }
                    }

                    // After an auto-press the tick ends, whether or not the control was found.
                    if (bPress)
                    {
                        return;
                    }
                }
                else
                {
                    // Steps with no control are fast-skipped when the auto-press time runs out.
                    if (bPress)
                    {
                        
                        fAutoPressTime = 0.0f;
                        fStartAutoPressTime = 0.0f;

                        FastSkip();
                        return;
                    }
                }

                // The overlay is shown when there is something to point at, or when the step has a
                // DlgShow index of zero or more.
                if (FingerObj != null || CurrentNewhand1.DlgShow >= 0)
                {
                    //任务选中任务时 避免引导发生变换
                    if (CurrentNewhand1.JumpID > 0)
                    {
                        // On a step with JumpID, an enabled (not gray) list item target switches
                        // the guide to the JumpID step instead.
                        Game.UI.UICommon.IXUIListItem item_obj = FingerObj as Game.UI.UICommon.IXUIListItem;
                        if (item_obj != null)
                        {
                            if (!item_obj.IsTextureGray())
                            {
                                DataNewHand datanew1 = DataNewHandManager.GetInstance().GetById(CurrentNewhand1.JumpID);
                                ScriptInstanceState.Instance.CallFunction("ScriptMain", "SetCurrentNewHand", typeof(DataNewHand), datanew1);
                                return;
                            }
                        }
                    }

                    bool bShowPoint = false;
                    if (m_DelayPointTime < 0.0)
                    {
                        if (CurrentNewhand1.DelayShowPoint > 0.1f)
                        {
                            m_DelayPointTime = Time.realtimeSinceStartup;
                        }
                    }

                    // The pointer appears once DelayShowPoint seconds have passed since
                    // m_DelayPointTime. For example, stamp 100.0 and delay 1.5 show it after
                    // 101.5. Steps with no control, or with a dialog to show, get it at once;
                    // while waiting, the overlay stays darkened.
                    if ((Time.realtimeSinceStartup - m_DelayPointTime) > CurrentNewhand1.DelayShowPoint || CurrentNewhand1.ControlPath == "NULL" || CurrentNewhand1.GetShowDlg() != "NULL")
                    {

                        bShowPoint = true;
                    }
                    else
                    {
                        if ((Time.realtimeSinceStartup - m_DelayPointTime) < CurrentNewhand1.DelayShowPoint)
                        {
                            Game.UI.DlgBase<Game.UI.DlgNewHand, DlgNewHandBehaviour>.singleton.FullSprite();
                        }
                    }

                    // While bCloseFixedUpdate is true the overlay is not refreshed; ProcessCurrent
                    // clears it.
                    if (!bCloseFixedUpdate)
                    {
                        DlgNewHand_ScriptData.GetInstance().ShowNewHand(GetInstance().CurrentNewhand1, FingerObj, bShowPoint);
                    }

                    if (CurrentNewhand1.GetCloseDlg() != "NULL")
                        UIScriptHelper.Script_HideAllUI(false);

                    // ShowDlg holds either a dialog name or "function;param". One part shows that
                    // dialog; two parts call that ScriptMain function with the parameter.
                    List<string> outlist = GameUtility.Instance.SplitString(CurrentNewhand1.GetShowDlg(), ';');

                    if (outlist.Count == 1)
                    {
                        UIScriptHelper.Script_SetDlgVisibleCheckNULL(CurrentNewhand1.GetShowDlg(), true);
                    }
                    else if (outlist.Count == 2)
                    {
                        string strfunc = outlist[0];
                        string param = outlist[1];
                        GameUtility.Instance.CallFunction("ScriptMain", strfunc, param);

                    }

                    if (CurrentNewhand1.GetHideDlg() != "NULL")
                        UIScriptHelper.Script_SetDlgVisibleCheckNULL(CurrentNewhand1.GetHideDlg(), false);
                }
                else
                {

                    // With no target, steps without a DelayTime hide the overlay.
                    if (CurrentNewhand1.DelayTime <= 0.0001f)
                    {
                        Game.UI.DlgBase<Game.UI.DlgNewHand, DlgNewHandBehaviour>.singleton.SetVisible(false, "");
                    }



                    if (Game.UI.DlgBase<Game.UI.DlgNewHand, DlgNewHandBehaviour>.singleton.IsVisible())
                    {
                        // Unless forcedark is 1, an overlay that is still visible is cut down to
                        // the darkening sprite.
                        if (CurrentNewhand1.forcedark != 1)
                        {
                            Game.UI.DlgBase<Game.UI.DlgNewHand, DlgNewHandBehaviour>.singleton.HideAll(true);
                            Game.UI.DlgBase<Game.UI.DlgNewHand, DlgNewHandBehaviour>.singleton.FullSprite();
                        }
                    }

                    
                    // In a fight, a step with a positive Dir completes when nothing was found
                    // while the overlay is still visible.
                    if (FightManager.Instance.IsFighting())
                    {
                        if (CurrentNewhand1.Dir > 0 && Game.UI.DlgBase<Game.UI.DlgNewHand, DlgNewHandBehaviour>.singleton.IsVisible())
                        {
                            ProcessCurrent(false);
                        }
                    }
                }
            }
		}
	}

}

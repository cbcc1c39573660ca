/*
 * Runs the in-game tutorial guide one DataActHelp step at a time, keeping the active step in
 * CurrentNewhand1 on a lazily created shared instance. OnNewhandTrigger applies a step's side
 * effects: heroes, enemies, power and the manual-skill unlock. FixedUpdate runs every tick: it
 * either waits out a completion delay, or finds the step's UI controls, simulates presses after an
 * auto-press timeout and shows or closes the help dialog. ProcessCurrent finishes a step,
 * optionally after a DelayTime wait. It then follows the NextID chain, or clears the step and
 * resumes the newest ID pushed onto UnActiveNewHand. After calling the script function
 * Act_SetCurrentNewHand, the code reads CurrentNewhand1 again rather than using the record it
 * looked up.
 */
using System;
using System.Collections.Generic;
using Game.UI;
using Game.UI.UICommon;
using UnityEngine;
using DlgFight = Game.UI.DlgFight;
namespace Game.Logic
{
    public class ActHelperMgr
    {
        /// <summary>
        /// Active guide step; null makes almost every method here return early.
        /// </summary>
        public DataActHelp CurrentNewhand1 = null;
        /// <summary>
        /// While true, ProcessCurrent(false) returns at once and FixedUpdate only checks the
        /// fDelayComplete deadline.
        /// </summary>
        public bool m_bDelayComplete = false;
        /// <summary>
        /// Absolute deadline on the Time.realtimeSinceStartup clock. For example, a step with
        /// DelayTime 1.5 finished at real time 10.0 completes at 11.5.
        /// </summary>
        public float fDelayComplete = 0;//延迟时间
        public bool bWaitXP = false;
        public bool bReturnLast = false;
        public int nControlNewHandID = -1;//当前上手指触发点停止关第触发器ID

        /// <summary>
        /// Auto-press fires once fStartAutoPressTime + fAutoPressTime is earlier than real time.
        /// For example, start 20 plus duration 3 fires after 23. A value of 0 disables it.
        /// </summary>
        public float fAutoPressTime = 0;//当前引导自动触发时间
        public float fStartAutoPressTime = 0;//当前引导自动触发时间
        /// <summary>
        /// Any entry makes FixedUpdate skip all control handling outside the delay branch. Only
        /// ClearData empties it here.
        /// </summary>
        public Dictionary<string, int> StopNewHandDlg = new Dictionary<string, int>();

        /// <summary>
        /// Lets OnNewhandTrigger skip a step that is triggered twice in a row. ClearData resets it
        /// to 0.
        /// </summary>
        public int nLastNewhandID = 0;
        public int nTopNewhandID = 0;//最近入队的入门指引
        /// <summary>
        /// Holds battle seeds rather than step IDs, so an unlock lasts only for the battle it was
        /// recorded in.
        /// </summary>
        public List<int> lOpenManualSkillActID = new List<int>();//本场战斗已经触发过解锁技能
        /// <summary>
        /// Consumed once by ProcessCurrent, which turns auto fight on through the script and then
        /// clears the flag.
        /// </summary>
        public bool bNextAutoFight = false;
        /// <summary>
        /// Used as a stack: when a chain ends, ProcessCurrent resumes the last element.
        /// </summary>
        public List<int> UnActiveNewHand = new List<int>();//被压栈的引导

        /// <summary>
        /// Creates the shared instance on first use; the methods below read their state through it.
        /// </summary>
        public static ActHelperMgr GetInstance()
        {
            if (_instance == null)
                _instance = new ActHelperMgr();
            return _instance;
        }

        //点击了当前引导的控件时隐藏引导界面
        public void HideOnControlClicked(Game.UI.UICommon.IXUIObject obj)
        {
            // Only hides the help dialog; the step stays current and is not advanced.
            if (obj == null)
                return;
            if (CurrentNewhand1 == null)
                return;
            string path = Game.Common.Singleton<UIManager>.singleton.GetHierarchy(obj);
            for (int i = 0; i < CurrentNewhand1.ControlPath.Length; ++i)
            {
                // Matches when the stored path contains the clicked object's path. A click on an
                // ancestor such as "Root/Panel" therefore matches the control "Root/Panel/Btn".
                if(CurrentNewhand1.ControlPath[i].Contains(path))
                {
                    Game.Common.Singleton<UIManager>.singleton.SetVisible("DlgActHelp", false, "");
                }
            }
        }

        //触发一个引导
        public void OnNewhandTrigger(DataActHelp newhand)
        {
            // Repeat triggers of the same step are ignored until a different step has been
            // triggered in between.
            if (nLastNewhandID == newhand.ID)
                return ;
            nLastNewhandID = newhand.ID;
            int i = 0;
            // i is the slot index. Zero IDs are skipped but still use up a slot, so TriggerAddHero
            // {0, 7} adds hero 7 at slot 1.
            foreach (uint ID in newhand.TriggerAddHero)
            {
                if(ID != 0)
                {
                    Game.FightManager.Instance.AddHero(ID, i, 5.0f);
                }
                i++;
            }
            i = 0;
            foreach (uint ID in newhand.TriggerAddMonster)
            {
                if (ID != 0)
                {
                    Game.FightManager.Instance.AddEnemy(ID, i, 5.0f);
                }
                i++;
            }
            for(i = 0; i < newhand.TriggerAddPower.Length; ++i)
            {
                if(newhand.TriggerAddPower[i] != 0)
                {
                    // Each nonzero entry receives the configured PowerMax amount.
                    Game.FightManager.Instance.AddPowerByCsvID(newhand.TriggerAddPower[i], GameConfig.Instance.GetFloat("PowerMax"));//直接添加要填满
                }
            }
            // The unlock is recorded only during a fight, keyed by the current battle seed.
            if (newhand.TriggerOpenManualSkill && Game.FightManager.Instance.IsFighting())
            {
                lOpenManualSkillActID.Add((int)Game.FightManager.Instance.m_uCurrentBattleSeed);
            }
        }

        /// <summary>
        /// 处理当前引导结果
        /// </summary>
        /// <param name="bImmediately">检查延迟开关关掉和NextID跳转</param>
        public void ProcessCurrent(bool bImmediately)
        {
            if (GetInstance().CurrentNewhand1 == null)
                return;
            // Only a slowed time scale is restored to 1; values of 1 or more are left unchanged.
            if (Time.timeScale < 1)
            {
                Time.timeScale = 1;
            }
            // On a non-immediate call with DelayTime > 0, this branch starts the wait and returns.
            // FixedUpdate later calls ProcessCurrent(true) once the deadline passes. Calls made
            // during the wait return at the m_bDelayComplete check.
            if (!bImmediately)
            {
                if (m_bDelayComplete)
                {
                    return;
                }
                else if (GetInstance().CurrentNewhand1.DelayTime > 0)//启用延迟
                {
                    m_bDelayComplete = true;
                    fDelayComplete = Time.realtimeSinceStartup + GetInstance().CurrentNewhand1.DelayTime;
                    // Lets the fight resume while the delay runs.
                    if (Game.FightManager.Instance.bStopFight)
                        Game.FightManager.Instance.bStopFight = false;
                    ScriptInstanceState.Instance.CallFunction("DlgActHelp_Script", "HideAll",typeof(bool),true);
                    ScriptInstanceState.Instance.CallFunction("DlgActHelp_Script", "FullSprite");
                    return;
                }
            }

            // Clears the wait so that later non-immediate calls are processed again.
            m_bDelayComplete = false;

            string dlg = "";
            // "NULL" means the step has no dialog to reopen. Steps that wait for the fight to end
            // skip the reopening.
            if (GetInstance().CurrentNewhand1.GetCloseDlg() != "NULL" &&
                !GetInstance().CurrentNewhand1.TriggerEndFight)//等待战斗结束前不要弹UI
            {
                dlg = GetInstance().CurrentNewhand1.GetCloseDlg();
                 ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "a2307");
                 ScriptInstanceState.Instance.CallFunction("DlgFightFuntion_Script", "a2307");
                 DlgFight.singleton.TiggerGroupAnim();
                Game.Common.Singleton<UIManager>.singleton.SetVisible(GetInstance().CurrentNewhand1.GetCloseDlg(), true, "");
            }
            if (bNextAutoFight)
            {
                ScriptInstanceState.Instance.CallFunction("ScriptMain", "Act_EnableAutoFight", typeof(bool), true);
                bNextAutoFight = false;
            }

            // Stays true when NextID is 0 or less, or when the next ID cannot be found, so the
            // clean-up branch runs.
            bool bNoNext = true;
            if (GetInstance().CurrentNewhand1.NextID > 0)
            {
                DataActHelp newhand = DataActHelpManager.GetInstance().FindById(GetInstance().CurrentNewhand1.NextID);
                if (newhand != null)
                {
                    bNoNext = false;
                    ScriptInstanceState.Instance.CallFunction("ScriptMain", "Act_SetCurrentNewHand", typeof(DataActHelp), newhand);
                    // Applies the triggers of whatever CurrentNewhand1 holds after the script
                    // call, not of the record found above.
                    OnNewhandTrigger(GetInstance().CurrentNewhand1);
                    // Used when the next step needs no click (ClickNext 0), has Dir > -1, and the
                    // step has TimeStop 0. It shows Dlg_ScreenBox and runs WaitNextNewHand through
                    // the timer manager 0.1 s later.
                    if (newhand.ClickNext == 0 && newhand.Dir > -1 && GetInstance().CurrentNewhand1.TimeStop == 0)
                    {
                        Game.Common.Singleton<UIManager>.singleton.ShowDlgImmediate("Dlg_ScreenBox", true, "");//避免总是卡住，小地图点击卡住的bug
                        Game.Logic.CustomTimerMgr.GetInstance().SetTimer(Game.Data.TimeActionDefine.ENewHand_WaitNewHand, "ScriptMain", "WaitNextNewHand", 0.1f);//延期，等待其他关闭
                    }
                    ScriptInstanceState.Instance.CallFunction("DlgActHelp_Script", "FillHTMLNotes2", typeof(DataActHelp), GetInstance().CurrentNewhand1);
                    // dlg keeps the dialog name only if it was reopened above, and stays ""
                    // otherwise.
                    if (GetInstance().CurrentNewhand1.GetCloseDlg() == dlg)
                    {
                        ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "Hide");//因为引导前关掉再打开了UI，防止被挡住这里再挡一次
                        ScriptInstanceState.Instance.CallFunction("DlgFightFuntion_Script", "Hide");
                    }
                    //重置停止战斗
                    if (Game.FightManager.Instance.bStopFight)
                        Game.FightManager.Instance.bStopFight = false;
                }
            }

            // The step is cleared before resuming, so the resumed step starts from an empty
            // current state.
            if (bNoNext)
            {
                //没有下一步了清空目前的
                //清理目前引导状态
                if (Game.FightManager.Instance.bStopFight)
                    Game.FightManager.Instance.bStopFight = false;
                Game.Common.Singleton<UIManager>.singleton.SetVisibleCheck("DlgActHelp", false, "");
                ClearCurrentNewHand();
                
                if (UnActiveNewHand.Count > 0)//处理被压栈的引导
                {
                    // Takes the most recently pushed ID, triggers it, then removes it from the
                    // stack.
                    int nNewHelpID = UnActiveNewHand[UnActiveNewHand.Count - 1];
                    TiggerNewHelper(nNewHelpID);
                    UnActiveNewHand.Remove(nNewHelpID);//清理准备新指引
                }
            }

        }

        public void TiggerNewHelper(int nID)
        {
            // Recorded even when the lookup fails and the method returns early.
            nTopNewhandID = nID;
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "Act_SetCurrentNewHand", typeof(DataActHelp), DataActHelpManager.GetInstance().FindById(nID));
            // The lookup result may be null, so this checks what the script actually left as
            // current.
            if (GetInstance().CurrentNewhand1 == null)
                return;
            OnNewhandTrigger(GetInstance().CurrentNewhand1);
            // Guide steps with ActIDTigger -1 are counted once per ID in Client.m_dicNewHelperID.
            // The mission name uses the ID padded to eight digits, so 123 becomes "00000123".
            if (GetInstance().CurrentNewhand1.ActIDTigger == -1 && !Client.Instance.m_dicNewHelperID.ContainsKey(GetInstance().CurrentNewhand1.ID))
            {
                Client.Instance.m_dicNewHelperID.Add(GetInstance().CurrentNewhand1.ID, 1);
                TDGAMission.OnBegin("新手指引:" + GetInstance().CurrentNewhand1.ID.ToString("D8"));
            }

            // A step that names a dialog to close hides the main fight UI while it runs.
            if (GetInstance().CurrentNewhand1.GetCloseDlg() != "NULL")
            {
                ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "Hide");//因为引导前关掉再打开了UI，防止被挡住这里再挡一次
                ScriptInstanceState.Instance.CallFunction("DlgFightFuntion_Script", "Hide");
                DlgFight.singleton.CloseFightGroup();//无脑关掉主界面UI
            }

            // Drops any wait left over from an earlier step so that the new step can be finished.
            m_bDelayComplete = false;
        }

        /// <summary>
        /// True only in the battle whose seed was recorded by OnNewhandTrigger.
        /// </summary>
        public bool IsOpenManualSkill()
        {
            return lOpenManualSkillActID.Contains((int)Game.FightManager.Instance.m_uCurrentBattleSeed);
        }

        /// <summary>
        /// Full reset, including the pushed-step stack, the repeat guard and the battle unlock
        /// list. ClearCurrentNewHand, by contrast, keeps the stack.
        /// </summary>
        public void ClearData()
        {
            ClearCurrentNewHand();
            bNextAutoFight = false;
            bWaitXP = false;
            fDelayComplete = 0;
            m_bDelayComplete = false;
            UnActiveNewHand.Clear();
            nLastNewhandID = 0;
            bReturnLast = false;
            GetInstance().CurrentNewhand1 = null;
            fAutoPressTime = 0;
            StopNewHandDlg.Clear();
            lOpenManualSkillActID.Clear();
        }

        /// <summary>
        /// Cancels the ELoop_SystemActHelpUpdate timer through CustomTimerMgr. The removal takes
        /// effect on that manager's next Update.
        /// </summary>
        public void ClearCurrentNewHand()
        {
            fAutoPressTime = 0;
            GetInstance().CurrentNewhand1 = null;
            CustomTimerMgr.GetInstance().RemoveTimer(Game.Data.TimeActionDefine.ELoop_SystemActHelpUpdate);
            if (Game.Common.Singleton<UIManager>.singleton.IsVisible("DlgActHelp"))
            {
                Game.Common.Singleton<UIManager>.singleton.SetVisible("DlgActHelp", false, string.Empty);
            }
        }

        /// <summary>
        /// Steps through NextID links without showing them, for steps that have no controls. A step
        /// with controls stops the skip and nothing happens.
        /// </summary>
        public void FastSkip()
        {
            if (GetInstance().CurrentNewhand1 == null)
                return;
            if (GetInstance().CurrentNewhand1.ControlPath.Length > 0)
                return;
            else if (GetInstance().CurrentNewhand1.NextID == 0)
                ProcessCurrent(false);
            else
            {
                // A next step with any effect (controls, added units or power, fight end, a dialog
                // to show, or a skill unlock) is reached through ProcessCurrent, so that its
                // triggers and script setup run.
                DataActHelp nextNewhand = DataActHelpManager.GetInstance().FindById(GetInstance().CurrentNewhand1.NextID);
                if (nextNewhand == null)
                {
                    ProcessCurrent(false);
                    return;
                }
                bool bShow = false;
                if (nextNewhand.ControlPath.Length > 0)
                    bShow = true;
                for (int i = 0; i < nextNewhand.TriggerAddHero.Length; ++i)
                    if (nextNewhand.TriggerAddHero[i] != 0)
                        bShow = true;
                for (int i = 0; i < nextNewhand.TriggerAddMonster.Length; ++i)
                    if (nextNewhand.TriggerAddMonster[i] != 0)
                        bShow = true;
                for (int i = 0; i < nextNewhand.TriggerAddPower.Length; ++i)
                    if (nextNewhand.TriggerAddPower[i] != 0)
                        bShow = true;
                if (nextNewhand.TriggerEndFight)
                    bShow = true;
                if (nextNewhand.GetShowDlg() != "NULL")
                    bShow = true;
                if (nextNewhand.TriggerOpenManualSkill)
                    bShow = true;
                if (bShow)//有特殊效果停下来
                    ProcessCurrent(false);
                else //无特殊效果跳下一级
                {
                    // A plain step is made current directly, without OnNewhandTrigger or the
                    // script call. The recursion continues from it.
                    GetInstance().CurrentNewhand1 = nextNewhand;
                    FastSkip();
                }
            }
        }

        public void FixedUpdate()
        {
            if (GetInstance().CurrentNewhand1 == null)
                return;
            // When the deadline passes, shows DlgCut if the step ends the fight and a fight is
            // running, then finishes the step immediately.
            if (m_bDelayComplete)//延迟时间后关闭
            {
                if (Time.realtimeSinceStartup >= fDelayComplete)
                {
                    fDelayComplete = 0;
                    if (GetInstance().CurrentNewhand1.TriggerEndFight && Game.FightManager.Instance.IsFighting())
                    {
                        Game.Common.Singleton<UIManager>.singleton.ShowDlgImmediate("DlgCut", true, "");
                    }
                    ProcessCurrent(true);
                    m_bDelayComplete = false;
                }
            }
            else
            {
                if (StopNewHandDlg.Count > 0)//暂时其他界面接管指引
                    return;

                bool bAutoPress = false;
                // Nothing in the branch that handles controls resets fAutoPressTime, so simulated
                // presses repeat on later ticks while the step stays current.
                if (fAutoPressTime > 0 && (fStartAutoPressTime + fAutoPressTime < Time.realtimeSinceStartup))
                    bAutoPress = true;//开始时间+持续时间过去了


                ListIXUIObjectStruct objs = new ListIXUIObjectStruct();
                int nHide = 0;
                bool bMask = false;
                // With more than one control, a control is left out while an active object exists
                // at its path plus "Not". For example, "A/B" is left out while "A/BNot" is active.
                if (GetInstance().CurrentNewhand1.ControlPath.Length > 1)
                    bMask = true;
                if (GetInstance().CurrentNewhand1.ControlPath.Length > 0)
                {
                    for (int i = 0; i < GetInstance().CurrentNewhand1.ControlPath.Length; ++i)
                    {
                        IXUIObject uiObj = Game.Common.Singleton<UIManager>.singleton.FindUIObject(GetInstance().CurrentNewhand1.ControlPath[i]);
                        if (uiObj != null)
                        {
                            if (uiObj.gameObject.activeInHierarchy)
                            {
                                if (bAutoPress)
                                {
                                    //自动触发
                                    if (GetInstance().CurrentNewhand1.DragFight)
                                    {
                                        // The drag vector is set before the simulated release of
                                        // the press.
                                        DlgFight.singleton.m_vDrag = new Vector2(100, 100);
                                        UIScriptHelper.Script_SendMsgOnPress(uiObj, false);
                                    }
                                    else
                                    {
                                        UIScriptHelper.Script_SendMsgOnClick(uiObj);
                                    }
                                }
                                if (bMask)
                                {
                                    IXUIObject notObj = Game.Common.Singleton<UIManager>.singleton.FindUIObject(GetInstance().CurrentNewhand1.ControlPath[i]+"Not");
                                    if(notObj == null || !notObj.gameObject.activeInHierarchy)
                                        objs.Data.Add(uiObj);
                                }
                                else
                                    objs.Data.Add(uiObj);
                            }
                            else
                                nHide++;
                        }
                    }

                    if (GetInstance().CurrentNewhand1.ControlPath.Length == 1)
                    {
                        // A single-control step does not show or refresh the dialog on the tick it
                        // was auto-pressed.
                        if (bAutoPress)//单个引导自动模拟点击需要延迟
                            return;
                    }

                    // Finishes the step when every control exists but is hidden, and there is more
                    // than one. With three paths all found inactive it finishes; if one path is
                    // not found, nHide is 2 and it keeps waiting.
                    if (nHide > 1 && GetInstance().CurrentNewhand1.ControlPath.Length == nHide)//操作界面全部没有
                    {
                        ProcessCurrent(false);
                        return;
                    }
                }
                else
                {
                    // Steps with no controls that add several heroes or monsters are finished once
                    // the help dialog is visible. In either case the tick ends here.
                    if (GetInstance().CurrentNewhand1.TriggerAddHero.Length > 1 ||
                        GetInstance().CurrentNewhand1.TriggerAddMonster.Length > 1)
                    {
                        if (Game.Common.Singleton<UIManager>.singleton.IsVisible("DlgActHelp"))
                            ProcessCurrent(false);//单纯添加多人没意义
                        return;
                    }
                    // On auto-press, a step with no controls turns auto-press off and then skips
                    // forward.
                    if (bAutoPress)//自动触发npc特效
                    {
                        fAutoPressTime = 0;//关闭了自动出发
                        fStartAutoPressTime = 0;
                        FastSkip();
                        return;
                    }
                }

                // Runs every tick while targets exist or DlgShow is 0 or more, so the display is
                // reapplied continuously.
                if (objs.Data.Count > 0 || GetInstance().CurrentNewhand1.DlgShow >= 0)
                {
                    ScriptInstanceState.Instance.CallFunction("ScriptMain", "DlgActHelpShow", typeof(ListIXUIObjectStruct), objs);//各种UI指引恢复
                    if (GetInstance().CurrentNewhand1.GetCloseDlg() != "NULL")
                    {
                        ScriptInstanceState.Instance.CallFunction("DlgFightFuntion_Script", "Hide");
                        ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "Hide");
                        DlgFight.singleton.CloseFightGroup();
                    }
                    // ShowDlg holds either one dialog name, or "FuncName;3", which calls
                    // ScriptMain.FuncName(3). int.Parse throws if the second part is not an
                    // integer.
                    List<string> showDlgParams = GameUtility.Instance.SplitString(GetInstance().CurrentNewhand1.GetShowDlg(), ';');
                    if (showDlgParams.Count == 1)
                    {
                        UIScriptHelper.Script_SetDlgVisibleCheckNULL(GetInstance().CurrentNewhand1.GetShowDlg(), true);
                    }
                    else if (showDlgParams.Count == 2)
                    {
                        string funcName = showDlgParams[0];
                        int nParam = int.Parse(showDlgParams[1]);
                        GameUtility.Instance.CallFunction("ScriptMain", funcName, nParam);
                    }
                }
                else
                {
                    // DelayTime at or below 0.0001 counts as no delay, and the help dialog is
                    // hidden.
                    if (GetInstance().CurrentNewhand1.DelayTime <= 0.0001f)
                    {
                        Game.Common.Singleton<UIManager>.singleton.SetVisibleCheck("DlgActHelp", false, "");
                    }
                    // When no controls are found, a step with Dir > 0 is finished, but only while
                    // the help dialog is visible.
                    if (GetInstance().CurrentNewhand1.Dir > 0 && Game.Common.Singleton<UIManager>.singleton.IsVisible("DlgActHelp"))//没找到可操作区域直接向下看显示下一个，特效指针UI打开过
                        ProcessCurrent(false);//对话框猫最上层，跳过会检查关闭
                }
            }
        }


        private static ActHelperMgr _instance;
    }
}

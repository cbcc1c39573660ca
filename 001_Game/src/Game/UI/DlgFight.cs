/*
 * Drives the in-battle HUD for the player's side: a list of fighter cards with HP, power and skill
 * buttons, the target's HP bar with a trailing damage bar, level-progress markers, PVP round
 * countdowns, PK and boss warning flashes, and the arena speed banner. Fight state is read from
 * the FightManager instance cached in FightMgr, and most public refresh methods return at once
 * unless the dialog is both visible and prepared. Animated parts run on CustomTimerMgr timers
 * registered and removed by id. Many steps call functions of the "DlgFight_Script" script
 * instance, which answer by calling the On... methods here. OnSetVisible(true) resets the
 * per-fight flags and runs the first full refresh.
 */
namespace Game.UI
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Game.Common;
    using Game.Data;
    using Game.Logic;
    using Game.UI.UICommon;

    /// <summary>
    /// Panel, supplied by DlgBase, gives typed access to the widgets of the DlgFightBehaviour
    /// layout. Every method here reaches the UI through it.
    /// </summary>
    public class DlgFight : DlgBase<DlgFight, DlgFightBehaviour>
    {
        /// <summary>
        /// Real-time stamp that UpdateFightHud refreshes after each HUD update. Update waits until
        /// this stamp is more than one second old before it starts draining the trailing HP bar.
        /// </summary>
        public float LastHpCheckTime;

        // 标示闪避成功的 特效
        // Sprite_BGFightD[4], 用在卡牌上边
        private IXUIGroup[] m_FightBtnAnim = new IXUIGroup[4];

        // 关卡进度显示
        // 7个分段,除去头，尾，以下几个约定好一定要从大到小顺序排列
        private IXUISprite[] m_uiSprite_LevelProcess = new IXUISprite[7];

        // 效果显示
        // Sprite_Recovery_Attack,攻击回复
        private IXUISprite[] uiSprite_Recovery_Attack = new IXUISprite[3];

        // Sprite_Fly_Attack, 空击提升
        private IXUISprite[] uiSprite_Fly_Attack = new IXUISprite[3];

        // Group_upEffect,历史伤害值对比时，提升后的效果
        private IXUIGroup[] uiGroup_upEffect = new IXUIGroup[3];

        // 走到终点时，显示的评分
        //Sprite_scoreC ~ Sprite_scoreSSS
        private IXUISprite[] uiSprite_Score = new IXUISprite[6];

        // 攻击精灵初始化点
        private Vector3[] m_SpriteInitPos = new Vector3[4];

        // 当前角色的 战斗信息
        public FightManager FightMgr = null;

        // 是否是 boss 战关卡， 超级防守的 时候，也采用这种方式
        public bool bInBossLevel = false;

        /// <summary>
        /// Set by UpdateFightHud when the target took damage. While it is true, Update drains the
        /// trailing HP bar and advances the special reward counter. It is cleared when the trailing
        /// bar falls below the real bar or below 0.05, and again by OnSetVisible.
        /// </summary>
        public bool bHpBarAnimating = false;

        public bool bRefreshPending = false;

        /// <summary>
        /// Set by StartPKWarning and cleared by StopPKWarning. While this flag or bInBossLevel is
        /// true, FightUpdatePKWarning keeps flashing the warning sprites.
        /// </summary>
        public bool bPKWarningActive = false;

        // 警报的时间，不一定一定显示，
        public float m_fPKWarningStartTime = 0;

        // 显示最后一次波boss的时间
        public float m_BossWarningTime = 0;

        public float m_fBossPromptTime = 0;

        // 是否全部怪物死亡 ， boss 车 关卡
        public bool bAllMonsterDie = false;

        // 对手人物信息， 隐藏时间
        public float m_fFightInfoHideTime = 0;

        // 对手人物信息 延迟消失
        public bool bDelayCloseFightInfo = false;

        // 第一次关卡显示
        public bool m_bFirstShowLevelInfo = false;

        // 进入关卡 时间
        public float m_fFirstShowBeginTime = 0;

        /// <summary>
        /// Index of the card currently held down, or -1 when none is held. PressProcess sets it on
        /// press and resets it on release. LongPressUI reads it, and RefreshRolePower shows the
        /// skill tip only on this card.
        /// </summary>
        public int m_nSPTipPress = -1;

        // 是否需要展示 神速的信息
        public bool m_bNeedSpeed = false;

        // 当前出招方 信息的 Label 高度
        public float m_fSkillLabelY = 0;
        // 当前出招方消息的 背景框高度
        public float m_fSkillSpriteY = 0;

        // 特殊机会的 金币总量
        public int nSpecialRewardNum = 0;
        // 特殊机会的 当前金币
        public int nCurrSpecialRewardNum = 0;
        // 金币叠加
        public int nSpecialRewardAdd = 0;
        // 更新金币数量
        public bool bUpdateSpecialRewardNum = false;

        // 显示XP珠特效
        public bool m_bShowXPEffect = true;

        // 开场时进入战斗UI，刷新技能时所用

        public List<IXUISprite> MoveObjes = new List<IXUISprite>();
        /// <summary>
        /// Kept in step with MoveObjes and MoveScale: entry i is the target local position for
        /// MoveObjes[i]. RefreshAttackSprites fills all three lists and AttackMove empties them.
        /// </summary>
        public List<Vector3> MovePos = new List<Vector3>();
        /// <summary>
        /// Target scale for each queued icon, at the same index as MoveObjes and MovePos.
        /// </summary>
        public List<Vector3> MoveScale = new List<Vector3>();
        // 是否可以进入玩家回合
        public bool CanSwitchRound = false;

        // 按压时间
        float fPressTime = 0;
        // 真实按压时间
        float fRealPressTime = 0;
        // 是否长按
        bool bLongPress = false;

        // 手势拖动时候改变力度位置
        public Vector2 m_vDrag = Vector2.zero;

        /// <summary>
        /// Name of the card child that Update switches on to grey out a card whose attack button
        /// can't be used.
        /// </summary>
        public string SpritePressNot = "Sprite_PressNot";
        /// <summary>
        /// Attack-count text that means no attacks are left. Update compares GetAttackNumText
        /// against it.
        /// </summary>
        public string SpriteZero = "0";

        public bool bHideFightGroup = false;

        public override string fileName
        {
            get
            {
                return "DlgFight.UI";
            }
        }

        public override bool IsScriptUpdating
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Fills the widget arrays from Panel in a fixed order. The score sprites go C, B, A, S,
        /// SS, SSS, so the rank index given to ShowFightScore runs from lowest to highest. Init
        /// then hides the markers, score sprites, special-hit labels and PK warning, caches the
        /// base size of the skill tip, and calls the script's setup function. RefreshFighterList
        /// depends on the cached sizes: it grows each tip background by exactly how much taller its
        /// description label became.
        /// </summary>
        public override void Init()
        {
            FightMgr = FightManager.Instance;

            m_uiSprite_LevelProcess[0] = Panel.m_LevelInfo_ProcessPert0;
            m_uiSprite_LevelProcess[1] = Panel.m_LevelInfo_ProcessPert1;
            m_uiSprite_LevelProcess[2] = Panel.m_LevelInfo_ProcessPert2;
            m_uiSprite_LevelProcess[3] = Panel.m_LevelInfo_ProcessPert3;
            m_uiSprite_LevelProcess[4] = Panel.m_LevelInfo_ProcessPert4;
            m_uiSprite_LevelProcess[5] = Panel.m_LevelInfo_ProcessPert5;
            m_uiSprite_LevelProcess[6] = Panel.m_LevelInfo_ProcessPert6;

            uiSprite_Recovery_Attack[0] = Panel.m_Sprite_Recovery_Attack1;
            uiSprite_Recovery_Attack[1] = Panel.m_Sprite_Recovery_Attack2;
            uiSprite_Recovery_Attack[2] = Panel.m_Sprite_Recovery_Attack3;

            uiSprite_Fly_Attack[0] = Panel.m_Sprite_Fly_Attack1;
            uiSprite_Fly_Attack[1] = Panel.m_Sprite_Fly_Attack2;
            uiSprite_Fly_Attack[2] = Panel.m_Sprite_Fly_Attack3;

            uiGroup_upEffect[0] = Panel.m_Group_upEffect1;
            uiGroup_upEffect[1] = Panel.m_Group_upEffect2;
            uiGroup_upEffect[2] = Panel.m_Group_upEffect3;

            uiSprite_Score[0] = Panel.m_Sprite_scoreC;
            uiSprite_Score[1] = Panel.m_Sprite_scoreB;
            uiSprite_Score[2] = Panel.m_Sprite_scoreA;
            uiSprite_Score[3] = Panel.m_Sprite_scoreS;
            uiSprite_Score[4] = Panel.m_Sprite_scoreSS;
            uiSprite_Score[5] = Panel.m_Sprite_scoreSSS;

            Panel.m_Group_Fly.SetVisible(false);
            Panel.m_Group_Recovery.SetVisible(false);

            // All seven markers start hidden. UpdateLevelProcess later places and shows the first
            // roundCount - 1 of them.
            for (int i = 0; i < m_uiSprite_LevelProcess.Length; i++)
            {
                m_uiSprite_LevelProcess[i].SetVisible(false);
            }

            Panel.m_Group_Enemy.VisbleHideMode = true;

            // Each card that has the child overwrites the cached heights, so the values kept come
            // from the last card in the list that has them.
            for (int i = 0; i < Panel.m_List_Fighter.Count; i++)
            {
                IXUIListItem listItem = Panel.m_List_Fighter.GetItemByIndex(i);
                listItem.VisbleHideMode = true;

                IXUILabel labelDesc = listItem.GetUIObject("Label_SkillDesc") as IXUILabel;
                if (labelDesc != null)
                {
                    m_fSkillLabelY = labelDesc.RelativeSize.y;
                }

                IXUISprite spriteTip = listItem.GetUIObject("Sprite_TipBg") as IXUISprite;
                if (spriteTip != null)
                {
                    m_fSkillSpriteY = spriteTip.RelativeSize.y;

                }
            }

            Panel.m_List_Fighter.VisbleHideMode = true;

            Panel.m_Progress_breakCountDown.SetIgnoreInput(false);
            // 敌人信息
            Panel.m_Group_Enemy.SetIgnoreInput(false);
            Panel.m_Group_Score.SetIgnoreInput(false);

            // Six is the length of uiSprite_Score, one sprite per rank from C to SSS.
            for (int i = 0; i < 6; i++)
            {
                uiSprite_Score[i].SetVisible(false);
            }

            Panel.m_Label_SpecialHitTip.SetHide(true);
            Panel.m_Label_SpecialHit.SetHide(true);
            Panel.m_Label_SpecialRewardTip.SetHide(true);
            Panel.m_Label_SpecialReward.SetHide(true);
            Panel.m_Sprite_PKWarning.SetVisible(false);

            Panel.m_Label_TVTEnemyScore.SetVisible(false);
            Panel.m_Label_TVTSelfScore.SetVisible(false);

            // Calls the script function by that name. UnhideAnchors calls the same function after
            // restoring the panel.
            ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "a2307");

            return;
        }

        public override void Reset()
        {
            return;
        }

        public override void OnShow()
        {
            base.OnShow();
        }

        /// <summary>
        /// Rebuilds the fighter cards only when the dialog is visible and prepared.
        /// </summary>
        protected override void OnRefresh()
        {
            if (IsDlgVisible())
            {
                RefreshFighterList();
            }
        }

        /// <summary>
        /// Guard used by most methods here: true only when the dialog is visible and Prepared is
        /// set. Until then the Panel widgets are not touched.
        /// </summary>
        public bool IsDlgVisible()
        {
            if (IsVisible() && Prepared)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Does not deactivate the panel. It moves the panel's local z to -100000 instead.
        /// ShowEnemy and ShowSpeed test for exactly this z value, and UnhideAnchors sets it back to
        /// 0. The script's Hide function is called even when the dialog is not visible.
        /// </summary>
        public void Hide()
        {
            if (IsDlgVisible())
            {
                Vector3 scale = Panel.transform.localPosition;
                scale.z = -100000.0f;
                Panel.transform.localPosition = scale;
            }

            ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "Hide");
        }

        /// <summary>
        /// Undoes the partial reveals made by ShowEnemy and ShowSpeed on all three anchors, then
        /// puts the panel back at z = 0. This only happens when Prepared is set. The script
        /// function named "a2307" runs in either case.
        /// </summary>
        public void UnhideAnchors()
        {
            if (Prepared)
            {
                LowerAnchor(Panel.m_Anchor_BottomLeft);
                LowerAnchor(Panel.m_Anchor_Center1);
                LowerAnchor(Panel.m_Anchor_Center);

                Vector3 scale = Panel.transform.localPosition;
                scale.z = 0.0f;
                Panel.transform.localPosition = scale;
            }
            ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "a2307");
        }

        /// <summary>
        /// Null anchors are skipped. Only an anchor whose z is above 50000, halfway to the 100000
        /// that ShowEnemy or ShowSpeed add, is lowered by 100000. Example: an anchor raised from 0
        /// to 100000 returns to 0, and a second call leaves it at 0 because 0 is not above 50000.
        /// </summary>
        private static void LowerAnchor(IXUIGroup anchor)
        {
            if (anchor != null)
            {
                Vector3 v = anchor.GetLocalPos();
                if (v.z > 50000.0f)
                {
                    v.z -= 100000.0f;
                    anchor.SetLocalPos(v);
                }
            }
        }

        /// <summary>
        /// Acts only while the panel sits at the z of -100000 set by Hide. On the player's round it
        /// raises the bottom-left anchor by 100000, and on the enemy's round it raises the Center1
        /// anchor. LowerAnchor takes that offset back off.
        /// </summary>
        public void ShowEnemy()
        {
            if (IsDlgVisible() && Panel.transform.localPosition.z == -100000.0f)
            {
                if (Panel.m_Anchor_BottomLeft != null && FightMgr.IsYouRound())
                {
                    Vector3 v = Panel.m_Anchor_BottomLeft.GetLocalPos();
                    v.z += 100000.0f;
                    Panel.m_Anchor_BottomLeft.SetLocalPos(v);
                }
                if (Panel.m_Anchor_Center1 != null && !FightMgr.IsYouRound())
                {
                    Vector3 v = Panel.m_Anchor_Center1.GetLocalPos();
                    v.z += 100000.0f;
                    Panel.m_Anchor_Center1.SetLocalPos(v);
                }
            }
        }

        /// <summary>
        /// Same z raise as ShowEnemy, but for the center anchor. TimeUpdate calls it when the arena
        /// speed banner starts in a PVP fight.
        /// </summary>
        public void ShowSpeed()
        {
            if (IsDlgVisible() && Panel.transform.localPosition.z == -100000.0f)
            {
                if (Panel.m_Anchor_Center != null)
                {
                    Vector3 v = Panel.m_Anchor_Center.GetLocalPos();
                    v.z += 100000.0f;
                    Panel.m_Anchor_Center.SetLocalPos(v);
                }
            }
        }


        /// <summary>
        /// Replays the "DlgFight_Group_Anim_D" clip on each card's Group_Anim child. Cards without
        /// the group, without an Animation, or without that clip are skipped.
        /// </summary>
        public void TiggerGroupAnim()
        {
            if (!IsDlgVisible())
            {
                return;
            }

            for (int i = 0; i < Panel.m_List_Fighter.Count; i++)
            {
                IXUIListItem listItem = Panel.m_List_Fighter.GetItemByIndex(i);



                IXUIGroup animGroup = listItem.GetUIObject("Group_Anim") as IXUIGroup;

                if (animGroup != null)
                {
                    Animation anim = animGroup.GetAnim();
                    if (null != anim)
                    {
                        AnimationState animState = anim["DlgFight_Group_Anim_D"];
                        if (animState != null)
                        {
                            // Stopping first makes a clip that is already running start over from
                            // its first frame instead of carrying on.
                            anim.Stop();
                            anim.Play("DlgFight_Group_Anim_D");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Timer callback registered by StartLevelProcessTimer. It does work only while the fight
        /// is in the go phase, and places the progress bar, its head and the round markers from how
        /// far the first present fighter has walked.
        /// </summary>
        public void UpdateLevelProcess()
        {
            if (!IsDlgVisible())
            {
                return;
            }

            if (FightMgr.IsFightGo())
            {

                // 先获取第一个角色的位置
                int fighterIndex = 0;
                Vector3 pos = Vector3.zero;
                // fighterIndex counts the null slots before the first present fighter, so
                // SceneBoundX is read for that fighter's own slot.
                foreach (Fighter current in FightMgr.RoleFighter)
                {
                    if (current != null)
                    {
                        pos = current.Pos;
                        break;
                    }
                    fighterIndex++;
                }

                int roundCount = FightMgr.MaxRoundCount;
                if (roundCount == 1)
                {

                    Panel.m_Progress_LevelProcess.value = 1.0f;
                }
                else
                {
                    // Progress = (distance walked from the bound + one spacing) / (rounds ×
                    // spacing). Example: spacing 10, 3 rounds, fighter 5 units past its bound
                    // gives (5 + 10) / 30 = 0.5.
                    Panel.m_Progress_LevelProcess.value = (Mathf.Abs(pos.x - FightMgr.SceneBoundX[fighterIndex]) + SceneManager.Instance.repeatSpacing) / (roundCount * SceneManager.Instance.repeatSpacing);
                }

                IXUIObject head = Panel.m_LevelInfo_ProcessHead;
                IXUIObject progress = Panel.m_Progress_LevelProcess;

                Vector3 localPos = Panel.m_Progress_LevelProcess.GetLocalPos();

                if (roundCount > 1)
                {
                    // Marker i sits at fraction (i + 1) / roundCount of the bar width, measured
                    // leftwards from the bar's right end (centre x plus half width). Example:
                    // width 300 centred at 0 with 3 rounds puts markers at x = 50 and x = -50.
                    for (int i = 0; i < roundCount - 1; ++i)
                    {
                        IXUIObject clone = m_uiSprite_LevelProcess[i];
                        clone.gameObject.transform.localPosition = new Vector3(localPos.x + progress.RelativeSize.x / 2.0f - progress.RelativeSize.x * ((float)(i + 1) / (float)roundCount),
                                                                               clone.gameObject.transform.localPosition.y,
                                                                               clone.gameObject.transform.localPosition.z);
                        clone.SetVisible(true);
                    }
                }

                // The head uses the same right-to-left mapping as the markers, with the current
                // progress value as its fraction. A value of 0.5 on a 300-wide bar centred at 0
                // puts it at x = 0.
                head.gameObject.transform.localPosition = new Vector3(localPos.x + progress.RelativeSize.x / 2.0f - progress.RelativeSize.x * Panel.m_Progress_LevelProcess.value,
                                                                      head.gameObject.transform.localPosition.y,
                                                                      head.gameObject.transform.localPosition.z);

                Panel.m_Progress_LevelProcess.SetVisibleCheck(true);
                Panel.m_LevelInfo_ProcessHead.SetVisibleCheck(true);

                Panel.m_Label_LevelProcess.SetVisibleCheck(false);

                Panel.m_Label_FastLevel.SetVisibleCheck(false);
            }

        }

        /// <summary>
        /// Runs every frame. It updates one card's grey-out overlay per frame in round-robin order,
        /// then, while bHpBarAnimating is set, advances the special reward counter and drains the
        /// trailing HP bar.
        /// </summary>
        public override void Update()
        {
            float realTime = Time.realtimeSinceStartup;

            if (FightMgr.RoleFighter.Count > 0)
            {
                // frameCount modulo the fighter count picks one card per frame. Example: 4
                // fighters on frame 10 gives card 2, so every card is refreshed once every four
                // frames.
                int index = Time.frameCount % FightMgr.RoleFighter.Count;
                Fighter hero = FightMgr.RoleFighter[index];
                if (hero != null)
                {
                    IXUIListItem src = Panel.m_List_Fighter.GetItemByIndex(index);

                    // When no attacks are left the overlay is always on. Otherwise it is on only
                    // when CheckCanAttack fails for that slot.
                    if (FightMgr.GetAttackNumText(index) == SpriteZero)
                    {
                        src.SetSprite(SpritePressNot, true);
                    }
                    else
                    {
                        src.SetSprite(SpritePressNot, !(FightMgr.CheckCanAttack(index)));
                    }
                }
            }

            // 血量和力度会有变化
            if (bHpBarAnimating)
            {
                if (bUpdateSpecialRewardNum)
                {
                    // Adds the per-frame step chosen by AddSpecialReward and stops at the target.
                    // The label shown depends on RewardType: 1 for gold, 2 for experience. The
                    // counter only moves while the HP bar animation flag is set.
                    nCurrSpecialRewardNum += nSpecialRewardAdd;
                    if (nCurrSpecialRewardNum > nSpecialRewardNum)
                    {
                        nCurrSpecialRewardNum = nSpecialRewardNum;
                        bUpdateSpecialRewardNum = false;
                    }

                    if (FightMgr.RewardType == 1)
                    {
                        Panel.m_Label_DropMoneyNum.SetText(nCurrSpecialRewardNum.ToString());
                    }
                    else if (FightMgr.RewardType == 2)
                    {
                        Panel.m_Label_DropExpNum.SetText(nCurrSpecialRewardNum.ToString());
                    }
                }



                float deltaTime = realTime - LastHpCheckTime;
                // Nothing drains during the first second after LastHpCheckTime. After that, xx
                // grows from 0 to 1 over the next second.
                if (deltaTime > 1.0f)
                {
                    float xx = deltaTime - 1.0f;
                    if (xx > 1.0f)
                    {
                        xx = 1.0f;
                    }

                    // Each frame keeps (1 - xx) of the current gap between the trailing bar and
                    // the real bar, so the shrinking compounds. Example: HP2 0.8, HP 0.5, 1.5 s
                    // elapsed gives xx 0.5 and HP2 = 0.5 + 0.3 × 0.5 = 0.65. At 2 s, xx is 1 and
                    // HP2 equals HP.
                    float val = (Panel.m_Progress_HP2.value - Panel.m_Progress_HP.value) * (1.0f - xx);
                    Panel.m_Progress_HP2.value = Panel.m_Progress_HP.value + val;

                    if (Panel.m_Progress_HP2.value < Panel.m_Progress_HP.value)
                    {
                        Panel.m_Progress_HP2.value = Panel.m_Progress_HP.value;
                        bHpBarAnimating = false;
                    }

                    // A trailing bar that falls below 0.05 snaps to 0 and ends the animation.
                    if (Panel.m_Progress_HP2.value < 0.05f)
                    {
                        Panel.m_Progress_HP2.value = 0;
                        bHpBarAnimating = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the fast-level challenge label only when a challenge type is set and the fight is
        /// not in the go phase. The sprite and text keys are built by appending the type number to
        /// "DlgFight_SpriteName" and "DlgFight_LabelName". The text is then formatted with the
        /// current count and the maximum. A type outside 1 to 6 leaves the text unformatted.
        /// </summary>
        public void UpdateFastLevel()
        {
            if (!IsDlgVisible())
            {
                return;
            }

            if (FightMgr.m_nFastLevelType == 0)
            {
                Panel.m_Label_FastLevel.SetVisibleCheck(false);
            }
            else if (FightMgr.IsFightGo())
            {
                Panel.m_Label_FastLevel.SetVisibleCheck(false);
            }
            else
            {
                Panel.m_Label_FastLevel.SetVisibleCheck(true);
                int fastType = FightMgr.m_nFastLevelType;
                int maxCnt = FightMgr.m_nFastLevelMaxCnt;
                string spritename = (Client.Instance.GetString("DlgFight_SpriteName" + fastType));
                Panel.m_Sprite_FastLevel.SetSprite(spritename);
                string name = (Client.Instance.GetString("DlgFight_LabelName" + fastType));
                if (fastType == 1)
                {
                    name = string.Format(name, FightMgr.CurrRoundNum, maxCnt);
                }
                else if (fastType == 2)
                {
                    name = string.Format(name, FightMgr.m_RoleTeam.TotalMissNum, maxCnt);
                }
                else if (fastType == 3)
                {
                    name = string.Format(name, FightMgr.m_RoleTeam.TotalAirHitNum, maxCnt);
                }
                else if (fastType == 4)
                {
                    name = string.Format(name, FightMgr.m_RoleTeam.m_uCalcMaxComboNum, maxCnt);
                }
                else if (fastType == 5)
                {
                    float airRate = 0;
                    if (FightMgr.m_RoleTeam.TotalAttackHit > 0)
                    {
                        // The air-hit share is given as a truncated percentage. Example: 7 air
                        // hits out of 20 attack hits gives 35. With no attack hits it stays 0
                        // rather than dividing by zero.
                        airRate = (FightMgr.m_RoleTeam.TotalAirHitNum * 100.0f) / FightMgr.m_RoleTeam.TotalAttackHit;
                    }

                    name = string.Format(name, ((int)airRate), maxCnt);
                }
                else if (fastType == 6)
                {
                    float floorRate = 0;
                    if (FightMgr.m_RoleTeam.TotalAttackHit > 0)
                    {
                        // Same percentage rule as type 5, using floor hits. Example: 3 floor hits
                        // out of 8 gives 37.5, shown as 37.
                        floorRate = (FightMgr.m_RoleTeam.TotalFloorHitNum * 100.0f) / FightMgr.m_RoleTeam.TotalAttackHit;
                    }

                    name = string.Format(name, ((int)floorRate), maxCnt);
                }

                Panel.m_Label_FastLevel.SetText(name);
            }
        }

        // 第一次进入 这个界面 关卡信息显示
        public void ShowLevelInfoOver()
        {
            // Timer callback that OnSetVisible schedules 3 seconds ahead. It hides the round label
            // shown on entry, and only does so once per show because it clears the flag.
            if (m_bFirstShowLevelInfo)
            {
                Panel.m_Label_LevelProcess.SetVisible(false);
                m_bFirstShowLevelInfo = false;
            }
        }

        /// <summary>
        /// Rebuilds every card from the current fighters. RefreshAttackSprites runs first. Then all
        /// cards are reset to hidden with Id -1 and no select or help group. After that, each
        /// present fighter with character data gets its face, element sprites, name and awakening
        /// skill tip, and the method ends by refreshing HP and power.
        /// </summary>
        public void RefreshFighterList()
        {
            if (!IsDlgVisible())
            {
                return;
            }

            #region 展示所有的角色
            RefreshAttackSprites(true);
            int fighterIndex = 0;
            while (fighterIndex < Panel.m_List_Fighter.Count)
            {
                IXUIListItem listItem = Panel.m_List_Fighter.GetItemByIndex(fighterIndex);
                listItem.Id = -1;
                listItem.SetVisibleCheck(false);
                listItem.SetGroup("Group_Select", false);
                listItem.SetGroup("Group_Help", false);
                fighterIndex++;
            }

            fighterIndex = 0;
            while (fighterIndex < FightMgr.RoleFighter.Count)
            {
                Fighter current = FightMgr.RoleFighter[fighterIndex];
                if (current != null)
                {
                    IXUIListItem listItem = Panel.m_List_Fighter.GetItemByIndex(fighterIndex);
                    CharacterData heroData = CharacterDataManager.GetInstance().GetById(current.SessionId);
                    if (current != null)
                    {
                        if (listItem != null)
                        {
                            if (heroData != null)
                            {
                                // Id holds the fighter's SessionId, and GetItemById and
                                // CheckObjectNewhand look cards up by it. DynamicIndex holds the
                                // fighter's Index, which LongPressUI uses to pick from
                                // RoleFighter.
                                listItem.DynamicIndex = (int)current.Index;
                                listItem.Id = (int)current.SessionId;
                                listItem.SetVisibleCheck(true);
                                listItem.SetIconTexture(heroData.GetFacePath());
                                listItem.SetSprite("Sprite_Element", Game.Data.GameUtils.GetElementName(heroData.Grade));
                                listItem.SetSprite("Sprite_BgElement", Game.Data.GameUtils.GetElementName(heroData.Grade));
                                listItem.SetSprite("Sprite_BgElement_sfx", Game.Data.GameUtils.GetElementName(heroData.Grade));
                                listItem.SetText("Label_Name", current.SubTitle);
                                DataSkill data = DataSkillManager.GetInstance().GetDataBySkillID(heroData.AwakeSkillIndex);
                                if (data != null)
                                {
                                    listItem.SetGroup("Panel_SkillTip", false);
                                    listItem.SetText("Label_SkillName", data.GetName());

                                    String skillDesc = GameUtility.Instance.GetSkillDesc(data, (uint)(current.GetSkillLevel(data.SkillID)));
                                    listItem.SetText("Label_SkillDesc", skillDesc);

                                    float fLabelY = 0;
                                    IXUILabel labelDesc = listItem.GetUIObject("Label_SkillDesc") as IXUILabel;
                                    if (labelDesc != null)
                                    {
                                        IXUIObject label = labelDesc;
                                        fLabelY = label.RelativeSize.y;
                                    }

                                    // The tip background grows by the extra height of the wrapped
                                    // description over the base height cached in Init, and never
                                    // shrinks below that base. Example: base label 40 and base
                                    // background 80 with a new label of 64 gives a background of
                                    // 104.
                                    float fAddLabelY = fLabelY - m_fSkillLabelY;
                                    if (fAddLabelY < 0)
                                    {
                                        fAddLabelY = 0.0f;
                                    }

                                    IXUISprite spriteTip = listItem.GetUIObject("Sprite_TipBg") as IXUISprite;
                                    if (spriteTip != null)
                                    {
                                        IXUIObject sprite = spriteTip;
                                        spriteTip.MakeWidget(sprite.RelativeSize.x, m_fSkillSpriteY + fAddLabelY);
                                    }
                                }

                                // The script answers through OnUpdateHeadSprite with the rank and
                                // profession sprite names for this hero.
                                ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "OnUpdateHeadSprite", typeof(uint), heroData.ID);
                            }
                        }
                    }
                }
                fighterIndex++;
            }
            // RefreshFighterHp makes the card of each present fighter visible again, even when no
            // character data was found for it above.
            RefreshFighterHp();
            RefreshRolePower();


            #endregion
        }

        /// <summary>
        /// Finds the card by the Id set in RefreshFighterList. An id with no matching card is
        /// ignored.
        /// </summary>
        public void OnUpdateHeadSprite(uint id, string strRank, string strProfession)
        {
            IXUIListItem listItem = Panel.m_List_Fighter.GetItemById(id);
            if (listItem != null)
            {
                listItem.SetSprite("Sprite_Star0", strRank, true);
                listItem.SetSprite("Sprite_Profession", strProfession);
            }
        }

        /// <summary>
        /// Runs only in break mode. The bar shows remaining break time as a fraction of the
        /// configured "BreakModeTime". Example: 3 s left of 10 gives 0.3. The bar hides itself at
        /// 0.001 or below, and RefreshFightGroup shows it again.
        /// </summary>
        public void UpdateBreakCountDown()
        {
            if (!IsDlgVisible())
			{
                return;
            }

            if(FightMgr.IsFightBreak())
            {
                float percent = FightMgr.GetRemainingBreakTime()/GameConfig.Instance.GetFloat("BreakModeTime");
                Panel.m_Progress_breakCountDown.value = percent;
                if(Panel.m_Progress_breakCountDown.value <= 0.001f)
                {
                    Panel.m_Progress_breakCountDown.SetVisible(false);
                }
            }
        }

        /// <summary>
        /// Draws two power bars per present fighter from the value FightMgr.CountFightersById
        /// returns for that fighter's Id. Below PowerCostSrc, Progress0 fills proportionally and
        /// Progress1 is empty. From PowerCostSrc on, Progress0 is full and Progress1 shows the
        /// excess. The skill tip panel is shown only on the held card during the player's round.
        /// </summary>
        public void RefreshRolePower()
        {
            if (!IsDlgVisible())
            {
                return;
            }

            float value = 0;        // 当前力度

            bool xpMax = false; // 满触珠是否满

            for (int i = 0; i < FightMgr.RoleFighter.Count; ++i)
            {
                Fighter runFighter = FightMgr.RoleFighter[i];
                if (runFighter == null)
                {
                    continue;
                }

                IXUIListItem pFighter = Panel.m_List_Fighter.GetItemByIndex(i);
                value = FightMgr.CountFightersById(runFighter.Id);

                if (value < FightMgr.PowerCostSrc)                                 // 力度不够触发触珠，原来的进度条
                {
                    pFighter.SetProgress("Progress0", value / FightMgr.PowerCostSrc);
                    pFighter.SetProgress("Progress1", 0f, false);
                    pFighter.SetGroup("Group_XPEffect", false);
                }
                else
                {
                    // The excess is measured in units of the cost, with a floor of 0.01 so the
                    // second bar never looks empty once it is reached. Example: cost 100 and value
                    // 150 give 0.5, and value exactly 100 gives 0.01.
                    float mv = (value - FightMgr.PowerCostSrc) / FightMgr.PowerCostSrc;
                    mv = Mathf.Max(mv, 0.01f);

                    // Within 0.01 of PowerMax the second bar is forced full.
                    xpMax = value >= FightMgr.PowerMax - 0.01f;
                    if (xpMax)
                    {
                        mv = 1.0f;
                    }

                    pFighter.SetProgress("Progress1", Mathf.Min(mv, 1.0f), true);
                    pFighter.SetProgress("Progress0", 1.0f);

                    // The XP effect needs a living fighter whose XP is not disabled and who is not
                    // stunned, and m_bShowXPEffect must be set. A successful attack clears that
                    // flag until RoundAdd sets it again.
                    bool bShowXP = !runFighter.IsDead() && !runFighter.IsDisableXP() && !runFighter.m_bStun && m_bShowXPEffect;
                    pFighter.SetGroup("Group_XPEffect", bShowXP);
                }

                pFighter.SetGroup("Panel_SkillTip", pFighter.Index == m_nSPTipPress && FightMgr.IsYouRound());
            }
        }

        /// <summary>
        /// Writes each present fighter's HP fraction into its card, makes the card visible and
        /// greys its face when HP is exactly 0. Null slots are skipped and keep whatever state they
        /// had.
        /// </summary>
        public void RefreshFighterHp()
        {
            if (!IsDlgVisible())
            {
                return;
            }

            int fighterIndex = 0;

            while (fighterIndex < FightMgr.RoleFighter.Count)
            {
                Fighter current = FightMgr.RoleFighter[fighterIndex];
                if (current == null)
                {
                    fighterIndex++;
                    continue;
                }

                IXUIListItem pFighter = Panel.m_List_Fighter.GetItemByIndex(fighterIndex);

                pFighter.DynamicIndex = (int)current.Index;
                pFighter.SetProgress("Progress Bar", current.GetHPAndHPMaxPer());
                pFighter.SetVisibleCheck(true);
                pFighter.SetIconTextureGray(!(current.Hp != 0));

                fighterIndex++;
            }
        }

        /// <summary>
        /// Replays the animations of the combo count labels without changing their text.
        /// </summary>
        public void PreRefreshHitChange()
        {
            if (!IsDlgVisible())
            {
                return;
            }

            Panel.m_Label_Hit.PlayAnim();
            Panel.m_Label_HitBack.PlayAnim();
            Panel.m_Label_HitBack_1.PlayAnim();
            Panel.m_Label_HitBack_2.PlayAnim();
        }

        /// <summary>
        /// Hides the four special-hit labels and asks for them to be filled again. The combo
        /// animations replay only when the hit label does not read "0". Returns false only when the
        /// dialog is not visible.
        /// </summary>
        public bool ResetHitInfo()
        {
            if (!IsDlgVisible())
            {
                return false;
            }

            UIScriptHelper.Script_SetObjectHide(Panel.m_Label_SpecialHitTip, Panel.m_Label_SpecialHit, Panel.m_Label_SpecialRewardTip, Panel.m_Label_SpecialReward, true);
            FillSpecialMonster();
            if (Panel.m_Label_Hit.GetText() != "0")
            {
                // 如果没有数值，就不用了
                Panel.m_Label_Hit.PlayAnim();
                Panel.m_Label_HitBack_1.PlayAnim();
                Panel.m_Label_HitBack.PlayAnim();
                Panel.m_Label_HitBack_2.PlayAnim();
            }

            return true;
        }

        public void StartLevelProcessTimer()
        {
            // Registers UpdateLevelProcess as a loop with no delay. OnExitFightGo removes it by
            // the same id.
            Game.Logic.CustomTimerMgr.GetInstance().SetTimerAction(TimeActionDefine.ELoop_SystemFightUI_GoUpdate, UpdateLevelProcess, 0f);
        }

        /// <summary>
        /// Hides the progress bar, its head and all seven markers, but only if the bar is currently
        /// visible.
        /// </summary>
        public void LevelProcess()
        {
            if (!IsDlgVisible())
            {
                return;
            }

            if (Panel.m_Progress_LevelProcess.IsVisible())
            {
                Panel.m_Progress_LevelProcess.SetVisible(false);
                Panel.m_LevelInfo_ProcessHead.SetVisible(false);
                for (int i = 0; i < m_uiSprite_LevelProcess.Length; ++i)
                {
                    m_uiSprite_LevelProcess[i].SetVisible(false);
                }
            }
        }

        // 进入战斗界面就屏蔽 其他 东西
        public void OnExitFightGo()
        {
            // The loop timer is removed even when the dialog is not visible, so UpdateLevelProcess
            // stops ticking after the go phase in every case.
            Game.Logic.CustomTimerMgr.GetInstance().RemoveTimer(TimeActionDefine.ELoop_SystemFightUI_GoUpdate);
            if (IsDlgVisible())
            {
                LevelProcess();
                if (FightMgr.m_nFastLevelType > 0)
                {
                    Panel.m_Label_FastLevel.SetVisibleCheck(true);
                }
            }

            ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "OnExitFightGo");
        }

        /// <summary>
        /// Records the flash start time and registers FightUpdatePKWarning as a loop with no delay.
        /// StopPKWarning or the boss branch of the callback removes it.
        /// </summary>
        public void StartPKWarning()
        {
            bPKWarningActive = true;
            m_fPKWarningStartTime = Time.realtimeSinceStartup;

            Game.Logic.CustomTimerMgr.GetInstance().SetTimerAction(TimeActionDefine.ELoop_SystemFightUpdatePKWarning, FightUpdatePKWarning, 0f);
        }

        /// <summary>
        /// Flashes the PK warning and boss prompt in a 0.5 s cycle while PK warning or the boss
        /// level is active. Alpha rises as xx × 4 over the first 0.25 s and falls as (0.5 - xx) × 4
        /// over the next 0.25 s. Example: xx 0.1 and xx 0.4 both give 0.4. Past 0.5 s the cycle
        /// restarts from 0.
        /// </summary>
        public void FightUpdatePKWarning()
        {
            float now = Time.realtimeSinceStartup;
            if (bPKWarningActive || bInBossLevel)
            {
                float xx = now - m_fPKWarningStartTime;

                if (xx > 0.5f)
                {
                    xx = 0;
                    m_fPKWarningStartTime = now;
                }

                if (xx < 0.25f)
                {
                    Panel.m_Sprite_PKWarning.Alpha = xx * 4;
                    Panel.m_Sprite_BossPrompt0.Alpha = Panel.m_Sprite_PKWarning.Alpha;
                }
                else
                {
                    Panel.m_Sprite_BossPrompt0.Alpha = (0.5f - xx) * 4;
                    Panel.m_Sprite_PKWarning.Alpha = Panel.m_Sprite_BossPrompt0.Alpha;
                }

                // 最后一个 警报的时间
                if (bPKWarningActive)
                {
                    // While the PK warning is active, this stamp follows the clock, so the boss
                    // branch below can tell how long ago the last active tick was.
                    m_BossWarningTime = now;
                }

                if (bInBossLevel)
                {
                    // Once the boss prompt has run more than one second past the last PK-active
                    // tick, the prompts are hidden, the boss flag is cleared and the loop removes
                    // its own timer.
                    if ((now - m_BossWarningTime) > 1.0f)
                    {
                        Panel.m_Group_BossPrompt0.SetVisibleCheck(false);
                        Panel.m_Group_BossPrompt1.SetVisibleCheck(false);
                        bInBossLevel = false;

                        Game.Logic.CustomTimerMgr.GetInstance().RemoveTimer(TimeActionDefine.ELoop_SystemFightUpdatePKWarning);
                    }
                    else
                    {
                        Panel.m_Group_BossPrompt0.SetVisibleCheck(false);
                        Panel.m_Group_BossPrompt1.SetVisibleCheck(true);
                    }
                }
                else
                {
                    // Outside the boss level, the warning sprite is resized to a width of 1136 and
                    // the UI manager's active height before it is shown.
                    Panel.m_Sprite_PKWarning.MakeWidget(1136f, Singleton<UIManager>.singleton.GetActiveHeight());
                    Panel.m_Sprite_PKWarning.SetVisibleCheck(true);
                    Panel.m_Group_BossPrompt0.SetVisibleCheck(true);
                }
            }
        }

        /// <summary>
        /// Replays each card's Group_Anim clip after a map change.
        /// </summary>
        public void ChangeMapEd()
        {
            TiggerGroupAnim();
        }

        /// <summary>
        /// Clears the PK flag. While the boss-level flag is still set, the sprites and the timer
        /// are left alone, so FightUpdatePKWarning can finish the boss prompt and remove the timer
        /// one second later.
        /// </summary>
        public void StopPKWarning()
        {
            bPKWarningActive = false;

            if (!bInBossLevel)
            {
                if (Panel != null)
                {
                    UIScriptHelper.Script_SetObjectVisibleCheck(Panel.m_Sprite_PKWarning, Panel.m_Group_BossPrompt0, Panel.m_Group_BossPrompt1, false);
                }

                Game.Logic.CustomTimerMgr.GetInstance().RemoveTimer(TimeActionDefine.ELoop_SystemFightUpdatePKWarning);
            }
        }

        // 显示战斗积分
        public void ShowFightScore(string strDamage, int nScoreRank, bool bVisible)
        {
            if (!IsDlgVisible())
            {
                return;
            }

            // nScoreRank indexes uiSprite_Score, from 0 for C to 5 for SSS. All six are hidden
            // first, so only the chosen rank remains. When bVisible is false, only the group is
            // hidden and its text is left as it was.
            if (bVisible)
            {
                Panel.m_Group_Score.SetText("Label_Num1", strDamage);
                for (int i = 0; i < 6; ++i)
                {
                    uiSprite_Score[i].SetVisible(false);
                }

                uiSprite_Score[nScoreRank].SetVisible(true);
            }

            Panel.m_Group_Score.SetVisibleCheck(bVisible);
        }

        /// <summary>
        /// Runs the per-tick fight checks: the press deadline, the arena speed banner and the PVP
        /// round countdown. Each call takes exactly 1 off the countdown of the side whose turn it
        /// is, so the countdown is measured in calls of this method. It does nothing unless the
        /// dialog is visible and a fight is running.
        /// </summary>
        public void TimeUpdate()
        {
            if (!IsDlgVisible())
            {
                return;
            }

            if (!FightMgr.IsFighting())
            {
                return;
            }

            // Clears the 8-second press deadline set by PressProcess once it has passed.
            if (fPressTime != 0 && Time.time >= fPressTime)
            {
                fPressTime = 0;
            }

            // While the speed banner is pending in PVP, the panel is pushed away with Hide on
            // every call. ShowSpeed then raises only the center anchor that holds the banner.
            if (m_bNeedSpeed && (FightMgr.IsPVP() || FightMgr.IsAutoPVP()))
            {
                Hide();
            }

            float now = Time.realtimeSinceStartup;


            if (m_bNeedSpeed)
            {
                // The banner waits for the map loading dialog to close. It then runs once, because
                // m_bNeedSpeed is cleared before anything else.
                if (!DlgBase<MapLoadingDialog, LoadingPanel>.singleton.IsVisible())
                {
                    m_bNeedSpeed = false;
                    if (FightMgr.IsPVP() || FightMgr.IsAutoPVP())
                    {
                        ShowSpeed();

                        Panel.m_Group_EmenySpeed.SetVisible(true);
                        Panel.m_Group_PlayerSpeed.SetVisible(true);
                        Panel.m_Sprite_SpeedClose.SetVisible(true);

                        Panel.m_Group_EmenySpeed.PlayAnim("Group_EmenySpeedStart");
                        Panel.m_Group_PlayerSpeed.PlayAnim("Group_PlayerSpeedStart");

                        float speedTime = 0.5f;
                        DataStringConfig configData = DataStringConfigManager.GetInstance().GetDataByIndex("DlgFight_ArenaSpeedTime1");
                        if (configData != null)
                        {
                            // The delay before OnArenaSpeed is 0.5 s unless
                            // "DlgFight_ArenaSpeedTime1" is configured. That value is parsed with
                            // the invariant culture, so a decimal point is expected whatever the
                            // device locale.
                            speedTime = float.Parse(configData.Value, System.Globalization.CultureInfo.InvariantCulture);
                        }

                        Game.Logic.CustomTimerMgr.GetInstance().SetTimerAction(TimeActionDefine.ESystem_ArenaSpeed, OnArenaSpeed, speedTime);
                    }
                }
            }

            // PVP的切换提示
            if ((FightMgr.IsAutoPVP() || FightMgr.IsPVP()) && !FightMgr.m_bIsZodiaMode)
            {
                if (Panel.m_Label_AddTime.IsVisible())
                {
                    // The "+time" label shown by RoundAdd or EnemyRoundAdd hides itself one second
                    // after the stamp those methods record.
                    if (now - FightMgr.m_PVPAddCountDownTime > 1.0f)
                    {
                        Panel.m_Label_AddTime.SetVisibleCheck(false);
                    }
                }

                if (FightMgr.IsYouRound())
                {
                    if (FightMgr.IsRoleIdle())
                    {
                        // The player's countdown only runs while the role is idle. Otherwise the
                        // stop sprite is shown in place of the number.
                        FightMgr.m_fPVPMyCountDown -= 1.0f;

                        if (FightMgr.m_fPVPMyCountDown < 0)
                        {
                            FightMgr.m_fPVPMyCountDown = 0;
                            // At zero the round is switched once. CanSwitchRound is set by
                            // RoundAdd and cleared here, so later ticks at zero do not switch
                            // again.
                            if (CanSwitchRound == true)
                            {
                                FightMgr.SwitchFightRound();
                                CanSwitchRound = false;
                            }
                        }
                        // The shown seconds are the countdown truncated to an integer. Example:
                        // 12.0 becomes 11.0 after this tick and is shown as 11.
                        int realseconds = (int)FightMgr.m_fPVPMyCountDown;
                        Panel.m_Label_PVPRoundTime.SetText(realseconds.ToString());

                        Panel.m_Sprite_PVPTimeStop.SetVisibleCheck(false);
                        Panel.m_Label_PVPRoundTime.SetVisibleCheck(true);
                    }
                    else
                    {
                        Panel.m_Label_PVPRoundTime.SetVisibleCheck(false);
                        Panel.m_Sprite_PVPTimeStop.SetVisibleCheck(true);
                    }
                }
                else
                {
                    if (FightMgr.IsEnemyIdleState())
                    {
                        // The enemy's countdown is clamped at zero the same way but never switches
                        // the round from here.
                        FightMgr.m_fPVPEnemyCountDown -= 1.0f;

                        if (FightMgr.m_fPVPEnemyCountDown < 0)
                        {
                            FightMgr.m_fPVPEnemyCountDown = 0;
                        }
                        int realseconds = (int)FightMgr.m_fPVPEnemyCountDown;
                        Panel.m_Label_PVPRoundTime.SetText(realseconds.ToString());

                        Panel.m_Label_PVPRoundTime.SetVisibleCheck(true);
                        Panel.m_Sprite_PVPTimeStop.SetVisibleCheck(false);
                    }
                    else
                    {
                        Panel.m_Label_PVPRoundTime.SetVisibleCheck(false);
                        Panel.m_Sprite_PVPTimeStop.SetVisibleCheck(true);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the target's HP display outright. Both bars get the same fraction, so no trailing
        /// drain follows, and LastDamage is zeroed. It then hides and refills the special-hit
        /// labels. Character head info is refreshed even when there is no target. Returns false
        /// only when the dialog is not visible.
        /// </summary>
        public bool RefreshHP()
        {
            if (!IsDlgVisible())
            {
                return false;
            }

            Fighter target = FightMgr.GetTargetFighter();
            if (target != null)
            {
                target.LastDamage = 0;
                Panel.m_Label_HP.SetText(target.GetHPAndHPMaxStr());
                Panel.m_Progress_HP2.value = target.GetHPAndHPMaxPer();
                Panel.m_Progress_HP.value = Panel.m_Progress_HP2.value;

                UIScriptHelper.Script_SetObjectHide(Panel.m_Label_SpecialHitTip, Panel.m_Label_SpecialHit, Panel.m_Label_SpecialRewardTip, Panel.m_Label_SpecialReward, true);
                FillSpecialMonster();
            }

            FightMgr.RefreshCharacterHeadInfo();

            return true;
        }

        /// <summary>
        /// Asks the script for special-reward info only during the player's round, outside the go
        /// phase, and when the target is a monster. Every caller hides the four labels first, so
        /// they stay hidden when any of these conditions fails or the script does not answer.
        /// </summary>
        public void FillSpecialMonster()
        {
            if (!IsDlgVisible())
            {
                return;
            }

            if (FightMgr.IsYouRound())
            {
                if (FightMgr.GetState() != Game.FightState.Fight_Go)
                {
                    // 特殊奖励技能
                    Fighter target = FightMgr.GetTargetFighter();
                    if (target != null && target.IsMonster())
                    {
                        ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "OnFillSpecialMonster", typeof(uint), target.SessionId);
                    }
                }
            }
        }

        /// <summary>
        /// Script answer to FillSpecialMonster. It shows the four special labels and fills them
        /// through the role team's string helpers. type picks the kind of hit count, and maxValue
        /// is passed on as the limit.
        /// </summary>
        public void OnFillSpecialMonster(uint id, sbyte type, float reward, int maxValue)
        {
            if (!IsDlgVisible())
            {
                return;
            }

            UIScriptHelper.Script_SetObjectHide(Panel.m_Label_SpecialHitTip, Panel.m_Label_SpecialHit, Panel.m_Label_SpecialRewardTip, Panel.m_Label_SpecialReward, false);
            Panel.m_Label_SpecialHitTip.SetText(FightMgr.m_RoleTeam.GetHitCountTypeString(type));
            Panel.m_Label_SpecialHit.SetText(FightMgr.m_RoleTeam.GetHitNumString(id, type, maxValue));
            Panel.m_Label_SpecialReward.SetText(FightMgr.m_RoleTeam.GetHitRewardString(reward));
        }

        // 是否显示 物品奖励 和领域当前 已有的金币、经验
        public void FillPlayerInfo()
        {
            if (!IsDlgVisible())
            {
                return;
            }

            // Fight types above the default hide the drop box. The default type shows it except in
            // training or zodiac mode, and RewardType 0, 1 or 2 then shows no counter, the gold
            // counter or the experience counter.
            if (DlgFightData.GetInstance().nFightType > enumFightType.eFightType_Default)
            {
                Panel.m_DropBoxItem.SetVisibleCheck(false);
            }
            else
            {
                Panel.m_DropBoxItem.SetVisibleCheck(!FightMgr.m_bTrain && !FightMgr.m_bIsZodiaMode);

                if (FightMgr.RewardType == 0) // no
                {
                    Panel.m_DropMoney.SetVisibleCheck(false);
                    Panel.m_DropExp.SetVisibleCheck(false);
                }
                else if (FightMgr.RewardType == 1) // gold
                {
                    Panel.m_DropMoney.SetVisibleCheck(true);
                    Panel.m_DropExp.SetVisibleCheck(false);
                }
                else if (FightMgr.RewardType == 2) // exp
                {
                    Panel.m_DropMoney.SetVisibleCheck(false);
                    Panel.m_DropExp.SetVisibleCheck(true);
                }
            }

            // The drop box's position is stored in FightMgr.m_UIPoint1 in every branch, including
            // when the box is hidden.
            FightMgr.m_UIPoint1 = Panel.m_DropBoxItem.GetPos();
        }

        /// <summary>
        /// Lights the three recovery sprites cumulatively from FightMgr's floor damage rate, not
        /// from the argument. Above 0 lights the first, above 30 the second, above 60 the third.
        /// Example: 45 lights the first two. Only a rate argument of 0 darkens them first, so
        /// sprites lit by an earlier call stay lit otherwise.
        /// </summary>
        public void ProcessRecovery_Attack(int rate)
        {
            if (!IsDlgVisible())
            {
                return;
            }

            if (rate == 0)
            {
                uiSprite_Recovery_Attack[0].SetColor(Color.black);
                uiSprite_Recovery_Attack[1].SetColor(Color.black);
                uiSprite_Recovery_Attack[2].SetColor(Color.black);
            }

            if (FightMgr.GetFloorDamageRate() > 60)
            {
                uiSprite_Recovery_Attack[2].SetColor(Color.white);
            }

            if (FightMgr.GetFloorDamageRate() > 30)
            {
                uiSprite_Recovery_Attack[1].SetColor(Color.white);
            }

            if (FightMgr.GetFloorDamageRate() > 0)
            {
                uiSprite_Recovery_Attack[0].SetColor(Color.white);
            }

        }

        /// <summary>
        /// Unlike the recovery sprites, the else-if chain lights exactly one fly sprite and its
        /// upgrade effect per call, chosen by FightMgr's air damage rate. Above 100 picks the
        /// third, above 50 the second, above 0 the first. Example: 75 lights only the second. Only
        /// a rate argument of 0 resets them.
        /// </summary>
        public void ProcessFly_Attack(int rate)
        {
            if (!IsDlgVisible())
            {
                return;
            }

            if (rate == 0)
            {
                uiSprite_Fly_Attack[0].SetColor(Color.black);
                uiSprite_Fly_Attack[1].SetColor(Color.black);
                uiSprite_Fly_Attack[2].SetColor(Color.black);

                uiGroup_upEffect[0].SetVisible(false);
                uiGroup_upEffect[1].SetVisible(false);
                uiGroup_upEffect[2].SetVisible(false);
            }

            if (FightMgr.GetAirDamageRate() > 100)
            {
                uiSprite_Fly_Attack[2].SetColor(Color.white);
                uiGroup_upEffect[2].SetVisible(true);
            }
            else if (FightMgr.GetAirDamageRate() > 50)
            {
                uiSprite_Fly_Attack[1].SetColor(Color.white);
                uiGroup_upEffect[1].SetVisible(true);
            }
            else if (FightMgr.GetAirDamageRate() > 0)
            {
                uiSprite_Fly_Attack[0].SetColor(Color.white);
                uiGroup_upEffect[0].SetVisible(true);
            }
        }

        /// <summary>
        /// Hides and refills the special-hit labels, then during the player's round writes the
        /// combo count to all four hit labels, with an empty string for zero. It also updates the
        /// air and floor damage rate labels and, in training, the per-round statistics.
        /// </summary>
        public void RefreshHitInfo()
        {
            if (!IsDlgVisible())
            {
                return;
            }

            UIScriptHelper.Script_SetObjectHide(Panel.m_Label_SpecialHitTip, Panel.m_Label_SpecialHit, Panel.m_Label_SpecialRewardTip, Panel.m_Label_SpecialReward, true);
            FillSpecialMonster();

            if (FightMgr.IsYouRound())
            {

                string numstr = FightMgr.CurrTeam.ComboNum.ToString();
                if (FightMgr.CurrTeam.ComboNum == Game.Common.TypeDefineValue.uZero) // 不显示0
                {
                    numstr = "";
                }

                UIScriptHelper.Script_SetText(Panel.m_Label_HitBack, Panel.m_Label_HitBack_1, Panel.m_Label_HitBack_2, Panel.m_Label_Hit, numstr);

                // The animation and group switch run only when SetText returns true for the rate
                // label. If both rate blocks run, the floor block runs last, so the recovery group
                // wins over the fly group.
                if (Panel.m_Label_HitRate.SetText("+" + FightMgr.GetAirDamageRate().ToString() + "%"))
                {
                    Panel.m_Label_HitRate.PlayAnim();
                    Panel.m_Group_Fly.SetVisible(FightMgr.GetAirDamageRate() > 0);
                    Panel.m_Group_Recovery.SetVisible(false);
                    ProcessFly_Attack(FightMgr.GetAirDamageRate());
                }

                if (Panel.m_Label_FightFloorDamge.SetText("+" + FightMgr.GetFloorDamageRate().ToString() + "%"))
                {
                    Panel.m_Label_FightFloorDamge.PlayAnim();
                    Panel.m_Group_Fly.SetVisible(false);
                    Panel.m_Group_Recovery.SetVisible(FightMgr.GetFloorDamageRate() > 0);
                    ProcessRecovery_Attack(FightMgr.GetFloorDamageRate());
                }

                if (FightMgr.m_bTrain)
                {
                    // Training statistics are rewritten only when some attack hit this round or
                    // the real round number is 1 or lower.
                    if (FightMgr.m_RoleTeam.m_uRoundAttackHit > 0 || FightMgr.m_uRealRoundNum <= 1)
                    {
                        Panel.m_Label_ComboValue.SetText(FightMgr.m_RoleTeam.m_uRoundMaxComboNum.ToString());
                        Panel.m_Label_AirHitValue.SetText(FightMgr.m_RoleTeam.m_uRoundAirHitNum.ToString());
                        Panel.m_Label_FloorHitValue.SetText(FightMgr.m_RoleTeam.m_uRoundFloorHitNum.ToString());
                        Panel.m_Label_MissValue.SetText(FightMgr.m_RoleTeam.m_uRoundMissNum.ToString());

                        //主动计算回合总伤害
                        Panel.m_Label_TotalDamageValue.SetText(FightMgr.m_RoleTeam.m_uRoundDamage.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes power, then during the player's round pushes the target's HP, hit info and XP
        /// bar, and finally refreshes every card's HP. Returns false only when the dialog is not
        /// visible.
        /// </summary>
        public bool UpdateFightHud()
        {
            if (!IsDlgVisible())
            {
                return false;
            }

            RefreshRolePower();

            if (FightMgr.IsYouRound())
            {
                Fighter target = FightMgr.GetTargetFighter();

                if (target != null)
                {

                    // Nonzero LastDamage starts the trailing bar drain in Update. The real bar
                    // jumps to the new fraction right away.
                    if (target.LastDamage != 0)
                    {
                        bHpBarAnimating = true;
                    }

                    Panel.m_Label_HP.SetText(target.GetHPAndHPMaxStr());
                    Panel.m_Progress_HP.value = target.GetHPAndHPMaxPer();


                    // When the target's HP bar is at zero and the damage came within 2 s of the
                    // last check, the trailing bar is pushed up by that damage's share of max HP.
                    // Example: 200 damage on 1000 max HP adds 0.2.
                    if ((target.LastDamageTime - target.LastDamageCheckTime) < 2.0f)
                    {
                        if (Panel.m_Progress_HP.value <= 0.0f)
                            Panel.m_Progress_HP2.value += (float)target.LastDamage / target.MaxHP;
                    }


                    // The order matters: the target receives the previous check time before
                    // LastHpCheckTime moves to now. Update then waits a full second from the new
                    // stamp before draining.
                    target.LastDamageCheckTime = LastHpCheckTime;
                    LastHpCheckTime = Time.realtimeSinceStartup;


                }

                RefreshHitInfo();
                Panel.m_Progress_XP.value = FightMgr.GetShowXPValPer();
            }

            RefreshFighterHp();

            return true;
        }

        public void OnMonsterAllDead()
        {
            if (!IsDlgVisible())
                return;

            // Setting this makes RefreshFightGroup and RefreshReliveTarget return at once, until
            // OnSetVisible clears it for the next fight.
            bAllMonsterDie = true;
            Panel.m_Group_Enemy.SetVisibleCheck(false);
        }

        public void CloseFightGroup()
        {
            if (!IsDlgVisible())
                return;

            // Only records the flag, with no widget change.
            bHideFightGroup = true;
        }

        public void OpenFightGroup()
        {
            if (!IsDlgVisible())
                return;

            // Clears the flag and recomputes which fight groups are shown.
            bHideFightGroup = false;
            RefreshFightGroup();
        }

        // 指引
        public bool CheckFightButton(float x, float y)
        {
            if (!IsDlgVisible())
            {
                return false;
            }

            // Both coordinates are seeded with 10000, then reduced to the smallest x and smallest
            // y over the world positions of all Sprite_Press buttons. z comes from the last button
            // found. Example: buttons at (100, 50) and (200, 40) give (100, 40). With no button,
            // the values stay at 10000.
            FightMgr.fFightButtonX = 10000;
            FightMgr.fFightButtonY = 10000;

            Vector3 wpos = Vector3.zero;
            for (int i = 0; i < Panel.m_List_Fighter.Count; i++)
            {
                IXUIListItem item = Panel.m_List_Fighter.GetItemByIndex(i);
                IXUISprite button = (item != null) ? item.GetUIObject("Sprite_Press") as IXUISprite : null;
                if (button == null)
                {
                    continue;
                }
                wpos = button.GetPos();
                if (wpos.x < FightMgr.fFightButtonX)
                {
                    FightMgr.fFightButtonX = wpos.x;
                }

                if (wpos.y < FightMgr.fFightButtonY)
                {
                    FightMgr.fFightButtonY = wpos.y;
                }

                FightMgr.fFightButtonZ = wpos.z;

            }

            return true;
        }

        /// <summary>
        /// Starts the enemy's round. It adds the per-round time to the enemy countdown, capped at
        /// the initial value: with initial 30, an add of 10 and 25 left, the result is 30, not 35.
        /// It updates the round texts, shows the "+time" label from round 2 on, and hides every
        /// card's help group and the helper dialog.
        /// </summary>
        public void EnemyRoundAdd()
        {
            XDebug.Log("EnemyRoundAdd");
            ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "EnemyRoundAdd");
            FightMgr.m_fPVPEnemyCountDown += FightMgr.Fight_PVPMyCountDown;
            if (FightMgr.m_fPVPEnemyCountDown > FightMgr.Fight_PVPInitCountDown)
                FightMgr.m_fPVPEnemyCountDown = FightMgr.Fight_PVPInitCountDown;

            Panel.m_Label_ActionInfo.SetText(Client.Instance.GetString("DlgFight_Enemy_Round"));
            string roundText = string.Format(Client.Instance.GetString("DlgFight_Round_Show"), FightMgr.CurrRoundNum);
            Panel.m_Label_PVPRoundNum.SetText(roundText);
            // This stamp lets TimeUpdate hide the "+time" label one second later.
            FightMgr.m_PVPAddCountDownTime = UnityEngine.Time.realtimeSinceStartup;
            if (FightMgr.CurrRoundNum > 1)
            {
                Panel.m_Label_AddTime.SetVisible(true);
                Panel.m_Label_AddTime.PlayAnim();
            }

            Panel.m_Group_PVPRound.PlayAnim();


            for (int i = 0; i < Panel.m_List_Fighter.Count; i++)
            {
                IXUIListItem itemOne = Panel.m_List_Fighter.GetItemByIndex(i);
                itemOne.SetGroup("Group_Help", false);
            }


            if (Singleton<UIManager>.singleton.IsVisible("DlgFightHelper"))
                Singleton<UIManager>.singleton.SetVisible("DlgFightHelper", false);
        }

        /// <summary>
        /// Starts the player's round. In saints mode on round 1, the configured powers are
        /// multiplied by -1, so they are taken away from defending team slots 0 to 3. It then arms
        /// the round switch, turns the XP effect back on, and adds capped time to the player's
        /// countdown the same way EnemyRoundAdd does for the enemy.
        /// </summary>
        public void RoundAdd()
        {
            FightManager fight = FightMgr;
            if (fight.m_bSaintsMode && fight.CurrRoundNum == 1)
            {
                float multiple = -1;
                float power0 = multiple * GameConfig.Instance.GetFloat("PVPDefendAddPower0");
                float power1 = multiple * GameConfig.Instance.GetFloat("PVPDefendAddPower1");
                float power2 = multiple * GameConfig.Instance.GetFloat("PVPDefendAddPower2");
                float power3 = multiple * GameConfig.Instance.GetFloat("PVPDefendAddPower3");

                fight.DefendTeam.AddPowerByIndex(0, power0);
                fight.DefendTeam.AddPowerByIndex(1, power1);
                fight.DefendTeam.AddPowerByIndex(2, power2);
                fight.DefendTeam.AddPowerByIndex(3, power3);
            }

            // TimeUpdate switches the round only once this flag is set, and it clears the flag
            // when it does, so each round can switch at most once.
            CanSwitchRound = true;
            m_bShowXPEffect = true;

            if (fight.m_nActType >= 2)
            {
                Panel.m_Label_FastLevel.SetVisibleCheck(false);
            }


            FightMgr.m_PVPAddCountDownTime = UnityEngine.Time.realtimeSinceStartup;


            Panel.m_Label_ActionInfo.SetText(Client.Instance.GetString("DlgFight_My_Round"));
            string roundText = string.Format(Client.Instance.GetString("DlgFight_Round_Show"), FightMgr.CurrRoundNum);
            Panel.m_Label_PVPRoundNum.SetText(roundText);
            FightMgr.m_fPVPMyCountDown += FightMgr.Fight_PVPMyCountDown;
            if (FightMgr.m_fPVPMyCountDown > FightMgr.Fight_PVPInitCountDown)
                FightMgr.m_fPVPMyCountDown = FightMgr.Fight_PVPInitCountDown;
            if (FightMgr.CurrRoundNum > 1)
            {
                Panel.m_Label_AddTime.SetVisible(true);
                Panel.m_Label_AddTime.PlayAnim();
            }
            Panel.m_Group_PVPRound.PlayAnim();

            if (Panel.m_Group_RewardTip != null && Panel.m_Label_RewardTime != null)
            {
                // The reward tip shows the defending team's remaining live rounds plus one, and is
                // visible only while its special live round count is above zero.
                Panel.m_Label_RewardTime.SetText((FightMgr.DefendTeam.GetLeaveLiveRound() + 1).ToString());
                Panel.m_Group_RewardTip.SetVisibleCheck(FightMgr.DefendTeam.GetSpecialLiveRound() > 0);
            }

            TiggerGroupAnim();

            ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "RoundAdd");
        }

        /// <summary>
        /// Decides what fight info is shown for the current state. Nothing happens after all
        /// monsters died. The replay group needs a replay in progress, and the break countdown is
        /// hidden first, then shown again only in break mode.
        /// </summary>
        public void RefreshFightGroup()
        {
            if (!IsDlgVisible())
                return;

            if (bAllMonsterDie)
                return;

            Panel.m_Group_Replay.SetVisibleCheck(FightMgr.IsReplay() && FightMgr.IsFighting());
            Panel.m_Progress_breakCountDown.SetVisibleCheck(false);

            if (FightMgr.IsFighting())
            {
                if (Panel.m_Group_RewardTip != null && Panel.m_Label_RewardTime != null)
                {
                    Panel.m_Label_RewardTime.SetText((FightMgr.DefendTeam.GetLeaveLiveRound() + 1).ToString());
                    Panel.m_Group_RewardTip.SetVisibleCheck(FightMgr.DefendTeam.GetSpecialLiveRound() > 0);
                }

                if (FightMgr.IsYouRound())
                {
                    // In idle, go, jump, round-end and back states the enemy info is hidden. The
                    // hide time is recorded only on the first such call, because the flag guards
                    // it until the enemy's round resets it.
                    if (FightMgr.IsRoleIdle() || FightMgr.IsFightGo() ||
                        FightMgr.IsFightJump() ||
                        FightMgr.GetState() == FightState.Round_End || FightMgr.GetState() == FightState.Fight_Back || FightMgr.GetState() == FightState.Fight_Go)
                    {
                        Panel.m_Group_Enemy.SetVisibleCheck(false);
                        if (bDelayCloseFightInfo == false)
                        {
                            bDelayCloseFightInfo = true;
                            m_fFightInfoHideTime = Time.realtimeSinceStartup;
                        }
                    }
                    else
                    {

                        if (FightMgr.IsFightBreak())
                        {
                            Panel.m_Progress_breakCountDown.SetVisible(true);
                        }

                        // 奖励物品，非组队战斗显示
                        if (DlgFightData.GetInstance().nFightType == enumFightType.eFightType_Default)
                            Panel.m_DropBoxItem.SetVisibleCheck(!FightMgr.m_bTrain);

                        // The enemy info group is shown only when an effect caster id is set and
                        // that entity exists with nonzero HP.
                        if (FightMgr.EffectCasterId != 0)
                        {
                            CharacterBase caster = EntityManager.Instance.FindEntity(FightMgr.EffectCasterId);

                            if (caster != null && caster.Hp != 0)
                            {
                                Panel.m_Group_Enemy.SetVisibleCheck(true);
                            }
                        }
                    }

                    RefreshHitInfo();
                }
                else
                {
                    bDelayCloseFightInfo = false;
                    UIScriptHelper.Script_SetObjectHide(Panel.m_Label_SpecialHitTip, Panel.m_Label_SpecialHit, Panel.m_Label_SpecialRewardTip, Panel.m_Label_SpecialReward, true);
                    Panel.m_Group_Enemy.SetVisibleCheck(false);
                }
            }
        }

        //---------------------角色是否必须复活的类型-----------------------
        public void RefreshReliveTarget()
        {
            if (!IsDlgVisible())
                return;

            if (bAllMonsterDie)
                return;

            // During target selection, cards are marked as selectable. A manual skill with damage
            // type 2 marks dead fighters and any other marks living ones. Outside selection every
            // card's mark is cleared.
            if (FightMgr.GetState() == Game.FightState.Round_SelectTarget)
            {
                List<int> selectVec = new List<int>();
                for (int i = 0; i < FightMgr.RoleFighter.Count; ++i)
                {
                    Fighter current = FightMgr.RoleFighter[i];
                    if (current != null)
                    {
                        if (FightMgr.m_Manualskilldata.DamageType == 2)
                        {
                            if (current.IsDead())
                            {
                                IXUIListItem pFighter = Panel.m_List_Fighter.GetItemByIndex(i);
                                pFighter.SetGroup("Group_Select", true);
                                selectVec.Add(i);
                            }
                        }
                        else
                        {
                            if (!current.IsDead())
                            {
                                IXUIListItem pFighter = Panel.m_List_Fighter.GetItemByIndex(i);
                                pFighter.SetGroup("Group_Select", true);
                                selectVec.Add(i);
                            }
                        }
                    }
                }

                if (FightMgr.AutoFight)
                {
                    // With auto fight, FightMgr's random generator picks one of the marked slots.
                    // Next() modulo the count gives an index from 0 to count - 1.
                    FightMgr.SelectCastTarget(selectVec[FightMgr.m_fightRandom.Next() % selectVec.Count]);
                }

            }
            else
            {
                for (int i = 0; i < Panel.m_List_Fighter.Count; i++)
                {
                    IXUIListItem pFighter = Panel.m_List_Fighter.GetItemByIndex(i);
                    pFighter.SetGroup("Group_Select", false);
                }

            }
        }

        /// <summary>
        /// Sets each card's press and range sprites and its three skill icons, and queues the
        /// visible icons to slide into place. Icons at positions from attacNum up are shown and
        /// queued, and earlier ones are hidden. Example: 3 skills with m_nAttackNum 1 gives
        /// attacNum 2, so only icon 3 shows. The script is told whether any icon is shown, and
        /// AttackMove applies the queue 0.3 s later.
        /// </summary>
        public void RefreshAttackSprites(bool bFirstShow)
        {
            if (!IsDlgVisible())
            {
                return;
            }

            // Clearing first means the queue always describes only this refresh.
            MoveObjes.Clear();
            MovePos.Clear();
            MoveScale.Clear();
            bool hasAttack = false; // 攻击按钮


            string spriteName = string.Empty;
            int fighterIndex = 0;
            while (fighterIndex < FightMgr.RoleFighter.Count)
            {
                spriteName = FightMgr.GetAttackNumText(fighterIndex);

                Fighter current = FightMgr.RoleFighter[fighterIndex];
                IXUIListItem listItem = Panel.m_List_Fighter.GetItemByIndex(fighterIndex);
                // 全部置灰
                if (current == null)
                {
                    listItem.SetSprite("Sprite_Press", false);
                }
                else
                {
                    if (spriteName == "0")
                    {
                        listItem.SetSprite("Sprite_Press", false);
                        listItem.SetSprite("Sprite_Range", false);
                    }
                    else
                    {
                        listItem.SetSprite("Sprite_Press", true);
                        listItem.SetSprite("Sprite_Range", !(FightMgr.CheckHeroAttackRange(fighterIndex)));
                    }

                    int maxMoveIndex = 0;
                    int attacNum = current.ManualSkillList.Count - current.m_nAttackNum;
                    for (int i = 0; i < 3; ++i)
                    {
                        int attackNo = i + 1;
                        string uiName = string.Format("Sprite_Attack{0}", attackNo);

                        int skillNum = current.ManualSkillList.Count;
                        if (skillNum > i)
                        {
                            // 当前使用的技能可用
                            bool skillFly = false;
                            bool skillDown = false;
                            Game.DataSkill data = DataSkillManager.GetInstance().GetDataBySkillID(current.ManualSkillList[i]);
                            SkillColliderData colliderData = SkillColliderManager.Instance.GetSkillColliderData(data.ColliderID);
                            if (colliderData != null)
                            {
                                skillFly = colliderData.HasHitFlyTime();
                                skillDown = colliderData.IsDownSkill();
                            }

                            string whatSprite = "skill_nomal";
                            if (skillFly)
                            {
                                whatSprite = "skill_fly";
                            }

                            // A skill that is both a fly and a down skill gets the down icon,
                            // because this check comes last.
                            if (skillDown)
                            {
                                whatSprite = "skill_down";
                            }

                            listItem.SetSprite(uiName, whatSprite);

                            IXUISprite spriteSkill = listItem.GetUIObject(uiName) as IXUISprite;

                            if (i >= attacNum)
                            {
                                Vector3 destPos = m_SpriteInitPos[fighterIndex];
                                Vector3 scalePos = Vector3.one;

                                // Queued icons are spaced 34 apart from the card's first-icon home
                                // position, shifted right by 17 with two skills and by 34 with
                                // one. Example: 3 skills with attacNum 1 queues icons 2 and 3 at
                                // home x + 0 and + 34.
                                if (skillNum == 3)
                                {
                                    destPos.x += maxMoveIndex * 34;
                                }
                                else if (skillNum == 2)
                                {
                                    destPos.x += maxMoveIndex * 34 + 17;
                                }
                                else if (skillNum == 1)
                                {
                                    destPos.x += maxMoveIndex * 34 + 34;
                                }

                                // The first queued icon is scaled to 1.3, the second to 1.1, and
                                // any later one to 1.
                                if (maxMoveIndex == 0)
                                {
                                    scalePos = new Vector3(1.3f, 1.3f, 1.0f);
                                }
                                else if (maxMoveIndex == 1)
                                {
                                    scalePos = new Vector3(1.1f, 1.1f, 1.1f);
                                }


                                MoveObjes.Add(spriteSkill);
                                MovePos.Add(destPos);
                                MoveScale.Add(scalePos);

                                listItem.SetSprite(uiName, true);
                                hasAttack = true;

                                maxMoveIndex++;
                            }
                            else
                            {
                                listItem.SetSprite(uiName, false);
                            }
                        }
                        else
                        {
                            listItem.SetSprite(uiName, false);
                        }
                    }
                }

                fighterIndex++;
            }

            ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "OnFightHelperBad", typeof(bool), hasAttack);

            if (MoveObjes.Count > 0)
                Game.Logic.CustomTimerMgr.GetInstance().SetTimerAction(TimeActionDefine.ESystem_FightAttackBtnMove, AttackMove, 0.3f);
        }

        /// <summary>
        /// Timer callback from RefreshAttackSprites. It moves and scales each queued icon, then
        /// empties all three lists so the queue is applied only once.
        /// </summary>
        public void AttackMove()
        {
            for (int i = 0; i < MoveObjes.Count; ++i)
            {
                MoveObjes[i].SetLocalPos(MovePos[i]);
                MoveObjes[i].SetLocalScale(MoveScale[i]);
            }

            MoveObjes.Clear();
            MovePos.Clear();
            MoveScale.Clear();
        }

        /// <summary>
        /// Stores the target and starts counting up from the number currently on the label. The
        /// label is first bumped by the previous step, at least 1. The new step is then a tenth of
        /// the remaining gap, using integer division. Example: label 100, target 200, previous step
        /// 0 gives 101 and a step of (200 - 101) / 10 = 9. Update adds 9 per frame until it clamps
        /// at 200. RewardType 0 only stores the target.
        /// </summary>
        public void AddSpecialReward(int rewardNum)
        {
            nSpecialRewardNum = rewardNum;

            if (FightMgr.RewardType == 0) // no
            {
            }
            else if (FightMgr.RewardType == 1) // gold
            {
                bUpdateSpecialRewardNum = true;
                nCurrSpecialRewardNum = int.Parse(Panel.m_Label_DropMoneyNum.GetText());

                // 最慢一秒一个
                nCurrSpecialRewardNum += Math.Max(nSpecialRewardAdd, 1);
                nSpecialRewardAdd = (nSpecialRewardNum - nCurrSpecialRewardNum) / 10;

                Panel.m_Label_DropMoneyNum.SetText(nCurrSpecialRewardNum.ToString());
                Panel.m_Label_DropMoneyNum.PlayAnim();
            }
            else if (FightMgr.RewardType == 2) // exp
            {
                bUpdateSpecialRewardNum = true;
                nCurrSpecialRewardNum = int.Parse(Panel.m_Label_DropExpNum.GetText());

                // 最慢一秒一个
                nCurrSpecialRewardNum += Math.Max(nSpecialRewardAdd, 1);
                nSpecialRewardAdd = (nSpecialRewardNum - nCurrSpecialRewardNum) / 10;

                Panel.m_Label_DropExpNum.SetText(nCurrSpecialRewardNum.ToString());
                Panel.m_Label_DropExpNum.PlayAnim();
            }
        }

        /// <summary>
        /// On show, resets the per-fight flags and runs the full refresh chain in order: cards,
        /// fight group, fast level, drop info, level name, input masks, progress, warnings,
        /// countdown, arena speed and TVT score. On hide, it only closes the two companion dialogs.
        /// </summary>
        public void OnSetVisible(bool bVisible)
        {
            if (bVisible)
            {
                ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "OnShowGameWorld");

                Singleton<UIManager>.singleton.SetVisible("DlgFightFuntion", true);
                FightMgr = FightManager.Instance;

                bInBossLevel = false;
                bAllMonsterDie = false;

                for (int i = 0; i < m_uiSprite_LevelProcess.Length; i++)
                {
                    m_uiSprite_LevelProcess[i].SetVisible(false);
                }

                // Both counters start from FightPhase. AddSpecialReward later parses these labels
                // as integers.
                Panel.m_Label_DropMoneyNum.SetText(FightMgr.FightPhase.ToString());
                Panel.m_Label_DropExpNum.SetText(FightMgr.FightPhase.ToString());

                // The round label and its 3-second hide timer are used only when the DlgActHelp
                // dialog is not visible.
                if (!Singleton<UIManager>.singleton.IsVisible("DlgActHelp"))
                {
                    Game.Logic.CustomTimerMgr.GetInstance().SetTimerAction(TimeActionDefine.ESystem_ShowLevelInfo, ShowLevelInfoOver, 3f);
                    m_bFirstShowLevelInfo = true;
                }

                PreRefreshHitChange();
                RefreshFighterList();
                RefreshFightGroup();

                UpdateFastLevel();
                FillPlayerInfo();

                // Cleared after the refresh chain so no trailing HP drain carries over from the
                // previous fight.
                bHpBarAnimating = false;
                if (m_bFirstShowLevelInfo)
                {
                    Panel.m_Label_LevelProcess.SetVisible(true);
                    Panel.m_Label_LevelProcess.SetText(FightMgr.GetRoundText());
                }

                #region 关卡信息 普通关卡
                DataChapter levelData = DataChapterManager.GetInstance().FindById(FightMgr.m_uCurrentBattleSeed);
                if (levelData != null)
                {
                    string name = levelData.GetSubName();
                    // The chapter name is combined with the sub-name only when it is not the
                    // literal string "null". Otherwise the sub-name is shown alone.
                    if (levelData.GetChapterName() != "null")
                    {
                        name = string.Format(Client.Instance.GetString("eText_ActLevelName"), levelData.GetChapterName(), levelData.GetSubName());
                    }

                    Panel.m_Label_LevelName.SetText(name);
                }

                #endregion

                // PVP fights outside zodiac mode get one set of ignore-input flags on the level,
                // round and PVP round groups. All other fights get the opposite set, with the
                // round group also depending on training.
                if ((FightMgr.IsAutoPVP() || FightMgr.IsPVP()) && !FightMgr.m_bIsZodiaMode)
                {
                    // pvp类型的关卡, 显示轮数
                    Panel.m_Group_LevelInfo.SetIgnoreInput(false);
                    Panel.m_Group_RoundInfo.SetIgnoreInput(false);
                    Panel.m_Group_PVPRoundInfo.SetIgnoreInput(true);
                }
                else
                {
                    // 显示关卡和轮数
                    Panel.m_Group_LevelInfo.SetIgnoreInput(true);
                    Panel.m_Group_RoundInfo.SetIgnoreInput(!FightMgr.m_bTrain);
                    Panel.m_Group_PVPRoundInfo.SetIgnoreInput(false);
                }

                Panel.m_Group_Train.SetIgnoreInput(FightMgr.m_bTrain);

                // 如果是在对手已经完成的情况下，显示我的战斗
                if (!FightMgr.IsYouRound())
                {
                    Panel.m_Group_Enemy.SetIgnoreInput(false);
                }

                // 关卡进度
                LevelProcess();

                UIScriptHelper.Script_SetObjectVisibleCheck(Panel.m_Sprite_PKWarning, Panel.m_Group_BossPrompt0, Panel.m_Group_BossPrompt1, false);

                // The player's countdown starts each fight at the initial value. RoundAdd then
                // adds to it with the same cap.
                FightMgr.m_fPVPMyCountDown = FightMgr.Fight_PVPInitCountDown;

                m_fFirstShowBeginTime = Time.time;

                ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "OnSetVisible");

                RefreshArenaSpeed();

                RefreshTVTScore();
            }
            else
            {
                Singleton<UIManager>.singleton.SetVisible("DlgFightFuntion", false);
                Singleton<UIManager>.singleton.SetVisible("DlgFightHelper", false);
            }
        }

        /// <summary>
        /// The script answers through OnRefreshTVTScore.
        /// </summary>
        public void RefreshTVTScore()
        {
            ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "OnRefreshTVTScore");
        }

        /// <summary>
        /// Script answer: shows both team scores when bVisible is true, otherwise hides both
        /// labels.
        /// </summary>
        public void OnRefreshTVTScore(bool bVisible, int nEnemyScore, int nSelfScore)
        {
            if (bVisible)
            {
                Panel.m_Label_TVTEnemyScore.SetText(nEnemyScore.ToString());
                Panel.m_Label_TVTSelfScore.SetText(nSelfScore.ToString());
                Panel.m_Label_TVTEnemyScore.SetVisible(true);
                Panel.m_Label_TVTSelfScore.SetVisible(true);
            }
            else
            {
                Panel.m_Label_TVTEnemyScore.SetVisible(false);
                Panel.m_Label_TVTSelfScore.SetVisible(false);
            }
        }

        /// <summary>
        /// Clears the banner and the pending flag, then asks the script. If the script answers
        /// through OnRefreshArenaSpeed with bVisible set, the pending flag is set again and
        /// TimeUpdate shows the banner once loading ends.
        /// </summary>
        public void RefreshArenaSpeed()
        {
            if (!IsDlgVisible())
            {
                return;
            }

            m_bNeedSpeed = false;

            Panel.m_Group_EmenySpeed.SetVisible(false);
            Panel.m_Group_PlayerSpeed.SetVisible(false);
            Panel.m_Sprite_SpeedClose.SetVisible(false);

            ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "OnRefreshArenaSpeed");
        }

        /// <summary>
        /// Script answer: fills both sides of the speed banner and marks it pending. A false
        /// bVisible leaves the banner off.
        /// </summary>
        public void OnRefreshArenaSpeed(bool bVisible, string strEmenyHead, string strEmenyName, string strEmenySpeed, string strRoleHead, string strRoleName, string strRoleSpeed)
        {
            if (bVisible)
            {
                m_bNeedSpeed = true;

                Panel.m_Texture_Emeny.SetTexture(strEmenyHead);
                Panel.m_Label_EmenyName.SetText(strEmenyName);
                Panel.m_Label_EmenySpeed.SetText(strEmenySpeed);

                Panel.m_Texture_Player.SetTexture(strRoleHead);
                Panel.m_Label_PlayerName.SetText(strRoleName);
                Panel.m_Label_PlayerSpeed.SetText(strRoleSpeed);
            }
        }

        /// <summary>
        /// Plays the speed verdict animations. When IsRoundLimitDisabled is true, the enemy gets
        /// the slow animation and the player the fast one with the fast text. When it is false, the
        /// roles are reversed. OnArenaSpeedFinish follows after "DlgFight_ArenaSpeedTime2" seconds,
        /// or after 1 s if that is not configured.
        /// </summary>
        public void OnArenaSpeed()
        {
            if (!IsDlgVisible())
            {
                return;
            }

            bool bFast = FightMgr.IsRoundLimitDisabled;
            string str = "Group_EmenySpeedSlow";
            if (!bFast)
            {
                str = "Group_EmenySpeedFast";
                Panel.m_Label_EmenySpeed.SetText(Client.Instance.GetString("DlgFight_SpeedFast"));
            }
            Panel.m_Group_EmenySpeed.PlayAnim(str);


            str = "Group_PlayerSpeedSlow";
            if (bFast)
            {
                str = "Group_PlayerSpeedFast";
                Panel.m_Label_PlayerSpeed.SetText(Client.Instance.GetString("DlgFight_SpeedFast"));
            }
            Panel.m_Group_PlayerSpeed.PlayAnim(str);

            float time = 1.0f;
            DataStringConfig configData = DataStringConfigManager.GetInstance().GetDataByIndex("DlgFight_ArenaSpeedTime2");
            if (configData != null)
            {
                time = float.Parse(configData.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            Game.Logic.CustomTimerMgr.GetInstance().SetTimerAction(TimeActionDefine.ESystem_ArenaSpeedFinish, OnArenaSpeedFinish, time);
        }

        /// <summary>
        /// Hides the banner and restores the panel pushed away by Hide. It runs without a
        /// visibility check.
        /// </summary>
        public void OnArenaSpeedFinish()
        {
            Panel.m_Group_EmenySpeed.SetVisible(false);
            Panel.m_Group_PlayerSpeed.SetVisible(false);
            Panel.m_Sprite_SpeedClose.SetVisible(false);

            UnhideAnchors();
        }

        /// <summary>
        /// Refuses with a fly-text message when the hero's target is out of range. Otherwise it
        /// cancels the extra-action helper timer and returns FightMgr's answer for the attack.
        /// </summary>
        public bool TrySkill(int index)
        {
            if (!IsDlgVisible())
            {
                return false;
            }

            if (!FightMgr.CheckHeroAttackRange(index))
            {
                DlgBase<FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(Client.Instance.GetString("DlgFight_Skill_OutRange"));
                return false;
            }
            Game.Logic.CustomTimerMgr.GetInstance().RemoveTimer(TimeActionDefine.ESystem_FightExtraActHelper);
            return FightMgr.TryRoleAttack(index, -1, false);
        }

        /// <summary>
        /// Click handler for a card's attack button. A click that ends a long press is ignored,
        /// because PressProcess has just set bLongPress. It is also ignored during a drag-fight
        /// tutorial step or while the tutorial step is the configured
        /// "NewHand_TiggerXP_ShowSelectID". The card is found through the XUIListItem component on
        /// the sprite's parent.
        /// </summary>
        public bool __OnSprite_PressClick(Game.UI.UICommon.IXUISprite sprite)
        {
            if (bLongPress)
                return false;

            IXUIObject obj = sprite;
            IXUIListItem item = obj.parent.gameObject.GetComponent("XUIListItem") as IXUIListItem;

            if (Game.Logic.ActHelperMgr.GetInstance().CurrentNewhand1 != null)
            {
                if (Game.Logic.ActHelperMgr.GetInstance().CurrentNewhand1.DragFight) // 手势出招
                    return false;
            }

            if (Game.Logic.NewHandMgr.GetInstance().CurrentNewhand1 != null)
            {
                if (Game.Logic.NewHandMgr.GetInstance().CurrentNewhand1.ID == GameConfig.Instance.GetInt("NewHand_TiggerXP_ShowSelectID"))
                    return false;
            }

            OnSprite_PressClick(item.Index);
            return true;
        }

        /// <summary>
        /// During target selection the tap selects this card as the target and returns false. After
        /// an auto fight result, it does nothing. A successful attack turns the XP effect off until
        /// RoundAdd and plays the card animation.
        /// </summary>
        public bool OnSprite_PressClick(int index)
        {
            IXUIListItem pItem = Panel.m_List_Fighter.GetItemByIndex(index);
            if (pItem == null)
            {
                return false;
            }

            if (FightMgr.GetState() == Game.FightState.Round_SelectTarget)
            {
                FightMgr.SelectCastTarget(pItem.Index);
                return false;
            }

            if (FightManager.Instance.m_bAutoFightResult)
            {
                return false;
            }

            bool result = TrySkill(pItem.Index);
            if (result)
            {
                m_bShowXPEffect = false;

                IXUIGroup group = pItem.GetUIObject("Group_Anim") as IXUIGroup;
                group.PlayAnim("DlgFight_Group_Anim_D");
            }

            return result;
        }

        /// <summary>
        /// Hides the skill tip and help groups of one card. An index with no card is ignored.
        /// </summary>
        public void HideManualSkillTip(int index)
        {
            IXUIListItem pItem = Panel.m_List_Fighter.GetItemByIndex(index);

            if (pItem != null)
            {
                pItem.SetGroup("Panel_SkillTip", false);
                pItem.SetGroup("Group_Help", false);
            }
        }

        /// <summary>
        /// Timer callback fired 0.3 s after a press. It needs a held card, manual skills allowed
        /// and an SP check that passes. It then shows the help group, the manual-skill group if the
        /// hero has one, and the skill range.
        /// </summary>
        void LongPressUI()
        {
            if (m_nSPTipPress < 0)
                return;

            if (!FightMgr.IsCanPlayManualSkill())
                return;

            if (FightMgr.CheckSP(m_nSPTipPress))
            {
                IXUIListItem item = Panel.m_List_Fighter.GetItemByIndex(m_nSPTipPress);
                if (item == null)
                    return;

                item.SetGroup("Group_Help", true);

                // DynamicIndex was set to the fighter's Index by the refresh methods, and it is
                // used here to index RoleFighter.
                Fighter hero = FightMgr.RoleFighter[item.DynamicIndex];

                item.SetGroup("Group_ManualSkill", hero.IsHaveManualSkill());

                FightMgr.ShowManualSkillRange(true, item.DynamicIndex);
            }
        }

        /// <summary>
        /// Handles press and release on a card. A press arms the 8-second deadline, records the
        /// real press time once, schedules LongPressUI and remembers the card. A release cancels
        /// the long press, flags a hold of more than 0.3 s as long so the click that follows is
        /// ignored, and resets the press state. Release then either stops at the XP, round and
        /// selection gates or ends in a swipe check.
        /// </summary>
        public bool PressProcess(bool bPress, int index)
        {
            IXUIListItem item = Panel.m_List_Fighter.GetItemByIndex(index);

            if (FightManager.Instance.m_bAutoFightResult)
            {
                return false;
            }

            if (bPress)
            {
                if (fPressTime == 0f)
                {
                    fPressTime = Time.time + 8f;
                }

                if (fRealPressTime == 0f)
                {
                    fRealPressTime = Time.time;
                }

                Game.Logic.CustomTimerMgr.GetInstance().SetTimerAction(TimeActionDefine.ESystem_FightUILongPress, LongPressUI, 0.3f);
                m_nSPTipPress = index;
            }
            else
            {
                Game.Logic.CustomTimerMgr.GetInstance().RemoveTimer(TimeActionDefine.ESystem_FightUILongPress);

                bLongPress = false;
                // Example: released 0.5 s after the press gives a long press, and 0.2 s gives a
                // normal tap that still reaches the click handler.
                if (fRealPressTime > 0)
                {
                    if (Time.time > fRealPressTime + 0.3f)
                    {
                        bLongPress = true;
                    }
                }
                fRealPressTime = 0;
                fPressTime = 0f;
                m_nSPTipPress = -1;
            }

            // After a successful attack, during the enemy's round, or during target selection, a
            // release only hides the help groups. Target selection is the one case that returns
            // true.
            if (!m_bShowXPEffect)
            {
                if (!bPress)
                {
                    item.SetGroup("Group_Help", false);
                    item.SetGroup("Group_ManualSkill", false);
                }
                return false;
            }

            if (!FightMgr.IsYouRound())
            {
                if (!bPress)
                {
                    item.SetGroup("Group_Help", false);
                    item.SetGroup("Group_ManualSkill", false);
                }
                return false;
            }

            if (FightMgr.GetState() == FightState.Round_SelectTarget)
            {
                if (!bPress)
                {
                    item.SetGroup("Group_Help", false);
                    item.SetGroup("Group_ManualSkill", false);
                }
                return true;
            }

            // Runs after m_nSPTipPress was reset on release, so the skill tip panel is hidden
            // again.
            RefreshRolePower();

            if (!bPress)
            {
                FightMgr.ShowManualSkillRange(bPress, item.DynamicIndex);
                item.SetGroup("Group_Help", false);
                item.SetGroup("Group_ManualSkill", false);

                if (!FightMgr.IsCanPlayManualSkill())
                {
                    // Drag length is the straight-line length of the accumulated drag. Example:
                    // (60, 80) gives exactly 100, which does not exceed the limit.
                    float len = Mathf.Sqrt(m_vDrag.x * m_vDrag.x + m_vDrag.y * m_vDrag.y);
                    if (len > 100)//为了技能不加灵力，给个兼容,已经左右移动则不加灵力
                    {
                        DlgBase<FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(Client.Instance.GetString("ManualSkillOnlyBeforeNormalAttack"));
                        return false;
                    }
                }
            }

            if (bPress)
            {
                // Each new press starts the drag total from zero.
                m_vDrag = Vector2.zero;
            }
            else
            {
                // When the battle seed is 99999 and a tutorial step is active whose Dir is not 4,
                // the release ends here without using a skill.
                if (FightManager.Instance.m_uCurrentBattleSeed == 99999)
                {
                    if (Game.Logic.ActHelperMgr.GetInstance().CurrentNewhand1 != null)
                    {
                        if (Game.Logic.ActHelperMgr.GetInstance().CurrentNewhand1.Dir != 4)            // 手指是手势出招的任务
                            return false;
                    }
                }

                OnPressProcess(item.DynamicIndex);
            }
            return true;
        }

        /// <summary>
        /// A swipe longer than 100 units triggers the hero's manual skill. It cancels the
        /// extra-action helper timer and resets the drag, so the same swipe can't fire twice.
        /// </summary>
        public void OnPressProcess(int index)
        {
            float dis = Mathf.Sqrt(m_vDrag.x * m_vDrag.x + m_vDrag.y * m_vDrag.y);
            if (dis > 100)
            {
                Game.Logic.CustomTimerMgr.GetInstance().RemoveTimer(TimeActionDefine.ESystem_FightExtraActHelper);
                FightMgr.TryUseManualSkill(index);
                m_vDrag = Vector2.zero;
            }
        }

        /// <summary>
        /// Greyed-out cards can still be picked as targets during target selection. The handler
        /// returns true in every case.
        /// </summary>
        public bool __OnSprite_PressNotClick(Game.UI.UICommon.IXUISprite sprite)
        {
            IXUIObject obj = sprite;
            IXUIListItem pListItem1 = obj.parent.gameObject.GetComponent("XUIListItem") as IXUIListItem;

            if (FightMgr.GetState() == Game.FightState.Round_SelectTarget)
            {
                FightMgr.SelectCastTarget(pListItem1.Index);
            }


            return true;
        }

        /// <summary>
        /// Adds every drag delta to the running total. Only a new press or a fired manual skill
        /// resets it.
        /// </summary>
        public bool __OnSprite_Back_Drag(Vector2 delta)
        {
            m_vDrag += delta;
            return true;
        }

        /// <summary>
        /// One handler per slot, because the press event passes only the press state and not the
        /// card.
        /// </summary>
        public bool __OnSprite_Back_0Press(bool bPress)
        {
            return PressProcess(bPress, 0);
        }

        public bool __OnSprite_Back_1Press(bool bPress)
        {
            return PressProcess(bPress, 1);
        }

        public bool __OnSprite_Back_2Press(bool bPress)
        {
            return PressProcess(bPress, 2);
        }

        public bool __OnSprite_Back_3Press(bool bPress)
        {
            return PressProcess(bPress, 3);
        }

        /// <summary>
        /// In the fly state, shows the fly group when the air damage rate is above zero and hides
        /// the recovery group. The down state does the reverse with the floor rate. Any other state
        /// hides both groups.
        /// </summary>
        public void OnSelectFighterStateChange(EFighterFlyState flyState)
        {
            if (!IsDlgVisible())
            {
                return;
            }

            if (flyState == EFighterFlyState.eState_Fly)
            {
                Panel.m_Group_Recovery.SetVisible(false);

                if (FightMgr.GetAirDamageRate() > 0)
                    Panel.m_Group_Fly.SetVisible(true);

                ProcessFly_Attack(FightMgr.GetAirDamageRate());

            }
            else if (flyState == EFighterFlyState.eState_Down)
            {
                Panel.m_Group_Fly.SetVisible(false);

                if (FightMgr.GetFloorDamageRate() > 0)
                    Panel.m_Group_Recovery.SetVisible(true);

                ProcessRecovery_Attack(FightMgr.GetFloorDamageRate());
            }
            else
            {
                Panel.m_Group_Fly.SetVisible(false);
                Panel.m_Group_Recovery.SetVisible(false);
            }
        }

        /// <summary>
        /// Linear search for the card whose Id equals the given id. Cleared cards hold -1, which a
        /// uint widened to long can never equal. Returns null when nothing matches.
        /// </summary>
        public IXUIObject CheckObjectNewhand(uint id)
        {
            for (int i = 0; i < Panel.m_List_Fighter.Count; i++)
            {
                IXUIListItem listItem = Panel.m_List_Fighter.GetItemByIndex(i);
                if ((long)id == listItem.Id)
                {
                    return listItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Accepts every list selection and does nothing else.
        /// </summary>
        public bool __OnList_FighterSelect(IXUIListItem item)
        {
            return true;
        }

        /// <summary>
        /// Wires each card's handlers. The greyed sprite gets the target-select click. The attack
        /// button gets click, drag and a press handler chosen by slot position, for the first four
        /// slots only. Each card's first skill icon local position is also recorded before any
        /// move.
        /// </summary>
        public override void RegisterEventHandlers()
        {
            Panel.m_List_Fighter.RegisterListOnSelectEventHandler(new ListOnSelectEventHandler(__OnList_FighterSelect));

            for (int i = 0; i < Panel.m_List_Fighter.Count; i++)
            {
                IXUIListItem listitem = Panel.m_List_Fighter.GetItemByIndex(i);
                if (listitem != null)
                {
                    IXUISprite Sprite_PressNotClick = listitem.GetUIObject("Sprite_PressNot") as IXUISprite;
                    if (Sprite_PressNotClick != null)
                    {
                        Sprite_PressNotClick.RegisterSpriteClickEventHandler(new SpriteClickEventHandler(__OnSprite_PressNotClick));
                    }

                    IXUISprite Sprite_PressClick = listitem.GetUIObject("Sprite_Press") as IXUISprite;
                    if (Sprite_PressClick != null)
                    {
                        Sprite_PressClick.RegisterSpriteClickEventHandler(new SpriteClickEventHandler(__OnSprite_PressClick));
                        Sprite_PressClick.RegisterSpriteDragEventHandler(new SpriteDragEventHandler(__OnSprite_Back_Drag));

                        if (i == 0)
                        {
                            Sprite_PressClick.RegisterSpritePressEventHandler(new SpritePressEventHandler(__OnSprite_Back_0Press));
                        }
                        else if (i == 1)
                        {
                            Sprite_PressClick.RegisterSpritePressEventHandler(new SpritePressEventHandler(__OnSprite_Back_1Press));
                        }
                        else if (i == 2)
                        {
                            Sprite_PressClick.RegisterSpritePressEventHandler(new SpritePressEventHandler(__OnSprite_Back_2Press));
                        }
                        else if (i == 3)
                        {
                            Sprite_PressClick.RegisterSpritePressEventHandler(new SpritePressEventHandler(__OnSprite_Back_3Press));
                        }
                    }

                    IXUISprite moveClick = listitem.GetUIObject("Sprite_Attack1") as IXUISprite;
                    if (moveClick != null)
                    {
                        // This is the home position that RefreshAttackSprites offsets icons from.
                        // It must be read here, before AttackMove changes any icon's local
                        // position.
                        m_SpriteInitPos[i] = moveClick.GetLocalPos();
                    }
                }
            }
        }
    }
}

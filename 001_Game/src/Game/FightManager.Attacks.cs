/*
 * Turns the player's attack and manual-skill requests into fight-state changes, and answers the
 * questions the fight loop asks about turns, idleness and targets. TryUseManualSkill and
 * TryRoleAttack run a chain of guards, then either hand the hero to its AttackAction or charge
 * power and switch state, with the choice of enemy read from EffectCasterId. RecordDamage adds up
 * damage per attacker and may move the fight to Fight_BreakReady. AddFightRecord and AddFightLog
 * add frame-stamped entries to lRecord, lFightActionRecord and lFightLog. ProcessDrops uses up
 * DropList and heals at once, and OnHpTrailArrived later shows the healing text through the
 * hpTrailOwnerIds and hpTrailRecoverValues maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;


using UnityEngine;
namespace Game
{   
    public partial class FightManager
    {
        /// <summary>
        /// Refuses silently on most failed guards, and shows fly text only for cooldown, disabled
        /// XP, missing power, out of range and "all heroes alive". When it succeeds, it either
        /// charges power and enters Fight_Break, or enters Fight_Manual_Sleect_Target so the player
        /// can pick an ally.
        /// </summary>
        public void TryUseManualSkill(int heroIndex)
        {
            // The hero is looked up by heroIndex before any state check, so the index is used even
            // when the request is later refused.
            Fighter hero = RoleFighter[(int)heroIndex];

            // Only Round_Fight and Test_Fight accept manual skills. Test_Fight also skips the
            // turn, cooldown and power checks below.
            if (GetState() != FightState.Round_Fight && GetState() != FightState.Test_Fight)
                return;

            if (GetState() != FightState.Test_Fight)
            {
                if (!IsYouRound())
                    return;
            }

            // A paused game (timeScale 0) is set back to the base speed before the hero checks, so
            // even a request that is refused later unpauses the fight.
            if (Time.timeScale <= 0.0f)
            {
                Time.timeScale = GetBaseTimeScale();
            }

            if (hero == null)
                return;

            if (hero.IsDead())
                return;

            // Any positive cooldown blocks the skill. In this method only the last branch, the one
            // that charges power at once without picking a target, sets the cooldown to 1.
            if (hero.ManualSkillCooldown > 0 && GetState() != FightState.Test_Fight)
            {
                Game.UI.DlgBase<Game.UI.FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(Client.Instance.GetString("ManualSkillOnlyOnceRound"));
                return;
            }

            if (!hero.CanAttack())
                return;

            if (hero.m_bDisableXP)
            {
                Game.UI.DlgBase<Game.UI.FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(Client.Instance.GetString("ManualSkillIsDisable"));
                return;
            }

            if (!IsCanPlayManualSkill())
                return;

            // skillData1 is always the hero's own skill row, and its MaxLevel is the power cost.
            // skillData may become the swapped row below.
            int skillId = hero.ManualSkillId;
            DataSkill skillData = null;
            DataSkill skillData1 = DataSkillManager.GetInstance().GetDataBySkillID(skillId);
            if (skillData1 == null)
                return;

			// The awake level picks a data row. TriggerEffect 13 swaps the skill used for range
			// and cast rules for the one in TriggerParam1. Power is checked and deducted using the
			// unswapped skill's MaxLevel, as CheckSP and the replay do.
			DataSkillAwake _data = DataSkillAwakeManager.GetInstance().GetDataBySkillID(skillData1.SkillID, (sbyte)hero.GetSkillAwakeLevel((uint)skillData1.SkillID));
            if(_data != null)
            {
                if (_data.TriggerEffect == 13)
                {
                    skillData = DataSkillManager.GetInstance().GetDataBySkillID((int)_data.TriggerParam1);
                }
            }


            if (skillData == null)
                skillData = skillData1;

            // The cost is compared to the hero's current power. Example: MaxLevel 3 with power 2
            // is refused with ManualSkillNoEnoughSP, except in Test_Fight.
            if (skillData1.MaxLevel > Instance.CurrTeam.GetPower(hero.Id) && GetState() != FightState.Test_Fight)
            {
                Game.UI.DlgBase<Game.UI.FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(Client.Instance.GetString("ManualSkillNoEnoughSP"));
                return;
            }


            // A zero selection, or the auto-fight result mode, clears the selection before the
            // enemy is looked up.
            uint targetId = (uint)EffectCasterId;
            if (targetId == 0 || m_bAutoFightResult)
            {
                SetSelectedTarget(0);

            }
            // If the selected entity is missing or dead, the selection is reset once and read
            // again. A second miss ends the request without a message.
            Fighter target = fighterManager.FindEntity(EffectCasterId) as Fighter;
            
            if (target == null || target.IsDead())
            {
                SetSelectedTarget(0);
                target = fighterManager.FindEntity(EffectCasterId) as Fighter;
                if (target == null || target.IsDead())
                    return;
            }
        
            // The selected front row is checked against the range of the possibly swapped skill.
            // In auto-fight a new enemy inside that range is found and used as m_Manualselplayer
            // without being stored through SetSelectedTarget. Otherwise the request ends with
            // ManualSkillOverRange.
            if (m_nSelectFighterFrontRow > skillData.SelectRange)
            {
                if (m_bAutoFight)
                {
                    target = FindTargetEnemy((sbyte)skillData.SelectRange);
                    if (target == null)
                    {
                        Game.UI.DlgBase<Game.UI.FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(Client.Instance.GetString("ManualSkillOverRange"));

                        return;
                    }
                }
                else
                {
                    Game.UI.DlgBase<Game.UI.FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(Client.Instance.GetString("ManualSkillOverRange"));

                    return;
                }
            }




            // Everything after this point needs an AttackAction under ActionState.Attack. Without
            // one the call ends, having changed at most the time scale and the selection.
            AttackAction attack = hero.Actions[ActionState.Attack] as AttackAction;
            if (attack != null)
            {
                 // CanAttack is checked again, right before the hero's forward position and the
                 // pending manual-skill fields are written.
                 if (!hero.CanAttack())
                    return;

                // These pending fields are written before the branches below, so they stay set
                // even when the request then ends with the "all heroes alive" message.
                hero.ForwardPos = (Vector3)RolePositions[(int)heroIndex];
                m_ManualSkillHero = hero;
                m_Manualskilldata = skillData1;
                m_Manualselplayer = target;

                // Skills with CastTarget 1 and the normal attack type act on the own team.
                // Supplement skills among them first need a dead teammate, and the rest target a
                // living one.
                if (skillData.CastTarget == 1 && skillData.AttackType == (sbyte)eSkillAttackType.Skill_Attaack_Normal)
                {
                    if (skillData.DamageType == (sbyte)eSkillDamageType.eSkillDamage_Supplement)
                    {
                        // Takes the first dead fighter in CurrTeam.m_FighterList. In auto-fight
                        // result mode it replaces the enemy target as the skill's target.
                        bool hasDeadHero = false;
						for(int i=0;i<Instance.CurrTeam.m_FighterList.Count;i++)
                        {
							Fighter fighter = Instance.CurrTeam.m_FighterList[i];
							if(fighter!=null && fighter.IsDead())
							{
								hasDeadHero = true;
                                if (m_bAutoFightResult)
                                {
                                    m_Manualselplayer = fighter;
                                }
								break;
							}
						}
                        // With a dead teammate, auto-fight result mode charges power and breaks at
                        // once, while manual play goes to target selection. With no dead teammate
                        // nothing is charged.
                        if (hasDeadHero)
                        {
                            if (m_bAutoFightResult)
                            {
                                // Power is deducted using the unswapped skill's MaxLevel, but the
                                // script hook receives skillData.SkillID, which is the swapped ID
                                // when TriggerEffect 13 applied.
                                Instance.CurrTeam.AddPower(m_ManualSkillHero.Id, -m_Manualskilldata.MaxLevel);
                                Instance.IsHpChanged = true;

                                RequestRefresh();
                                ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "OnSkillProcess", typeof(Int32), skillData.SkillID);

                                SetFightState((int)eFightState.Fight_Break);
                            }
                            else
                            {
                                // Manual play deducts no power here and enters ally target
                                // selection with the pending fields set above.
                                SetFightState((int)eFightState.Fight_Manual_Sleect_Target);
                            }
                        }
                        else
                        {
                            Game.UI.DlgBase<Game.UI.FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(Client.Instance.GetString("eText_HeroAllLive"));
                        }
                        // Every outcome of this branch returns, so the cooldown assignment at the
                        // end of the method is not reached.
                        return;
                    }
                    else
                    {

                        // In auto-fight result mode the first living teammate becomes the target.
                        // If none is alive, m_Manualselplayer keeps the enemy chosen earlier.
                        if (m_bAutoFightResult)
                        {
							for(int i=0;i<Instance.CurrTeam.m_FighterList.Count;i++)
                            {
								Fighter fighter = Instance.CurrTeam.m_FighterList[i];
								if(fighter!=null && !fighter.IsDead())
								{
                                    m_Manualselplayer = fighter;
									break;
								}
							}

                            Instance.CurrTeam.AddPower(m_ManualSkillHero.Id, -m_Manualskilldata.MaxLevel);
                            Instance.IsHpChanged = true;

                            RequestRefresh();
                            ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "OnSkillProcess", typeof(Int32), skillData.SkillID);
                            SetFightState((int)eFightState.Fight_Break);
                        }
                        else
                        {
                            SetFightState((int)eFightState.Fight_Manual_Sleect_Target);
                        }

                        return;
                    }
                }
                else if (skillData.DamageType == (sbyte)eSkillDamageType.eSkillDamage_Supplement)
                {
                    bool hasDeadHero = false;
					for(int i=0;i<Instance.CurrTeam.m_FighterList.Count;i++)
                    {
						Fighter fighter = Instance.CurrTeam.m_FighterList[i];
						if(fighter!=null && fighter.IsDead()==true)
						{
                            if (m_bAutoFightResult)
                            {
                                m_Manualselplayer = fighter;
                            }
							hasDeadHero = true;
							break;
						}
					}
                    if (hasDeadHero)
                    {
                        if (m_bAutoFightResult)
                        {
                            Instance.CurrTeam.AddPower(m_ManualSkillHero.Id, -m_Manualskilldata.MaxLevel);
                            Instance.IsHpChanged = true;

                            RequestRefresh();
                            ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "OnSkillProcess", typeof(Int32), skillData.SkillID);

                            SetFightState((int)eFightState.Fight_Break);
                        }
                        else
                        {
                            SetFightState((int)eFightState.Fight_Manual_Sleect_Target);
                        }
                    }
                    else
                    {
                        Game.UI.DlgBase<Game.UI.FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(Client.Instance.GetString("eText_HeroAllLive"));
                    }
                    return;
                }
                else
                {
                    // Every other skill is charged right away with the pending enemy target, and
                    // the fight moves to Fight_Break.
                    Instance.CurrTeam.AddPower(m_ManualSkillHero.Id, -m_Manualskilldata.MaxLevel);
                    Instance.IsHpChanged = true;

                    RequestRefresh();
                    ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "OnSkillProcess", typeof(Int32), skillData.SkillID);

                    SetFightState((int)eFightState.Fight_Break);
                    // The cooldown is set after the state change, so the next call on this hero
                    // outside Test_Fight gets the ManualSkillOnlyOnceRound message.
                    hero.ManualSkillCooldown = 1;
                }
            }

            

        }

        /// <summary>
        /// A lighter check than TryRoleAttack: it also accepts Round_SelectTarget and leaves out
        /// the turn, replay, attack count, skill data and target checks.
        /// </summary>
        public bool CheckCanAttack(int heroIndex)
        {
            Fighter hero = RoleFighter[(int)heroIndex];
            if (GetState() != FightState.Fight_Break && GetState() != FightState.Round_Fight && GetState() != FightState.Test_Fight && GetState()!=FightState.Round_SelectTarget)
                return false;


            if (hero == null)
                return false;

            if (!hero.CanAttack())
                return false;

            return true;
        }

        /// <summary>
        /// Returns true once all checks pass, even if TryAttack refused. Only the script hook and
        /// the skill-count refresh depend on whether the attack really started.
        /// </summary>
        public bool TryRoleAttack(int heroIndex, int attackIndex, bool bAutoFight)
        {


            // Only the player's own round, and never during a replay, can start an attack here.
            if (!m_bRoleRound)
                return false;

            if (IsReplay())
                return false;

            Fighter hero = RoleFighter[(int)heroIndex];
            if (GetState() != FightState.Fight_Break && GetState() != FightState.Round_Fight && GetState() != FightState.Test_Fight)
                return false;


            if (hero == null)
                return false;
            if (!hero.CanAttack())
                return false;

            // Outside Fight_Break a hero with no attacks left is refused. During Fight_Break the
            // count is ignored, because bonus attacks are tracked by BreakSkillIndex.
            if (hero.m_nAttackNum <= 0 && !IsFightBreak())
                return false;

            // The skill comes from the hero's own next-skill choice, and attackIndex is passed
            // through unchanged to TryAttack.
            int skillId = hero.GetNextSkillId();
            DataSkill skillData = DataSkillManager.GetInstance().GetDataBySkillID(skillId);
            if (skillData == null)
                return false;




            uint targetId = (uint)EffectCasterId;
            if( targetId==0 || m_bAutoFightResult)
            {
                SetSelectedTarget(0);
            }
            Fighter target = null;
            // The range check runs before the lookup of the target. In auto-fight the enemy found
            // in range is stored with SetSelectedTarget, and the target actually attacked is then
            // read again from EffectCasterId.
            if (m_nSelectFighterFrontRow > skillData.SelectRange)
            {
                if (bAutoFight)
                {
                    target = FindTargetEnemy((sbyte)skillData.SelectRange);
                    if (target != null)
                    {
                        SetSelectedTarget(target.Id);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            // If no entity is found, the selection is reset and read once more, and the attack is
            // refused only if that also fails.
            target = fighterManager.FindEntity(EffectCasterId) as Fighter;
            
            if (target == null )
            {
                SetSelectedTarget(0);
                target = fighterManager.FindEntity(EffectCasterId) as Fighter;
                if (target == null)
                    return false;
            }
            else if (target.IsDead())
            {
                // A dead target keeps its selection only when it is in eFight_DeadBegin and the
                // enemy team has no living fighter. Example: the last enemy has just started
                // dying, so it stays the target. If another enemy is alive, the selection is
                // reset.
                if (!(target.State == FightFlags.eFight_DeadBegin && !m_EnemyTeam.HaveLiveFighter()))
                {
                    SetSelectedTarget(0);
                }
                target = fighterManager.FindEntity(EffectCasterId) as Fighter;
                if (target == null)
                    return false;
            }
            bool attacked = false;
            
            

            AttackAction attack = hero.Actions[ActionState.Attack] as AttackAction;
            if (attack != null)
            {
                if (!hero.CanAttack())
                    return false;
                hero.ForwardPos = (Vector3)RolePositions[(int)heroIndex];
                // The start time is taken only while it is still 0.0, so only the first attack
                // after it is cleared sets it.
                if (attackStartFrameTime == 0.0f)
                {
                    attackStartFrameTime = m_fCurrFrameTime;
                }
                // On success the action is recorded as a non-manual attack from hero.Index to
                // target.Index, with the current time as the last attack time.
                if (hero.TryAttack( skillData, target, attackIndex))
                {
                    AddFightRecord((int)hero.Index, (int)target.Index, false);
                    lastAttackTime = Time.time;
                    // Normal rounds use up m_nAttackNum. Bonus-phase attacks are counted in
                    // BreakSkillIndex instead.
                    if (!IsFightBreak())
                    {
                        hero.m_nAttackNum -= 1;
                    }
                    else
                    {
                        hero.BreakSkillIndex++;
                    }
                    // Test fights refill the count. Example: SkillCount 3 and the last attack
                    // leaves 0, so the count is reset to 3 and attacks never run out.
                    if (GetState() == FightState.Test_Fight)
                    {
                        if (hero.m_nAttackNum <= 0)
                        {
                            hero.m_nAttackNum = hero.SkillCount;
                        }
                    }
                    Instance.RefreshFightUI();
                    attacked = true;
                }
             
            }

            // The script hook, the pending refresh and the skill-count update fire only when
            // TryAttack accepted the attack.
            if (attacked)
            {
                ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "OnSkillProcess", typeof(Int32), skillData.SkillID);

                RefreshPending = true;
                RequestSkillCountUpdate();
            }

            return true;

        }

        /// <summary>
        /// Searches RoleFighter for a matching Id and returns that fighter's Index field, not its
        /// position in the list. It returns -1 when no fighter matches.
        /// </summary>
        public int GetFighterIndexById(uint fighterId)
        {
            for (int i = 0; i < RoleFighter.Count; i++)
            {
                Fighter fighter = RoleFighter[i];
                if (fighter != null && fighter.Id == fighterId)
                {
                    return (int)fighter.Index;

                }

            }
            return -1;

        }
        

        /// <summary>
        /// Does nothing while the camera shaker's state equals Fight_Round_Enemy_End. Otherwise
        /// every defender that has a model animator goes back to speed 1.
        /// </summary>
        public void ResetDefendAnimSpeed()
        {
            if (CameraShaker.GetState() == (int)eFightState.Fight_Round_Enemy_End)
                return;

            for (int i = 0; i < DefendFighter.Count; i++)
            {
                var fighter = DefendFighter[i];

                if (fighter != null && fighter.ModelAnimator != null)
                {
                    fighter.SetAnimSpeed(1.0f);
                }

            }
        }
        /// <summary>
        /// The break phase is allowed only outside auto-fight result mode and outside PVP, and only
        /// during the player's round or in auto PVP. Even then m_bBreakModeEnable decides.
        /// </summary>
        public bool IsCanEnterBreak()
        {
            if (m_bAutoFightResult)
                return false;

            if (IsPVP())
                return false;

            if (IsYouRound())
                return m_bBreakModeEnable;

            if (IsAutoPVP())
                return m_bBreakModeEnable;

            return false;
        }

        public void OnDamageRecord(Fighter attacker, Fighter target, int nSkillID, uint damage, int nHitNum)
        {
        }

        public void LogRecord(string strLog)
        {
        }
        public void LogRecord1(string strLog)
        {
        }
        /// <summary>
        /// Adds the damage to the attacker's SessionId total in CurrTeam.m_DamageRecord, creating
        /// the entry on first hit, then decides whether to move to Fight_BreakReady.
        /// </summary>
        public void RecordDamage(Fighter attacker, Fighter target, DataSkill skill, uint damage, int nHitNum)
        {
            m_fLastHitTime = 0.0f;
            if (CurrTeam.m_DamageRecord.ContainsKey(attacker.SessionId))
            {
                var temp = CurrTeam.m_DamageRecord;
                var temp1 = temp[attacker.SessionId];

                temp[attacker.SessionId] = temp1 + damage;
            }
            else
            {
                CurrTeam.m_DamageRecord.Add(attacker.SessionId, damage);
            }
            // The chance grows with the combo count, capped at 50. Example: ComboNum 80 with
            // BreakModeOdds 0.01 gives 50 × 0.01 = 0.5.
            float fBreakModeOdds = (float)Math.Min(CurrTeam.ComboNum, 50) * BreakModeOdds;
            

            // While a manual skill is pending, damage is still added up, but no break can start.
            if (IsManualSkillPending)
                return;
            bool bBreakMode = false;

            if (Instance.bBreakTest)
            {
                bBreakMode = true;
            }
            // When bBreakModeShow is set, a target at or below 70% health forces the break.
            // Example: 700 of 1000 HP is 0.7 and qualifies.
            if (bBreakModeShow)
            {
                if ((float)target.Hp * 1.0f / (float)target.MaxHP <= 0.7f)
                {
                    bBreakMode = true;
                }
            }
            // Outside PVP and auto PVP, the script may force a break for the current round number.
            // m_bSpecialMonsterEnterBreak stops it from forcing again while the flag is set.
            if (IsAutoPVP() || IsPVP())
            {
            }
            else
            {
                {
                    if (ScriptInstanceState.Instance.CallFunction("ScriptMain", "IsSpecialMonsterBreak", typeof(sbyte), CurrRoundNum) && !m_bSpecialMonsterEnterBreak)
                    {
                        bBreakMode = true;
                        m_bSpecialMonsterEnterBreak = true;
                    }
                }
            }
            // A break needs: not already in BreakReady, IsCanEnterBreak, not in a break, and not
            // in the manual-skill state. Then any one of the odds roll, a forced flag or the team
            // trigger starts it. bBreakModeShow and m_bBreakTrigger are cleared only when it
            // starts.
            if (GetState() != FightState.Fight_BreakReady &&
                IsCanEnterBreak() && !IsFightBreak() && !IsManualSkillState() &&
                (CheckOdds(20002, fBreakModeOdds) || bBreakMode || CurrTeam.m_bBreakTrigger)
                )
            {
                SetFightState((int)eFightState.Fight_BreakReady);
                bBreakModeShow = false;
                CurrTeam.m_bBreakTrigger = false;
            }
        }

     
        public bool IsEnableHPLog()
        {
            return true;
        }
        public bool IsEnableFightLog()
        {


            return false;

        }


        /// <summary>
        /// Opens autofight.log, relative to the current directory, for appending, writes one
        /// CRLF-terminated line and closes it on every call.
        /// </summary>
        public void LogToFile(string strLog)
        {

            StreamWriter writer = File.AppendText("autofight.log");
            writer.Write(strLog + "\r\n");
            writer.Close();


        }

        /// <summary>
        /// Builds one log entry. Positions are stored as horizontal distance from the fighter's
        /// start point plus the raw height. A null side leaves its fields at their defaults, a null
        /// damage calculation is replaced by zeroDamage, and Kind holds the integer frame time.
        /// </summary>
        public void AddFightLog(Fighter src, Fighter dst, bool bManualSkill, int nSkillID, int flags, SDamageCalc sDamage)
        {
            SFightLog log = new SFightLog();
            if (src != null)
            {
                log.uSrcID = src.Id;
                log.fSrcX = Mathf.Abs(src.Pos.x - src.InitPos.x);
                log.fSrcY = src.Pos.y;
                log.uSrcHP = src.Hp;
            }
            if (dst != null)
            {
                log.uDstID = dst.Id;
                log.fDstX = Mathf.Abs(dst.Pos.x - dst.InitPos.x);
                log.fDstY = dst.Pos.y;
                log.uDstHP = dst.Hp;


            }
            log.Kind = m_nCurrFrameTime;
            log.bManualSkill = bManualSkill;
            log.Flags = flags;

            if (sDamage == null)
                log.DamageCalc = zeroDamage;
            else
                log.DamageCalc = sDamage;

            log.nSkillID = nSkillID;
            lFightLog.Add(log);
        }

        /// <summary>
        /// Adds nothing in replays or PVE. The first record sets the frame origin and stores 0, and
        /// later ones store frames elapsed since then in ActionType. Example: origin at
        /// FixedFrameCount 100 and a record at 160 gives 60.
        /// </summary>
        public void AddFightRecord(int srcIndex, int dstIndex, bool bManualSkill)
        {
            if (IsReplay() || IsPVE())
                return;

            SFightActionRecord actionRecord = new SFightActionRecord();
			if( fStartRecordTime == 0.0f)
			{
				actionRecord.ActionType = 0;
                fStartRecordTime = m_fCurrFrameTime;
                nStartRecordFrame = FixedFrameCount;
			}
			else
			{
                actionRecord.ActionType = FixedFrameCount - nStartRecordFrame;
			}

            actionRecord.SrcIndex = (sbyte)srcIndex;
            actionRecord.DstIndex = (sbyte)dstIndex;
            actionRecord.bManualSkill = bManualSkill;
            lRecord.Add(actionRecord);


            // PVP actions in the player's round also go to lFightActionRecord, with an offset from
            // its own start frame stored in SkillLevel. A srcIndex of -1 also calls a script
            // function.
            if (m_bRoleRound)
            {
                if (IsPVP()) 
                {


                    SkillTargetData record = new SkillTargetData();
                    if (nStartFightRecordFrame == 0)
                    {
                        record.SkillLevel = 0;
                        nStartFightRecordFrame = m_nCurrFrameTime;
                    }
                    else
                    {
                        record.SkillLevel = m_nCurrFrameTime - nStartFightRecordFrame;
                    }

                    record.uSrcIndex = (sbyte)srcIndex;
                    record.uDstIndex = (sbyte)dstIndex;
                    record.bManualSkill = bManualSkill;
                    lFightActionRecord.Add(record);

                    if (srcIndex == -1)
                    {
                        ScriptInstanceState.Instance.CallFunction("ScriptMain", "a5085");

                    }
                }
            }
        }
        /// <summary>
        /// Whole seconds since RoleRoundStartTime, truncated toward zero. Example: 12.9 seconds
        /// gives "12".
        /// </summary>
        public string GetFightElapsedSeconds()
        {
            int iminus = (int)(Time.time - RoleRoundStartTime);
            return iminus.ToString();
        }

        /// <summary>
        /// Besides the role round, any state whose numeric value is at least that of
        /// eFightState.Fight_Round_Enemy_End counts as the player's turn, so the result depends on
        /// how the two state enums are numbered.
        /// </summary>
        public bool IsYouRound()
        {
            if (m_bRoleRound)
                return true;

            if ((int)GetState() >= (int)eFightState.Fight_Round_Enemy_End)
                return true;

            return false;
        }
        /// <summary>
        /// Dead and null attackers are skipped. A living attacker with attacks left or an
        /// unfinished AttackAction means not finished. PVP and auto PVP also wait on fighters in
        /// the Attack or Go state. An empty list counts as finished.
        /// </summary>
        public bool IsAttackFinished()
        {
            if (IsAutoPVP() || IsPVP())
            {
                foreach (var item in AttackFighter)
                {


                    if (item == null)
                        continue;

                    if (item.IsDead())
                        continue;

                    if (item.m_nAttackNum > 0)
                        return false;

                    if (item.State == FightFlags.eFight_Attack || item.State == FightFlags.eFight_Go)
                        return false;

                    AttackAction attack = item.Actions[ActionState.Attack] as AttackAction;
                    if (attack != null && !attack.Finished)
                        return false;

                }

                return true;
            }

            for (int i = 0; i < AttackFighter.Count; i++)
            {
                var item = AttackFighter[i];
                if (item == null)
                    continue;

                if (item.IsDead())
                    continue;

                if (item.m_nAttackNum > 0)
                    return false;

                AttackAction attack = item.Actions[ActionState.Attack] as AttackAction;
                if (attack != null && !attack.Finished)
                    return false;
            }

            return true;
        }
        public bool IsFighting()
        {
            if (GetState() == FightState.Fight_End)
                return false;

            return true;
        }
        public bool IsFightOver()
        {
            if (GetState() == FightState.Fight_Over)
                return true;
            return false;
        }
        public bool IsFightGo()
        {
            if (GetState() == FightState.Fight_Go)
                return true;
            return false;
        }
        public bool IsFightJump()
        {


            if (GetState() == FightState.Fight_Jump)
                return true;
            return false;
        }
        /// <summary>
        /// During the enemy round it is true once every living enemy has no attacks left and no
        /// unfinished AttackAction. In the role round the second check requires !m_bRoleRound, so
        /// it returns false.
        /// </summary>
        public bool IsMonsterJump()
        {
            if (!m_bRoleRound)
            {
                for (int i = 0; i < EnemyFighter.Count; i++)
                {
                    var item = EnemyFighter[i];
                    if (item == null)
                        continue;

                    if (item.IsDead())
                        continue;

                    if (item.m_nAttackNum > 0)
                        return false;

                    AttackAction attack = item.Actions[ActionState.Attack] as AttackAction;
                    if (attack != null && !attack.Finished)
                        return false;
                }

                return true;
            }

            if (GetState() == FightState.Fight_Jump && !m_bRoleRound)
                return true;

            return false;
        }
        public bool IsTestFight()
        {
            if (GetState() == FightState.Test_Fight)
                return true;
            return false;
        }
        public bool IsFightReady()
        {
            if (GetState() == FightState.Fight_Ready)
                return true;
            return false;
        }
        public bool IsManualSkillState()
        {


            if (GetState() == FightState.Round_ManualSkill)
                return true;

            return false;
        }
        public bool IsManualSelectTarget()
        {
            if(GetState() == FightState.Round_SelectTarget)
                return true;
            return false;
        }
        public bool IsFightBreak()
        {

            if (GetState() == FightState.Fight_Break)
                return true;
            return false;
        }
        /// <summary>
        /// PVP always uses TimeScale2. Otherwise speed levels 1 to 3 map to their config keys, and
        /// any other level runs at 1.0.
        /// </summary>
        public float GetBaseTimeScale()
        {
            if (IsPVP())
            {
               return  GameConfig.Instance.GetFloat("TimeScale2");
            }
            switch (nSpeedLevel)
            {
                case 1:
                    return GameConfig.Instance.GetFloat("TimeScale1");
                case 2:
                    return GameConfig.Instance.GetFloat("TimeScale2");
                case 3:
                    return GameConfig.Instance.GetFloat("TimeScale3");
                default:
                    return 1.0f;
            }
        }
        /// <summary>
        /// Asks the script whether the next level is allowed, and if so moves up one. If it is
        /// refused below level 3, the tip for the current level is shown and the level drops to 1;
        /// at level 3 or more it wraps to 1 silently. The new scale is applied at once.
        /// </summary>
        public int ChangeSpeed()
        {
            bool enabled = ScriptInstanceState.Instance.CallFunction("ScriptMain", "IsSpeedEnable", typeof(int), nSpeedLevel + 1);
            if (enabled)
            {
                ++nSpeedLevel;
            }
            else if(nSpeedLevel<3)
            {
                Game.UI.DlgBase<Game.UI.FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(Client.Instance.GetString("SpeedEnableNeedTip" + nSpeedLevel));
                nSpeedLevel = 1;
            }
            else
            {
                nSpeedLevel = 1;
            }
            Time.timeScale = GetBaseTimeScale();

            return nSpeedLevel;
        }


        /// <summary>
        /// Callback handed to PlayEffectDelayable in ProcessDrops. The healing was already added
        /// there, so this only shows the amount over the fighter and flags the HP UI. Both map
        /// entries are removed only when both exist for the effect id.
        /// </summary>
        public void OnHpTrailArrived(Vector3 vPos, int effectId)
        {
            if (hpTrailOwnerIds.ContainsKey(effectId))
            {
                if (hpTrailRecoverValues.ContainsKey(effectId))
                {
                    Fighter fighter = EntityManager.Instance.FindEntity(hpTrailOwnerIds[effectId]) as Fighter;
                    if (fighter != null)
                    {
                        fighter.ShowRecoverText(hpTrailRecoverValues[effectId]);
                        bNeedUpdateUI_MyHP = true;
                    }
                    hpTrailOwnerIds.Remove(effectId);
                    hpTrailRecoverValues.Remove(effectId);
                }
            }
        }

        /// <summary>
        /// delta is the target value minus AttackTimer, so adding it sets AttackTimer to that
        /// target. Example: bonus 1, PowerDrop 2, total max attacks 12 gives 2; combo 5 with hit
        /// rate 0.1 gives a factor of 1.5; so the target is 3.
        /// </summary>
        public void AccumulatePower()
        {

            float delta = System.Convert.ToSingle(
                (float)CurrTeam.RoundComboBonusA
                * (PowerDrop * 12.0f / CurrTeam.GetTotalMaxAttackNum())
                * (1.0f + (float)CurrTeam.ComboNum * ( PowerDropHitRate * 12 / CurrTeam.GetTotalMaxAttackNum()))
                - AttackTimer);

            AttackTimer += delta;


        }
        public void CalcFightScore()
        {

            // Both scores divide by hit counts: the combo score is 0 without hits, the special
            // score below two hits.
            int comboScore = CurrTeam.m_uRoundAttackHit > 0 ? (int)((float)CurrTeam.m_uCalcComboNum * GameConfig.Instance.GetFloat("ComboHitBaseScore") / CurrTeam.m_uRoundAttackHit) : 0;

            int specialScore = CurrTeam.m_uRoundAttackHit > 1 ? (int)((float)(CurrTeam.m_uRoundAirHitNum + CurrTeam.m_uRoundFloorHitNum) * GameConfig.Instance.GetFloat("SpecialHitBaseScore") / (CurrTeam.m_uRoundAttackHit-1)) : 0;

            // Example: combo 20, base 100 and 10 hits give 200. Then 6 air and floor hits, base 50
            // and 10 − 1 = 9 give 33 after truncation, for a total of 233.
            int totalScore = comboScore + specialScore;
            EFightRank rank = EFightRank.C;
            EFightRank maxRank = EFightRank.SSS;

            // Each threshold that is reached overwrites the rank, so the last one met in the order
            // B to SSS wins.
            if (totalScore >= GameConfig.Instance.GetInt("ScoreB"))
                rank = EFightRank.B;
            if (totalScore >= GameConfig.Instance.GetInt("ScoreA"))
                rank = EFightRank.A;
            if (totalScore >= GameConfig.Instance.GetInt("ScoreS"))
                rank = EFightRank.S;
            if (totalScore >= GameConfig.Instance.GetInt("ScoreSS"))
                rank = EFightRank.SS;
            if (totalScore >= GameConfig.Instance.GetInt("ScoreSSS"))
                rank = EFightRank.SSS;

            // The rank is capped by the team's MaxAttackNum: under 3 at numeric rank 2, under 6 at
            // 3, under 9 at 4, and under 13 at 5. At 13 or more SSS stays the cap.
            if (CurrTeam.MaxAttackNum < 3)
                maxRank = (EFightRank)Math.Min(2, (int)maxRank);
            else if (CurrTeam.MaxAttackNum < 6)
                maxRank = (EFightRank)Math.Min(3, (int)maxRank);
            else if (CurrTeam.MaxAttackNum < 9)
                maxRank = (EFightRank)Math.Min(4, (int)maxRank);
            else if (CurrTeam.MaxAttackNum < 13)
                maxRank = (EFightRank)Math.Min(5, (int)maxRank);

            rank = (EFightRank)Math.Min((int)maxRank, (int)rank);
            Game.UI.DlgBase<Game.UI.DlgFight, DlgFightBehaviour>.singleton.ShowFightScore(CurrTeam.m_uRoundDamage.ToString(), (int)rank, true);
        }

        /// <summary>
        /// Every defender first plays its drop effect. A PVP fight whose defenders are all dead
        /// with none able to revive returns before any drop is handled, and DropList is not cleared
        /// in that case.
        /// </summary>
        public void ProcessDrops()
        {
            bool bDeadAll = true;
            for (int i = 0; i < DefendTeam.m_FighterList.Count; i++)
            {
                if (DefendTeam.m_FighterList[i] != null)
                {
                    DefendTeam.m_FighterList[i].ProcessDropEffect();
                    if (!DefendTeam.m_FighterList[i].IsDead())
                    {
                        bDeadAll = false;
                    }
                }
            }

            if (IsPVP() && bDeadAll != false && !DefendTeam.HaveReliveFighter())
            {

                return;
            }
            // Stores the combo count for CalcFightScore. It is written only while zero, so a value
            // captured earlier is kept.
            if (CurrTeam.m_uCalcComboNum == 0)
            {
                CurrTeam.m_uCalcComboNum = CurrTeam.ComboNum;
            }
            
            if (DropList.Count > 0)
            {
                dropStartTime = Time.time;
                foreach (var c in DropList)
                {
                    RecoverRecord drop = c;
                    // The trail starts where the drop's effect points, or at the drop's own
                    // position when that direction is zero.
                    Vector3 startPos = EffectManager.Instance.GetEffectDirection(drop.Round);

                    if (startPos == Vector3.zero)
                    {
                        startPos = drop.Position;
                    }
                    // AP trails and healing happen only in the player's turn, PVP or auto PVP. In
                    // every case the drop effect below is told to exit.
                    if (IsYouRound() || IsPVP() || IsAutoPVP())
                    {
                        startPos.y += 0.2f;
                        switch (drop.type)
                        {
                            // Converts positions between the main camera and the UI camera. The AP
                            // icon's UI position becomes a main-camera world point in
                            // DropUIWorldPos, the drop's world position becomes a UI world point,
                            // and z is placed just in front of the icon.
                            case DropType.eDrop_AP:
                                {
                                    if (apDropObject != null)
                                    {
                                        
                                        Vector3 apPos = apDropObject.transform.position;
                                        var target = Game.Common.Singleton<UIManager>.singleton.UICamera.WorldToScreenPoint(apPos);
                                        
                                        this.DropUIWorldPos = Camera.main.ScreenToWorldPoint(target);

                                        var source = Camera.main.WorldToScreenPoint(startPos);

                                        startPos = Game.Common.Singleton<UIManager>.singleton.UICamera.ScreenToWorldPoint(source);
                                        startPos.z = apDropObject.transform.position.z - 0.001f;
                                        


                                        EffectManager.Instance.PlayEffect(GameConfig.Instance.GetInt("GetAPTrailEffect"), startPos, apDropObject.transform.position, null);
                                 
                                    }
                                }
                                break;
                            // Healing goes to a random team slot. The trail aims 0.75 above the
                            // fighter's start position, or above its current position once the
                            // fight is over.
                            case DropType.eDrop_HP:
                                {
                                    int roleIndex = GetRandHPRoleIndex();
                                    Fighter fighter = GetCurrTeamFighter((uint)roleIndex);
                                    if (fighter != null)
                                    {
                                        Vector3 targetPos = fighter.InitPos;
                                        if (GetState() == FightState.Fight_Over)
                                        {
                                            targetPos = fighter.Pos;
                                        }
                                        targetPos.y += 0.75f;

                                        uint baseRecover = fighter.RecoverPower;
                                        // The amount is truncated toward zero. Example:
                                        // RecoverPower 100, rate 0.5 and HealDec 0.2 give 100 ×
                                        // 1.5 × 0.8 = 120.
                                        float recoverValue = fighter.RecoverPower * (1 + drop.fRecoverRate) * (1 - fighter.HealDec);
                                        uint recover = (uint)recoverValue;
                                        // A trail is registered only for drops whose Round is not
                                        // -1, and only if the effect id is valid and not already
                                        // in the map. The HP below is applied at once either way
                                        // and capped at MaxHP.
                                        if (drop.Round != -1)
                                        {
                                            int effectId = EffectManager.Instance.PlayEffectDelayable(GameConfig.Instance.GetInt("GetHPTrailEffect"), startPos, targetPos, new Action<Vector3, int>(this.OnHpTrailArrived), true);
                                            if (effectId != -1 && !hpTrailOwnerIds.ContainsKey(effectId))
                                            {
                                                hpTrailOwnerIds.Add(effectId, fighter.Id);
                                                hpTrailRecoverValues.Add(effectId, recover);
                                            }
                                        }

                                        fighter.Hp = fighter.Hp + recover;
                                        if (fighter.Hp > fighter.MaxHP)
                                        {
                                            fighter.Hp = fighter.MaxHP;
                                        }
                                       

                                        if(bEnableFileLog)
                                            LogToFile(Instance.m_nCurrFrameTime+" "+fighter.Id+" Recover " + baseRecover+">"+ recoverValue+":"+ recover+" HP:"+ fighter.Hp+"/"+ fighter.MaxHP);
                                    }
                                }break;
                        }
                    }
                    // Every drop's effect, whether or not it was used above, is flagged to exit
                    // with a time of 3 seconds before the list is cleared.
                    EffectManager.Instance.SetEffectFlag(drop.Round, "exit", true);
                    EffectManager.Instance.SetEffectTime(drop.Round, 3.0f);
                }

                DropList.Clear();



            }
            
        }
        public int GetActiveFighterCount()
        {
            return activeFighterEffects.Count;
        }
        /// <summary>
        /// Returns true at once when every non-null defender has finished dying, which also holds
        /// for an empty list. Otherwise attackers must have no attacks left, no unfinished
        /// AttackAction and none in the Go state.
        /// </summary>
        public bool IsAllAttackFinished()
        {
            bool bAllIdle = true;
            int iAttackNum = 0;

            bool flag = true;
            foreach (Fighter fighter in this.DefendFighter)
            {
                if (fighter != null)
                {
                    if (!fighter.IsDeadFinished())
                    {
                        flag = false;
                        break;
                    }
                }
            }

            if (flag)
            {
                return true;
            }
            foreach (Fighter fighter in this.AttackFighter)
            {
                if (fighter != null)
                {
                    if (fighter.m_nAttackNum > iAttackNum)
                    {
                        iAttackNum = fighter.m_nAttackNum;
                    }
                    if (fighter.Actions[ActionState.Attack] != null && !fighter.Actions[ActionState.Attack].Finished)
                    {
                        bAllIdle = false;
                    }
                    if (fighter.State == FightFlags.eFight_Go)
                    {
                        bAllIdle = false;
                    }
                }
            }

            return bAllIdle && iAttackNum <= 0;
        }
        /// <summary>
        /// Only Round_Start, Round_Fight and Fight_Ready can report idle. Then every living enemy
        /// must be in eFight_Idle.
        /// </summary>
        public bool IsEnemyIdleState()
        {
            if (GetState() == FightState.Round_Start || GetState() == FightState.Round_Fight || GetState() == FightState.Fight_Ready)
            {
                for (int i = 0; i < EnemyFighter.Count; i++)
                {
                    var fighter = EnemyFighter[i];
                    if (fighter != null && !fighter.IsDead())
                    {
                        if (fighter.State != FightFlags.eFight_Idle )
                        {
                            return false;
                                
                        }
                    }
                }
                return true;
            }

            return false;
        }
        /// <summary>
        /// Test_Fight and Round_SelectTarget count as idle without checking fighters. The three
        /// round states need every living hero to be in eFight_Idle.
        /// </summary>
        public bool IsRoleIdle()
        {
            if (GetState() == FightState.Test_Fight)
                return true;

            if (GetState() == FightState.Round_SelectTarget)
                return true;

            if (GetState() == FightState.Round_Start || GetState() == FightState.Round_Fight || GetState() == FightState.Fight_Ready)
            {
                for (int i = 0; i < RoleFighter.Count; i++)
                {
                    var fighter = RoleFighter[i];
                    if (fighter != null && !fighter.IsDead())
                    {
                        if (fighter.State != FightFlags.eFight_Idle)
                        {
                          

                            return false;
                           
                        }
                    }
                }
                return true;
            }
            
            return false;
        }
        public bool IsAttackState()
        {
            if (GetState() == FightState.Round_Fight || GetState() == FightState.Fight_Break)
            {
                return m_RoleTeam.CheckHave(2) || m_RoleTeam.CheckHave(8) || m_RoleTeam.CheckHave(16);
            }

            return false;
        }

        public bool IsAttackTarget(Fighter fighter)
        {
            return CurrTeam.CheckAttackTarget(fighter);
        }
        /// <summary>
        /// During a break this is frame time left until breakEndFrameTime; otherwise it is
        /// Time.time seconds until NextAttackTime. Both are clamped at zero.
        /// </summary>
        public float GetRemainingBreakTime()
        {
            if (IsFightBreak())
            {
                return Math.Max(breakEndFrameTime - Instance.m_fCurrFrameTime, 0.0f);
                    
            }
            else
                return Math.Max(NextAttackTime - Time.time, 0.0f);


        }
        /// <summary>
        /// Groups living heroes into rows in list order, starting a new row whenever Index / 3
        /// changes between living neighbours, so empty rows are skipped. Example: living indices 0,
        /// 1, 4, 7 give rows [0,1], [4], [7]. Range 2 draws at random from 0, 1 and 4.
        /// </summary>
        public Fighter FindRandomTarget(sbyte AttackRange)
        {
            // 0xFF marks "no previous fighter" so the first living hero never opens a new row.
            uint nPreIndex = 0xFF;
            List<List<Fighter>> rows = new List<List<Fighter>>();
            rows.Add(new List<Fighter>());
            foreach (var fighter in RoleFighter)
            {
                if (fighter != null && fighter.IsDead() == false)
                {
                    if (nPreIndex != 0xFF && nPreIndex / 3 != (fighter.Index) / 3)
                        rows.Add(new List<Fighter>());

                    rows[rows.Count - 1].Add(fighter);
                    nPreIndex = fighter.Index;
                }
            }

            List<Fighter> candidates = new List<Fighter>();

            // A range of zero or less, or no living heroes, leaves no candidates, and null is
            // returned.
            for(int i=0;i<Math.Min(rows.Count, AttackRange);i++)
            {
                foreach (var fighter in rows[i])
                {
                    candidates.Add(fighter);
                }
            }

            if (candidates.Count > 0)
            {
                return candidates[m_fightRandom.Next() % candidates.Count];
            }

            return null;
        }
        /// <summary>
        /// The first living enemy in list order sets the base row, and later enemies are kept if
        /// they are at most AttackRange rows behind it. Example: base row 1 with range 1 accepts
        /// rows 1 and 2. Rows below the base always pass.
        /// </summary>
        public Fighter FindTargetEnemy(sbyte AttackRange)
        {
            int iMinRow = -1;
            List<Fighter> candidates = new List<Fighter>();

            for (int i = 0; i < EnemyFighter.Count; i++)
            {
                if (EnemyFighter[i] == null)
                    continue;

                if (EnemyFighter[i].IsDead())
                    continue;

                if (iMinRow == -1)
                {
                    iMinRow = EnemyFighter[i].nRow;
                }



                if (AttackRange < EnemyFighter[i].nRow - iMinRow)
                    continue;

                candidates.Add(EnemyFighter[i]);

            }

            if (candidates.Count > 0)
            {



                // Auto-fight result mode takes the first candidate, auto PVP takes the lowest HP
                // with ties going to the earliest, and other modes choose at random.
                if (m_bAutoFightResult)
                {
                    return candidates[0];
                }
                else if (IsAutoPVP())
                {
                    Fighter weakest = null;
                    for (int i = 0; i < candidates.Count; i++)
                    {
                        if (weakest == null || candidates[i].Hp < weakest.Hp)
                        {
                            weakest = candidates[i];
                        }
                    }
                    return weakest;
                }
                else
                {
                    return candidates[m_fightRandom.Next() % candidates.Count];
                }
            }

            return null;
        }
        /// <summary>
        /// Uses the same row filter on the heroes. Auto-fight result mode returns the first
        /// candidate; otherwise the lowest-HP candidate is returned, with ties going to the
        /// earliest in list order.
        /// </summary>
        public Fighter FindTargetHero(sbyte AttackRange)
        {

            int iMinRow = -1;
            List<Fighter> candidates = new List<Fighter>();

            for (int i = 0; i < RoleFighter.Count; i++)
            {
                if (RoleFighter[i] == null)
                    continue;

                if (RoleFighter[i].IsDead())
                    continue;

                if (iMinRow == -1)
                {
                    iMinRow = RoleFighter[i].nRow;
                }



                if (AttackRange < RoleFighter[i].nRow - iMinRow)
                    continue;

                candidates.Add(RoleFighter[i]);

            }

            if (candidates.Count > 0)
            {
                if (m_bAutoFightResult)
                {
                    return candidates[0];
                }
                else
                {
                    Fighter weakest = null;
                    for (int i = 0; i < candidates.Count; i++)
                    {
                        if (candidates[i] != null && !candidates[i].IsDead())
                        {
                            if (weakest == null || weakest.Hp > candidates[i].Hp)
                            {
                                weakest = candidates[i];
                            }
                        }
                    }
                    return weakest;
                }
            }

            return null;
        }



        public void SaveReplay()
        {
        }
    };
}

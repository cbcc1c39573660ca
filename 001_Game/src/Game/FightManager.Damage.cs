/*
 * Computes the damage of one skill hit and holds much of the shared state of the singleton fight
 * manager. CalcSkillDamage starts from the attacker's attack power and the skill's rates. It then
 * applies a fixed chain of factors: buffs, element relation, defence, damage add and reduction,
 * sex, combo, floor or air, crit, reduction, cap, hit share, kill and final. Each factor is
 * written into the out SDamageCalc. While it runs, it updates the current team's hit counters and
 * per-skill floor, air and HP-drop tallies, and it can spawn recovery-ball drops. The record
 * methods add up hero recovery and damage taken per session ID. The private constructor registers
 * every fight state, with its handlers, on one state machine and then enters state 0.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Game.Common;
using System.Linq;
namespace Game {
    public partial class FightManager {
        #region 实例

        /// <summary>
        /// Returns the shared manager stored in instance. The constructor below is private, so no
        /// other class can create one. CalcSkillDamage reaches team and state data through this
        /// property.
        /// </summary>
        public static FightManager Instance {
            get {
                return instance;
            }
        }


        #endregion

        #region 战斗数据

        public List<SFightLog> lFightLog = new List<SFightLog>();
        public List<SkillTargetData> lFightAction = new List<SkillTargetData>();
        public List<SkillTargetData> lFightActionRecord = new List<SkillTargetData>();
        public int m_nSyncFightActionFrame = 0;

        //战斗结果
        public Dictionary<int, uint> m_dicSkillCastA = new Dictionary<int, uint>();
        public Dictionary<int, uint> m_dicSkillHitPointA = new Dictionary<int, uint>();
        public Dictionary<int, uint> m_dicSkillHitA = new Dictionary<int, uint>();
        public Dictionary<int, uint> m_dicSkillAirHitA = new Dictionary<int, uint>();
        public Dictionary<int, uint> m_dicSkillFloorHitA = new Dictionary<int, uint>();
        public Dictionary<int, uint> m_dicSkillHPDropCountA = new Dictionary<int, uint>();

        public Dictionary<int, uint> m_dicSkillCastB = new Dictionary<int, uint>();
        public Dictionary<int, uint> m_dicSkillHitPointB = new Dictionary<int, uint>();
        public Dictionary<int, uint> m_dicSkillHitB = new Dictionary<int, uint>();
        public Dictionary<int, uint> m_dicSkillAirHitB = new Dictionary<int, uint>();
        public Dictionary<int, uint> m_dicSkillFloorHitB = new Dictionary<int, uint>();
        public Dictionary<int, uint> m_dicSkillHPDropCountB = new Dictionary<int, uint>();

        public Dictionary<uint, string> m_dicHero = new Dictionary<uint, string>();
        public Dictionary<int, uint> m_dicSkillDamage = new Dictionary<int, uint>();
        public Dictionary<uint, uint> m_dicHeroDamage = new Dictionary<uint, uint>();
        public Dictionary<uint, SListData> m_dicHeroDead = new Dictionary<uint, SListData>();

        public Dictionary<uint, string> m_dicEnemyHero = new Dictionary<uint, string>();
        public Dictionary<int, uint> m_dicEnemySkillDamage = new Dictionary<int, uint>();
        public Dictionary<uint, uint> m_dicEnemyHeroDamage = new Dictionary<uint, uint>();
        public Dictionary<uint, SListData> m_dicEnemyHeroDead = new Dictionary<uint, SListData>();

        public bool bTrack = false;
        private ulong m_ulNextSeq = 1;
        public GameObject m_DropUIObj = null;
        public Vector3 m_UIPoint1 = Vector3.zero;

        public bool m_bFightLoaded = false;
        public int FixedFrameCount = 0;

        #endregion

        #region 伤害计算公式


        /// <summary>
        /// Returns the damage one hit of skillData deals from attacker to target and fills
        /// DamageCalc with each factor, so callers can show the breakdown. The call changes state:
        /// it counts a hit on CurrTeam, updates per-skill floor and air counters and may drop HP
        /// balls. Run it once per real hit, never as a preview.
        /// </summary>
        public uint CalcSkillDamage(Fighter attacker, Fighter target, DataSkill skillData, SkillColliderData collider, int uTotalHitNum, float fDamageRate, out sbyte elementRelation, out int textStyle, bool isCrit, out bool IsFly, out bool IsFloor, float fKillDamageRate, out SDamageCalc DamageCalc, float fAwakeDamageRate = 0f, float fSelfBuffDamage = 0f, float fTargetBuffDamage = 0f, int nSkillLevel = 1) {
            DamageCalc = new SDamageCalc();

            // Every call counts as a hit. Skills with a nonzero AttackType go through
            // AddAttackHitNum, others raise the round counter directly, and the total counter
            // rises in both cases.
            if (skillData.AttackType != 0)
                Instance.CurrTeam.AddAttackHitNum(1, true);
            else
                Instance.CurrTeam.m_uRoundHitNum++;
            Instance.CurrTeam.m_uTotalHitNum++;

            #region 伤害计算公式

            #region 基础伤害
            //技能加伤 = 技能等级加成

            //最终伤害: 基数 
            float fMaxDamage = (float)attacker.AttackPower * (skillData.MaxDamageRate + skillData.MaxDamageRateLvUp * (nSkillLevel - 1));
            // fMaxDamage, used later as a cap, scales only AttackPower by the level-adjusted max
            // rate. The base multiplies only AttackPower, then adds flat terms: AttackPower 1000,
            // DamageRate 1.5, DamageAdd 200 and DmgLvUp 50 at level 3 give 1500 + 200 + 100 =
            // 1800. At level 1 both level-up terms drop out.
            float fAwakeDamage = (float)attacker.AttackPower * skillData.DamageRate + skillData.DamageAdd + skillData.DmgLvUp * (nSkillLevel - 1);
            #endregion

            #region 觉醒伤害
            // The awake, self-buff and target-buff rates compound, and only positive rates apply;
            // a negative rate is ignored rather than lowering damage. With rates 0.1 and 0.2, the
            // 1800 above becomes 1800 × 1.1 × 1.2 = 2376.
            if (fAwakeDamageRate > 0f) {
                fAwakeDamage *= 1f + fAwakeDamageRate;
            }
            #endregion

            #region 自身技能伤害加成
            if (fSelfBuffDamage > 0f) {
                fAwakeDamage *= 1f + fSelfBuffDamage;
            }
            #endregion

            #region 目标技能伤害加成
            if (fTargetBuffDamage > 0f) {
                fAwakeDamage *= 1f + fTargetBuffDamage;
            }
            #endregion

            #region 技能加值
            // The plus value is added after the three buff multipliers, so they do not scale it,
            // but every later factor does.
            fAwakeDamage += GetSkillPlusValue(attacker, target, skillData, nSkillLevel);
            #endregion

            // Snapshot taken before the element, defence and later factors.
            DamageCalc.BaseDamage = fAwakeDamage;

            #region 属性伤害加成

            // A relation of 1 means the attacker's element beats the target's, 2 means it is
            // beaten and 0 means neutral. Only 1 and 2 change the rate and the text style passed
            // out; otherwise both stay at their defaults of 1 and 0.
            elementRelation = GetElementRelation(attacker.bodyType, target.bodyType);
            textStyle = 0;

            float fElementRate = 1f; // 被攻击角色属性 和 攻击属性 相克 
            if (elementRelation == 1) {
                fElementRate = GameConfig.Instance.GetFloat("ElementDamageBoost");
                textStyle = 45;
            } else if (elementRelation == 2) {
                fElementRate = GameConfig.Instance.GetFloat("ElementDamageResist");
                textStyle = 240;
            }
            DamageCalc.ElementDamageRate = fElementRate;
            fAwakeDamage = fAwakeDamage * fElementRate;

            #endregion

            #region 受防御

            // Defence is cut first by the attacker's ignore rate, then by the flat ignore value,
            // and floored at 0. For example, defence 300 with rate 0.5 and value 100 gives 150 −
            // 100 = 50.
            float fTargetDefence = target.DefensePower;
            if (attacker.IgnoreDefenceRate != 0f)
                fTargetDefence *= (1f - attacker.IgnoreDefenceRate);
            if (attacker.IgnoreDefenceValue != 0f) {
                if (fTargetDefence >= attacker.IgnoreDefenceValue)
                    fTargetDefence -= attacker.IgnoreDefenceValue;
                else
                    fTargetDefence = 0f;
            }

            // Raising a non-positive defence to 1 keeps the ratio below defined even when fDefFact
            // is 0.
            if (fTargetDefence <= 0)
                fTargetDefence = 1;
            // The multiplier is 1 − def/(def + fDefFact), clamped to [0.65, 1], so defence removes
            // at most 35%. Defence 50 with fDefFact 150 gives 1 − 0.25 = 0.75. Defence 300 with
            // fDefFact 100 gives 0.25, which is raised to 0.65.
            float percent = fTargetDefence / (fTargetDefence + target.fDefFact);
            percent = Mathf.Clamp(1 - percent, 0.65f, 1);
            // IgnoreDefence skills still compute percent but never apply it and record 1.
            // ElementDamageAdd holds the defence multiplier in both branches.
            if (!skillData.IgnoreDefence) {

                DamageCalc.ElementDamageAdd = percent;
                fAwakeDamage *= percent;
            } else {
                DamageCalc.ElementDamageAdd = 1;
            }
            #endregion

            #region 伤害增减系数
            // Starts at 1 plus the attacker's bonus minus the target's reduction; for example, 0.2
            // and 0.1 give 1.1.
            float fDamageAdd = 1f + attacker.fAddDamage - target.fDamageDec;

            DamageCalc.DamageAdd = fDamageAdd;
            #region 攻击方

            //属性减伤百分比 1-6 火-光 (按攻击方的属性取受击方对应的属性减伤)
            if (attacker.bodyType > 0 && attacker.bodyType <= target.fBaseElemetDamageDec.Length)
                fDamageAdd -= target.fBaseElemetDamageDec[attacker.bodyType - 1];

            //特殊状态减伤百分比 1-6 燃烧 - 光环
            if (attacker.bodyType > 0 && attacker.bodyType <= target.fStatusElemetDamageDec.Length)
                fDamageAdd -= target.fStatusElemetDamageDec[attacker.bodyType - 1];
            // The two per-element tables are indexed by the attacker's bodyType minus one. A
            // bodyType of 0, or one beyond a table's length, skips that table. ElementDamageDec
            // records only what the tables took off, as the difference from the value saved in
            // DamageAdd. Nothing floors fDamageAdd, so heavy reductions can make damage negative,
            // and the end of the method turns that into 1.
            DamageCalc.ElementDamageDec = DamageCalc.DamageAdd - fDamageAdd;
            fAwakeDamage = fAwakeDamage * fDamageAdd;

            #endregion

            #endregion

            #region 对性别伤害倍数

            // Starts at 1 and adds two terms. The first comes from the target and depends on the
            // attacker's Faction; the second comes from the attacker and depends on the target's
            // Faction. Faction 0 takes the male branch and any other value the female branch, so
            // terms 0.1 and 0.05 give 1.15.
            float fSexRate = 1f; //性别伤害倍数
            if (attacker.Faction == 0) //攻击方 男
            {
                fSexRate += target.BeMaleDamageRate;
            } else {
                fSexRate += target.BeFemaleDamageRate;
            }

            if (target.Faction == 0) {
                fSexRate += attacker.MaleDamageRate;//被攻击方为男
            } else {
                fSexRate += attacker.FemaleDamageRate;//被攻击方为女
            }
            DamageCalc.SexDamageRate = fSexRate;
            fAwakeDamage = fAwakeDamage * fSexRate;


            #endregion

            #region 暴击伤害


            // The crit rate is 0.5 plus the attacker's CritDamageRate, or 0 without a crit. It is
            // not applied here. It is added to the air rate in a single multiplier further down,
            // so the crit and air bonuses add rather than compound.
            float fCritRate = 0f;
            if (isCrit) {
                fCritRate = 0.5f + attacker.CritDamageRate;
            }

            DamageCalc.CritDamageRate = fCritRate;

            #endregion

            #region 连击伤害


            // Only in the manual-skill state does SkillCount 1, 2 or 3 pick a configured
            // multiplier. Any other count, and every other state, leaves damage as it is.
            if (Instance.GetState() == FightState.Round_ManualSkill) {
                if (attacker.SkillCount == 1) // 连击1次
                {
                    fAwakeDamage *= GameConfig.Instance.GetFloat("SkillNumDamageRate1");
                } else if (attacker.SkillCount == 2) {
                    fAwakeDamage *= GameConfig.Instance.GetFloat("SkillNumDamageRate2");
                } else if (attacker.SkillCount == 3) {
                    fAwakeDamage *= GameConfig.Instance.GetFloat("SkillNumDamageRate3");
                }
            }

            #endregion

            #region 连击数增加伤害

            // Applies in every state. With team add 0.1, ComboDamageRate 0.02 over 10 normal
            // combos and XPComboDamageRate 0.05 over 2 XP combos, the rate is 1 + 0.1 + 0.2 + 0.1
            // = 1.4.
            DamageCalc.ComboDamageRate = (1f + Instance.CurrTeam.m_fComboDamageRateAdd + attacker.ComboDamageRate * Instance.CurrTeam.m_NormalComboNum + attacker.XPComboDamageRate * Instance.CurrTeam.m_XPComboNum);
            fAwakeDamage *= DamageCalc.ComboDamageRate;
            #endregion

            #region 追加伤害


            #region 在浮空和滞空时伤害增加

            // The out flags are set to false here so that every path assigns them. The air rate
            // stays 0 unless the air branch runs.
            float fFlyAddDamageRate = 0f;
            IsFly = false;
            IsFloor = false;

            // 倒地状态下就不触发浮空滞空的状态
            if ((target.IsPlay(Game.Common.CAnimName.floor) || target.IsPlay(Game.Common.CAnimName.down)) && Instance.GetState() != FightState.Round_ManualSkill) {
                // Floor and down animations are checked first, so a target playing both a floor
                // and an air animation counts as floored. Neither branch runs in the manual-skill
                // state.
                IsFloor = true;
                Instance.CurrTeam.m_uRoundFloorHitNum++;
                Instance.CurrTeam.TotalFloorHitNum++;

                #region 命中倒地单位掉球
                // Only hero attackers record per-skill floor hits and can drop balls; all
                // attackers still get the floor damage bonus below.
                if (attacker.IsHero()) {
                    if (Instance.m_dicSkillFloorHit.ContainsKey(skillData.SkillID)) {
                        Instance.m_dicSkillFloorHit[skillData.SkillID] += 1;
                    } else {
                        Instance.m_dicSkillFloorHit.Add(skillData.SkillID, 1);
                    }

                    // The attacker's Attack action carries bDropHPBall. Once it is set below,
                    // later floor hits from that action drop no further batch.
                    AttackAction HPFeature = attacker.Actions[ActionState.Attack] as AttackAction;

                    bool canDrop = false;
                    // Drops need recover-ball drops switched on, or a PvP fight.
                    if (Instance.m_bRecoverBallDrop || Instance.IsPVP()) {
                        canDrop = true;
                    }
                    // A batch also needs the flag clear, the target within 0.1 of ground height, a
                    // state other than manual skill, and either the local side's round, auto PvP
                    // or PvP.
                    if (HPFeature != null && !HPFeature.bDropHPBall && target.Pos.y <= 0.1f && canDrop && Instance.GetState() != FightState.Round_ManualSkill && (Instance.IsYouRound() || Instance.IsAutoPVP() || Instance.IsPVP())) {
                        HPFeature.bDropHPBall = true;

                        // Each of the CC_HPBallDropNum iterations plays the HP effect at the
                        // target's position, with OnRecoverEffectPlayed as callback. It then
                        // registers a drop that carries the returned effect ID and the team's
                        // floor damage rate. A count of 0 drops no balls.
                        for (int i = 0; i < Instance.CC_HPBallDropNum; ++i) {
                            int HPEffect = EffectManager.Instance.PlayEffectDelayable(CC_GetHPEffectID, target.Pos, target.Pos, new Action<Vector3, int>(OnRecoverEffectPlayed), true);
                            Instance.AddHPDrop(target.Pos, HPEffect, CurrTeam.m_fFloorDamageRate);
                        }
                        // Rises by one per batch, not per ball, even when the loop above dropped
                        // nothing.
                        if (Instance.m_dicSkillHPDropCount.ContainsKey(skillData.SkillID)) {
                            Instance.m_dicSkillHPDropCount[skillData.SkillID] += 1;
                        } else {
                            Instance.m_dicSkillHPDropCount.Add(skillData.SkillID, 1);
                        }
                    }
                }
                #endregion

                // The floor bonus multiplies on its own, so it compounds with crit, unlike the air
                // bonus.
                fAwakeDamage *= 1f + attacker.FloorDamageRate;
            } else if ((target.IsPlay(Game.Common.CAnimName.fly) || target.IsPlay(Game.Common.CAnimName.fall) || target.IsPlay(Game.Common.CAnimName.floatname)) && Instance.GetState() != FightState.Round_ManualSkill) {
                // Air hits are counted for the team on every attacker, and per skill only for
                // heroes.
                Instance.CurrTeam.m_uRoundAirHitNum++;
                Instance.CurrTeam.TotalAirHitNum++;

                IsFly = true;

                #region 命中浮空单位统计

                if (attacker.IsHero()) {
                    if (Instance.m_dicSkillAirHit.ContainsKey(skillData.SkillID)) {
                        Instance.m_dicSkillAirHit[skillData.SkillID] += 1;
                    } else {
                        Instance.m_dicSkillAirHit.Add(skillData.SkillID, 1);
                    }
                }

                #endregion

                // The air rate sums the configured FlyDamageBoost, the attacker's AirDamageRate
                // and the team's air rate.
                fFlyAddDamageRate = GameConfig.Instance.GetFloat("FlyDamageBoost") + attacker.AirDamageRate + Instance.CurrTeam.m_fAirDamageRate;
            }

            DamageCalc.AirDamageRate = fFlyAddDamageRate;

            // The air and crit rates share one factor: air 0.3 with crit 0.5 + 0.3 gives × 2.1,
            // where separate multipliers would give 1.3 × 1.8 = 2.34.
            fAwakeDamage *= (1 + fFlyAddDamageRate + fCritRate);

            #endregion


            #endregion

            #region 伤害减免计算

            #region 实际伤害减少

            // A plain multiplier: 1 leaves damage unchanged, and 0 takes it to 0, which the floor
            // at the end raises to 1.
            fAwakeDamage *= target.DamageReduce;
            DamageCalc.DamageReduce = target.DamageReduce;
            #endregion

            #region 弱点技能伤害上限

            // The cap applies only when fMaxDamage is above 0.01, so skills with no max rate are
            // uncapped. It comes before the hit-share, kill and final multipliers, which can still
            // push the result past it.
            if (fMaxDamage > 0.01f) {
                fAwakeDamage = Mathf.Min(fAwakeDamage, fMaxDamage);
            }

            #endregion
            #endregion

            #region 命中数修正
            // Scales the result to this hit's share of the skill.
            fAwakeDamage *= fDamageRate;
            DamageCalc.HitDamageRate = fDamageRate;
            #endregion

            #region 斩杀伤害
            // Only a positive kill rate applies, but the raw value is recorded either way.
            if (fKillDamageRate > 0f) {
                fAwakeDamage *= 1f + fKillDamageRate;
            }
            DamageCalc.KillDamageRate = fKillDamageRate;
            #endregion

            #region 方灵增加伤害
            fAwakeDamage *= attacker.FinalDamage;
            DamageCalc.FinalDamageRate = attacker.FinalDamage;
            #endregion
            // A negative value becomes 1 before conversion. Convert.ToUInt32 rounds to the nearest
            // integer with halves to even, so 2.5 gives 2 and 0.4 gives 0, and it throws
            // OverflowException above uint.MaxValue. ResultDamage is taken here, before the floor
            // and overrides below, so it can differ from the returned value.
            if (fAwakeDamage < 0) {
                fAwakeDamage = 1;
            }
            uint damage = Convert.ToUInt32(fAwakeDamage);
            DamageCalc.ResultDamage = (int)damage;
            #endregion

            // A value that rounded to 0 becomes 1, so every hit deals at least 1.
            if (damage < 1) damage = 1;

            // Either break-test flag forces damage to 1, overriding every factor above. The
            // must-kill step below can still raise it.
            if (Instance.m_bBreakTestPause || Instance.bBreakTest) damage = 1;//破盾状态伤害为1

            #region 秒杀模式伤害校正

            // In must-kill mode, hero hits deal at least the target's current Hp; enemy hits are
            // unaffected.
            if (Instance.m_bMustKillDamage && attacker.IsHero()) {
                damage = Math.Max(target.Hp, damage);
            }


            #endregion




            return damage;
        }


        #endregion

        #region 属性相克
        /// <summary>
        /// Returns the element that beats the given one, matching GetElementRelation: 2 beats 1, 3
        /// beats 2, 1 beats 3. 4 and 5 beat each other. Any other value gives 0.
        /// </summary>
        public sbyte PhaseGrams(sbyte element) {
            if (element == 1) {
                return 2;
            } else if (element == 2) {
                return 3;
            } else if (element == 3) {
                return 1;
            } else if (element == 5) {
                return 4;
            } else if (element == 4) {
                return 5;
            }
            return 0;
        }

        /// <summary>
        /// Returns 1 when the attacker's element beats the target's, 2 when the target's beats the
        /// attacker's, and 0 otherwise. Elements 1, 2 and 3 form a cycle, while 4 and 5 each return
        /// 1 against the other, so that pair never yields 2. Equal elements, and values outside 1
        /// to 5, give 0.
        /// </summary>
        public sbyte GetElementRelation(sbyte attackElement, sbyte targetElement) {
            if (attackElement == 2 && targetElement == 1) {
                return 1;
            } else if (attackElement == 1 && targetElement == 2) {
                return 2;
            } else if (attackElement == 1 && targetElement == 3) {
                return 1;
            } else if (attackElement == 3 && targetElement == 1) {
                return 2;
            } else if (attackElement == 3 && targetElement == 2) {
                return 1;
            } else if (attackElement == 2 && targetElement == 3) {
                return 2;
            } else if (attackElement == 5 && targetElement == 4) {
                return 1;
            } else if (attackElement == 4 && targetElement == 5) {
                return 1;
            }
            return 0;
        }
        #endregion

        #region 外部控制
        /// <summary>
        /// Reads and writes bPendingSwap, so any other code that uses that field shares this flag.
        /// </summary>
        public bool IsSkillAimingState {
            get { return bPendingSwap; }
            set { bPendingSwap = value; }
        }

        /// <summary>
        /// Reads and writes bPendingFlag, so this flag and that field are the same storage.
        /// </summary>
        public bool bShowCharCollider {
            get { return bPendingFlag; }
            set { bPendingFlag = value; }
        }
        #endregion

        #region 战斗数据

        #region 战斗统计

        /// <summary>
        /// Adds recoverValue to the running total for the fighter's SessionId, creating the entry
        /// on first use. Null and non-hero fighters are skipped.
        /// </summary>
        public void RecordFighterRecover(Fighter fighter, uint recoverValue) {
            if (fighter == null || !fighter.IsHero()) return;

            if (dicFighterRecover.ContainsKey(fighter.SessionId)) {
                dicFighterRecover[fighter.SessionId] += recoverValue;
            } else {
                dicFighterRecover.Add(fighter.SessionId, recoverValue);
            }
        }

        /// <summary>
        /// Keeps a two-level tally, session ID → attacker csv ID → damage sum, creating the inner
        /// dictionary on a fighter's first hit. Null and non-hero fighters are skipped.
        /// </summary>
        public void RecordFighterBeDamage(Fighter fighter, uint uAttackerCsvID, uint damageValue) {
            if (fighter == null || !fighter.IsHero()) return;

            if (dicFighterBeDamage.ContainsKey(fighter.SessionId)) {
                if (dicFighterBeDamage[fighter.SessionId].ContainsKey(uAttackerCsvID)) {
                    dicFighterBeDamage[fighter.SessionId][uAttackerCsvID] += damageValue;
                } else {
                    dicFighterBeDamage[fighter.SessionId].Add(uAttackerCsvID, damageValue);
                }
            } else {
                Dictionary<uint, uint> attackerDamage = new Dictionary<uint, uint>();
                attackerDamage.Add(uAttackerCsvID, damageValue);
                dicFighterBeDamage.Add(fighter.SessionId, attackerDamage);
            }
        }

        /// <summary>
        /// Only logs a fixed message; result is not read.
        /// </summary>
        public void OutputLocalFightResult(sbyte result) {
            XDebug.Log("OutputLocalFightResult ");
        }
        #endregion
        #endregion

        public ByteBuffer m_replayPacket = new ByteBuffer();


        /// <summary>
        /// Starts at 1, per its comment the next ID to hand out.
        /// </summary>
        private uint m_uAllocID = 1;//递增分配ID
        #region 战斗效果相关
        //飘字
        public List<int> FrameFlyTexNumRec = new List<int>();
        //本帧飘字数
        public int nFrameFlyTexNum = 0;
        //本帧打击效果数
        public int nFrameEffectNum = 0;
        //存放本帧已飘字的数量
        public Dictionary<int, int> FrameHitEffectID = new Dictionary<int, int>();
        public Queue<SColliderEffect> ColliderEffectQueue = new Queue<SColliderEffect>();
        public Queue<SDelayFlyText> DelayFlyTex = new Queue<SDelayFlyText>();

        #endregion

        #region 战斗逻辑控制

        /// <summary>
        /// Created without a seed, so its sequence differs from run to run.
        /// </summary>
        public System.Random m_fightRandom = new System.Random();


        #region 战报记录
        public SRecord m_record = new SRecord();
        #endregion

        #region 设计参数
        public bool RefreshPending = true;
        public bool bNeedUpdateSkillCnt = true;

        public bool IsHpChanged = false;
        public bool bNeedUpdateUI_MyHP = false;
        #endregion

        #region 流程信息

        /// <summary>
        /// Defaults to 9999.
        /// </summary>
        public int m_nMaxRoundCnt = 9999;                 //最大回合数
        public bool m_bPvpStarted = false;
        public bool m_bPvpEnded = false;

        float dropStartTime = 0f;
        #endregion

        #region 回合控制变量

        public List<RecoverRecord> DropList = new List<RecoverRecord>();
        public Dictionary<int, uint> hpTrailOwnerIds = new Dictionary<int, uint>();
        public Dictionary<int, uint> hpTrailRecoverValues = new Dictionary<int, uint>();

        public float LimitXMin = 0f;
        public float EnemyRoundTimer = 0f;


        public uint m_uEnemyLeaderID = 0;
        public int m_nEnemyLeaderSkillID = 0;
        public uint m_uRoleLeaderID = 0;
        public int m_nRoleLeaderSkillID = 0;
        public int m_nFormationID = 0;

        public bool m_bCalcFightResult = true;
        public bool m_bNeedFirstFight = false;

        /// <summary>
        /// 测试强制进入AutoPVP自动战斗
        /// </summary>
        public bool m_bTestAutoPVP = false;

        /// <summary>
        /// 本地玩家和对方玩家PVP战斗时每回合倒计时
        /// </summary>
        public float m_fPVPMyCountDown = 30f;
        public float m_fPVPEnemyCountDown = 30f;

        /// <summary>
        /// 休闲玩法中血量低或时间长时增加时间的时间
        /// </summary>
        public float m_PVPAddCountDownTime = 0f;

        public float Fight_PVPMyCountDown = 10f;
        public float Fight_PVPInitCountDown = 30f;

        /// <summary>
        /// 交换回合重新开始
        /// </summary>
        public bool m_bSwitchRound = false;

        /// <summary>
        /// Together with a PvP fight, this flag gates the recovery-ball drops in CalcSkillDamage.
        /// </summary>
        public bool m_bRecoverBallDrop = false;
        /// <summary>
        /// 能量球
        /// </summary>
        public bool m_bPowerBallDrop = false;

        /// <summary>
        /// 本地和AIPVP有破阵模式
        /// </summary>
        public bool m_bBreakModeEnable = false;

        public uint PendingRoleEvent = 0;
        public uint PendingEnemyEvent = 0;

        /// <summary>
        /// 测试单体攻击
        /// </summary>
        public bool m_bCalcHit = false;
        private EntityManager fighterManager = EntityManager.Instance;

        public bool m_bGuildWar = false;//军团


        public bool m_bTrain = false; // 修炼

        /// <summary>
        /// 是否测试战斗，不是战斗内部测试。在这里测试代码可以减少涉及文件
        /// </summary>
        public bool m_bTestFight = false;

        public float fLastPVPHeartBeat = 0;

        public bool IsRoundLimitDisabled = false;
        public bool IsPositionsInitialized = false;

        public List<int> m_lSkillQueueIndex = new List<int>();
        public int m_nSkillQueueIndex = 0;

        public uint m_RoleSpeed = 0;
        public uint m_EmenySpeed = 0;
        public FightTeam m_RoleTeam = new FightTeam();
        public FightTeam m_EnemyTeam = new FightTeam();
        public List<Fighter[]> m_TempMonsters = new List<Fighter[]>();

        /// <summary>
        /// Holds 8 role slots and 9 enemy slots; the alternate enemy set also has 9.
        /// </summary>
        public Vector3[] RolePositions = new Vector3[8];
        public Vector3[] EnemyPositions = new Vector3[9];
        public Vector3 m_RoleCenterPos = Vector3.zero;
        public Vector3 m_UnRoleCenterPos = Vector3.zero;
        public Vector3[] EnemyPositionsAlt = new Vector3[9];

        #endregion

        #endregion



        #region 构造函数
        /// <summary>
        /// The fight state machine. The constructor registers every FightState on it under a
        /// numeric key.
        /// </summary>
        public GStateMachine CameraShaker = new GStateMachine(10);

        /// <summary>
        /// Clears the pause and display flags and sets the hit and total damage caps to 20000 and
        /// 10000000. It then registers the states. Each GState takes a FightState name plus three
        /// handlers, as the OnEnter, OnProcess and OnExit names in those slots show, with null
        /// where a state has none.
        /// </summary>
        private FightManager() {
            ActiveEffectCasterId = 0;
            PendingTimeScale = 0;
            CanDefend = false;
            IsSkillAimingState = false;
            bIsMISSPause = false;
            bShowCharCollider = false;
            MaxHitDamageCap = 20000;
            MaxTotalDamageCap = 10000000;
            IsFightPaused = false;
            //战斗准备阶段 倒计时
            CameraShaker.RegisterState(4, new GState(FightState.Fight_Ready.ToString(), new System.Action(OnEnterFightReady), BeginFight, null));

            //回合循环三阶段 开始，战斗，结束
            CameraShaker.RegisterState(8, new GState(FightState.Round_Start.ToString(), new System.Action(OnEnterRoundStart), OnProcessRoundStart, null));
            // Three step durations of 0.1 are added to key 8 (Round_Start), in this order.
            CameraShaker.AddStepDuration(8, 0.1f);
            CameraShaker.AddStepDuration(8, 0.1f);
            CameraShaker.AddStepDuration(8, 0.1f);
            CameraShaker.RegisterState(9, new GState(FightState.Round_Fight.ToString(), null, OnProcessRoundFight, null));
            CameraShaker.RegisterState(10, new GState(FightState.Round_ManualSkill.ToString(), OnEnterRoundManualSkill, OnProcessRoundManualSkill, OnExitRoundManualSkill));
            CameraShaker.RegisterState(11, new GState(FightState.Round_SelectTarget.ToString(), new System.Action(OnEnterSelectTarget), null, new System.Action(OnExitSelectTarget)));
            CameraShaker.RegisterState(12, new GState(FightState.Round_End.ToString(), new System.Action(OnEnterRoundEnd), OnProcessRoundEnd, null));

            //战斗阶段 开始，结束
            CameraShaker.RegisterState(1, new GState(FightState.Fight_Go.ToString(), AdjustCenterPositions, AdvanceRoundWhenMovesDone, OnExitFightGo));
            CameraShaker.RegisterState(2, new GState(FightState.Fight_Back.ToString(), null, EnableEnemyBehaviours, null));
            // Key 2 (Fight_Back) gets two step durations, 0.1 then 0.5.
            CameraShaker.AddStepDuration(2, 0.1f);
            CameraShaker.AddStepDuration(2, 0.5f);
            CameraShaker.RegisterState(3, new GState(FightState.Fight_Over.ToString(), OnEnterFightOver, CheckFightOverResult, null));//战斗结束
            CameraShaker.RegisterState(0, new GState(FightState.Fight_End.ToString(), InvokeScriptStep, null, null)); //战斗真正结束

            CameraShaker.RegisterState(5, new GState(FightState.Fight_Jump.ToString(), PrepareNextRound, CheckFightEndState, null));
            CameraShaker.RegisterState(13, new GState(FightState.Test_Ready.ToString(), null, CheckRoundSwitch, null));
            CameraShaker.RegisterState(14, new GState(FightState.Test_Fight.ToString(), null, CheckBackJumpTimeout, null));

            CameraShaker.RegisterState(6, new GState(FightState.Fight_BreakReady.ToString(), PauseForBreak, UpdateBreakMode, null));
            CameraShaker.RegisterState(7, new GState(FightState.Fight_Break.ToString(), StartBreakMode, UpdateFightState, OnExitFightBreak));

            // Runs last, so every state exists before one is entered. Key 0 is Fight_End, whose
            // first handler is InvokeScriptStep.
            SetFightState(0);
        }
        #endregion
        #region 表现参数
        public bool m_bSpecialMonsterEnterBreak = false;

        public int m_nFastLevelType = 0;
        public int m_nFastLevelMaxCnt = 0;
        public sbyte m_nActType = 0;
        public float m_fSceneColorTime = 0f; // 场景变色动画播放时间
        public float m_fFlashColorStartTime = 0f;

        public float m_fFlashColorCenterTime = 0f;
        public float m_fFlashColorEndTime = 0f;
        public float m_fFlashBackgroundTime = 0f; // 变化的背影播放时间

        public Color m_FlashColor = new Color();
        public int m_FlashMask = 0;
        public bool bStopFight = false;

        public Light m_SceneLight = null;
        #endregion

        #region 用于异常检测参数
        public bool bNextExitFight = false;
        public bool m_bNextStopFight = false;
        /// <summary>
        /// CalcSkillDamage forces every hit to 1 while this flag or bBreakTest is set.
        /// </summary>
        public bool m_bBreakTestPause = false;
        public bool bBreakTest = false;
        public bool bBreakModeShow = false;

        #endregion


        public bool bMISSPause = false;

        #region 表现相关
        public float BlockShakeTime = 0.0f;
        public int BlockEffect = 0;

        /// <summary>
        /// Used by the floor-hit drop. With both values at 0, a drop batch spawns no balls until
        /// they are set.
        /// </summary>
        public int CC_GetHPEffectID = 0;
        public int CC_HPBallDropNum = 0;
        public float DefaultHitFlyLimit = 0.0f;
        public float DefaultHitFly = 0.0f;
        public float AirHitAddPowerRate = 0.0f;
        public float BeXPAttackPowerRate = 0.0f;

        public float BlockRecoverInterval = 0.0f;
        public int BlockOverEffect = 0;
        #endregion
        #region 战斗回放
        //战斗回放
        private string strSelectRepFile = "";
        public List<string> lRecordString = new List<string>();
        #endregion
        #region 战斗演示数据

        #region 手动技能表演数据

        public List<Fighter> m_ManualFighterList = new List<Fighter>();
        public Fighter m_ManualSkillHero = null; //表现手动技能的英雄
        public DataSkill m_Manualskilldata = null; //表现手动技能的技能
        public Fighter m_Manualselplayer = null; //手动技能的目标
        public int m_ManualSkillAlphaEffect = 0; //屏蔽背影

        public int m_ManualSkillInEffect = 0; // 施放技能前的特效

        public int m_SkillIntonateEffect = 0; //蓄力特效
        public float m_fanualSkillStartTime = 0; //手动技能的开始时间
        public float m_fanualSkillCastTime = 0; //手动技能的施放时间
        public bool bPlayManualSkillSound = false; // 播放手动技能音效
        #endregion

        public GameObject m_ForegroundObj = null;

        //战斗流程控制
        public List<Fighter> queueManualFighter = new List<Fighter>(); //手动技能队列
        public List<Fighter> queueActionFighter = new List<Fighter>(); //行动队列


        float StopTimeEndTime = 0f;
        #endregion
        #region 自动战斗

        public bool bAutoManualSkill = false;//是否自动释放手动技能

        /// <summary>
        /// 是否处于自动战斗状态
        /// </summary>
        bool m_bAutoFight = false;

        /// <summary>
        /// 自动战斗开始时间 表现
        /// </summary>
        public float m_fAutoFightTime = 0;

        GameObject SceneRoot = null;

        /// <summary>
        /// 是否进入下一个回合
        /// </summary>
        bool bNextUpdate = false;

        List<Fighter> SortedFighters = new List<Fighter>();
        #endregion

        #region 战斗演示新增试验数据

        /// <summary>
        /// 当前回合施放完手动技能后行动结束再自动施放
        /// </summary>
        public bool bNextRoleAutoFight = false;

        /// <summary>
        /// 战斗力隐藏0Sprite
        /// </summary>
        public string SpriteZero = "0";

        #region 技能范围
        //技能范围
        List<int> lManualSkillRangeEffect = new List<int>();
        //技能选择
        List<int> lManualSkillSelectEffect = new List<int>();
        #endregion
        #endregion



        //------------------外部接口------------------//
        public bool m_bShowManualSkillRange = false;
        public int m_nShowManualSkillIndex = -1;

        #region 后台AI自动测试
        //自动战斗中胜负平
        public bool bAutoFightWin = false;
        public Dictionary<uint, uint> mapHPResultA = new Dictionary<uint, uint>();
        public Dictionary<uint, uint> mapHPResultB = new Dictionary<uint, uint>();
        #endregion

        public bool m_bAutoFightResult = false;  //自动战斗结果
        public bool m_bCheckAutoFightResult = false; //是否检查自动战斗结果
        public int m_nAutoFightResultCnt = 0;        //收到自动战斗结果的数量

        /// <summary>
        /// An SDamageCalc left at its defaults, available as an all-default breakdown.
        /// </summary>
        public SDamageCalc zeroDamage = new SDamageCalc();

        public bool bCheckFight = false;

        public bool bEnableFileLog = false;

        //速度控制
        public int nSpeedLevel = 1;//1表示正常，2表示2倍,3表示4倍

        #region 表现

        #region 战报
        public List<SFightActionRecord> lRecord = new List<SFightActionRecord>();

        public List<SFightActionRecord> m_ReplayRecord = new List<SFightActionRecord>();

        public int m_nRecordStartIndex = 0;
        public List<float> RoleBackJumpPositions = new List<float>();
        public List<float> EnemyBackJumpPositions = new List<float>();

        public int m_nReplayNum = 0;
        #endregion

        public uint m_uCurrentBattleSeed = 0;
        public int m_nActDifficulty = 0;

        #endregion

        #region 战斗天气
        public sbyte MaxRoundCount = 0;
        #endregion

        #region 高速战斗
        //快速战斗统计
        bool m_bPauseOnRoundEnd = false;
        Dictionary<uint, uint> m_dicFighterRecoverAttack = new Dictionary<uint, uint>();
        #endregion

        #region 战斗回放
        public List<AttackRecord> m_lFightEvents = new List<AttackRecord>();//回放报告
        public List<SkillTargetData> m_lFightActionRecord2 = new List<SkillTargetData>();
        public bool m_bReplayRecrodOut = false;

        public float m_fLastProcessReplayTime = 0f; //自动战斗回放时用

        #endregion

        #region 测试数据
        public Fighter testAttacker = null;//攻击者
        public Fighter testTarget = null;//被攻击者
        #region 后台AI战斗新增

        /// <summary>
        /// Starts at 1, a neutral scale.
        /// </summary>
        public float m_fDamageRateScale = 1;

        public float lastAttackTime = 0f;
        public float BackJumpStartTime = 0f;
        public float RoundStartRealTime = 0;

        public uint nBattleID = 0;

        public float[] SceneBoundX = new float[4];

        public bool m_bFightTest = false;

        /// <summary>
        /// Read by CalcSkillDamage, where it raises hero hits to at least the target's Hp.
        /// </summary>
        public bool m_bMustKillDamage = false; //必杀标志
        #endregion

        public int m_nFightActionCacheFrameOffset = 0;

        #endregion

        #region 战斗统计



        public float RoleRoundStartTime = 0f;

        public float EnemyRoundStartTime = 0;

        public float fRecordRoundStartTime = 0.0f;
        public int nRecordRoundStartFrame = 0;
        public int nRecordRoundEndFrame = 0;

        public float fStartRecordTime = 0.0f;
        public int nStartRecordFrame = 0;
        public int nReplayRecordFrame = 0;

        public int nStartFightRecordFrame = 0;

        #endregion
        //存储一些技能参数
        public float attackStartFrameTime = 0;
        public float fGuardFeatureTime = 0.0f;
        public float fGuardEffectTime = 0.0f;
        public float fGuardDamageTime = 0.0f;

        public uint EffectCasterId = 0;

        public float AttackTimer = 0;

        public sbyte RewardType = 0;
        public float breakEndFrameTime = 0f;
        public bool IsManualSkillPending = false;
        public int m_nXPBackMaskID = 0;

        public int nXPBackEffectID = 0;
        public int nMaskEffectID = 0;

        #region 特效记录

        List<int> m_lSkillFrameIDs = new List<int>();

        public Dictionary<int, IntonateInfo> activeFighterEffects = new Dictionary<int, IntonateInfo>();
        public Dictionary<int, IntonateInfo> m_dicEffectB = new Dictionary<int, IntonateInfo>();

        public Dictionary<uint, uint> m_dicRecoverHitTotal = new Dictionary<uint, uint>();
        #endregion

        #region 战斗伤害统计

        /// <summary>
        /// Session ID → total recovery, filled by RecordFighterRecover.
        /// </summary>
        public Dictionary<uint, uint> dicFighterRecover = new Dictionary<uint, uint>();

        /// <summary>
        /// Session ID → attacker csv ID → damage taken, filled by RecordFighterBeDamage.
        /// </summary>
        public Dictionary<uint, Dictionary<uint, uint>> dicFighterBeDamage =
            new Dictionary<uint, Dictionary<uint, uint>>();
        #endregion

        #region 缓存列表降低GC

        List<int> lAllFighterPos = new List<int>();
        List<int> lHeroFightPos = new List<int>();
        List<int> lHeroFightIndex = new List<int>();

        public bool bUnRoleManualSkillOver = false; //敌人手动技能结束

        public float fFightTime = 0;

        public int FightPhase = 0;
        #endregion
    }
}

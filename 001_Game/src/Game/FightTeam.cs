/*
 * Tracks one side of a battle. It holds the fighter slots, whole-fight and per-round hit tallies,
 * SP, and a power value for each fighter. SetHero or SetMonster rebuild the slot list, with a null
 * for each zero id. AddFighter fills an empty slot later, and Update recomputes the side's
 * combined state flags and all-dead status from the living members. Reset, RoundReset and ResetHit
 * clear progressively smaller sets of counters, for the fight, the round and the current combo.
 * Several counter setters call DlgFight.UpdateFastLevel when FightManager's m_nFastLevelType
 * matches that counter, so those writes touch the UI.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;
using Game.UI;

namespace Game
{
    public class FightTeam
    {
        /// <summary>
        /// Slots in stand order; a null entry is an empty slot, and a fighter's Index is set to its
        /// slot number when created here. Most loops below skip nulls.
        /// </summary>
        public List<Fighter> m_FighterList = new List<Fighter>();
        public List<Vector3> m_PosList = new List<Vector3>();
        /// <summary>
        /// Bitwise OR of State over members not yet dying, rebuilt by Update; the CheckAllIn,
        /// CheckHave and CheckOnly methods test against it.
        /// </summary>
        public uint m_MemberState = 0;
        public bool m_bAllDead = false;
        /// <summary>
        /// Power per fighter, keyed by Fighter.Id rather than SessionId.
        /// </summary>
        public Dictionary<uint, float> m_Power = new Dictionary<uint, float>();
        /// <summary>
        /// Time.time when Update first found every member dying, and 0 while any member is alive.
        /// </summary>
        public float fAllDeadTime = 0f;
        /// <summary>
        /// SP is recomputed by AddSP from the three round totals below rather than accumulated
        /// directly.
        /// </summary>
        public float SP = 0.0f;
        /// <summary>
        /// Snapshot of SP taken by RoundReset, used as the base for this round's AddSP formula.
        /// </summary>
        public float m_fRoundStartSP = 0.0f;
        public float m_fRoundAddSP = 0.0f;
        public float m_fRoundUseSP = 0.0f;
        public float m_fGuardDamageRate = 0;
        public uint m_NormalComboNum = 0;
        public uint m_XPComboNum = 0;
        public uint m_uCalcComboNum = 0;
        public float m_fComboDamageRateAdd = 0;
        public float m_fAirDamageRate = 0;
        public float m_fFloorDamageRate = 0;
        uint CalcMaxComboNum = 0;
        /// <summary>
        /// Writing this refreshes the fast-level display when the fast-level type is 4; the setter
        /// dereferences DlgFight.singleton, so it must exist then.
        /// </summary>
        public uint m_uCalcMaxComboNum {
            get { return CalcMaxComboNum; }
            set { 
                CalcMaxComboNum = value; 
                if (FightManager.Instance.m_nFastLevelType == 4)
                    Game.UI.DlgFight.singleton.UpdateFastLevel();
            }
        }
        public uint m_uMaxComboNum = 0;
        public uint m_uComboDamage = 0;
        public uint m_uMaxComboDamage = 0;
        public uint m_uSpecialComboNum
        {
            get { return _uSpecialComboNum; }
            set { _uSpecialComboNum = value; }
        }

        public uint m_uSpecialComboDamage
        {
            get { return _uSpecialComboDamage; }
            set { _uSpecialComboDamage =value; }

        }
        public uint ComboBonusA = 0;
        public uint ComboBonusB = 0;
        public uint RoundComboBonusA = 0;
        public uint RoundComboBonusB = 0;
        /// <summary>
        /// Keyed by skill or fighter csvID. The ComboCount and ComboDamage maps hold the current
        /// combo and are cleared by ResetHit and RoundReset. The MaxCombo maps keep growing with
        /// every hit across combos until Reset clears them.
        /// </summary>
        public Dictionary<uint, uint> m_DamageRecord = new Dictionary<uint, uint>();            //造成的伤害
        public Dictionary<uint, uint> m_dicComboCount = new Dictionary<uint, uint>();
        public Dictionary<uint, uint> m_dicComboDamage = new Dictionary<uint, uint>();
        public Dictionary<uint, uint> m_dicMaxComboCount = new Dictionary<uint, uint>();
        public Dictionary<uint, uint> m_dicMaxComboDamage = new Dictionary<uint, uint>();
        /// <summary>
        /// Sum of SkillCount over the filled slots, rebuilt by RefreshMaxAttackNum.
        /// </summary>
        public int MaxAttackNum = 0;
        /// <summary>
        /// Hit total across the whole fight; its setter refreshes the fast-level display for types
        /// 5 and 6.
        /// </summary>
        public int TotalAttackHit
        {
            get { return m_uTotalAttackHit; }
            set
            {
                m_uTotalAttackHit = value;
                if (FightManager.Instance.m_nFastLevelType == 5 ||
                    FightManager.Instance.m_nFastLevelType == 6
                    )
                    DlgFight.singleton.UpdateFastLevel();
            }
        }
        public int m_uTotalHitNum
        {
            get { return uTotalHitNum; }
            set { uTotalHitNum = value; }
        }
        /// <summary>
        /// Air hits across the fight; the setter refreshes the display for fast-level types 3 and
        /// 5.
        /// </summary>
        public int TotalAirHitNum
        {
            get { return m_uTotalAirHitNum; }
            set
            {
                m_uTotalAirHitNum = value;

                if (FightManager.Instance.m_nFastLevelType == 3 ||
                    FightManager.Instance.m_nFastLevelType == 5)
                    DlgFight.singleton.UpdateFastLevel();
            }
        }

        /// <summary>
        /// Floor hits across the fight; the setter refreshes the display for fast-level type 6.
        /// </summary>
        public int TotalFloorHitNum
        {
            get { return m_uTotalFloorHitNum; }
            set
            {
                m_uTotalFloorHitNum = value;

                if(FightManager.Instance.m_nFastLevelType == 6)
                    DlgFight.singleton.UpdateFastLevel();
            }
        }
        public int m_uTotalDamage
        {
            get { return uTotalDamage; }
            set { uTotalDamage = value; }
        }
        /// <summary>
        /// Misses across the fight; the setter refreshes the display for fast-level type 2.
        /// </summary>
        public int TotalMissNum
        {
            get { return m_uTotalMissNum; }
            set
            {
                m_uTotalMissNum = value;
                if (FightManager.Instance.m_nFastLevelType == 2)
                    DlgFight.singleton.UpdateFastLevel();
            }
        }
        public int m_uRoundMissNum = 0;
        public int m_uRoundAttackHit = 0;
        public int m_uRoundDamage = 0;
        public int m_uRoundHitNum = 0;
        public uint m_uRoundAirHitNum = 0;
        public uint m_uRoundFloorHitNum = 0;
        public uint m_uRoundMaxComboNum = 0;
        public bool m_bBreakTrigger = false;

        private int nLeaveLiveNum = 0;
        private int nSpecialLiveNum = 0;

        /// <summary>
        /// Current combo length is the sum of normal and XP combo counts.
        /// </summary>
        public uint ComboNum
        {
            get
            {
                return m_NormalComboNum + m_XPComboNum;
            }
        }
        /// <summary>
        /// True as soon as any member's own CheckAttackTarget accepts the target; false for an
        /// empty or all-null list.
        /// </summary>
        public bool CheckAttackTarget(Fighter target)
        {
            for (int i = 0; i < m_FighterList.Count; i++)
            {
                Fighter fighter = m_FighterList[i];
                if (fighter == null)
                    continue;

                if (fighter.CheckAttackTarget(target))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Clears the whole-fight statistics, SP and power but keeps the fighter list,
        /// m_fGuardDamageRate and fAllDeadTime. Some counters are written through their properties,
        /// so UpdateFastLevel can fire during a reset.
        /// </summary>
        public void Reset()
        {
            m_fAirDamageRate = 0;
            m_fFloorDamageRate = 0;
            SP = 0;
            m_fRoundStartSP = 0;
            m_fRoundAddSP = 0;
            m_fRoundUseSP = 0;
            m_NormalComboNum = 0;
            m_XPComboNum = 0;
            m_fComboDamageRateAdd = 0;
            m_uCalcComboNum = 0;
            m_uCalcMaxComboNum = 0;
            m_uMaxComboNum = 0;
            m_uComboDamage = 0;
            m_uMaxComboDamage = 0;
            ComboBonusA = 0;
            ComboBonusB = 0;
            RoundComboBonusA = 0;
            RoundComboBonusB = 0;
            m_DamageRecord.Clear();
            MaxAttackNum = 0;
            m_uRoundMissNum = 0;
            m_uRoundDamage = 0;
            m_uRoundMaxComboNum = 0;
            m_dicComboCount.Clear();
            m_dicComboDamage.Clear();
            m_dicMaxComboCount.Clear();
            m_dicMaxComboDamage.Clear();
            m_uTotalDamage = 0;
            m_uRoundAttackHit = 0;
            m_uRoundHitNum = 0;
            m_uRoundAirHitNum = 0;
            m_uRoundFloorHitNum = 0;
            TotalAttackHit = 0;
            m_uTotalHitNum = 0;
            TotalAirHitNum = 0;
            TotalFloorHitNum = 0;
            TotalMissNum = 0;
            m_Power.Clear();
            m_uSpecialComboNum = 0;
            m_uSpecialComboDamage = 0;
            m_bBreakTrigger = false;
        }
        /// <summary>
        /// Starts a new round. Combo, per-round hit, miss and damage counters go to zero, while
        /// whole-fight totals and the MaxCombo maps are kept.
        /// </summary>
        public void RoundReset()
        {
            m_fAirDamageRate = 0;
            m_fFloorDamageRate = 0;
            m_NormalComboNum = 0;
            m_XPComboNum = 0;
            m_fComboDamageRateAdd = 0;
            m_uCalcComboNum = 0;
            m_uRoundMaxComboNum = 0;
            m_uRoundAttackHit = 0;
            m_uRoundHitNum = 0;
            m_uRoundAirHitNum = 0;
            m_uRoundFloorHitNum = 0;
            m_uComboDamage = 0;
            RoundComboBonusA = 0;
            RoundComboBonusB = 0;
            m_dicComboCount.Clear();
            m_dicComboDamage.Clear();
            // Rebasing on the current SP while zeroing the round add and use totals keeps SP
            // unchanged. It also lets the next AddSP apply the combo multiplier only to SP gained
            // from now on.
            m_fRoundStartSP = SP;
            m_fRoundAddSP = 0;
            m_fRoundUseSP = 0;
            m_uRoundMissNum = 0;
            m_uRoundDamage = 0;
            m_bBreakTrigger = false;
        }

        /// <summary>
        /// Smallest remaining live-round count among living fighters as computed by the last
        /// Update, or 10000 when none was alive.
        /// </summary>
        public int GetLeaveLiveRound()
        {
            return nLeaveLiveNum;
        }
        public int GetSpecialLiveRound()
        {
            return nSpecialLiveNum;
        }

        /// <summary>
        /// Sums nFightPower over filled slots, counting dead members too.
        /// </summary>
        public int GetFightPower()
        {
            int Power = 0;
            for (int i = 0; i < m_FighterList.Count; i++)
            {
                Fighter fighter = m_FighterList[i];
                if (fighter != null)
                    Power += fighter.nFightPower;
            }
            return Power;
        }

        #region setefect
        private int m_uTotalAttackHit = 0;
        private ObscuredUInt _uSpecialComboNum;
        private ObscuredUInt _uSpecialComboDamage;

        private ObscuredInt uTotalHitNum;
        private ObscuredInt m_uTotalAirHitNum;
        private ObscuredInt m_uTotalFloorHitNum;
        private ObscuredInt uTotalDamage;
        private int m_uTotalMissNum = 0;

        public void RefreshMaxAttackNum()
        {
            MaxAttackNum = 0;
            for (int i = 0; i < m_FighterList.Count; i++)
            {
                Fighter fighter = m_FighterList[i];
                if (fighter != null)
                    MaxAttackNum += fighter.SkillCount;
            }
        }

        /// <summary>
        /// Type 0 gives the localized hit-count label and type 1 the total-damage label; any other
        /// type returns a fixed marker string.
        /// </summary>
        public string GetHitCountTypeString(sbyte CountType)
        {
            if (CountType == 0)
                return Client.Instance.GetString("eText_FightHitCount");
            else if (CountType == 1)
                return Client.Instance.GetString("eText_FightTotalDamage");
            return "@@@@";
        }
        /// <summary>
        /// Accumulated hit count for csvID from the MaxCombo map, or 0 if it has none.
        /// </summary>
        public uint GetHit(uint csvID)
        {
            if (m_dicMaxComboCount.ContainsKey(csvID))
                return m_dicMaxComboCount[csvID];
            return 0;
        }
        public uint GetHitDamage(uint csvID)
        {
            if (m_dicMaxComboDamage.ContainsKey(csvID))
                return m_dicMaxComboDamage[csvID];
            return 0;
        }

        /// <summary>
        /// csvID is not used. For example, type 0 with a special combo count of 12 and nMaxNum 30
        /// gives "12 [b]/ 30[/b] HIT", with bold markup around the maximum.
        /// </summary>
        public string GetHitNumString(uint csvID, sbyte CountType, int nMaxNum)
        {
            if (CountType == 0)
                return m_uSpecialComboNum.ToString() + " [b]/ " + nMaxNum.ToString() + "[/b] HIT";
            else if (CountType == 1)
                return m_uSpecialComboDamage.ToString();
            return "0";
        }
        /// <summary>
        /// Formats a multiplier to two decimals; 1.5 becomes "x1.50".
        /// </summary>
        public string GetHitRewardString(float fRewardValue)
        {
            return "x" + fRewardValue.ToString("0.00");
        }

        /// <summary>
        /// Counts one hit and its damage for csvID in both the current-combo maps and the
        /// accumulating MaxCombo maps. Example: two hits of 100, then ResetHit, then one hit of 50
        /// leaves a combo count of 1 and damage of 50, but MaxCombo values of 3 and 250.
        /// </summary>
        public void OnBeAttack(uint csvID,uint damage)
        {
            if (m_dicComboCount.ContainsKey(csvID))
            {
                m_dicComboCount[csvID] = m_dicComboCount[csvID] + 1;
                m_dicComboDamage[csvID] = m_dicComboDamage[csvID] + damage;
                // If the accumulating entry is missing while a combo entry exists, it is seeded
                // with the combo totals already updated above.
                if (m_dicMaxComboCount.ContainsKey(csvID) )
                    m_dicMaxComboCount[csvID] = m_dicMaxComboCount[csvID] + 1;
                else
                    m_dicMaxComboCount.Add(csvID, m_dicComboCount[csvID]);

                if (m_dicMaxComboDamage.ContainsKey(csvID) )
                    m_dicMaxComboDamage[csvID] = m_dicMaxComboDamage[csvID] + damage;
                else
                    m_dicMaxComboDamage.Add(csvID, m_dicComboDamage[csvID]);
            }
            else
            {
                m_dicComboCount.Add(csvID, 1);
                m_dicComboDamage.Add(csvID, damage);

                if (!m_dicMaxComboCount.ContainsKey(csvID))
                    m_dicMaxComboCount.Add(csvID, 1);
                else
                    m_dicMaxComboCount[csvID] = m_dicMaxComboCount[csvID] + 1;

                if (!m_dicMaxComboDamage.ContainsKey(csvID))
                    m_dicMaxComboDamage.Add(csvID, damage);
                else
                    m_dicMaxComboDamage[csvID] = m_dicMaxComboDamage[csvID] + damage;
            }
        }
        
        /// <summary>
        /// Ends the current combo: combo counts, combo damage rate, air and floor rates and the
        /// current-combo maps go to zero. The MaxCombo maps and round counters stay, and the call
        /// is logged with the current frame time.
        /// </summary>
        public void ResetHit()
        {
            XDebug.Log(FightManager.Instance.m_nCurrFrameTime + " AttackDamage:ResetHit");
            m_NormalComboNum = 0;
            m_fAirDamageRate = 0;
            m_fFloorDamageRate = 0;
            m_XPComboNum = 0;
            m_fComboDamageRateAdd = 0;
            m_uComboDamage = 0;
            m_dicComboCount.Clear();
            m_dicComboDamage.Clear();
        }

        /// <summary>
        /// SessionIds of the filled slots in slot order; empty slots are dropped, so list positions
        /// may not match stand positions.
        /// </summary>
        public List<uint> GetFighterID()
        {
            List<uint> idList = new List<uint>();
            for (int i = 0; i < m_FighterList.Count; ++i)
            {
                if (m_FighterList[i] != null)
                    idList.Add(m_FighterList[i].SessionId);
            }
            return idList;
        }
        /// <summary>
        /// Rebuilds m_MemberState, m_bAllDead and the two live-round values from members that have
        /// not begun dying. Call it before the Check methods or the live-round getters so they see
        /// current data.
        /// </summary>
        public void Update()
        {
            m_MemberState = 0;
            m_bAllDead = true;

            // Starting at 10000 lets Math.Min take the first living fighter's value. For example,
            // members with a live-round limit of 5 and 8 and lived rounds of 3 and 2 give a leave
            // value of min(2, 6) = 2 and a special value of 8.
            nLeaveLiveNum = 10000;
            nSpecialLiveNum = 0;
            for (int i = 0; i < m_FighterList.Count; i++)
            {
                Fighter fighter = m_FighterList[i];
                if (fighter != null )
                {
                    if (!fighter.IsDeadBegin())
                    {
                        m_bAllDead = false;
                        uint State = (uint)fighter.State;
                        m_MemberState |= State;

                        nLeaveLiveNum = Math.Min(nLeaveLiveNum, fighter.uSpecialMonsterLiveRound - fighter.nLiveRound);
                        nSpecialLiveNum = Math.Max(nSpecialLiveNum, (int)fighter.uSpecialMonsterLiveRound);
                    }
                }
            }
            // Time is recorded only on the first Update that sees everyone dying, and cleared once
            // anyone is alive again.
            if (m_bAllDead && fAllDeadTime == 0f)
                fAllDeadTime = Time.time;
            if (!m_bAllDead)
                fAllDeadTime = 0f;
        }
        
        /// <summary>
        /// Tests Hp rather than the dying state that Update uses, so a member at nonzero Hp counts
        /// as alive here.
        /// </summary>
        public bool HaveLiveFighter()
        {
            for (int i = 0; i < m_FighterList.Count; ++i)
            {
                Fighter f = m_FighterList[i];
                if (f == null) continue;
                if ( f.Hp!=0)
                    return true;
            }
            return false;
        }

        public bool HaveReliveFighter()
        {
            for (int i = 0; i < m_FighterList.Count; ++i)
            {
                Fighter f = m_FighterList[i];
                if (f == null) continue;
                if (f.m_bCanRelive)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Adds m_nAttackNum only for members with nonzero Hp.
        /// </summary>
        public int GetTotalAttackNum()
        {
            int num = 0;
            for (int i = 0; i < m_FighterList.Count; ++i)
            {
                Fighter f = m_FighterList[i];
                if (f == null) continue;
                if (f.Hp != 0)
                    num += f.m_nAttackNum;
            }

            return num;
        }

        public int GetTotalMaxAttackNum()
        {
            return MaxAttackNum;
        }

        /// <summary>
        /// True when no member carries a flag outside state. Member state 0b0101 with state 0b0111
        /// passes, but with 0b0100 fails. An empty member state, for example when all are dying,
        /// always passes.
        /// </summary>
        public bool CheckAllIn(uint state)
        {
            return (m_MemberState & state) == m_MemberState;
        }
        public bool CheckAllIn(uint state1, uint state2)
        {
            return (m_MemberState & (state1 | state2)) == m_MemberState;
        }
        public bool CheckAllIn(uint state1, uint state2, uint state3)
        {
            return (m_MemberState & (state1 | state2 | state3)) == m_MemberState;
        }
        public bool CheckAllDead()
        {
            return m_bAllDead;
        }
        /// <summary>
        /// True when every bit of state is carried by at least one member; state 0 always passes.
        /// </summary>
        public bool CheckHave(uint state)
        {
            return (m_MemberState & state) == state;
        }
        /// <summary>
        /// Same subset test as CheckAllIn, written as an OR: members may only carry the given
        /// flags.
        /// </summary>
        public bool CheckOnly(FightFlags flags)
        {
            uint state = (uint)flags;
            return (m_MemberState | state) == state;
        }
        public bool CheckOnly(FightFlags state1, FightFlags state2)
        {
            uint state = (uint)state1 | (uint)state2;
            return (m_MemberState | state) == state;
        }
        #endregion
        /// <summary>
        /// AOE hits count toward the fight total only, not the round total; the TotalAttackHit
        /// setter may refresh the UI.
        /// </summary>
        public void AddAttackHitNum( int nAttackHitNum, bool bAOE)
        {
            if(!bAOE)
                m_uRoundAttackHit += nAttackHitNum;
            TotalAttackHit += nAttackHitNum;
        }

        /// <summary>
        /// Moves each living fighter to the role position one slot further on, wrapping Index 3 to
        /// position 0. Only Pos changes; Index stays the same.
        /// </summary>
        public void SwitchPos()
        {
            for (int i = 0; i < m_FighterList.Count; ++i)
            {
                Fighter fighter = m_FighterList[i];
                if (fighter == null) continue;
                if (fighter.Hp == 0) continue;

                uint temp = fighter.Index + 1;
                if (temp >= 4)
                    temp = 0;

                fighter.Pos = FightManager.Instance.RolePositions[temp];
            }
        }

        /// <summary>
        /// Returns null both for an out-of-range index and for an empty slot.
        /// </summary>
        public Fighter GetFighter(int Index)
        {
            if (Index >= 0 && Index < m_FighterList.Count)
                return m_FighterList[Index];
            return null;
        }

        /// <summary>
        /// Fills an existing empty slot only, so the list must already be sized by SetHero or
        /// SetMonster. It returns true whenever the slot was valid and empty, even if no pooled
        /// entity was created.
        /// </summary>
        public bool AddFighter(uint id, int Index, bool bPVPEnemy, FighterType type, Vector3 vPos, float fMoveDistance)
        {
            if (Index >= 0 && Index < m_FighterList.Count && m_FighterList[Index] == null)
            {
                // Entity id is offset by 20000 for a PvP enemy and by 10000 otherwise; id 7 for an
                // enemy gives 20007.
                uint nId = (uint)((bPVPEnemy ? 20000 : 10000) + id);
                Fighter Fighter = EntityManager.Instance.CreatePooledEntity(nId, type) as Fighter;
                if (Fighter != null)
                {
                    Fighter.SessionId = id; //这个是parterID列表 标志玩家站位 0表示不存在
                    Fighter.ShowTitle = false;
                    Fighter.ShowGuildName = false;
                    Fighter.ShowMood = false;

                    if (type == FighterType.eMonster||bPVPEnemy)
                        Fighter.ShowBlood = true;
                    else
                        Fighter.ShowBlood = false;

                    if (type == FighterType.eMonster)
                        Fighter.HeadInfoActive = false;

                    Fighter.m_nAttackNum = 0;
                    Fighter.ur2 = bPVPEnemy;
                    Fighter.Index = (uint)Index;
                    Fighter.IsFlagged = true;
                    Fighter.IsPvpEnemy = bPVPEnemy;

                    // A move target is set only for a meaningful distance; InitPos always keeps
                    // the unshifted position.
                    if (fMoveDistance > 0.01f)
                    {
                        Fighter.vMovePos = vPos;
                    }

                    Fighter.InitPos = vPos;
                    Fighter.OnSetup();
                    
                    // Attack count is set after OnSetup: heroes get SkillCount, others 1, and
                    // stunned fighters 0.
                    if (Fighter.IsHero())
                        Fighter.m_nAttackNum = Fighter.m_bStun ? 0 : Fighter.SkillCount;
                    else
                        Fighter.m_nAttackNum = Fighter.m_bStun? 0 : 1;

                    // Enemies are offset toward +x and allies toward −x. For example, vPos.x of 2
                    // with distance 3 gives an enemy Pos.x of 5, while InitPos.x stays 2.
                    if (bPVPEnemy)
                        vPos.x += fMoveDistance;
                    else
                        vPos.x -= fMoveDistance;
                    Fighter.Pos = vPos;
                    
                }
                if (Fighter != null)
                    Fighter.m_Team = this;
                m_FighterList[Index] = Fighter;
                //刷新最大攻击次数
                RefreshMaxAttackNum();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the slots from heroIds and clears this side's skill map first. A zero id
        /// becomes a null slot, so later ids keep their positions.
        /// </summary>
        public void SetHero(uint[] heroIds, bool bPVPEnemy)
        {
            m_FighterList.Clear();
            if (bPVPEnemy)
                FightManager.Instance.m_dicEnemyHero.Clear();
            else
                FightManager.Instance.m_dicHero.Clear();
               
            for (uint i = 0; i < heroIds.Length; i++)
            {
                if (heroIds[i] == 0)
                {
                    m_FighterList.Add(null);
                }
                else
                {
                    uint entityId =0;
                    // In PvP or auto-PvP modes ids come from AllocPVPID with the side and slot.
                    // Otherwise enemies use the monster allocator and own heroes use the hero
                    // allocator.
                    if(FightManager.Instance.IsPVP() || FightManager.Instance.IsAutoPVP())
                        entityId = FightManager.Instance.AllocPVPID(heroIds[i],bPVPEnemy, (int)i);
                    else
                        entityId = bPVPEnemy ? FightManager.Instance.AllocMonsterID(heroIds[i]) : FightManager.Instance.AllocHeroID(heroIds[i]);

                    Fighter hero = EntityManager.Instance.CreatePooledEntity(entityId, FighterType.eHero) as Fighter;
                    if (hero != null)
                    {
                        hero.SessionId = heroIds[i];//这个是parterID列表 标志玩家站位 0表示不存在
                        hero.ShowTitle = false;
                        hero.ShowGuildName = false;
                        hero.ShowMood = false;
                        if (bPVPEnemy) hero.ShowBlood = true; else hero.ShowBlood = false;

                        hero.m_nAttackNum = 0;
                        hero.ur2 = bPVPEnemy;
                        hero.Index = i;
                        hero.IsFlagged = true;
                        hero.IsPvpEnemy = bPVPEnemy;
                        hero.OnSetup();

                        //刷新敌我技能
                        if (bPVPEnemy)
                            FightManager.Instance.m_dicEnemyHero[hero.SessionId] = hero.NormalSkillName;
                        else
                            FightManager.Instance.m_dicHero[hero.SessionId] = hero.NormalSkillName;
                    }
                    if (hero != null)
                        hero.m_Team = this;
                    m_FighterList.Add(hero);
                }
            }
        }

        /// <summary>
        /// Rebuilds the slots from monster ids, with zero ids as null slots. Monsters are parked at
        /// a far-off fixed position until something else places them.
        /// </summary>
        public void SetMonster(uint[] monsterIds)
        {
            m_FighterList.Clear();
            for (uint i = 0; i < monsterIds.Length; i++)
            {
                if (monsterIds[i] == 0)
                {
                    m_FighterList.Add(null);
                }
                else
                {
                    uint entityId = FightManager.Instance.AllocMonsterID(monsterIds[i]);
                    Fighter monster = EntityManager.Instance.CreatePooledEntity(entityId, FighterType.eMonster) as Fighter;
                    if (monster != null)
                    {
                        monster.SessionId = monsterIds[i];
                        monster.ShowTitle = false;
                        monster.ShowGuildName = false;
                        monster.ShowMood = false;
                        monster.ShowBlood = true;
                        monster.HeadInfoActive = false;
                        monster.m_nAttackNum = 0;
                        monster.ur2 = true;
                        monster.IsFlagged = true;
                        monster.Index = i;
                        monster.IsPvpEnemy = false;
                        monster.OnSetup();
                        monster.Pos = new Vector3(1000.0f, -1000.0f, -1000.0f);
                    }
                    if (monster != null)
                        monster.m_Team = this;
                    m_FighterList.Add(monster);
                }
            }
        }

        /// <summary>
        /// True when every filled slot reports IsSetUp; an empty or all-null list counts as loaded.
        /// </summary>
        public bool IsLoaded()
        {
            for (int i = 0; i < m_FighterList.Count; i++)
            {
                Fighter fighter = m_FighterList[i];

                if (fighter == null)
                    continue;

                if (!fighter.IsSetUp)
                    return false;
            }
            return true;
        }
        public bool IsAttackFinished()
        {
            return true;
        }

        public float GetSP()
        { 
            return SP;
        }

        /// <summary>
        /// SP = round start + added × (1 + round max combo × HitCountSPRate) − used, clamped to [0,
        /// MAXSP]. Example: start 50, added 20, rate 0.1, combo 5, used 10 gives 50 + 30 − 10 = 70.
        /// </summary>
        public void AddSP(float fSP)
        {
            if (fSP >= 0)
                m_fRoundAddSP += fSP;
            else
                m_fRoundUseSP += Mathf.Abs(fSP);
            // The whole round's additions are rescaled on each call, so a higher
            // m_uRoundMaxComboNum also raises SP gained earlier in the round.
            SP = m_fRoundStartSP + m_fRoundAddSP * (1 + (float)m_uRoundMaxComboNum * GameConfig.Instance.GetFloat("HitCountSPRate")) - m_fRoundUseSP;
            if (SP < 0)
            {
                SP = 0;
            }
            if (SP > GameConfig.Instance.GetFloat("MAXSP"))
            {
                SP = GameConfig.Instance.GetFloat("MAXSP");
            }
        }

		/// <summary>
		/// Overwrites or inserts the value as given, with no clamping.
		/// </summary>
		public void SetPower(uint id, float power)
		{
			if (m_Power.ContainsKey(id))
			{
				m_Power[id] = power;
			}
			else
			{
				m_Power.Add(id, power);
			}
		}

		public float GetPower(uint id)
		{
			if (m_Power.ContainsKey(id))
				return m_Power[id];
			return 0f;
		}
		/// <summary>
		/// Sums power of members that are not dead; a member without an entry adds 0.
		/// </summary>
		public float GetAllPower()
		{
			float num = 0f;
			for (int i = 0; i < m_FighterList.Count; i++)
			{
				Fighter fightProperty = m_FighterList[i];
				if (fightProperty != null && !fightProperty.IsDead())
				{
					float num2 = this.GetPower(fightProperty.Id);
					num += num2;
				}
			}
			return num;
		}

		/// <summary>
		/// Largest power among living members, and never below 0.
		/// </summary>
		public float GetMaxPower()
		{
			float num = 0f;
			for (int i = 0; i < m_FighterList.Count; i++)
			{
				Fighter fightProperty = m_FighterList[i];
				if (fightProperty != null && !fightProperty.IsDead())
				{
					float num2 = this.GetPower(fightProperty.Id);
					if (num < num2)
					{
						num = num2;
					}
				}
			}
			return num;
		}

		/// <summary>
		/// Id 0 adds power to each living member and returns true. A known id is changed and
		/// clamped to [0, PowerMax]; for example, 80 + 30 with PowerMax 100 gives 100. An unknown
		/// id is inserted, clamped, only if some slot, dead or alive, has that Id, and the result
		/// reports whether one did.
		/// </summary>
		public bool AddPower(uint id, float power)
		{
			if (id == 0u)
			{
				for (int i = 0; i < m_FighterList.Count; i++)
				{
					Fighter fightProperty = m_FighterList[i];
					if (fightProperty != null && !fightProperty.IsDead())
					{
						this.AddPower(fightProperty.Id, power);
					}
				}
				return true;
			}
			if (m_Power.ContainsKey(id))
			{
				m_Power[id] += power;
				if (m_Power[id] > FightManager.Instance.PowerMax)
				{
					m_Power[id] = FightManager.Instance.PowerMax;
				}
				if (m_Power[id] < 0f)
				{
					m_Power[id] = 0f;
				}
			}
			else
			{
				bool flag = false;
				for (int j = 0; j < m_FighterList.Count; j++)
				{
					Fighter fightProperty2 = m_FighterList[j];
					if (fightProperty2 != null && fightProperty2.Id == id)
					{
						flag = true;
					}
				}
				if (flag)
				{
					if (power > FightManager.Instance.PowerMax)
					{
						power = FightManager.Instance.PowerMax;
					}
					if (power < 0f)
					{
						power = 0f;
					}
					m_Power.Add(id, power);
				}
				return flag;
			}
			// Logging happens only on the path that updates an existing entry.
			if (FightManager.Instance.bEnableFileLog)
			{
				FightManager.Instance.LogToFile(string.Concat(new object[]
				{
					id,
					" AddPower:",
					power,
					" ",
					m_Power[id]
				}));
			}
			return true;
		}

		/// <summary>
		/// Finds the first member whose SessionId matches and adjusts its power under its Id,
		/// clamping only at PowerMax, so a negative amount can go below 0 here. Id 0 instead
		/// delegates to AddPower for each living member, which also clamps at 0.
		/// </summary>
		public bool AddPowerByCsvID(uint id, float power)
		{
			if (id == 0u)
			{
				for (int i = 0; i < m_FighterList.Count; i++)
				{
					Fighter fightProperty = m_FighterList[i];
					if (fightProperty != null && !fightProperty.IsDead())
					{
						this.AddPower(fightProperty.Id, power);
					}
				}
				return true;
			}
			Fighter fightProperty2 = null;
			for (int j = 0; j < m_FighterList.Count; j++)
			{
				Fighter fightProperty3 = m_FighterList[j];
				if (fightProperty3 != null && fightProperty3.SessionId == id)
				{
					fightProperty2 = fightProperty3;
					break;
				}
			}
			if (fightProperty2 != null)
			{
				if (m_Power.ContainsKey(fightProperty2.Id))
				{
					m_Power[fightProperty2.Id] += power;
					if (m_Power[fightProperty2.Id] > FightManager.Instance.PowerMax)
					{
						m_Power[fightProperty2.Id] = FightManager.Instance.PowerMax;
					}
				}
				else
				{
					if (power > FightManager.Instance.PowerMax)
					{
						power = FightManager.Instance.PowerMax;
					}
					m_Power.Add(fightProperty2.Id, power);
				}
			}
			return fightProperty2 != null;
		}

		/// <summary>
		/// Matches on the fighter's Index field rather than list position, with no id-0 broadcast.
		/// Only the upper limit is clamped, and the result reports whether a match was found.
		/// </summary>
		public bool AddPowerByIndex(uint index, float power)
		{
			Fighter fightProperty = null;
			for (int i = 0; i < m_FighterList.Count; i++)
			{
				Fighter fightProperty2 = m_FighterList[i];
				if (fightProperty2 != null && fightProperty2.Index == index)
				{
					fightProperty = fightProperty2;
					break;
				}
			}
			if (fightProperty != null)
			{
				if (m_Power.ContainsKey(fightProperty.Id))
				{
					m_Power[fightProperty.Id] += power;
					if (m_Power[fightProperty.Id] > FightManager.Instance.PowerMax)
					{
						m_Power[fightProperty.Id] = FightManager.Instance.PowerMax;
					}
				}
				else
				{
					if (power > FightManager.Instance.PowerMax)
					{
						power = FightManager.Instance.PowerMax;
					}
					m_Power.Add(fightProperty.Id, power);
				}
			}
			return fightProperty != null;
		}
    }
}

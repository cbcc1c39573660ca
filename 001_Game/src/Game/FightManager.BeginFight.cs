/*
 * Starts a fight once every fighter is set up, positions are ready and a mode-dependent delay has
 * passed; until then each call does nothing. When it fires, it clears the per-fight counters, logs
 * and skill statistics, and grants starting SP by mode. It then applies passive start-of-fight
 * statuses, heals and power, and gives per-slot power to both teams from config keys chosen by
 * mode. It also switches the fight state, sets the time scale and maps the drop box UI position
 * into the world.
 */
namespace Game
{
    #region << BEGIN: Using Common >>

    using System;


    using System.Collections.Generic;

    using UnityEngine;

    using Game.Common;

    #endregion << END: Using Common >> 

    public partial class FightManager
    {
        public void BeginFight(int nParam)
        {
            // Stays true only if every non-null fighter on both sides reports IsSetUp; null slots
            // are skipped and empty lists count as ready.
            bool flag = true;
            for (int i = 0; i < this.EnemyFighter.Count; i++)
            {
                Fighter fighter = this.EnemyFighter[i];
                if ((fighter != null) && (!fighter.IsSetUp))
                {
                    flag = false;
                    break;
                }
            }
            // The role list is checked only while the enemy list is all ready, so the first
            // unready fighter ends the search.
            if (flag)
            {
                for (int j = 0; j < this.RoleFighter.Count; j++)
                {
                    Fighter _a = this.RoleFighter[j];
                    if ((_a != null) && (!_a.IsSetUp))
                    {
                        flag = false;
                        break;
                    }
                }
            }
            // Zero serves as the not-ready marker, so no start time is computed unless positions
            // are initialized and everyone is set up.
            float num3 = 0f;
            if (this.IsPositionsInitialized && flag)
            {
                num3 = this.GetStateTime();
                // Only PVP or auto PVP outside zodiac and saints mode waits extra. For example,
                // with a state time of 10 the fight starts at 15 without a prior auto-fight
                // result, or at 12.5 when a result exists and its count is non-zero.
                if (((this.IsPVP() || this.IsAutoPVP()) && !this.m_bIsZodiaMode) && !this.m_bSaintsMode)
                {
                    if (!this.m_bCheckAutoFightResult)
                    {
                        if (!this.m_bAutoFightResult || (0 == this.m_nAutoFightResultCnt))
                        {
                            num3 += 5f;
                        }
                        else
                        {
                            num3 += 2.5f;
                        }
                    }
                    else
                    {
                        // Checking an auto-fight result adds no delay, so that run starts as soon
                        // as the state time is reached.
                        num3 += 0f;
                    }
                }
            }
            // Runs on the first call at or after the computed time. A state time of exactly 0 with
            // no added delay leaves num3 at zero, which also reads as not ready.
            if ((num3 != 0f) && (Time.time >= num3))
            {
                DateTime now = DateTime.Now;
                // Fields are not zero-padded, so a time of 9:05:02 yields "9-5-2" in the time
                // part.
                this.m_strFightTime = now.Year.ToString() + "-" + now.Month.ToString() + "-" + now.Day.ToString() + " " + now.Hour.ToString() + "-" + now.Minute.ToString() + "-" + now.Second.ToString();
                EffectManager.Instance.Release();
                this.DropList.Clear();
                this.bWaitFightAction = false;
                this.m_uRealRoundNum = 0;
                this.CurrRoundNum = 0;
                this.m_uEnemyRoundNum = 0;
                this.m_RoleTeam.Reset();
                this.m_EnemyTeam.Reset();
                this.m_RoleTeam.RefreshMaxAttackNum();
                this.m_EnemyTeam.RefreshMaxAttackNum();
                this.m_uMissHurt = 0;
                this.m_uDemageNum = 0;
                this.m_uAttackNum = 0;
                this.bBreakModeShow = false;
                this.m_fPVPMyCountDown = this.Fight_PVPInitCountDown;
                this.m_fPVPEnemyCountDown = this.Fight_PVPInitCountDown;
                this.lFightLog.Clear();
                this.bUnRoleManualSkillOver = false;
                // The PVP and auto PVP checks are separate ifs, so a fight reporting both modes
                // receives both SP grants on each team.
                if (this.IsPVP())
                {
                    this.m_RoleTeam.AddSP(GameConfig.Instance.GetFloat("PVPInitSP"));
                    this.m_EnemyTeam.AddSP(GameConfig.Instance.GetFloat("PVPInitSP"));
                }
                if (this.IsAutoPVP())
                {
                    this.m_RoleTeam.AddSP(GameConfig.Instance.GetFloat("AutoPVPInitSP"));
                    this.m_EnemyTeam.AddSP(GameConfig.Instance.GetFloat("AutoPVPInitSP"));
                }
                // In PVE only the role team gets starting SP, taken from the daily key when the
                // day-active check passes and from the normal PVE key otherwise.
                if (this.IsPVE())
                {
                    if (Instance.IsDayActivePVE())
                    {
                        this.m_RoleTeam.AddSP(GameConfig.Instance.GetFloat("DailyPVEInitSP"));
                    }
                    else
                    {
                        this.m_RoleTeam.AddSP(GameConfig.Instance.GetFloat("PVEInitSP"));
                    }
                }
                this.m_nRecordStartIndex = 0;
                this.UpdateFeatureToggle();
                ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "ResetFightLog");
                this.m_bExit = false;
                // Fight power of both teams is captured here, after the team resets above.
                this.m_nFightPower = this.m_RoleTeam.GetFightPower();
                this.m_nEnemyFightPower = this.m_EnemyTeam.GetFightPower();
                this.m_fFightStartTime = Time.time;
                this.m_fFightRealTime = 0f;
                this.m_nXPCount = 0;
                this.m_nEnemyXPCount = 0;
                this.m_nManualSkillCount = 0;
                this.m_nEnemyManualSkillCount = 0;
                this.m_dicSkillCastA.Clear();
                this.m_dicSkillHitPointA.Clear();
                this.m_dicSkillHitA.Clear();
                this.m_dicSkillAirHitA.Clear();
                this.m_dicSkillFloorHitA.Clear();
                this.m_dicSkillHPDropCountA.Clear();
                this.m_dicSkillCastB.Clear();
                this.m_dicSkillHitPointB.Clear();
                this.m_dicSkillHitB.Clear();
                this.m_dicSkillAirHitB.Clear();
                this.m_dicSkillFloorHitB.Clear();
                this.m_dicSkillHPDropCountB.Clear();
                this.m_nTotalDamage = 0;
                this.m_nEnemyTotalDamage = 0;
                this.m_dicSkillDamage.Clear();
                this.m_dicHeroDamage.Clear();
                this.m_dicHeroDead.Clear();
                this.m_dicEnemySkillDamage.Clear();
                this.m_dicEnemyHeroDamage.Clear();
                this.m_dicEnemyHeroDead.Clear();
                GamePortal.Instance.nInitGCNum = 0;
                // Runs before the loops below that read each fighter's fight-start passive data.
                this.ProcessPassiveSkill(true);
                for (int j = 0; j < this.AttackFighter.Count; j++)
                {
                    Fighter fighter2 = this.AttackFighter[j];
                    if (fighter2 != null)
                    {
                        // Each entry maps a status id to its trigger chance. The target and level
                        // dictionaries are indexed by the same id, so they must hold an entry for
                        // every id listed here.
                        foreach (KeyValuePair<uint, float> item in fighter2.PassiveFightStartAddStatus)
                        {
                            List<Fighter> addStatusFighter = this.GetAddStatusFighter(fighter2.PassiveFightStartAddStatusTarget[item.Key], fighter2);
                            for (int k = 0; k < addStatusFighter.Count; k++)
                            {
                                // The chance is rolled separately for each living target, so one
                                // passive can land on some targets and miss others. The target is
                                // also passed as the status source.
                                if ((addStatusFighter[k] != null) && !addStatusFighter[k].IsDead())
                                {
                                    if (Instance.CheckOdds(200055, item.Value))
                                    {
                                        addStatusFighter[k].AddStatus(item.Key, fighter2.PassiveFightStartAddStatusLevel[item.Key], addStatusFighter[k]);
                                    }
                                }
                            }
                        }
                        // The heal is truncated to uint and capped at MaxHP. For example, Hp 700,
                        // MaxHP 1000 and fInitHealPer 0.5 give 700 + 500 = 1200, which is capped
                        // to 1000.
                        fighter2.Hp = Math.Min(fighter2.Hp + (uint) (fighter2.MaxHP * fighter2.fInitHealPer), fighter2.MaxHP);
                        // Attacker start power always goes to m_RoleTeam, keyed by fighter id and
                        // scaled by PowerMax.
                        this.m_RoleTeam.AddPower(fighter2.Id, this.PowerMax * fighter2.fInitPowerPer);
                        // Both percentages are zeroed after use, so a bonus is applied once and
                        // does not carry into a later fight unless it is set again.
                        fighter2.fInitHealPer = 0f;
                        fighter2.fInitPowerPer = 0f;
                    }
                }
                // Defenders receive only the fight-start statuses, with no starting heal or power.
                for (int i = 0; i < this.DefendFighter.Count; i++)
                {
                    Fighter _a2 = this.DefendFighter[i];
                    if (_a2 != null)
                    {
                        foreach (KeyValuePair<uint, float> pair2 in _a2.PassiveFightStartAddStatus)
                        {
                            List<Fighter> list2 = this.GetAddStatusFighter(_a2.PassiveFightStartAddStatusTarget[pair2.Key], _a2);
                            for (int m = 0; m < list2.Count; m++)
                            {
                                if ((list2[m] != null) && !list2[m].IsDead())
                                {
                                    if (Instance.CheckOdds(200055, pair2.Value))
                                    {
                                        list2[m].AddStatus(pair2.Key, _a2.PassiveFightStartAddStatusLevel[pair2.Key], list2[m]);
                                    }
                                }
                            }
                        }
                    }
                }
                if (this.IsPVP() || this.IsAutoPVP())
                {
                    if (RuntimePlatform.WindowsPlayer == Application.platform)
                    {
                        XDebug.bEnabel = true;
                    }
                    // In PVP modes the role side moves first only when the round limit is
                    // disabled; every other mode gives the role side the first round. Both paths
                    // enter fight state 8.
                    this.m_bRoleRound = this.IsRoundLimitDisabled;
                    this.SetFightState(8);
                }
                else
                {
                    this.m_bRoleRound = true;
                    this.SetFightState(8);
                }
                // Slot 0 of the defending team gets this PVP-named bonus in every mode, before any
                // per-slot grants below.
                this.DefendTeam.AddPower(0, GameConfig.Instance.GetFloat("PVPDefendAddPower"));
                // Only the first matching mode receives per-slot power. PVE and day-active are
                // separate scene types, so each takes its own keys. An auto PVP fight in zodiac
                // mode falls through to the zodiac keys.
                if (this.IsPVE())
                {
                    this.DefendTeam.AddPowerByIndex(0, GameConfig.Instance.GetFloat("PVEDefendAddPower0"));
                    this.DefendTeam.AddPowerByIndex(1, GameConfig.Instance.GetFloat("PVEDefendAddPower1"));
                    this.DefendTeam.AddPowerByIndex(2, GameConfig.Instance.GetFloat("PVEDefendAddPower2"));
                    this.DefendTeam.AddPowerByIndex(3, GameConfig.Instance.GetFloat("PVEDefendAddPower3"));
                    this.CurrTeam.AddPowerByIndex(0, GameConfig.Instance.GetFloat("PVEAttackAddPower0"));
                    this.CurrTeam.AddPowerByIndex(1, GameConfig.Instance.GetFloat("PVEAttackAddPower1"));
                    this.CurrTeam.AddPowerByIndex(2, GameConfig.Instance.GetFloat("PVEAttackAddPower2"));
                    this.CurrTeam.AddPowerByIndex(3, GameConfig.Instance.GetFloat("PVEAttackAddPower3"));
                }
                else if (this.IsPVP() || (this.IsAutoPVP() && !this.m_bIsZodiaMode))
                {
                    this.DefendTeam.AddPowerByIndex(0, GameConfig.Instance.GetFloat("PVPDefendAddPower0"));
                    this.DefendTeam.AddPowerByIndex(1, GameConfig.Instance.GetFloat("PVPDefendAddPower1"));
                    this.DefendTeam.AddPowerByIndex(2, GameConfig.Instance.GetFloat("PVPDefendAddPower2"));
                    this.DefendTeam.AddPowerByIndex(3, GameConfig.Instance.GetFloat("PVPDefendAddPower3"));
                    this.CurrTeam.AddPowerByIndex(0, GameConfig.Instance.GetFloat("PVPAttackAddPower0"));
                    this.CurrTeam.AddPowerByIndex(1, GameConfig.Instance.GetFloat("PVPAttackAddPower1"));
                    this.CurrTeam.AddPowerByIndex(2, GameConfig.Instance.GetFloat("PVPAttackAddPower2"));
                    this.CurrTeam.AddPowerByIndex(3, GameConfig.Instance.GetFloat("PVPAttackAddPower3"));
                }
                else if (this.IsDayActivePVE())
                {
                    this.DefendTeam.AddPowerByIndex(0, GameConfig.Instance.GetFloat("DayActivePVEDefendAddPower0"));
                    this.DefendTeam.AddPowerByIndex(1, GameConfig.Instance.GetFloat("DayActivePVEDefendAddPower1"));
                    this.DefendTeam.AddPowerByIndex(2, GameConfig.Instance.GetFloat("DayActivePVEDefendAddPower2"));
                    this.DefendTeam.AddPowerByIndex(3, GameConfig.Instance.GetFloat("DayActivePVEDefendAddPower3"));
                    this.CurrTeam.AddPowerByIndex(0, GameConfig.Instance.GetFloat("DayActivePVEAttackAddPower0"));
                    this.CurrTeam.AddPowerByIndex(1, GameConfig.Instance.GetFloat("DayActivePVEAttackAddPower1"));
                    this.CurrTeam.AddPowerByIndex(2, GameConfig.Instance.GetFloat("DayActivePVEAttackAddPower2"));
                    this.CurrTeam.AddPowerByIndex(3, GameConfig.Instance.GetFloat("DayActivePVEAttackAddPower3"));
                }
                else if (this.m_bIsZodiaMode)
                {
                    this.DefendTeam.AddPowerByIndex(0, GameConfig.Instance.GetFloat("ZodiaDefendAddPower0"));
                    this.DefendTeam.AddPowerByIndex(1, GameConfig.Instance.GetFloat("ZodiaDefendAddPower1"));
                    this.DefendTeam.AddPowerByIndex(2, GameConfig.Instance.GetFloat("ZodiaDefendAddPower2"));
                    this.DefendTeam.AddPowerByIndex(3, GameConfig.Instance.GetFloat("ZodiaDefendAddPower3"));
                    this.CurrTeam.AddPowerByIndex(0, GameConfig.Instance.GetFloat("ZodiaAttackAddPower0"));
                    this.CurrTeam.AddPowerByIndex(1, GameConfig.Instance.GetFloat("ZodiaAttackAddPower1"));
                    this.CurrTeam.AddPowerByIndex(2, GameConfig.Instance.GetFloat("ZodiaAttackAddPower2"));
                    this.CurrTeam.AddPowerByIndex(3, GameConfig.Instance.GetFloat("ZodiaAttackAddPower3"));
                }
                // Test fights and auto-result checks run at a fixed 1.4 time scale instead of the
                // base scale.
                if (this.m_bTestFight || this.m_bCheckAutoFightResult)
                {
                    Time.timeScale = 1.4f;
                }
                else
                {
                    Time.timeScale = this.GetBaseTimeScale();
                }
                this.RequestRefresh();
                // Any effect still held from a previous caster is destroyed and its id cleared, so
                // none survives into the new fight.
                if (this.ActiveEffectCasterId != 0)
                {
                    EffectManager.Instance.DestroyEffect(this.ActiveEffectCasterId);
                    this.ActiveEffectCasterId = 0;
                }
                this.EffectCasterId = 0;
                this.fLastPVPHeartBeat = 0f;
                // These values are reloaded after the countdowns above were already copied from
                // the earlier Fight_PVPInitCountDown value. A changed config value therefore
                // reaches those countdowns only on a later start.
                this.Fight_PVPMyCountDown = GameConfig.Instance.GetFloat("Fight_PVPMyCountDown");
                this.Fight_PVPInitCountDown = GameConfig.Instance.GetFloat("Fight_PVPInitCountDown");
                // Without a DropBoxItem object, DropUIWorldPos keeps whatever value it already
                // held.
                this.m_DropUIObj = GameObject.Find("DropBoxItem");
                if (this.m_DropUIObj != null)
                {
                    Vector3 position = this.m_DropUIObj.transform.position;
                    // The UI position is projected to the screen with the UI camera. It then gets
                    // the main camera's depth of role slot 0 and is unprojected. This places the
                    // drop target in the world at the same camera distance as the first role
                    // position, which must exist in RolePositions.
                    Vector3 screenPos = Singleton<UIManager>.singleton.UICamera.WorldToScreenPoint(position);
                    Vector3 vector3 = this.RolePositions[0];
                    screenPos.z = Camera.main.WorldToScreenPoint(vector3).z;
                    this.DropUIWorldPos = Camera.main.ScreenToWorldPoint(screenPos);
                }
            }
        }
    }
}

/*
 * Drives a turn-based fight through the end of each round, the break (slowed-time) phase, the move
 * to the next wave and the end of the fight, and keeps the fight HUD updated. Most public methods
 * here are per-state handlers. They read and write shared FightManager fields such as
 * m_bRoleRound, RecordSkillId, breakEndFrameTime and the RoleFighter/EnemyFighter lists, and they
 * pick the next state through SetFightState. Many handlers compare Time.time with
 * CameraShaker.StateStartTime. Any handler that returns before calling SetFightState is simply
 * retried on the next step until its wait conditions hold.
 */
using System;
using System.Collections.Generic;
using Game.Common;
using Game.UI;
using UnityEngine;

namespace Game
{
	public partial class FightManager
	{
		/// <summary>
		/// Both frame markers start at -1 because Time.frameCount is never negative, so the first
		/// RefreshFightUI call always passes its once-per-frame check.
		/// </summary>
		static FightManager()
		{
			mRefreashUIFrame = -1;
			mUpdateFrame = -1;
			instance = new FightManager();
		}

		/// <summary>
		/// Settles status durations at round end. Only living attackers have their statuses
		/// advanced through ProcessStatus. Living defenders are only logged, so their durations do
		/// not tick here.
		/// </summary>
		public void OnEnterRoundEnd()
		{
            for (int i = 0; i < AttackFighter.Count; ++i)
            {
                Fighter f = AttackFighter[i];
                if (f == null)
                    continue;
                if (f.IsDead() == true)
                    continue;
                // The status list is written out before and after ProcessStatus, so the file log
                // shows the ID|duration pairs each status had before and after this round's tick.
                if (bEnableFileLog)
                {
                    string szLogInfo = "";
                    foreach (SStatus s in f.lStatus)
                    {
                        SStatus news = s;
                        szLogInfo = szLogInfo + news.ID.ToString() + "|" + news.uRealDuration + " ";
                    }
                    LogToFile(f.Id + " Status:" + szLogInfo);
                }

                // The three flags are passed as (false, false, true) here. The revive path further
                // down and AdvanceRoundWhenMovesDone use other combinations.
                f.ProcessStatus(false, false, true);

                if (bEnableFileLog)
                {
                    string szLogInfo = "";
                    foreach (SStatus s in f.lStatus)
                    {
                        SStatus news = s;
                        szLogInfo = szLogInfo + news.ID.ToString() + "|" + news.uRealDuration + " ";
                    }
                    LogToFile(f.Id + " ProcessStatus:" + szLogInfo);
                }
            }
            for (int i = 0; i < DefendFighter.Count; ++i)
            {
                Fighter f = DefendFighter[i];
                if (f == null)
                    continue;
                if (f.IsDead() == true)
                    continue;
                if (bEnableFileLog)
                {
                    string szLogInfo = "";
                    foreach (SStatus s in f.lStatus)
                    {
                        SStatus news = s;
                        szLogInfo = szLogInfo + news.ID.ToString() + "|" + news.uRealDuration + " ";
                    }
                    LogToFile(f.Id + " Status:" + szLogInfo);
                }
            }
            // The enemy reward check and the air-hit submission run only at the end of a round in
            // which the role team attacked.
            if (m_bRoleRound)
            {
                for (int i = 0; i < EnemyFighter.Count; ++i)
                {
                    Fighter f = EnemyFighter[i];
                    if (f != null)
                        f.CheckSpecialRewardEffect();
                }

                if (m_bTrain == true)
                {
                    ScriptInstanceState.Instance.CallFunction("ScriptMain", "SubmitAirHitNum", typeof(uint), m_RoleTeam.m_uRoundAirHitNum);
                }
            }
        }

        /// <summary>
        /// Called on every step while the round is ending. It chooses between the next wave, the
        /// end of the fight and a side switch. Both sides follow the same order: first start any
        /// pending revives, then finish revives whose effect delay has elapsed, then wait for a
        /// configured delay and for every member to settle before flipping m_bRoleRound.
        /// </summary>
        public void OnProcessRoundEnd(int nStep)
		{
			// The state start time is the base for the configured RoleRoundEndWaitTime /
			// EnemyRoundEndWaitTime delays below.
			float timeEnd = CameraShaker.StateStartTime;
            if (m_bRoleRound == true)
            {
                // A wave counts as cleared only when every enemy is dead and none is left that can
                // still revive. Otherwise the revive and side-switch branch runs.
                if (m_EnemyTeam.CheckAllDead() == true && m_EnemyTeam.HaveReliveFighter() == false)
                {
                    // For example, with MaxRoundCount 3, RecordSkillId values 0 and 1 advance to
                    // the next wave, and at 2 the check 2 + 1 >= 3 ends the fight instead.
                    if (RecordSkillId + 1 >= MaxRoundCount)
                    {
                        SetFightState(3);
                    }
                    else
                    {
                        // When a wave is cleared, positive role cooldowns drop by one here. This
                        // path does not reach the per-switch decrement further down.
                        RecordSkillId += 1;

                        // 减少remain值
                        for (int i = 0; i < RoleFighter.Count; ++i)
                        {
                            Fighter f = RoleFighter[i];
                            if (f != null)
                            {
                                if (f.ManualSkillCooldown > 0)
                                    f.ManualSkillCooldown--;
                            }
                        }

                        // IsLastRound is read after the increment, so the warning appears when the
                        // wave that is about to start is the final one.
                        if (IsLastRound() == true)
                        {
                            DlgFight.singleton.StartPKWarning();
                        }

                        SetFightState(2);
                    }
                }
                else
                {
                    // This script call happens on every pass in which the round cap is reached,
                    // before any revive handling in this method.
                    if (CurrRoundNum >= m_nMaxRoundCnt)
                    {
                        ScriptInstanceState.Instance.CallFunction("ScriptMain", "ArenaFightOutTimeProcess");
                    }
                    // Set when a dead fighter that may relive could not revive yet. In that case
                    // the second loop and the side switch are skipped for this step.
                    bool bWaitRevivie = false;
                    for (int i = 0; i < EnemyFighter.Count; ++i)
                    {
                        Fighter f = EnemyFighter[i];
                        if (f != null && f.IsDead() == true && f.m_bCanRelive == true)
                        {
                            // After a successful revive, m_bCanRelive is cleared so the fighter
                            // revives only once. Its comeback is scheduled ReliveEffectTime
                            // seconds after the current frame time, while the relive effect plays
                            // at its starting position.
                            if (f.ReviveInFight() )
                            {
                                f.m_bCanRelive = false;
                                int id = EffectManager.Instance.PlayEffectInArena(GameConfig.Instance.GetInt("ReliveEffectID"), f.InitPos, f.InitPos);
                                float fWaitTime = GameConfig.Instance.GetFloat("ReliveEffectTime");
                                f.m_fWaitReliveTime = m_fCurrFrameTime + fWaitTime;
                            }
                            else
                            {
                                bWaitRevivie = true;
                            }
                        }
                    }
                    if (bWaitRevivie == false)
                    {
                        for (int i = 0; i < EnemyFighter.Count; ++i)
                        {
                            Fighter f = EnemyFighter[i];
                            // A non-zero m_fWaitReliveTime marks a scheduled revive. When the time
                            // is reached, the fighter gets its relive HP back, returns to its
                            // starting position in the idle state and has its statuses and head
                            // info refreshed.
                            if (f != null && f.IsDead() == true && f.m_fWaitReliveTime != 0)
                            {
                                if (m_fCurrFrameTime >= f.m_fWaitReliveTime)
                                {
                                    f.ShowRecoverText(f.m_nReliveHP);
                                    f.Hp = f.m_nReliveHP;
                                    f.m_nReliveHP = 0;
                                    f.Pos = f.InitPos;
                                    f.State = FightFlags.eFight_Idle;
                                    f.Play(CAnimName.idle, 0f, false);
                                    f.SetAnimSpeed(1);
                                    f.OnPlayRoundStart();
                                    f.ProcessStatus(false, false, false);
                                    HeadInfoDialog.singleton.Refresh(f);
                                }
                                else
                                {
                                    // This returns from the whole method, not just the loop, so
                                    // the side switch waits until every scheduled revive has
                                    // finished.
                                    return;
                                }
                            }
                        }
                        // The team is settled either when every member matches the state mask
                        // passed to CheckAllIn or when all of them are dead.
                        bool bWaitOver = m_EnemyTeam.CheckAllIn(4097u) || m_EnemyTeam.CheckAllDead();
                        if (Time.time >= (timeEnd + GameConfig.Instance.GetFloat("RoleRoundEndWaitTime")) && bWaitOver == true)
                        {
                            // For example, 10 attack hits with 7 landed hits give 3 round misses.
                            // The totals use the same subtraction.
                            CurrTeam.m_uRoundMissNum = CurrTeam.m_uRoundAttackHit - CurrTeam.m_uRoundHitNum;
                            CurrTeam.TotalMissNum = CurrTeam.TotalAttackHit - CurrTeam.m_uTotalHitNum;
                            DlgFight.singleton.UpdateFightHud();

                            for (int i = 0; i < RoleFighter.Count; ++i)
                            {
                                Fighter f = RoleFighter[i];
                                if (f != null)
                                {
                                    if (f.ManualSkillCooldown > 0)
                                        f.ManualSkillCooldown--;
                                }
                            }

                            AddFightRecord(-1, -1, true);
                            m_bSwitchRound = false;
                            // Flipping m_bRoleRound hands the turn to the enemy side.
                            // SetFightState(8) and RequestRefresh then start the next phase and
                            // trigger a HUD refresh.
                            m_bRoleRound = !m_bRoleRound;

                            if (m_bShowManualSkillRange == true)
                            {
                                ShowManualSkillRange(false, m_nShowManualSkillIndex);
                                DlgFight.singleton.HideManualSkillTip(m_nShowManualSkillIndex);
                            }

                            SetFightState(8);
                            RequestRefresh();
                        }
                    }
                }
            }
            else
            {
                // The enemy-turn branch mirrors the role-turn branch: revive handling runs on
                // RoleFighter, and the cooldown decrement runs on EnemyFighter.
                if (m_RoleTeam.CheckAllDead() == true && m_RoleTeam.HaveReliveFighter() == false)
                {
                    SetFightState(3);
                }
                else
                {
                    bool bWaitRevivie = false;
                    for (int i = 0; i < RoleFighter.Count; ++i)
                    {
                        Fighter f = RoleFighter[i];
                        if (f != null && f.IsDead() == true && f.m_bCanRelive == true)
                        {
                            if(f.ReviveInFight() )
                            {
                                f.m_bCanRelive = false;
                                int id = EffectManager.Instance.PlayEffectInArena(GameConfig.Instance.GetInt("ReliveEffectID"), f.InitPos, f.InitPos);
                                float fWaitTime = GameConfig.Instance.GetFloat("ReliveEffectTime");
                                f.m_fWaitReliveTime = m_fCurrFrameTime + fWaitTime;
                            }
                            else
                            {
                                bWaitRevivie = true;
                            }
                        }
                    }
                    if (bWaitRevivie == false)
                    {
                        for (int i = 0; i < RoleFighter.Count; ++i)
                        {
                            Fighter f = RoleFighter[i];
                            if (f != null && f.IsDead() == true && f.m_fWaitReliveTime != 0)
                            {
                                if (m_fCurrFrameTime >= f.m_fWaitReliveTime)
                                {
                                    f.ShowRecoverText(f.m_nReliveHP);
                                    f.Hp = f.m_nReliveHP;
                                    f.m_nReliveHP = 0;
                                    f.Pos = f.InitPos;
                                    f.State = FightFlags.eFight_Idle;
                                    f.Play(CAnimName.idle, 0f, false);
                                    f.SetAnimSpeed(1);
                                    f.OnPlayRoundStart();
                                    f.ProcessStatus(false, false, false);
                                    HeadInfoDialog.singleton.Refresh(f);
                                }
                                else
                                {
                                    return;
                                }
                            }
                        }
                        // PVP and auto-PVP use the role-side delay for the enemy turn as well, so
                        // both sides of a PVP fight pause for the same time.
                        float fWaitTime = GameConfig.Instance.GetFloat("EnemyRoundEndWaitTime");
                        if (IsPVP() || IsAutoPVP())
                        {
                            fWaitTime = GameConfig.Instance.GetFloat("RoleRoundEndWaitTime");
                        }
                        
                        bool bWaitOver = m_RoleTeam.CheckAllIn(4097u) || m_RoleTeam.CheckAllDead();
                        if (Time.time >= (timeEnd + fWaitTime) && bWaitOver == true)
                        {
                            // At this point a full role-plus-enemy round has ended, so
                            // bUnRoleManualSkillOver is reset for the next cycle.
                            ChangeCurrentSpeaker(EffectCasterId);
                            AddFightRecord(-1, -1, true);
                            m_bSwitchRound = false;

                            for (int i = 0; i < EnemyFighter.Count; ++i)
                            {
                                Fighter f = EnemyFighter[i];
                                if (f != null)
                                {
                                    if (f.ManualSkillCooldown > 0)
                                        f.ManualSkillCooldown--;
                                }
                            }

                            // 一次完整的回合结束
                            bUnRoleManualSkillOver = false;
                            m_bRoleRound = !m_bRoleRound;

                            SetFightState(8);
                            RequestRefresh();
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Makes the same script call as InvokeScriptStep and does not use nStep.
		/// </summary>
		void CallScriptRoundHook( int nStep )
		{
			ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "a1819");
		}

		/// <summary>
		/// Undoes the manual-skill presentation. It signals the skill effect to exit, returns the
		/// foreground to the Player0 layer, lets the hero sort again, restores the HUD anchors, and
		/// destroys the alpha effect and the skill-name dialog. m_ManualSkillHero is used without a
		/// null check, so it must be set before this runs.
		/// </summary>
		void ExitManualSkill()
		{
			EffectManager.Instance.SetEffectString(m_ManualSkillInEffect, "exit");

            // 角色层级
            if (m_ForegroundObj != null)
                CharacterBase.SetLayerRecursive(m_ForegroundObj.transform, LayerMask.NameToLayer("Player0"));

			m_ManualSkillHero.m_bSortLayer = true;
			DlgFight.singleton.UnhideAnchors();
			ScriptInstanceState.Instance.CallFunction("DlgHeadInfo_Script", "a2307");
			EffectManager.Instance.DestroyEffect(m_ManualSkillAlphaEffect);
            Game.Common.Singleton<UIManager>.singleton.SetVisible("DlgFightSkillName", false, "");
            // The effect caster is reassigned only when an active caster ID is set; 0 means none.
            if (ActiveEffectCasterId != 0)
                EffectManager.Instance.SetEffectCaster(ActiveEffectCasterId, EffectCasterId, EffectCasterId);
            BackJumpStartTime = 0;
		}

		public void OnExitRoundManualSkill( )
		{
			ExitManualSkill();
		}

		/// <summary>
		/// On the final wave, each role fighter plays the floating-text effect before the script is
		/// notified.
		/// </summary>
		public void OnExitFightGo()
		{
            if (IsLastRound() == true)
            {
                // 飘字
                for (int i = 0; i < RoleFighter.Count; ++i)
                {
                    Fighter fighter = RoleFighter[i];
                    if (fighter != null)
                        EffectManager.Instance.PlayEffectAtPosition(110, fighter.Id, Vector3.zero);
                }
            }
			ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "OnExitFightGo");
		}

		// 战斗结算
		public void OnEnterFightOver()
		{
			// HP is recorded through script before any fighter state here is cleared.
			ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "RecordFightHP");

            // The fight log is submitted only from Windows editor or player builds in PVP, but it
            // is cleared on every platform right after.
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer )
            {
                if (IsPVP() == true)
                {
                    ScriptInstanceState.Instance.CallFunction("ScriptMain", "OnSubmitFightLog");
                }
            }
            lFightLog.Clear();


            // Builds a "SessionId:Hp" list of every hero entity for a single debug line that is
            // tagged with the current frame time.
            string info = "";
            foreach (CharacterBase hero in EntityManager.Instance.GetEntitiesByType(FighterType.eHero))
            {
                info += hero.SessionId + ":" + hero.Hp + " ";
            }
            XDebug.Log(Instance.m_nCurrFrameTime + " PVPRound Over: " + info);
            
			for (int i = 0; i < RoleFighter.Count; ++i )
			{
				if (RoleFighter[i] != null)
				{
					RoleFighter[i].ShowHeadName = false;
					HeadInfoDialog.singleton.Refresh(RoleFighter[i]);
				}
			}
            
            // Setting -1 here clears the fight timer for the result phase.
            fFightTime = -1;
            
            // Drops are processed here unless an auto-fight result check is running.
            if (m_bCheckAutoFightResult == false)
            {
                ProcessDrops();
            }
            
            // The score is computed only when every attack is finished and the role side is
            // attacking. PrepareNextRound uses the same condition.
            if (Instance.IsAllAttackFinished() && m_bRoleRound == true)
            {
                Instance.CalcFightScore();
            }
            
            for (int i = 0; i < EnemyFighter.Count; ++i)
            {
                Fighter f = EnemyFighter[i];
                if (f != null)
                    f.CheckSpecialRewardEffect();
            }
        }

		/// <summary>
		/// Moves both team centres by one scene repeat spacing. For example, a centre at x 5 with
		/// spacing 20 moves to x 25. RefreshPending makes the next RefreshFightUI rebuild the fight
		/// group without waiting for its throttle.
		/// </summary>
		public void AdjustCenterPositions()
		{
			RefreshPending = true;

			Vector3 pos;
			pos = m_RoleCenterPos;
			pos.x += SceneManager.Instance.repeatSpacing;
			m_RoleCenterPos = pos;

			pos = m_UnRoleCenterPos;
			pos.x += SceneManager.Instance.repeatSpacing;
			m_UnRoleCenterPos = pos;

			// If no speaker is found, speaker 0 is set instead. An active effect caster is reset
			// to 0/0 for the same reason.
			if (GetCurrentSpeaker() == null)
			{
				ChangeCurrentSpeaker(0);
			}

            if (ActiveEffectCasterId != 0)
				EffectManager.Instance.SetEffectCaster(ActiveEffectCasterId, 0, 0);

			ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "a1809");
		}

		/// <summary>
		/// Returns the indices 0 to 3 in a random order, with each index appearing exactly once. It
		/// draws from a shrinking list without replacement.
		/// </summary>
		public List<int> GetRandIn4Cnt()
		{
			List<int> retList = new List<int>();
			List<int> temp_list = new List<int>();
			temp_list.Add(0);
			temp_list.Add(1);
			temp_list.Add(2);
			temp_list.Add(3);
			// Unity's int Random.Range excludes the upper bound, so this picks from all four
			// entries (0..3); the next two draws likewise cover three and then two of the
			// remaining entries, and the last leftover is appended.
			int index = UnityEngine.Random.Range(0, 4);
			retList.Add(temp_list[index]);
			temp_list.RemoveAt(index);

			index = UnityEngine.Random.Range(0, 3);
			retList.Add(temp_list[index]);
			temp_list.RemoveAt(index);

			// Range(0, 2) picks either of the two remaining entries.
			index = UnityEngine.Random.Range(0, 2);
			retList.Add(temp_list[index]);
			temp_list.RemoveAt(index);

			retList.Add(temp_list[0]);

			return retList;
		}

		/// <summary>
		/// Makes the same script call as CallScriptRoundHook, but takes no step argument.
		/// </summary>
		public void InvokeScriptStep()
		{
			ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "a1819");
		}

		/// <summary>
		/// The script is told the step first, and then the animators of every enemy that has one
		/// are switched back on.
		/// </summary>
		public void EnableEnemyBehaviours( int nStep )
		{
			ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "a1860", typeof(int), nStep);	
			for( int i = 0; i < EnemyFighter.Count; i++ )
			{
				Fighter fighter = EnemyFighter[i];
                if (fighter != null && fighter.ModelAnimator != null)
					fighter.ModelAnimator.enabled = true;
			}
		}

		// 战斗场景回滚
		public void AdvanceRoundWhenMovesDone( int nStep )
		{
			// Counts as finished when every living role fighter has no move action or a finished
			// one. Dead fighters are ignored so they cannot hold up the transition.
			bool bOver = true;
			for( int i = 0; i < RoleFighter.Count; ++i )
			{
				Fighter f = RoleFighter[ i ];
				if( f != null && f.IsDead() == false )
				{
					MoveAction act = f.Actions[ ActionState.Move ] as MoveAction;
					if( act != null && act.Finished == false )
						bOver = false;
				}
			}

			if( bOver == true )
			{
				// The drop UI position is projected from the UI camera to screen coordinates and
				// then into the main camera's world, with z flattened to 0, so later drops can aim
				// at it.
				if (m_DropUIObj != null)
				{
					Vector3 PosTemp = m_DropUIObj.transform.position;
					
					Vector3 ScreenPos = Common.Singleton<UIManager>.singleton.UICamera.WorldToScreenPoint(PosTemp);
                    DropUIWorldPos = Camera.main.ScreenToWorldPoint(ScreenPos);
					DropUIWorldPos.z = 0;
				}

				// The real round counter goes up only once the move-in is complete. The warning is
				// stopped, the scene reset, the time scale restored and state 8 entered before the
				// fighters are oriented.
				m_uRealRoundNum += 1;

				DlgFight.singleton.StopPKWarning();

				ResetRoundScene();

				// 恢复时间
				Time.timeScale = GetBaseTimeScale( );

				SetFightState(8);

				// Enemies are set up again and face toward lower x, while role fighters get a
				// status pass with (true, false, false) and face toward higher x. Afterwards
				// speaker 0 is set and passive skills are run.
				for( int i = 0; i < EnemyFighter.Count; ++i )
				{
					Fighter f = EnemyFighter[ i ];
					if (f != null)
					{
						f.OnSetup();
						f.LookAt.Set(f.InitPos.x - 1f, f.InitPos.y, f.InitPos.z);
					}
				}

				// 我方位置准备进入
				for( int i = 0; i < RoleFighter.Count; ++i )
				{
					Fighter f = RoleFighter[ i ];
					if (f != null)
					{
						f.ProcessStatus(true, false, false);
						f.LookAt.Set(f.InitPos.x + 1f, f.InitPos.y, f.InitPos.z);
					}
				}
				ChangeCurrentSpeaker(0);
				ProcessPassiveSkill(false);
			}
			else
			{
				// While the role fighters are still moving, the background scrolls and the camera
				// shifts by smoothDeltaTime × FightMoveSpeed each step. For example, 0.02 s × 5
				// moves it 0.1 units toward lower x.
				SceneManager.Instance.MoveBackground();
                float fMoveDis = Time.smoothDeltaTime * FightMoveSpeed;
                float fCamPosX = Camera.main.transform.localPosition.x;
                CameraManager.Instance.SetShiftX(fCamPosX - fMoveDis);
			}
		}

		// 处理一场战斗结束
		public void CheckFightOverResult( int nStep)
		{
            // Finishing needs three things: the configured wait time has passed since the state
            // started, a battle seed is set, and this is not a replay. Otherwise the method does
            // nothing, and the next step tries again.
            if (Time.time >= (CameraShaker.StateStartTime + GameConfig.Instance.GetFloat("FightOverWaitTime")) && m_uCurrentBattleSeed != 0 && m_bReplay == false)
			{
                // When special combos happened, the method returns early until each enemy's
                // special effect time has passed. Enemies with a zero time are not waited on.
                if (m_RoleTeam.m_uSpecialComboNum > 0 || m_RoleTeam.m_uSpecialComboDamage != 0)
                {
                    for (int i = 0; i < EnemyFighter.Count; ++i)
                    {
                        Fighter f = EnemyFighter[i];
                        if (f != null)
                        {
                            if (f.fSpecialEffectTime != 0)
                            {
                                if (Time.time < f.fSpecialEffectTime)
                                    return;
                            }
                        }
                    }
                }

                // The score display is hidden and the state set to 0 before the script receives
                // the battle seed.
                DlgFight.singleton.ShowFightScore("", 0, false);
                SetFightState(0);
                ScriptInstanceState.Instance.CallFunction2("ScriptMain", "a4801", m_uCurrentBattleSeed, 3);
            }
		}

		/// <summary>
		/// Clears per-round leftovers between attacks. It scores if all attacks are done, removes
		/// effect colliders and back-jump positions, handles drops and ends any defend animation.
		/// </summary>
		public void PrepareNextRound()
		{
			if (Instance.IsAllAttackFinished() && m_bRoleRound == true)
			{
				Instance.CalcFightScore();
			}
			EffectManager.Instance.DestoryEffectCollider();
			RoleBackJumpPositions.Clear();
			EnemyBackJumpPositions.Clear();
			ProcessDrops();
			// Role fighters that leave the defend animation always get their initial block rate
			// back. Enemies get it back only when their current rate is above zero.
			for (int i = 0; i < RoleFighter.Count; ++i)
			{
				Fighter f = RoleFighter[i];
				if (f != null && f.IsDead() == false && f.IsPlay(CAnimName.defend))
				{
					f.Play(CAnimName.idle, 0f, false);
					f.m_fBlockRate = f.m_fInitBlockRate;
				}
			}
			for (int i = 0; i < EnemyFighter.Count; ++i)
			{
				Fighter f = EnemyFighter[i];
				if (f != null)
				{
					if (f.IsDead() == false && f.IsPlay(CAnimName.defend))
					{
						f.Play(CAnimName.idle, 0f, false);
						if (f.m_fBlockRate > 0)
							f.m_fBlockRate = f.m_fInitBlockRate;
					}
				}
			}
			// Round hit and damage counters are reset only when attacks were made. Hits are reset
			// only while some attacker still has attacks left.
			if (m_bRoleRound == true || IsPVP() == true)
			{
				if (GetTotalAttackNum() > 0)
				{
					CurrTeam.m_uRoundAttackHit = 0;
					CurrTeam.m_uRoundDamage = 0;
				}
				if (IsCanPlayManualSkill() == false)
				{
					CurrTeam.ResetHit();
				}
				AttackTimer = 0;
			}
		}

		/// <summary>
		/// Returns false as long as any living attacker that is neither XP-disabled nor stunned
		/// still has m_nAttackNum below SkillCount. It returns true when the list is empty or no
		/// such attacker remains.
		/// </summary>
		public bool IsCanPlayManualSkill()
		{
			for (int i = 0; i < AttackFighter.Count; ++i)
			{
				Fighter f = AttackFighter[i];
				if (f != null && f.IsDead() == false && f.m_bDisableXP == false && f.m_bStun == false && f.m_nAttackNum < f.SkillCount)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Called every step until both teams are settled. Each team counts as settled when all its
		/// members match the mask or all are dead.
		/// </summary>
		public void CheckFightEndState(int nStep)
		{
			bool bAllIn = m_RoleTeam.CheckAllIn(4097u) || m_RoleTeam.CheckAllDead();
			bAllIn &= m_EnemyTeam.CheckAllIn(4097u) || m_EnemyTeam.CheckAllDead();
			// Once a state has run for more than 10 seconds, the member state bits of both teams
			// are logged in binary to help find a member that never settles.
			if (Time.time > CameraShaker.StateStartTime + 10f)
			{
				XDebug.Log("RoleTeam:State:" + Convert.ToString((long)m_RoleTeam.m_MemberState, 2));
				XDebug.Log("EnemyTeam:State:" + Convert.ToString((long)m_EnemyTeam.m_MemberState, 2));
			}
			// If the shaker is already in state 14, that state is kept. Otherwise an enemy turn
			// goes to 12 outside PVP and to 9 in PVP. A role turn goes to 12 only when the round
			// is ready to end and this is not a replay.
			if (bAllIn == true)
			{
				DlgFight.singleton.ShowFightScore("", 0, false);
				if (CameraShaker.GetState() == 14)
				{
					SetFightState(14);
				}
				else if (m_bRoleRound == false)
				{
					if (IsPVP() == false)
						SetFightState(12);
					else
						SetFightState(9);
				}
				else
				{
					if (IsRoundReadyToEnd() == true && IsReplay() == false)
						SetFightState(12);
					else
						SetFightState(9);
				}
			}
		}

		/// <summary>
		/// Freezes every living fighter and shows the break masks. The foreground is moved to the
		/// Objs layer and a real-time pause is set, while breakEndFrameTime is set 0.5 s ahead for
		/// UpdateBreakMode.
		/// </summary>
		public void PauseForBreak()
		{
			for (int i = 0; i < RoleFighter.Count; ++i)
			{
				Fighter f = RoleFighter[i];
				if (f != null && f.IsDead() == false)
					f.SetAnimSpeed(0);
			}
			for (int i = 0; i < EnemyFighter.Count; ++i)
			{
				Fighter f = EnemyFighter[i];
				if (f != null && f.IsDead() == false)
					f.SetAnimSpeed(0);
			}
			breakEndFrameTime = Instance.m_fCurrFrameTime + 0.5f;
			RequestSkillCountUpdate();
			m_nXPBackMaskID = EffectManager.Instance.PlayEffectAtPosition(GameConfig.Instance.GetInt("BreakModeUIEffect"), 0, Vector3.zero);
			nMaskEffectID = EffectManager.Instance.PlayEffectAtPosition(GameConfig.Instance.GetInt("BreakMaskEffect"), 0, Vector3.zero);
			if (m_ForegroundObj != null)
				CharacterBase.SetLayerRecursive(m_ForegroundObj.transform, LayerMask.NameToLayer("Objs"));
			// Pausing uses Time.realtimeSinceStartup, so the pause lasts BreakPauseTime seconds of
			// real time whatever the time scale is.
			SetBreakPause(GameConfig.Instance.GetFloat("BreakPauseTime"));
		}

		/// <summary>
		/// When the 0.5 s lead-in set by PauseForBreak has passed, this moves to state 7 and
		/// removes the break UI mask. The mask stored in nMaskEffectID stays until
		/// OnExitFightBreak.
		/// </summary>
		public void UpdateBreakMode(int nStep)
		{
			if (Instance.m_fCurrFrameTime >= breakEndFrameTime)
			{
				RequestSkillCountUpdate();
				SetFightState(7);
				EffectManager.Instance.DestroyEffect(m_nXPBackMaskID);
			}
		}

		/// <summary>
		/// Attackers play at BreakModeSpeed and defenders at normal speed. breakEndFrameTime is
		/// replaced with the full BreakModeTime window, which UpdateFightState then watches.
		/// </summary>
		public void StartBreakMode()
		{
			foreach (Fighter f in AttackFighter)
			{
				if (f != null && f.IsDead() == false)
				{
					f.SetAnimSpeed(GameConfig.Instance.GetFloat("BreakModeSpeed"));
					// Break attacks go on through the skill list from the attacks already made
					// (skill count minus attacks left).
					f.BreakSkillIndex = f.SkillCount - f.m_nAttackNum;
				}
			}
			foreach (Fighter f in DefendFighter)
			{
				if (f != null && f.IsDead() == false)
					f.SetAnimSpeed(1);
			}
			IsManualSkillPending = true;
			breakEndFrameTime = Instance.m_fCurrFrameTime + GameConfig.Instance.GetFloat("BreakModeTime");
			RequestSkillCountUpdate();
			SetSceneLight(false, 0);
		}

		/// <summary>
		/// Reverses StartBreakMode and PauseForBreak. It restores the scene light, attacker
		/// animation speed, the second mask and the Player0 foreground layer.
		/// </summary>
		public void OnExitFightBreak()
		{
			SetSceneLight(true, 0);
			EffectManager.Instance.PlayEffectAtPosition(GameConfig.Instance.GetInt("XPSkillAlphaEffect"), 0, Vector3.zero);
			foreach (Fighter f in AttackFighter)
			{
				if (f != null && f.IsDead() == false)
					f.SetAnimSpeed(1);
			}
			EffectManager.Instance.DestroyEffect(nMaskEffectID);
			if (m_ForegroundObj != null)
				CharacterBase.SetLayerRecursive(m_ForegroundObj.transform, LayerMask.NameToLayer("Player0"));
		}

		/// <summary>
		/// Runs on every step of the break phase. It ends the phase when breakEndFrameTime is
		/// reached or the side being attacked is wiped out.
		/// </summary>
		public void UpdateFightState(int nStep)
		{
            DlgFight.singleton.UpdateBreakCountDown();

            // In auto-PVP during the enemy turn, each living enemy attacks once every
            // MonsterAttackInterval seconds of fight frame time.
            if (IsAutoPVP() == true && m_bRoleRound == false)
            {
                if (m_fCurrFrameTime >= EnemyAttackTimer)
                {
                    EnemyAttackTimer = m_fCurrFrameTime + GameConfig.Instance.GetFloat("MonsterAttackInterval");
                    for (int i = 0; i < EnemyFighter.Count; ++i)
                    {
                        Fighter f = EnemyFighter[i];
                        if (f != null && f.IsDead() == false)
                        {
                            OnRoleAttack(f, f.Index);
                        }   
                    }
                }
            }

            bool bAllDead = m_bRoleRound ? m_EnemyTeam.CheckAllDead() : m_RoleTeam.CheckAllDead();
            if (Instance.m_fCurrFrameTime >= breakEndFrameTime || bAllDead)
            {
                SetFightState(9);
                RequestSkillCountUpdate();
            }
		}

		public void SetBreakPause(float fDuration)
		{
			StopTimeEndTime = Time.realtimeSinceStartup + fDuration;
		}

		/// <summary>
		/// Dead role fighters are not skipped; only null entries are. It returns null when the list
		/// has no fighters.
		/// </summary>
		public Fighter GetRandomRoleFighter()
		{
			List<Fighter> list = new List<Fighter>();
			for (int i = 0; i < RoleFighter.Count; ++i)
			{
				Fighter f = RoleFighter[i];
				if (f != null)
					list.Add(f);
			}
			if (list.Count > 0)
			{
				int nRand = m_fightRandom.Next() % list.Count;
				return list[nRand];
			}
			return null;
		}

		/// <summary>
		/// Does the same as GetRandomRoleFighter but returns the ID, with 0 when there are no
		/// fighters.
		/// </summary>
		public uint GetRandomRoleFighterId()
		{
			List<uint> list = new List<uint>();
			for (int i = 0; i < RoleFighter.Count; ++i)
			{
				Fighter f = RoleFighter[i];
				if (f != null)
					list.Add(f.Id);
			}
			if (list.Count > 0)
			{
				int nRand = m_fightRandom.Next() % list.Count;
				return list[nRand];
			}
			return 0;
		}

		/// <summary>
		/// Returns the living role fighter with the lowest Hp/MaxHP ratio below 1. For example,
		/// with 50/100 and 30/60, both ratios are 0.5 and the strict comparison keeps the first. If
		/// every living fighter is at full ratio, one is picked at random, and null is returned if
		/// none are alive.
		/// </summary>
		public Fighter GetLowestHpRoleFighter()
		{
			List<Fighter> list = new List<Fighter>();
			float fMinRate = 1f;
			Fighter target = null;
			for (int i = 0; i < RoleFighter.Count; ++i)
			{
				Fighter f = RoleFighter[i];
				if (f != null && f.IsDead() == false)
				{
					list.Add(f);
					float fRate = (float)f.Hp * 1f / (float)f.MaxHP;
					if (fRate < fMinRate)
					{
						fMinRate = fRate;
						target = f;
					}
				}
			}
			if (target != null)
				return target;
			if (list.Count > 0)
			{
				int nRand = m_fightRandom.Next() % list.Count;
				return list[nRand];
			}
			return null;
		}

		/// <summary>
		/// Uses the same rule as GetLowestHpRoleFighter but on CurrTeam's fighter list, and returns
		/// an index. The random fallback uses random(10002) rather than m_fightRandom, and -1 means
		/// no living fighter.
		/// </summary>
		public int GetRandHPRoleIndex()
		{
			List<int> list = new List<int>();
			float fMinRate = 1f;
			int nIndex = -1;
			foreach (Fighter f in CurrTeam.m_FighterList)
			{
				if (f != null && f.IsDead() == false)
				{
					list.Add((int)f.Index);
					float fRate = (float)f.Hp * 1f / (float)f.MaxHP;
					if (fRate < fMinRate)
					{
						fMinRate = fRate;
						nIndex = (int)f.Index;
					}
				}
			}
			if (nIndex != -1)
				return nIndex;
			if (list.Count > 0)
			{
				int nRand = (int)random(10002) % list.Count;
				return list[nRand];
			}
			return -1;
		}

		/// <summary>
		/// Returns a random role fighter's position, or Vector3.zero when there are none. Dead
		/// fighters are included.
		/// </summary>
		public Vector3 GetRandomRolePos()
		{
			List<Vector3> list = new List<Vector3>();
			for (int i = 0; i < RoleFighter.Count; ++i)
			{
				Fighter f = RoleFighter[i];
				if (f != null)
					list.Add(f.Pos);
			}
			if (list.Count > 0)
			{
				int nRand = m_fightRandom.Next() % list.Count;
				return list[nRand];
			}
			return Vector3.zero;
		}

		/// <summary>
		/// The team is checked for all dead before anything else. If the monster's position comes
		/// back as Vector3.zero, the method returns before the script call and the all-dead
		/// handling.
		/// </summary>
		public void OnFighterDead(uint key, uint id)
		{
			bool bMonsterDead = m_EnemyTeam.CheckAllDead();
            
            Vector3 deadPos = GetMonsterPos(key);
            if (deadPos == Vector3.zero)
                return;

            ScriptInstanceState.Instance.CallFunction("DlgFight_Script", "CheckDieMonster", typeof(uint), id);

            // The all-dead notice is shown only on the final wave or in PVP, so clearing an
            // earlier wave does not trigger it.
            if (bMonsterDead == true && (RecordSkillId + 1 >= MaxRoundCount || IsPVP() == true))
			{
				DlgFight.singleton.OnMonsterAllDead();
			}
		}

		/// <summary>
		/// The chapter found by the battle seed can override the wave limit through DataVar_Int[0],
		/// where -1 means no override. For example, an override of 3 with RecordSkillId 2 gives 2 +
		/// 1 == 3, which is true.
		/// </summary>
		public bool IsLastRound()
		{
			DataChapter retInfo = DataChapterManager.GetInstance().FindById(Instance.m_uCurrentBattleSeed);
			if (retInfo != null)
			{
				int iFightMaxQueue = retInfo.DataVar_Int[0];
				if (iFightMaxQueue != -1)
				{
					XDebug.Log(iFightMaxQueue + " " + RecordSkillId);
					return ( RecordSkillId + 1 ) == iFightMaxQueue;
				}
			}
			return ( RecordSkillId + 1 ) == MaxRoundCount;
		}

        // 返回0表示没有怪物了
		public uint GetRandomEnemyId()
		{
			// Collects the IDs of living enemies and returns one chosen by m_fightRandom, or 0
			// when there are none.
			List<uint> key = new List<uint>();

			for (int i = 0; i < EnemyFighter.Count; ++i)
			{
				Fighter f = EnemyFighter[i];
				if (f != null && f.IsDead() == false)
				{
					key.Add(f.Id);
				}
			}
            if (key.Count <= 0)
                return 0;
			int nRand = m_fightRandom.Next() % key.Count;
			return key[nRand];
		}

		/// <summary>
		/// Each __UpdateUI_ helper returns true when it used up this frame's refresh. Its flag is
		/// cleared only when the dialog work actually ran.
		/// </summary>
		bool __UpdateUI_MyHP()
		{
			if (bNeedUpdateUI_MyHP == true)
			{
				if (IsFighting())
				{
					DlgFight.singleton.RefreshFighterHp();
					bNeedUpdateUI_MyHP = false;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true even when UpdateFightHud reports failure. In that case IsHpChanged stays
		/// set, and the HUD update is tried again on a later frame.
		/// </summary>
		bool __UpdateUI_HP()
		{
			if (IsHpChanged == true)
			{
				if (IsFighting())
				{
					if (DlgFight.singleton.UpdateFightHud())
						IsHpChanged = false;
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// The flag is cleared even when no fight is running, so a skill-count request made outside
		/// a fight is dropped instead of delayed.
		/// </summary>
		bool __UpdateUI_SkillCount()
		{
			if (bNeedUpdateSkillCnt == true)
			{
			    if (IsFighting() )
			    {
			        DlgFight.singleton.RefreshAttackSprites(false);
				}
				bNeedUpdateSkillCnt = false;
				return true;
			}
			return false;
		}

		bool __UpdateUI_Hit()
		{
			if (m_bPvpEnded == true)
			{
				if (IsFighting())
				{
					if (DlgFight.singleton.ResetHitInfo())
						m_bPvpEnded = false;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Runs whether or not a fight is running, and its result does not stop the other updates
		/// in RefreshFightUI.
		/// </summary>
		bool __UpdateUI_SelectPlayer()
		{
			if (m_bPvpStarted == true)
			{
				DlgFight.singleton.RefreshHP();
				m_bPvpStarted = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Runs at most once per frame. After the player refresh, the first pending update from
		/// skill count, HP, own HP and hits ends the call. Otherwise the fight group is rebuilt, at
		/// most once every m_fDamageRateScale seconds unless RefreshPending forces it.
		/// </summary>
		public void RefreshFightUI()
		{
			if (mRefreashUIFrame != Time.frameCount)
			{
				mRefreashUIFrame = Time.frameCount;

                 __UpdateUI_SelectPlayer();
				if (__UpdateUI_SkillCount())
				{
					return;
				}
				if (__UpdateUI_HP())
				{
					return;
				}
				if (__UpdateUI_MyHP())
				{
					return;
				}
				if (__UpdateUI_Hit())
					return;

				// ShakeDuration holds the time of the last group refresh. For example, with
				// m_fDamageRateScale 0.2 and the last refresh at 5.0, calls before 5.2 return
				// early unless RefreshPending is set.
				if (RefreshPending == false)
				{
					if (Time.time - ShakeDuration < m_fDamageRateScale)
					{
						return;
					}
				}

				ShakeDuration = Time.time;
				RefreshPending = false;
				DlgFight.singleton.RefreshFightGroup();
			}
		}

		public void RefreshFightDialog()
		{
			DlgFight.singleton.RefreshFighterList();
		}

		/// <summary>
		/// Tears down a fight. Replay and cross-arena flags are cleared, the player object is shown
		/// again, state 0 is set, and both fighter lists are removed from the fighter manager and
		/// cleared before the script and manual-skill effects are cleaned up.
		/// </summary>
		public void End()
		{
            EffectManager.Instance.DestoryEffectCollider();
            m_bReplay = false;
            m_bCrossArena = false;
            if (PlayerMover.Instance.Object != null) PlayerMover.Instance.Object.SetActive(true);
            SetFightState(0);
			m_TempMonsters.Clear();
			for (int i = 0; i < RoleFighter.Count; ++i)
			{
				Fighter f = RoleFighter[i];
				if (f != null)
				{
					fighterManager.RemoveEntity(f.Id);
				}
			}
			RoleFighter.Clear();
			for (int i = 0; i < EnemyFighter.Count; ++i)
			{
				Fighter f = EnemyFighter[i];
				if (f != null)
				{
					fighterManager.RemoveEntity(f.Id);
				}
			}
			EnemyFighter.Clear();
			// The script call is guarded because ScriptInstanceState.Instance may be null during
			// teardown.
			if( ScriptInstanceState.Instance != null )
				ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "a1803");
			for (int i = 0; i < lManualSkillRangeEffect.Count; ++i)
			{
				EffectManager.Instance.DestroyEffect(lManualSkillRangeEffect[i]);
			}
			lManualSkillRangeEffect.Clear();
			for (int i = 0; i < lManualSkillSelectEffect.Count; ++i)
			{
				EffectManager.Instance.DestroyEffect(lManualSkillSelectEffect[i]);
			}
            lManualSkillSelectEffect.Clear();
            bStopFight = false;
		}


        /// <summary>
        /// A lighter version of End: it restores the player object, resets the state and clears
        /// temporary monsters, but keeps the fighters and effects.
        /// </summary>
        public void EndPVP()
        {
            if (PlayerMover.Instance.Object != null) PlayerMover.Instance.Object.SetActive(true);
            SetFightState(0);
			m_TempMonsters.Clear();
        }

		/// <summary>
		/// The slot index is not range-checked, so it must be valid for EnemyPositionsAlt.
		/// SetSpawnPosition has the same rule for RolePositions.
		/// </summary>
		public void SetRoundPosition(int pos, Vector3 vPos)
		{
			EnemyPositionsAlt[pos] = vPos;
		}

		public void SetSpawnPosition(int pos, Vector3 vPos)
		{
			RolePositions[pos] = vPos;
		}

		/// <summary>
		/// Each centre is the midpoint of the first and last slot of its team. Role slots are 0 and
		/// 3 and the other team uses 4 and 7, so RolePositions needs at least eight entries. For
		/// example, x values of 2 and 8 give a centre at x 5.
		/// </summary>
		public void CalcCenterPos()
		{
			m_RoleCenterPos.Set((RolePositions[0].x + RolePositions[3].x) / 2, 0, RolePositions[0].z);
			m_UnRoleCenterPos.Set((RolePositions[4].x + RolePositions[7].x) / 2, 0, RolePositions[4].z);
		}
    }
}

/*
 * Runs the start of a fight round in steps chosen by the caller, and keeps the helpers that place
 * back-jumps and aim skills. Step 0 plays a guard-tower feature effect when the defending team has
 * a positive guard damage rate, then waits a configured time before calling CameraShaker.NextStep;
 * with no guard rate it calls NextStep twice at once. Step 1 plays the guard effect and, at a
 * separate hit time, damages every living attacker once. Step 2 resets per-round timers and
 * counters and applies round-start statuses for the side whose turn it is. It also clears the
 * back-jump lists that ReserveBackJumpPosition fills during the round.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
	public partial class FightManager
	{
		/// <summary>
		/// Called repeatedly with the same step until something moves the step on, so steps 0 and 1
		/// use zero in their timer fields to mean "not started yet" and later calls only compare
		/// Time.time with the stored deadline.
		/// </summary>
		public void OnProcessRoundStart(int step)
		{
			switch (step)
			{
			case 0:
				if (DefendTeam.m_fGuardDamageRate > 0)
				{
					// The texture slots are filled once, when the effect starts; later calls only
					// wait for fGuardFeatureTime.
					if (fGuardFeatureTime == 0)
					{
						string strPath = GameConfig.Instance.GetString("GuardTowerFeatureTexturePath");
						int nElement = GameConfig.Instance.GetInt("GuardTowerFeatureElement");

						// The element value picks which per-element config keys supply the
						// portrait, line and background textures for the effect.
						int gameEffectID = EffectManager.Instance.PlayEffectAtPosition(GameConfig.Instance.GetInt("ManualSkillFeatureEffect"),
																		0,
																		Vector3.zero);

						EffectManager.Instance.SetEffectTexture(gameEffectID, "bisha_full_a", strPath, Vector4.zero);
						EffectManager.Instance.SetEffectTexture(gameEffectID, "bisha_full_b", strPath, Vector4.zero);
						EffectManager.Instance.SetEffectTexture(gameEffectID, "bisha_full_c", strPath, Vector4.zero);
						EffectManager.Instance.SetEffectTexture(gameEffectID, "bisha_full_d", strPath, Vector4.zero);
						EffectManager.Instance.SetEffectTexture(gameEffectID, "bisha_full_e", strPath, Vector4.zero);
						EffectManager.Instance.SetEffectTexture(gameEffectID, "bisha_full_f", strPath, Vector4.zero);

						EffectManager.Instance.SetEffectTexture(gameEffectID, "bisha_mianpian_touxiang01", GameConfig.Instance.GetString("ManualEffectElement" + nElement), Vector4.zero); 
						EffectManager.Instance.SetEffectTexture(gameEffectID, "bisha_mianpian1_shexian", GameConfig.Instance.GetString("ManualEffectLine0_" + nElement), Vector4.zero); 
						EffectManager.Instance.SetEffectTexture(gameEffectID, "bisha_mianpian2_shexian", GameConfig.Instance.GetString("ManualEffectLine1_" + nElement), Vector4.zero); 
						EffectManager.Instance.SetEffectTexture(gameEffectID, "bisha_mianpian", GameConfig.Instance.GetString("ManualEffectBack" + nElement), Vector4.zero); 

						fGuardFeatureTime = Time.time + GameConfig.Instance.GetFloat("GuardTowerFeatureTime");
					}
					else
					{
						if (Time.time >= fGuardFeatureTime)
						{
							CameraShaker.NextStep(0);
						}
					}
				}
				else
				{
					// With no guard damage, NextStep is called twice in the same call rather than
					// once after a wait.
					CameraShaker.NextStep(0);
					CameraShaker.NextStep(0);
				}

				break;

			case 1:
				if (DefendTeam.m_fGuardDamageRate > 0)
				{
					// Both deadlines are measured from the same moment, so the hit can land
					// before, at or after the effect time independently of when NextStep is
					// called.
					if (fGuardEffectTime == 0)
					{
						// One guard effect is played per living defender, aimed at the centre of
						// the side that is not acting this round.
						for (int i = 0; i < DefendFighter.Count; ++i)
						{
							Fighter fighterEnemy = DefendFighter[i];
							if (fighterEnemy == null || fighterEnemy.IsDead())
							{
								continue;
							}
							
							EffectManager.Instance.PlayEffectAtPosition(GameConfig.Instance.GetInt("GuardTowerEffect"),
																	fighterEnemy.Id,
																	m_bRoleRound ? m_UnRoleCenterPos : m_RoleCenterPos);
						}

						fGuardEffectTime = Time.time + GameConfig.Instance.GetInt("GuardTowerEffectTime");
						fGuardDamageTime = Time.time + GameConfig.Instance.GetInt("GuardTowerHitTime");
					}
					else
					{
						if (Time.time >= fGuardEffectTime)
						{
							CameraShaker.NextStep(0);
						}
					}

					// fGuardDamageTime is set back to 0 after the loop, so the guard damage is
					// dealt only once per guard sequence.
					if (fGuardDamageTime != 0 && Time.time >= fGuardDamageTime)
					{
						// Stays true only if every living attacker is brought to zero HP; with no
						// living attackers it also stays true and the fight ends.
						bool bKilled = true;

						for (int i = 0; i < AttackFighter.Count; ++i)
						{
							Fighter fighterEnemy = AttackFighter[i];
							if (fighterEnemy == null || fighterEnemy.IsDead())
							{
								continue;
							}

							// Damage is a fraction of max HP, truncated to a whole number: MaxHP
							// 1000 at rate 0.25 gives 250; a fighter with Hp 200 drops to 0, one
							// with Hp 400 keeps 150 and clears bKilled.
							uint nDamage = (uint)(fighterEnemy.MaxHP * DefendTeam.m_fGuardDamageRate);

							// Comparing first, instead of subtracting and checking, keeps Hp from
							// going below zero.
							if (nDamage >= fighterEnemy.Hp)
							{
								fighterEnemy.Hp = 0;
							}
							else
							{
								fighterEnemy.Hp -= nDamage;
								bKilled = false;
							}

							fighterEnemy.ShowDamageText( nDamage,   2 , 0xF0, false, false, false, false);

							if ( fighterEnemy.IsDead() )
							{
								// The revive roll is made only for fighters killed by this hit;
								// the revive HP is the ReliveHP fraction of max HP.
								if (fighterEnemy.ReliveOdds > 0 && Instance.CheckOdds(20001, fighterEnemy.ReliveOdds))
								{
									fighterEnemy.m_bCanRelive = true;
									fighterEnemy.m_nReliveHP = (uint)(fighterEnemy.MaxHP * fighterEnemy.ReliveHP);
								}
								
								// A fighter already in any death state keeps it, so its death
								// sequence is not restarted.
								if (fighterEnemy.State != FightFlags.eFight_DeadBegin &&
									fighterEnemy.State != FightFlags.eFight_DeadAnim &&
									fighterEnemy.State != FightFlags.eFight_DeadFade &&
									fighterEnemy.State != FightFlags.eFight_DeadOver)
								{
									fighterEnemy.State = FightFlags.eFight_DeadBegin;
									Instance.RequestRefresh();
								}
							}
						}

						fGuardDamageTime = 0;

						if ( bKilled )
						{
							SetFightState( 3 );
						}
					}
				}
				
				break;

			case 2:
				// Step 2 starts every round: shared hit timers and each fighter's jump, attack and
				// target memory are cleared on both sides.
				m_nCurrFrameTime = 0;
				m_fLastHitTime = 0.0f;

				bAutoManualSkill = false;
				
				for (int i = 0; i < RoleFighter.Count; ++i)
				{
					Fighter fighter = RoleFighter[i];
					if (fighter != null)
					{
						fighter.LastJumpTime = 0.0f;
						fighter.AttackStartTime = 0.0f;
						fighter.LastHitTime = 0.0f;

						fighter.LastTarget = null;
					}
				}

				foreach (Fighter fighter in EnemyFighter)
				{
					if (fighter != null)
					{
						fighter.LastJumpTime = 0.0f;
						fighter.AttackStartTime = 0.0f;
						fighter.LastHitTime = 0.0f;

						fighter.LastTarget = null;
					}
				}
		
				ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "RecordFightHP");

				{//允许战斗中的玩家计数与剧情配置计数协调
					// RoundNum is taken before the increment, so two turns make one displayed
					// round: real counts 0 and 1 give round 0, counts 2 and 3 give round 1.
					RoundNum = (m_uRealRoundNum / 2);
				}
				
				m_uRealRoundNum++;
				
				//新手关只显示10回合
				if(nBattleID == 1 && RoundNum > 10 && !IsRoundLimitDisabled)
				{
					// The limit is first hit when m_uRealRoundNum was 22 before the increment,
					// giving RoundNum 11.
					SetFightState(3);
				}
				else
				{
					// Frame and time recording counters restart from zero so each round's
					// recording begins fresh.
					fStartRecordTime = 0.0f;
					fRecordRoundStartTime = 0.0f;
					nRecordRoundStartFrame = 0;
					nStartRecordFrame = 0;
					nReplayRecordFrame = 0;
					
					// Clearing both lists lets ReserveBackJumpPosition hand out spacing for the
					// new round without old positions.
					RoleBackJumpPositions.Clear();
					EnemyBackJumpPositions.Clear();
					
					lFightAction.Clear();
					lFightActionRecord.Clear();

					m_nSyncFightActionFrame = 0;

					bUnRoleManualSkillOver = false;
					
					// The acting side gets its round-start statuses, status ticks and attack
					// count; the other side only gets its status tick and has its collider turned
					// on.
					if ( m_bRoleRound )
					{
						nStartFightRecordFrame = 0;

						RoundStartRealTime = Time.realtimeSinceStartup;
						
						//开始回合前就执行的BUFF
						for (int i = 0; i < RoleFighter.Count; ++i)
						{
							Fighter fighterFrom = RoleFighter[i];
							if (fighterFrom != null)
							{					
								// Each key is a status id and each value its chance; the same key
								// is looked up in the matching target and level collections, so
								// those must hold an entry for every key here.
								foreach (KeyValuePair<uint, float> kvp in fighterFrom.PassiveRoundStartAddStatus)
								{
									List<Fighter> fighterList = GetAddStatusFighter(fighterFrom.PassiveRoundStartAddStatusTarget[kvp.Key],
																			  fighterFrom);
									for (var j = 0; j < fighterList.Count; j++)
									{
										if (fighterList[j] == null || fighterList[j].IsDead())
										{
											continue;
										}
			
										// The chance is rolled separately for each living target,
										// so one status can land on some targets and miss others.
										if (Instance.CheckOdds(200065, kvp.Value))
										{
											fighterList[j].AddStatus(kvp.Key, fighterFrom.PassiveRoundStartAddStatusLevel[kvp.Key], fighterList[j]);						
										}
									}
								}

								foreach (KeyValuePair<uint, float> kvp in fighterFrom.StatusRoundStartAddStatus)
								{
									List<Fighter> fighterList = GetAddStatusFighter(fighterFrom.StatusRoundStartAddStatusTarget[kvp.Key],
																			  fighterFrom);
									for (var j = 0; j < fighterList.Count; j++)
									{
										if (fighterList[j] == null || fighterList[j].IsDead())
										{
											continue;
										}

										{
											if (Instance.CheckOdds(200066, kvp.Value))
											{
												fighterList[j].AddStatus(kvp.Key, fighterFrom.StatusRoundStartAddStatusLevel[kvp.Key], fighterList[j]);						
											}
										}
									}
								}

								// Acting fighters pass true as the second argument here; the
								// opposing side passes false further down.
								fighterFrom.ProcessStatus(true, true, false);
								fighterFrom.ProcessPassiveStatus(true, true, false);
								// A stunned fighter gets no attacks this round; otherwise it gets
								// one per skill.
								fighterFrom.m_nAttackNum = fighterFrom.m_bStun ? 0 : fighterFrom.SkillCount;
								fighterFrom.TempColliderObject.SetActive(false);

								// The attack object is created once per fighter, on the Collider
								// layer, and reused on later rounds.
								if (fighterFrom.ShadowObject == null)
								{
									GameObject gameObject = new GameObject(fighterFrom.Id + "_AtkObj");
									gameObject.layer = LayerMask.NameToLayer("Collider");
									fighterFrom.ShadowObject = gameObject;
						
									XDebug.Log("RoundStart " + gameObject.name);
								}
							}
						}

						for (var i = 0; i < EnemyFighter.Count; i++)
						{
							Fighter fighterTo = EnemyFighter[i];
							if (fighterTo != null && !fighterTo.IsDead())
							{
								// nLiveRound counts only role rounds an enemy has survived, since
								// it is incremented only in this branch.
								++fighterTo.nLiveRound;
								
								fighterTo.ProcessStatus(true, false, false);
								fighterTo.ProcessPassiveStatus(true, false, false);

								if (fighterTo.TempColliderObject != null)
								{
									fighterTo.TempColliderObject.SetActive(true);
								}
								else
								{
									Debug.Log("CollObject Is NULL " + fighterTo.Id);
								}
							}
						}

						// The attack counters and round start times for both sides are reset
						// before the fight state changes.
						CurrTeam.RoundReset();

						AttackTimer = 0;

						//角色回合增加攻击技能
						nStartAttackFrame = 0;
						LastHitTime = 0.0f;

						CanAttack = false;

						//敌军回合重置
						nEnemyStartAttackFrame = 0;

						RoleRoundStartTime = Time.time;
						EnemyRoundStartTime = Time.time;

						IsManualSkillPending = false;

						Game.UI.DlgBase<Game.UI.DlgFight, DlgFightBehaviour>.singleton.RoundAdd();

						AttackTimer = 0;

						m_fAutoFightTime = 0.0f;

						// The fight state is set before the skill count update and refresh are
						// requested.
						SetFightState( 9 );
						RequestSkillCountUpdate();
					
						IsHpChanged = true;

						RequestRefresh();
					}
					else
					{
						// Counts enemy turns separately from the role rounds that RoundNum tracks.
						m_uEnemyRoundNum++;

						for (int i = 0; i < EnemyFighter.Count; ++i)
						{
							Fighter fighterFrom = EnemyFighter[i];
							if (fighterFrom != null)
							{						
								foreach (KeyValuePair<uint, float> kvp in fighterFrom.PassiveRoundStartAddStatus)
								{
									List<Fighter> fighterList = GetAddStatusFighter(fighterFrom.PassiveRoundStartAddStatusTarget[kvp.Key],
																			  fighterFrom);
									for (var j = 0; j < fighterList.Count; j++)
									{
										if (fighterList[j] == null || fighterList[j].IsDead())
										{
											continue;
										}
			
										if (Instance.CheckOdds(200065, kvp.Value))
										{
											fighterList[j].AddStatus(kvp.Key, fighterFrom.PassiveRoundStartAddStatusLevel[kvp.Key], fighterList[j]);						
										}
									}
								}

								foreach (KeyValuePair<uint, float> kvp in fighterFrom.StatusRoundStartAddStatus)
								{
									List<Fighter> fighterList = GetAddStatusFighter(fighterFrom.StatusRoundStartAddStatusTarget[kvp.Key],
																			  fighterFrom);
									for (var j = 0; j < fighterList.Count; j++)
									{
										if (fighterList[j] == null || fighterList[j].IsDead())
										{
											continue;
										}

										{
											if (Instance.CheckOdds(200066, kvp.Value))
											{
												fighterList[j].AddStatus(kvp.Key, fighterFrom.StatusRoundStartAddStatusLevel[kvp.Key], fighterList[j]);						
											}
										}
									}
								}

								fighterFrom.ProcessStatus(true, true, false);
								fighterFrom.ProcessPassiveStatus(true, true, false);

								// When the script returns false the monster escapes instead of
								// acting: it gets the escape state and a move 5 units along +x.
								// The continue then leaves its attack count and collider
								// untouched.
								bool bRet = ScriptInstanceState.Instance.CallFunction("ScriptMain", "CheckSpecialMonsterLive", typeof(Fighter), fighterFrom);								
								if ( !bRet)
								{
									//逃跑
									fighterFrom.State = FightFlags.eFight_Escape;

									MoveAction moveActionFrom = fighterFrom.Actions[ActionState.Move] as MoveAction;
									if (moveActionFrom != null)
									{										
										moveActionFrom.Target.Set(fighterFrom.Pos.x + 5.0f, fighterFrom.Pos.y, fighterFrom.Pos.z);

										moveActionFrom.Type = MoveType.Escape;

										fighterFrom.Target = null;
										fighterFrom.AttackTargetPos = moveActionFrom.Target;
										
										moveActionFrom.Start();
									}
									continue;
								}
								// In PVP and auto PVP enemies attack once per skill like players;
								// in other fights each unstunned enemy gets a single attack.
								if (IsPVP())
								{
									fighterFrom.m_nAttackNum = fighterFrom.m_bStun ? 0 : fighterFrom.SkillCount;
								}
								else if(IsAutoPVP())
								{
									fighterFrom.m_nAttackNum = fighterFrom.m_bStun ? 0 : fighterFrom.SkillCount;
								}	
								else
								{
									fighterFrom.m_nAttackNum = fighterFrom.m_bStun ? 0 : 1;
								}

								fighterFrom.TempColliderObject.SetActive(false);

								if (fighterFrom.ShadowObject == null)
								{
									GameObject gameObject = new GameObject(fighterFrom.Id + "_AtkObj");
									gameObject.layer = LayerMask.NameToLayer("Collider");
									fighterFrom.ShadowObject = gameObject;
						
									XDebug.Log("EnemyRoundStart " + gameObject.name);
								}
							}
						}

						for (var i = 0; i < RoleFighter.Count; i++)
						{
							Fighter fighterTo = RoleFighter[i];
							if (fighterTo != null && !fighterTo.IsDead())
							{
								fighterTo.ProcessStatus(true, false, false);
								fighterTo.ProcessPassiveStatus(true, false, false);
								
								fighterTo.TempColliderObject.SetActive(true);
							}
						}

						// The enemy attack timer is only cleared when it is positive.
						if (EnemyAttackTimer > 0)
						{
							EnemyAttackTimer = 0.0f;
						}

						//角色回合增加攻击技能
						nStartAttackFrame = 0;

						CurrTeam.RoundReset();

						AttackTimer = 0;
						
						//敌军回合重置
						nEnemyStartAttackFrame = 0;

						RoleRoundStartTime = Time.time;
						EnemyRoundStartTime = Time.time;

						IsManualSkillPending = false;

						CanAttack = false; 

						Game.UI.DlgBase<Game.UI.DlgFight, DlgFightBehaviour>.singleton.EnemyRoundAdd();

						SetFightState( 9 );
						RequestSkillCountUpdate();
					
						IsHpChanged = true;

						RequestRefresh();

						// Only done when an active effect exists; the caster ids depend on whose
						// round it is.
						if (ActiveEffectCasterId != 0)
						{
							if (m_bRoleRound)
							{
								EffectManager.Instance.SetEffectCaster(ActiveEffectCasterId, EffectCasterId, EffectCasterId);
							}
							else
							{
								EffectManager.Instance.SetEffectCaster(ActiveEffectCasterId, 0, 0);
							}
						}
					}

					// Living fighters on both sides return to their start positions with flight,
					// push and speed values zeroed, whichever side is acting.
					for (int i = 0; i < RoleFighter.Count; ++i)
					{
						Fighter fighter = RoleFighter[i];
						if (fighter != null && !fighter.IsDead())
						{
							fighter.Pos = fighter.InitPos;
							
							fighter.FlyStartTime = 0;
							fighter.PushXStartTime = 0;
							fighter.YSpeed = 0;
							fighter.XSpeed = 0;
						}
					}

					for (int i = 0; i < EnemyFighter.Count; ++i)
					{
						Fighter fighter = EnemyFighter[i];
						if (fighter != null && !fighter.IsDead())
						{
							fighter.Pos = fighter.InitPos;
							
							fighter.FlyStartTime = 0;
							fighter.PushXStartTime = 0;
							fighter.YSpeed = 0;
							fighter.XSpeed = 0;
						}
					}

					// On role rounds the active effect follows the current role fighter.
					if (m_bRoleRound)
					{
						Fighter fighter = GetCurrentRoleFighter();
						if (fighter != null)
						{
							EffectManager.Instance.SetEffectCaster(ActiveEffectCasterId, fighter.Id, fighter.Id);
						}
					}

					// Runs only when the round goes ahead, not when the round limit has ended the
					// fight.
					UpdateSelectFighterRow();
				}
				break;
			}
		}

		/// <summary>
		/// Reserves a back-jump x position so fighters landing in one round keep at least
		/// BackJumpSpace apart. bRelex true uses the enemy list, kept ascending with offsets going
		/// down; false uses the role list, kept descending with offsets going up. The chosen value
		/// is always added and returned. Example with spacing 1, enemy list [0, 5] and val 0.5: 0.5
		/// is too close to 0, no gap index is found, the ends are -1 and 6, and 6 is taken, giving
		/// [0, 5, 6].
		/// </summary>
		public float ReserveBackJumpPosition(float val, bool bRelex)
		{
			if (bRelex)
			{
				bool bFind = false;
				int nFindIndex = -1;
				float fSpacing = GameConfig.Instance.GetFloat("BackJumpSpace");
				float fMaxSpacing = fSpacing * 2;
				for (int i = 0; i < EnemyBackJumpPositions.Count; i++)
				{
					// Any reserved position closer than one spacing marks val as taken.
					if (Mathf.Abs(EnemyBackJumpPositions[i] - val) < fSpacing)
					{
						bFind = true;
					}
					// The last entry is never a gap candidate, and after the first index at least
					// two spacings away from val the search stops updating.
					if (i + 1 < EnemyBackJumpPositions.Count && nFindIndex == -1)
					{
						float fDiff = Mathf.Abs(EnemyBackJumpPositions[i] - val);
						if (fDiff >= fMaxSpacing)
						{
							nFindIndex = i;
							fMaxSpacing = fDiff;
						}
					}
				}

				if (bFind)
				{
					if (nFindIndex != -1)
					{
						// Places val one spacing below the gap entry.
						val = EnemyBackJumpPositions[nFindIndex] - fSpacing;
					}
					else
					{
						// Both ends lie one spacing outside the list, and the end farther from val
						// is taken. The list cannot be empty here, because bFind needs at least
						// one entry.
						float minPos = EnemyBackJumpPositions[0] - fSpacing;
						float maxPos = EnemyBackJumpPositions[EnemyBackJumpPositions.Count - 1] + fSpacing;
						if (Mathf.Abs(minPos - val) > Mathf.Abs(maxPos - val))
						{
							val = minPos;
						}
						else
						{
							val = maxPos;
						}
					}
				}
				EnemyBackJumpPositions.Add(val);
				//重新排序
				EnemyBackJumpPositions.Sort();
				return val;
			}
			else
			{
				bool bFind = false;
				int nFindIndex = -1;
				float fSpacing = GameConfig.Instance.GetFloat("BackJumpSpace");
				float fMaxSpacing = fSpacing * 2;
				for (int i = 0; i < RoleBackJumpPositions.Count; i++)
				{
					if (Mathf.Abs(RoleBackJumpPositions[i] - val) < fSpacing)
					{
						bFind = true;
					}
					if (i + 1 < RoleBackJumpPositions.Count && nFindIndex == -1)
					{
						float fDiff = Mathf.Abs(RoleBackJumpPositions[i] - val);
						if (fDiff >= fMaxSpacing)
						{
							nFindIndex = i;
							fMaxSpacing = fDiff;
						}
					}
				}

				if (bFind)
				{
					if (nFindIndex != -1)
					{
						// On the role side the offsets are mirrored: one spacing above the gap
						// entry.
						val = RoleBackJumpPositions[nFindIndex] + fSpacing;
					}
					else
					{
						float minPos = RoleBackJumpPositions[0] + fSpacing;
						float maxPos = RoleBackJumpPositions[RoleBackJumpPositions.Count - 1] - fSpacing;
						if (Mathf.Abs(minPos - val) > Mathf.Abs(maxPos - val))
						{
							val = minPos;
						}
						else
						{
							val = maxPos;
						}
					}
				}
				RoleBackJumpPositions.Add(val);
				//重新排序
				RoleBackJumpPositions.Sort();
				// Reversing after the sort keeps the role list descending, so index 0 is its
				// largest value.
				RoleBackJumpPositions.Reverse();
				return val;
			}
		}

		/// <summary>
		/// Entering and leaving target selection both refresh the relive target in the fight
		/// dialog.
		/// </summary>
		public void OnEnterSelectTarget()
		{
			//进入模式，刷新
			Game.UI.DlgBase<Game.UI.DlgFight, DlgFightBehaviour>.singleton.RefreshReliveTarget();
		}
		public void OnExitSelectTarget()
		{
			//退出模式，刷新
			Game.UI.DlgBase<Game.UI.DlgFight, DlgFightBehaviour>.singleton.RefreshReliveTarget();
		}

		/// <summary>
		/// Returns the aim point for a skill according to its AttackType; any other type, or no
		/// usable fighter, gives Vector3.zero.
		/// </summary>
		public Vector3 GetAttackPos(DataSkill dataSkill, Fighter fighterFrom, Fighter target, bool bEffectPos)
		{
			Vector3 vecAttackPos = Vector3.zero;
			
			// Type 1 aims at a side's centre: CastTarget 0 aims at the opposing side. Otherwise it
			// aims at the caster's own side, but only when an effect position is wanted; else it
			// gives zero.
			if (dataSkill.AttackType == 1)
			{
				if (fighterFrom.IsRoleSide())
				{
					if (dataSkill.CastTarget == 0)
					{
						vecAttackPos = m_UnRoleCenterPos;
					}
					else
					{
						if (!bEffectPos)
						{
							vecAttackPos = Vector3.zero;
						}
						else
						{
							vecAttackPos = m_RoleCenterPos;
						}
					}
				}
				else
				{
					if (dataSkill.CastTarget == 0)
					{
						vecAttackPos = m_RoleCenterPos;
					}
					else
					{
						if (!bEffectPos)
						{
							vecAttackPos = Vector3.zero;
						}
						else
						{
							vecAttackPos = m_UnRoleCenterPos;
						}
					}
				}
			}
			else if (dataSkill.AttackType == 2 || dataSkill.AttackType == 3)
			{
				List<Fighter> fighterXList = new List<Fighter>();

				var dataUnitSkillCauserList = new List<Fighter>();
				// In test states the candidate side depends on whether the caster is a monster;
				// otherwise CastTarget 0 picks the defenders and any other value picks the
				// attackers.
				if (GetState() == FightState.Test_Fight || GetState() == FightState.Test_Ready)
				{
					if (fighterFrom.IsMonster())
					{
						if (dataSkill.CastTarget == 0)
						{
							dataUnitSkillCauserList = RoleFighter;
						}
						else
						{
							dataUnitSkillCauserList = EnemyFighter;
						}
					}
					else
					{
						if (dataSkill.CastTarget == 0)
						{
							dataUnitSkillCauserList = EnemyFighter;
						}
						else
						{
							dataUnitSkillCauserList = RoleFighter;
						}
					}
				}
				else
				{
					if (dataSkill.CastTarget == 0)
					{
						dataUnitSkillCauserList = DefendFighter;
					}
					else
					{
						dataUnitSkillCauserList = AttackFighter;
					}
				}

				fighterXList = GetSkillFighter(target, dataSkill, dataUnitSkillCauserList);

				if (fighterXList.Count > 0)
				{
					// Type 3 aims at the first living fighter GetSkillFighter returns.
					if (dataSkill.AttackType == 3)
					{
						for (var i = 0; i < fighterXList.Count; i++)
						{
							if (fighterXList[i] != null && !fighterXList[i].IsDeadOrDying())
							{
								vecAttackPos = fighterXList[i].Pos;
								break;
							}
						}
					}
					else
					{
						// Type 2 aims at the midpoint of the living fighters' x range, with z from
						// the role centre and y left at 0. Fighters at x 2 and 6 give 4. With no
						// living fighter the sentinels give 10000 + (-20000) / 2 = 0.
						float minx = 10000;
						float maxx = -10000;
						
						for (var i = 0; i < fighterXList.Count; i++)
						{
							if (fighterXList[i] != null && !fighterXList[i].IsDeadOrDying())
							{
								minx = Mathf.Min(fighterXList[i].Pos.x, minx);
								maxx = Mathf.Max(fighterXList[i].Pos.x, maxx);
							}
						}
						
						vecAttackPos.x = minx + (maxx - minx) / 2;
						vecAttackPos.z = m_RoleCenterPos.z;
					}
				}
			}
			else if (dataSkill.AttackType == 0 || dataSkill.AttackType == 5 || dataSkill.AttackType == 4)
			{
				// Single-target types aim at the target's current position, or at its start
				// position once it is dead.
				vecAttackPos = target.Pos;

				if (target.IsDead())
				{
					vecAttackPos = target.InitPos;
				}
			}

			return vecAttackPos;
		}
	}
}

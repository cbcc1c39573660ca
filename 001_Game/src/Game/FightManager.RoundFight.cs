/*
 * Runs the per-frame logic of a fight round inside FightManager: starting and stepping a manual
 * skill cast, deciding when a round ends, and choosing which fighter acts next.
 * OnProcessRoundFight is the entry point for a round. It sends role rounds and PVP to OnRoleFight,
 * and otherwise runs the enemy side through OnUnRoleAutoPVPFight or OnUnRolePVEFight, throttled by
 * EnemyAttackTimer. The auto-fight methods share queueManualFighter, queueActionFighter and
 * bAutoManualSkill, which OnEnterRoundStart empties, and each call starts at most one fighter from
 * those queues. OnEnterRoundManualSkill stamps the timers and effect ids that
 * OnProcessRoundManualSkill reads on each camera step. Round outcomes are reported only through
 * SetFightState, with values such as 3, 5, 10 and 12.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Game.Common;
using Game.UI;

namespace Game
{
    public partial class FightManager
    {
        /// <summary>
        /// Starts a manual skill cast from m_ManualSkillHero, m_Manualselplayer and
        /// m_Manualskilldata, which must be set beforehand; ProcessUnRolePvpActions is one place
        /// that fills them just before it sets state 10. The method hides the fight dialogs, picks
        /// the presentation from the skill's collider data, moves the hero into cast range and
        /// grants bonus power to the other fighters.
        /// </summary>
        public void OnEnterRoundManualSkill()
        {
            Game.UI.DlgBase<DlgFight, DlgFightBehaviour>.singleton.Hide();
            ScriptInstanceState.Instance.CallFunction("DlgHeadInfo_Script", "Hide");
            this.AddFightRecord((int)this.m_ManualSkillHero.Index, (int)this.m_Manualselplayer.Index, true);
            // Clearing this flag lets OnProcessRoundManualSkill play the skill sound exactly once
            // for this new cast.
            this.bPlayManualSkillSound = false;
            this.m_nManualSkillCount++;
            // m_ManualFighterList starts each cast empty.
            this.m_ManualFighterList.Clear();
            ScriptInstanceState.Instance.CallFunction("DlgFightSkillName_Script", "SetSkillName", typeof(string), this.m_Manualskilldata.GetName());
            // The collider data decides the presentation. With data and a null strCameraPath, the
            // cast gets the full feature effect, the skill-name dialog and a fixed FOV. With a
            // camera path, or with no collider data at all, only the effect configured as
            // "ManualSkillAlphaEffect" is played.
            SkillColliderData skillColliderData = SkillColliderManager.Instance.GetSkillColliderData(this.m_Manualskilldata.ColliderID);
            if (skillColliderData != null && skillColliderData.strCameraPath == null)
            {
                // Each named texture slot of the feature effect gets the hero's
                // FeatureTexturePath. The last four slots take textures looked up in GameConfig by
                // keys built from bodyType, so those textures vary with the hero's bodyType.
                this.m_ManualSkillAlphaEffect = EffectManager.Instance.PlayEffectAtPosition(GameConfig.Instance.GetInt("ManualSkillFeatureEffect"), this.m_ManualSkillHero.Id, Vector3.zero);
                EffectManager.Instance.SetEffectTexture(this.m_ManualSkillAlphaEffect, "bisha_full_a", this.m_ManualSkillHero.FeatureTexturePath, Vector4.zero);
                EffectManager.Instance.SetEffectTexture(this.m_ManualSkillAlphaEffect, "bisha_full_b", this.m_ManualSkillHero.FeatureTexturePath, Vector4.zero);
                EffectManager.Instance.SetEffectTexture(this.m_ManualSkillAlphaEffect, "bisha_full_c", this.m_ManualSkillHero.FeatureTexturePath, Vector4.zero);
                EffectManager.Instance.SetEffectTexture(this.m_ManualSkillAlphaEffect, "bisha_full_d", this.m_ManualSkillHero.FeatureTexturePath, Vector4.zero);
                EffectManager.Instance.SetEffectTexture(this.m_ManualSkillAlphaEffect, "bisha_full_e", this.m_ManualSkillHero.FeatureTexturePath, Vector4.zero);
                EffectManager.Instance.SetEffectTexture(this.m_ManualSkillAlphaEffect, "bisha_full_f", this.m_ManualSkillHero.FeatureTexturePath, Vector4.zero);
                EffectManager.Instance.SetEffectTexture(this.m_ManualSkillAlphaEffect, "bisha_mianpian_touxiang01", GameConfig.Instance.GetString("ManualEffectElement" + this.m_ManualSkillHero.bodyType), Vector4.zero);
                EffectManager.Instance.SetEffectTexture(this.m_ManualSkillAlphaEffect, "bisha_mianpian1_shexian", GameConfig.Instance.GetString("ManualEffectLine0_" + this.m_ManualSkillHero.bodyType), Vector4.zero);
                EffectManager.Instance.SetEffectTexture(this.m_ManualSkillAlphaEffect, "bisha_mianpian2_shexian", GameConfig.Instance.GetString("ManualEffectLine1_" + this.m_ManualSkillHero.bodyType), Vector4.zero);
                EffectManager.Instance.SetEffectTexture(this.m_ManualSkillAlphaEffect, "bisha_mianpian", GameConfig.Instance.GetString("ManualEffectBack" + this.m_ManualSkillHero.bodyType), Vector4.zero);
                // OnProcessRoundManualSkill hides this dialog again, and destroys
                // m_ManualSkillAlphaEffect, once ManualSkillNameShowTime has passed since
                // m_fanualSkillStartTime.
                Singleton<UIManager>.singleton.SetVisible("DlgFightSkillName", true, "");
                // The id of this second effect is kept so that step 2 can send it "exit" and then
                // reset it to 0.
                this.m_ManualSkillInEffect = EffectManager.Instance.PlayEffectAtPosition(GameConfig.Instance.GetInt("ManualSkillAlphaOutEffect"), this.m_ManualSkillHero.Id, Vector3.zero);
                if (this.m_ForegroundObj != null)
                {
                    CharacterBase.SetLayerRecursive(this.m_ForegroundObj.transform, LayerMask.NameToLayer("Default"));
                }
                // The FOV is fixed and set to "ManualSkillFov" with a first argument of 0. Step 1
                // sets it again, with "ManualSkillFovTime" and the main camera's current field of
                // view.
                GamePortal.Instance.m_bCameraFovFixed = true;
                GamePortal.Instance.SetCameraFov(0f, GameConfig.Instance.GetFloat("ManualSkillFov"));
            }
            else
            {
                this.m_ManualSkillAlphaEffect = EffectManager.Instance.PlayEffectAtPosition(GameConfig.Instance.GetInt("ManualSkillAlphaEffect"), this.m_ManualSkillHero.Id, Vector3.zero);
            }
            // Both timers start at the current frame time. The start time anchors every later
            // delay. The cast time is overwritten in steps 0 and 1, where the value -1 marks an
            // attack that has already been issued.
            this.m_fanualSkillStartTime = this.m_fCurrFrameTime;
            this.m_fanualSkillCastTime = this.m_fCurrFrameTime;
            // Moves the hero toward the attack position. num is the x distance kept from that
            // point: it is fCastPosition, capped by the current x gap unless bKeepPosition is set.
            // Example: hero at x 0 and attack at x 5 with fCastPosition 2 gives x 3. With
            // fCastPosition 8 the cap makes it 5, giving x 0. With bKeepPosition it stays 8,
            // giving x -3.
            if (skillColliderData != null)
            {
                Vector3 attackPos = Instance.GetAttackPos(this.m_Manualskilldata, this.m_ManualSkillHero, this.m_Manualselplayer, false);
                float num = skillColliderData.fCastPosition;
                float num2 = Math.Abs(this.m_ManualSkillHero.Pos.x - attackPos.x);
                if (!skillColliderData.bKeepPosition)
                {
                    num = Math.Min(num, num2);
                }
                // With fCastPosition 0, num becomes the plain x gap. The move below requires a
                // nonzero fCastPosition, though, so in that case the hero does not move.
                if (skillColliderData.fCastPosition == 0f)
                {
                    num = Math.Abs(this.m_ManualSkillHero.Pos.x - attackPos.x);
                }
                // The move is skipped when the hero is within 0.01 of the attack position in the
                // x-z plane, since Distance is given only x and z.
                if (skillColliderData.fCastPosition != 0f && Distance(this.m_ManualSkillHero.Pos.x, this.m_ManualSkillHero.Pos.z, attackPos.x, attackPos.z) > 0.01f)
                {
                    // The new position takes y from the hero and z from the attack position, and x
                    // lies on the hero's side of the attack point.
                    Vector3 pos = default(Vector3);
                    if (attackPos.x > this.m_ManualSkillHero.Pos.x)
                    {
                        pos.Set(attackPos.x - num, this.m_ManualSkillHero.Pos.y, attackPos.z);
                    }
                    else
                    {
                        pos.Set(attackPos.x + num, this.m_ManualSkillHero.Pos.y, attackPos.z);
                    }
                    // Target is set before UpdateLookAt so that the hero faces the chosen player
                    // from its new position.
                    this.m_ManualSkillHero.Pos = pos;
                    this.m_ManualSkillHero.Target = this.m_Manualselplayer;
                    this.m_ManualSkillHero.UpdateLookAt();
                }
            }
            // The active effect caster is reset only when one is set, with 0 for both of the other
            // arguments.
            if (this.ActiveEffectCasterId != 0)
            {
                EffectManager.Instance.SetEffectCaster(this.ActiveEffectCasterId, 0u, 0u);
            }
            // When a manual skill starts, every living fighter on either side except the caster
            // with a positive OtherXPAddPower gains that much power through ChangePower.
            for (int i = 0; i < this.RoleFighter.Count; i++)
            {
                Fighter fightObject = this.RoleFighter[i];
                if (fightObject != null && !fightObject.IsDead() && fightObject.OtherXPAddPower > 0f && fightObject != this.m_ManualSkillHero)
                {
                    this.ChangePower(fightObject.Id, fightObject.OtherXPAddPower);
                }
            }
            for (int j = 0; j < this.EnemyFighter.Count; j++)
            {
                Fighter fightObject2 = this.EnemyFighter[j];
                if (fightObject2 != null && !fightObject2.IsDead() && fightObject2.OtherXPAddPower > 0f && fightObject2 != this.m_ManualSkillHero)
                {
                    this.ChangePower(fightObject2.Id, fightObject2.OtherXPAddPower);
                }
            }
        }

        /// <summary>
        /// Returns true while the fight is in Round_ManualSkill, and also while CameraTestDataMgr
        /// is playing, so a camera test counts as a manual skill playing.
        /// </summary>
        public bool IsManualSkillPlay()
        {
            return this.GetState() == FightState.Round_ManualSkill || CameraTestDataMgr.Instance.IsPlay();
        }

        /// <summary>
        /// Runs once per frame during a manual skill. a6996 selects the step, 0 to 2, and each step
        /// moves on through CameraShaker.NextStep once its condition holds. Nothing at all happens
        /// when the skill has no collider data.
        /// </summary>
        public void OnProcessRoundManualSkill(int a6996)
        {
            SkillColliderData skillColliderData = SkillColliderManager.Instance.GetSkillColliderData(this.m_Manualskilldata.ColliderID);
            if (skillColliderData == null)
            {
                return;
            }
            // Without a camera path, the skill-name dialog and the alpha effect are removed once
            // ManualSkillNameShowTime has passed. The GetVisible test makes this run only on the
            // first frame past that time.
            if (skillColliderData.strCameraPath == null)
            {
                if (Game.Common.Singleton<UIManager>.singleton.GetVisible("DlgFightSkillName") && this.m_fCurrFrameTime >= this.m_fanualSkillStartTime + GameConfig.Instance.GetFloat("ManualSkillNameShowTime"))
                {
                    EffectManager.Instance.DestroyEffect(this.m_ManualSkillAlphaEffect);
                    Game.Common.Singleton<UIManager>.singleton.SetVisible("DlgFightSkillName", false, "");
                }
            }
            // The sound plays once, fManualSkillSoundTime after the configured cast delay.
            // Example: start 10, ManualSkillCastTime 0.5 and a sound time of 0.3 play it on the
            // first frame at or after 10.8.
            if (!this.bPlayManualSkillSound && this.m_fCurrFrameTime >= this.m_fanualSkillStartTime + GameConfig.Instance.GetFloat("ManualSkillCastTime") + skillColliderData.fManualSkillSoundTime)
            {
                this.m_ManualSkillHero.PlayXPSkillSound();
                this.bPlayManualSkillSound = true;
            }
            switch (a6996)
            {
            // Step 0. A skill with a non-empty camera path attacks at once and marks the cast time
            // -1. Otherwise the hero waits ManualSkillCastTime from the start, then plays the
            // intonate action and the hero's XP skill effect.
            case 0:
                if (skillColliderData.strCameraPath != null && skillColliderData.strCameraPath.Length > 0)
                {
                    Game.UI.DlgBase<DlgFight, DlgFightBehaviour>.singleton.ShowEnemy();
                    // The enemy view is shown again before the attack, RequestRefresh updates the
                    // display, and NextStep moves to step 1 on the same frame.
                    this.m_ManualSkillHero.TryAttack(this.m_Manualskilldata, this.m_Manualselplayer, -1);
                    this.RequestRefresh();
                    this.m_fanualSkillCastTime = -1f;
                    this.CameraShaker.NextStep(0f);
                }
                else if (this.m_fCurrFrameTime >= this.m_fanualSkillStartTime + GameConfig.Instance.GetFloat("ManualSkillCastTime"))
                {
                    if (this.bEnableFileLog)
                    {
                        this.LogToFile("ManualSkillStartTime:" + (this.m_fanualSkillStartTime + GameConfig.Instance.GetFloat("ManualSkillCastTime")).ToString());
                    }
                    this.m_ManualSkillHero.Play(this.m_Manualskilldata.GetIntonateAction(), 0f, false);
                    // m_SkillIntonateEffect keeps this effect's id so that step 1 can destroy it
                    // when the attack is issued.
                    this.m_SkillIntonateEffect = EffectManager.Instance.PlayEffectNamedCollider(this.m_ManualSkillHero.XPSkillEffectId, this.m_ManualSkillHero.Id, this.m_ManualSkillHero.Id, this.m_ManualSkillHero.Pos, "");
                    float actionClipTime = this.m_ManualSkillHero.GetAnimLength(this.m_Manualskilldata.GetIntonateAction());
                    // The cast waits for the shorter of the intonate clip and
                    // ManualSkillIntonateTime. Example: a 1.2 s clip with a 0.8 s setting casts at
                    // now plus 0.8.
                    this.m_fanualSkillCastTime = this.m_fCurrFrameTime + Mathf.Min(actionClipTime, GameConfig.Instance.GetFloat("ManualSkillIntonateTime"));
                    if (this.bEnableFileLog)
                    {
                        this.LogToFile("ManualSkillCastTime:" + this.m_fanualSkillCastTime);
                    }
                    this.CameraShaker.NextStep(0f);
                }
                break;
            // Step 1. A cast time of -1 means the attack was issued in step 0 or on an earlier
            // frame, so the step only waits for the hero to be in attack. Otherwise, once the
            // intonate wait is over, the FOV is set, the intonate effect is removed and the attack
            // is issued. The cast time then becomes -1 without advancing the step, so a later
            // frame takes the first branch.
            case 1:
                if (this.m_fanualSkillCastTime == -1f)
                {
                    if (this.m_ManualSkillHero.IsInAttack())
                    {
                        EffectManager.Instance.DestroyEffect(this.m_ManualSkillAlphaEffect);
                        this.CameraShaker.NextStep(0f);
                    }
                }
                else if (this.m_fCurrFrameTime > this.m_fanualSkillCastTime)
                {
                    GamePortal.Instance.m_bCameraFovFixed = true;
                    GamePortal.Instance.SetCameraFov(GameConfig.Instance.GetFloat("ManualSkillFovTime"), Camera.main.fieldOfView);
                    EffectManager.Instance.DestroyEffect(this.m_SkillIntonateEffect);
                    Game.UI.DlgBase<DlgFight, DlgFightBehaviour>.singleton.ShowEnemy();
                    this.m_ManualSkillHero.TryAttack(this.m_Manualskilldata, this.m_Manualselplayer, -1);
                    this.m_fanualSkillCastTime = -1f;
                }
                break;
            // Step 2. The in-effect gets "exit" from one second before GetAttackOverTime onward,
            // and is then set to 0 so that the string is sent only once.
            case 2:
                if (this.m_ManualSkillInEffect != 0 && this.m_fCurrFrameTime >= this.m_ManualSkillHero.GetAttackOverTime() - 1f)
                {
                    EffectManager.Instance.SetEffectString(this.m_ManualSkillInEffect, "exit");
                    this.m_ManualSkillInEffect = 0;
                }
                // When the attack and any camera test are both over, the cast time is cleared and
                // the fight goes back to the state CameraShaker held before the cast.
                if (!this.m_ManualSkillHero.IsInAttack() && !CameraTestDataMgr.Instance.IsPlay())
                {
                    this.m_fanualSkillCastTime = 0f;
                    int num = this.CameraShaker.GetPreviousState();
                    // A previous state of 10 or 11 is replaced by 9, so this method never returns
                    // the fight to either of those states.
                    if (num == 11 || num == 10)
                    {
                        num = 9;
                    }
                    this.SetFightState(num);
                    this.RequestRefresh();
                }
                break;
            }
        }

        /// <summary>
        /// Runs once per frame in role rounds and PVP. It reads the states of the defending team
        /// and the current team, resets combos after a pause in hits, and sets the next fight state
        /// once one side is wiped out or the current team has no attacks left.
        /// </summary>
        public void OnRoleFight()
        {
            bool flag = true;
            bool flag2 = true;
            bool flag3 = true;
            // flag3 stays true only if every non-null defender is dead-over or playing idle. An
            // empty defending team leaves it true.
            for (int i = 0; i < this.DefendTeam.m_FighterList.Count; i++)
            {
                Fighter fightObject = this.DefendTeam.m_FighterList[i];
                if (fightObject != null && !fightObject.IsDeadOver() && !fightObject.IsPlay(CAnimName.idle))
                {
                    flag3 = false;
                }
            }
            flag = this.DefendTeam.CheckAllDead();
            // num2 becomes the highest attack count left among living current-team fighters, and
            // stays 0 if none has any attacks.
            int num2 = 0;
            for (int j = 0; j < this.CurrTeam.m_FighterList.Count; j++)
            {
                Fighter fightObject2 = this.CurrTeam.m_FighterList[j];
                if (fightObject2 != null && !fightObject2.IsDead() && fightObject2.m_nAttackNum > num2)
                {
                    num2 = fightObject2.m_nAttackNum;
                }
            }
            // m_fLastHitTime is stamped on the first frame that all defenders are idle, unless a
            // manual skill can be played. This method only sets it while it is 0 and never clears
            // it.
            if (flag3 && this.m_fLastHitTime == 0f && !this.IsCanPlayManualSkill())
            {
                this.m_fLastHitTime = this.m_fCurrFrameTime;
            }
            // flag2 is computed only while the defenders live. It stays true only if every
            // non-null current-team fighter is both dead and in eFight_DeadOver.
            if (!flag)
            {
                for (int k = 0; k < this.CurrTeam.m_FighterList.Count; k++)
                {
                    Fighter fightObject3 = this.CurrTeam.m_FighterList[k];
                    if (fightObject3 != null && (!fightObject3.IsDead() || fightObject3.State != FightFlags.eFight_DeadOver))
                    {
                        flag2 = false;
                        break;
                    }
                }
            }
            if (flag || flag2)
            {
                // A wiped-out defending team ends the round at once. Otherwise the defending
                // team's fAllDeadTime must be set and more than 5 seconds older than Time.time.
                if (flag || (this.DefendTeam.fAllDeadTime != 0f && Time.time > this.DefendTeam.fAllDeadTime + 5f))
                {
                    // State 3 is set on the last round, meaning RecordSkillId + 1 >= MaxRoundCount
                    // (for example 2 + 1 >= 3), or in PVP and auto PVP, but only if no defender
                    // can relive. Otherwise the state is 5.
                    if ((this.RecordSkillId + 1 >= this.MaxRoundCount || this.IsPVP() || this.IsAutoPVP()) && !this.DefendTeam.HaveReliveFighter())
                    {
                        this.SetFightState(3);
                    }
                    else
                    {
                        this.SetFightState(5);
                    }
                    // Each current-team fighter's manual skill cooldown drops by one at every
                    // round end and stops at 0.
                    for (int l = 0; l < this.CurrTeam.m_FighterList.Count; l++)
                    {
                        Fighter fightObject4 = this.CurrTeam.m_FighterList[l];
                        if (fightObject4 != null)
                        {
                            if (fightObject4.ManualSkillCooldown > 0)
                            {
                                fightObject4.ManualSkillCooldown--;
                            }
                        }
                    }
                    this.RequestRefresh();
                }
            }
            else
            {
                // flag4 first holds CheckAllIn(1u) for the current team, and is reused below for
                // the CheckOnly result.
                bool flag4 = this.CurrTeam.CheckAllIn(1u);
                // The team's hits are reset when attacks remain, the combo is above 0, and
                // HitInterval has passed since m_fLastHitTime, except while a manual skill can be
                // played.
                if (num2 > 0 && this.CurrTeam.ComboNum > 0u && this.m_fLastHitTime != 0f && this.m_fCurrFrameTime >= this.m_fLastHitTime + this.HitInterval && !this.IsCanPlayManualSkill())
                {
                    this.CurrTeam.ResetHit();
                }
                // In a role round with no attacks left and the team all in 1u, state 12 is set and
                // HitStopTimer records Time.time.
                if (flag4 && num2 <= 0 && this.m_bRoleRound)
                {
                    this.SetFightState(12);
                    this.HitStopTimer = Time.time;
                }
                // With no attacks left, state 5 requires the team to be only idle, not all in 1u,
                // and no effect colliders still live. This 1u test is the opposite of the one
                // above.
                if (num2 <= 0)
                {
                    flag4 = this.CurrTeam.CheckOnly(FightFlags.eFight_Idle);
                    bool flag5 = !this.CurrTeam.CheckAllIn(1u);
                    if (flag4 && flag5 && EffectManager.Instance.m_EffectColliders.Count <= 0)
                    {
                        this.SetFightState(5);
                    }
                }
            }
        }

        /// <summary>
        /// Replays queued PVP actions for the non-role side from lFightAction. Actions are only
        /// taken once the current frame is more than 990 frames past m_nSyncFightActionFrame. Every
        /// path through the while loop ends in a break, so each call takes at most one action.
        /// </summary>
        private void ProcessUnRolePvpActions()
        {
            FightManager instance = Instance;
            List<SkillTargetData> lFightAction = this.lFightAction;
            if (lFightAction.Count <= 0)
            {
                return;
            }
            if (instance.m_nSyncFightActionFrame + 990 < instance.m_nCurrFrameTime)
            {
                // The current frame is recorded as the round's end frame on every call that gets
                // past the frame check, even when no action runs.
                instance.nRecordRoundEndFrame = (int)instance.m_nCurrFrameTime;
                while (lFightAction.Count > 0)
                {
                    SkillTargetData cfightAction = lFightAction[0];
                    // The first action with a SkillLevel of 0 or less sets the round start frame
                    // if none is set, and the replay record frame along with it.
                    if (cfightAction.SkillLevel <= 0 && instance.nRecordRoundStartFrame <= 0)
                    {
                        instance.nRecordRoundStartFrame = (int)instance.m_nCurrFrameTime;
                        instance.nReplayRecordFrame = (int)instance.m_nCurrFrameTime;
                    }
                    // Here SkillLevel works as a frame offset from nRecordRoundStartFrame, and a
                    // nonzero offset waits until it is reached. Example: start 1000, SkillLevel
                    // 300 and current frame 1200 give 200, which is below 300, so the action waits
                    // until frame 1300.
                    int num = (int)instance.m_nCurrFrameTime - instance.nRecordRoundStartFrame;
                    if (cfightAction.SkillLevel != 0 && num < cfightAction.SkillLevel)
                    {
                        break;
                    }
                    // An action with uSrcIndex -1 sets state 12 and is removed without anything
                    // being cast.
                    if (cfightAction.uSrcIndex == -1)
                    {
                        this.SetFightState(12);
                        lFightAction.RemoveAt(0);
                        break;
                    }
                    Fighter fightObject = instance.CurrTeam.GetFighter(cfightAction.uSrcIndex);
                    Fighter fightObject2 = instance.DefendTeam.GetFighter(cfightAction.uDstIndex);
                    // A manual action stores the caster, skill and target in the manual skill
                    // fields, spends the skill's MaxLevel in power and sets state 10. A null
                    // caster or a skill id without data leaves the action at the head of the queue
                    // for a later call.
                    if (cfightAction.bManualSkill)
                    {
                        if (fightObject == null)
                        {
                            break;
                        }
                        DataSkill dataBySkillID = DataSkillManager.GetInstance().GetDataBySkillID(fightObject.ManualSkillId);
                        if (dataBySkillID == null)
                        {
                            break;
                        }
                        fightObject.ForwardPos = fightObject.InitPos;
                        Instance.m_ManualSkillHero = fightObject;
                        Instance.m_Manualskilldata = dataBySkillID;
                        // With CastTarget 1, the target at uDstIndex is taken from the caster's
                        // own team instead of the defenders.
                        if (dataBySkillID.CastTarget == 1)
                        {
                            fightObject2 = instance.CurrTeam.GetFighter(cfightAction.uDstIndex);
                        }
                        Instance.m_Manualselplayer = fightObject2;
                        Instance.CurrTeam.AddPower(this.m_ManualSkillHero.Id, -this.m_Manualskilldata.MaxLevel);
                        Instance.IsHpChanged = true;
                        Instance.RequestRefresh();
                        Instance.SetFightState(10);
                        this.AddFightRecord(cfightAction.uSrcIndex, cfightAction.uDstIndex, cfightAction.bManualSkill);
                        lFightAction.RemoveAt(0);
                        break;
                    }
                    else
                    {
                        // A normal action needs both fighters and data for the caster's next
                        // skill. Otherwise the action stays at the head of the queue and is tried
                        // again on a later call.
                        if ((fightObject == null || fightObject2 == null))
                        {
                            break;
                        }
                        int skillId = fightObject.GetNextSkillId();
                        DataSkill dataBySkillID2 = DataSkillManager.GetInstance().GetDataBySkillID(skillId);
                        if (dataBySkillID2 == null)
                        {
                            break;
                        }
                        if (fightObject2 == null)
                        {
                            break;
                        }
                        // ForwardPos is reset to InitPos before the attack, as in the manual
                        // branch.
                        fightObject.ForwardPos = fightObject.InitPos;
                        // A normal attack is consumed only when TryAttack accepts it. A rejected
                        // cast stays queued and is tried again.
                        if (fightObject.TryAttack(dataBySkillID2, fightObject2, -1))
                        {
                            this.AddFightRecord(cfightAction.uSrcIndex, cfightAction.uDstIndex, cfightAction.bManualSkill);
                            lFightAction.RemoveAt(0);
                            // During a fight break the attack does not use up an attack count and
                            // is counted in BreakSkillIndex instead.
                            if (!instance.IsFightBreak())
                            {
                                fightObject.m_nAttackNum--;
                            }
                            else
                            {
                                fightObject.BreakSkillIndex++;
                            }
                        }
                        break;
                    }

                }
            }
        }

        /// <summary>
        /// Plain accessor over m_bAutoFight, with no other effect.
        /// </summary>
        public bool AutoFight
        {
            get
            {
                return this.m_bAutoFight;
            }
            set
            {
                this.m_bAutoFight = value;
            }
        }
        /// <summary>
        /// Picks and starts one action for the AttackFighter list in auto fight. When both queues
        /// are empty it refills them first. It then pops the head of queueManualFighter, or if that
        /// queue is empty the head of queueActionFighter, and starts it through the role or
        /// non-role call chosen by m_bRoleRound.
        /// </summary>
        public void OnAutoFightResult()
        {
            // OnEnterRoundStart sets this to -1, and the first call here turns it into 0. The log
            // line measures elapsed time from that 0.
            if (Instance.fRoundStartTryAttackTime < 0f)
            {
                Instance.fRoundStartTryAttackTime = 0f;
            }
            if (this.queueActionFighter.Count <= 0 && this.queueManualFighter.Count <= 0)
            {
                // While a manual skill can be played, each living fighter whose manual skill
                // MaxLevel is at most CountFightersById(fighter.Id) is queued. Setting
                // bAutoManualSkill stops this scan from running again while it stays true. A
                // replay queues nobody.
                if (this.IsCanPlayManualSkill() && !this.bAutoManualSkill)
                {
                    foreach (Fighter fightObject in this.AttackFighter)
                    {
                        Fighter fighter = fightObject;
                        if (fighter != null && !fighter.IsDead() && !this.IsReplay())
                        {
                            DataSkill dataBySkillID = DataSkillManager.GetInstance().GetDataBySkillID(fighter.ManualSkillId);
                            if (dataBySkillID != null && dataBySkillID.MaxLevel <= this.CountFightersById(fighter.Id))
                            {
                                this.queueManualFighter.Add(fighter);
                            }
                        }
                    }
                    this.bAutoManualSkill = true;
                }
                // Normal attacks are queued in list order for fighters with attacks left. The
                // fighter whose skill has the shortest positive fHitFlyTime below 10 is held back
                // and put first. Example: A has none, B 0.8 and C 0.5. A is queued and B is held;
                // C then replaces B, so B is queued; finally C goes to the front, giving C, A, B.
                if (this.bAutoManualSkill || !this.IsCanPlayManualSkill())
                {
                    int num = 0;
                    bool flag = true;
                    Fighter fightObject2 = null;
                    float num2 = 10f;
                    using (List<Fighter>.Enumerator enumerator2 = this.AttackFighter.GetEnumerator())
                    {
                        while (enumerator2.MoveNext())
                        {
                            Fighter fighter = enumerator2.Current;
                            if (fighter != null && !fighter.IsDead())
                            {
                                if (fighter.m_nAttackNum > 0 && !this.IsReplay())
                                {
                                    DataSkill dataBySkillID2 = DataSkillManager.GetInstance().GetDataBySkillID(fighter.GetNextSkillId());
                                    // If a fighter's next skill has no data, the whole call ends
                                    // and the queue stays as filled so far.
                                    if (dataBySkillID2 == null)
                                    {
                                        return;
                                    }
                                    SkillColliderData skillColliderData = SkillColliderManager.Instance.GetSkillColliderData(dataBySkillID2.ColliderID);
                                    if (skillColliderData != null && skillColliderData.fHitFlyTime > 0f && skillColliderData.fHitFlyTime < num2)
                                    {
                                        if (fightObject2 != null)
                                        {
                                            this.queueActionFighter.Add(fightObject2);
                                        }
                                        num2 = skillColliderData.fHitFlyTime;
                                        fightObject2 = fighter;
                                    }
                                    else
                                    {
                                        this.queueActionFighter.Add(fighter);
                                    }
                                }
                                // num totals the attacks left across living fighters, and flag
                                // turns false if any living fighter has not finished attacking.
                                num += fighter.m_nAttackNum;
                                if (!fighter.IsAttackFinished())
                                {
                                    flag = false;
                                }
                            }
                        }
                    }
                    XDebug.Log("Fight Calc!!!!! ");
                    // The held fighter is put first only while some attacks remain.
                    if (num > 0 && fightObject2 != null)
                    {
                        this.queueActionFighter.Insert(0, fightObject2);
                    }
                    if (this.bEnableFileLog)
                    {
                        string text = "";
                        float num3 = this.m_fCurrFrameTime - this.fRoundStartTryAttackTime;
                        text = num3.ToString("G") + " AutoFight: ";
                        using (List<Fighter>.Enumerator enumerator = this.queueActionFighter.GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                Fighter fightObject = enumerator.Current;
                                text += fightObject.Id.ToString();
                                text += " ";
                            }
                        }
                        this.LogToFile(text);
                    }
                    // Nothing starts while any fighter is still attacking. The queue filled above
                    // is kept, so on the next call it is non-empty: the refill and this check are
                    // skipped and its head is started.
                    if (!flag)
                    {
                        XDebug.Log("No AttackFinished");
                        return;
                    }
                    // With no attacks left, the role team all in 17u and no live effect colliders,
                    // state 5 is set and nothing is started.
                    if (num <= 0 && this.m_RoleTeam.CheckAllIn(17u) && EffectManager.Instance.m_EffectColliders.Count <= 0)
                    {
                        XDebug.Log("Enter Jump");
                        this.SetFightState(5);
                        return;
                    }
                }
            }
            XDebug.Log("queueManualFighter = " + this.queueManualFighter.Count);
            Fighter fightObject3 = null;
            // Manual skills always go before normal attacks, and exactly one entry is popped per
            // call. A null entry is dropped without starting anything.
            if (this.queueManualFighter.Count > 0)
            {
                fightObject3 = this.queueManualFighter[0];
                this.queueManualFighter.RemoveAt(0);
                if (fightObject3 != null)
                {
                    XDebug.Log(fightObject3.Name + " TryManualSkill");
                    if (this.m_bRoleRound)
                    {
                        this.TryUseManualSkill((int)fightObject3.Index);
                        return;
                    }
                    this.UnRoleTryManualSkill(fightObject3, fightObject3.Index);
                    return;
                }
            }
            else if (this.queueActionFighter.Count > 0)
            {
                fightObject3 = this.queueActionFighter[0];
                this.queueActionFighter.RemoveAt(0);
                if (fightObject3 != null)
                {
                    if (this.m_bRoleRound)
                    {
                        this.TryRoleAttack((int)fightObject3.Index, -1, true);
                        return;
                    }
                    this.UnRoleTryAttack(fightObject3, fightObject3.Index);
                }
            }
        }
        /// <summary>
        /// Role-side copy of OnAutoFightResult that works over RoleFighter. It uses the same queue
        /// filling, hit-fly ordering and finish checks, and it always starts actions through
        /// TryUseManualSkill and TryRoleAttack.
        /// </summary>
        public void OnRoleAutoFight()
        {
            if (Instance.fRoundStartTryAttackTime < 0f)
            {
                Instance.fRoundStartTryAttackTime = 0f;
            }
            if (this.queueActionFighter.Count <= 0 && this.queueManualFighter.Count <= 0)
            {
                if (this.IsCanPlayManualSkill() && !this.bAutoManualSkill)
                {
                    foreach (Fighter fightObject in this.RoleFighter)
                    {
                        Fighter fighter = fightObject;
                        if (fighter != null && !fighter.IsDead() && !this.IsReplay())
                        {
                            DataSkill dataBySkillID = DataSkillManager.GetInstance().GetDataBySkillID(fighter.ManualSkillId);
                            if (dataBySkillID != null && dataBySkillID.MaxLevel <= this.CountFightersById(fighter.Id))
                            {
                                this.queueManualFighter.Add(fighter);
                            }
                        }
                    }
                    this.bAutoManualSkill = true;
                }
                if (this.bAutoManualSkill || !this.IsCanPlayManualSkill())
                {
                    int num = 0;
                    bool flag = true;
                    Fighter fightObject2 = null;
                    float num2 = 10f;
                    using (List<Fighter>.Enumerator enumerator2 = this.RoleFighter.GetEnumerator())
                    {
                        while (enumerator2.MoveNext())
                        {
                            Fighter fighter = enumerator2.Current;
                            if (fighter != null && !fighter.IsDead())
                            {
                                if (fighter.m_nAttackNum > 0 && !this.IsReplay())
                                {
                                    DataSkill dataBySkillID2 = DataSkillManager.GetInstance().GetDataBySkillID(fighter.GetNextSkillId());
                                    if (dataBySkillID2 == null)
                                    {
                                        return;
                                    }
                                    SkillColliderData skillColliderData = SkillColliderManager.Instance.GetSkillColliderData(dataBySkillID2.ColliderID);
                                    // Same ordering as in OnAutoFightResult: the shortest positive
                                    // fHitFlyTime below 10 is held back and moved to the front of
                                    // the queue.
                                    if (skillColliderData != null && skillColliderData.fHitFlyTime > 0f && skillColliderData.fHitFlyTime < num2)
                                    {
                                        if (fightObject2 != null)
                                        {
                                            this.queueActionFighter.Add(fightObject2);
                                        }
                                        num2 = skillColliderData.fHitFlyTime;
                                        fightObject2 = fighter;
                                    }
                                    else
                                    {
                                        this.queueActionFighter.Add(fighter);
                                    }
                                }
                                num += fighter.m_nAttackNum;
                                if (!fighter.IsAttackFinished())
                                {
                                    flag = false;
                                }
                            }
                        }
                    }
                    XDebug.Log("Fight Calc!!!!! ");
                    if (num > 0 && fightObject2 != null)
                    {
                        this.queueActionFighter.Insert(0, fightObject2);
                    }
                    if (this.bEnableFileLog)
                    {
                        string text = "";
                        float num3 = this.m_fCurrFrameTime - this.fRoundStartTryAttackTime;
                        text = num3.ToString("G") + " AutoFightRole: ";
                        using (List<Fighter>.Enumerator enumerator = this.queueActionFighter.GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                Fighter fightObject = enumerator.Current;
                                text += fightObject.Id.ToString();
                                text += " ";
                            }
                        }
                        this.LogToFile(text);
                    }
                    // As in OnAutoFightResult, a fighter still attacking stops the call before
                    // anything starts, and the next call then dispatches from the kept queue.
                    if (!flag)
                    {
                        XDebug.Log("No AttackFinished");
                        return;
                    }
                    if (num <= 0 && this.m_RoleTeam.CheckAllIn(17u) && EffectManager.Instance.m_EffectColliders.Count <= 0)
                    {
                        XDebug.Log("Enter Jump");
                        this.SetFightState(5);
                        return;
                    }
                }
            }
            XDebug.Log("queueManualFighter = " + this.queueManualFighter.Count);
            Fighter fightObject3 = null;
            if (this.queueManualFighter.Count > 0)
            {
                fightObject3 = this.queueManualFighter[0];
                this.queueManualFighter.RemoveAt(0);
                if (fightObject3 != null)
                {
                    XDebug.Log(fightObject3.Name + " TryManualSkill");
                    this.TryUseManualSkill((int)fightObject3.Index);
                    return;
                }
            }
            else if (this.queueActionFighter.Count > 0)
            {
                fightObject3 = this.queueActionFighter[0];
                this.queueActionFighter.RemoveAt(0);
                if (fightObject3 != null)
                {
                    this.TryRoleAttack((int)fightObject3.Index, -1, true);
                }
            }
        }
        /// <summary>
        /// Enemy-side copy for auto PVP that works over EnemyFighter and starts actions through the
        /// non-role calls. Unlike the two methods above, it tests for state 5 on m_EnemyTeam before
        /// it checks whether every fighter has finished attacking.
        /// </summary>
        public bool OnUnRoleAutoPVPFight()
        {
            if (Instance.fRoundStartTryAttackTime < 0f)
            {
                Instance.fRoundStartTryAttackTime = 0f;
            }
            if (this.queueActionFighter.Count <= 0 && this.queueManualFighter.Count <= 0)
            {
                if (this.IsCanPlayManualSkill() && !this.bAutoManualSkill)
                {
                    foreach (Fighter fightObject in this.EnemyFighter)
                    {
                        Fighter fighter = fightObject;
                        if (fighter != null && !fighter.IsDead() && !this.IsReplay())
                        {
                            DataSkill dataBySkillID = DataSkillManager.GetInstance().GetDataBySkillID(fighter.ManualSkillId);
                            if (dataBySkillID != null && dataBySkillID.MaxLevel <= this.CountFightersById(fighter.Id))
                            {
                                this.queueManualFighter.Add(fighter);
                            }
                        }
                    }
                    this.bAutoManualSkill = true;
                }
                if (this.bAutoManualSkill || !this.IsCanPlayManualSkill())
                {
                    int num = 0;
                    bool flag = true;
                    Fighter fightObject2 = null;
                    float num2 = 10f;
                    for (int i = 0; i < this.EnemyFighter.Count; i++)
                    {
                        Fighter fighter = this.EnemyFighter[i];
                        if (fighter != null && !fighter.IsDead())
                        {
                            if (fighter.m_nAttackNum > 0 && !this.IsReplay())
                            {
                                DataSkill dataBySkillID2 = DataSkillManager.GetInstance().GetDataBySkillID(fighter.GetNextSkillId());
                                if (dataBySkillID2 == null)
                                {
                                    return false;
                                }
                                SkillColliderData skillColliderData = SkillColliderManager.Instance.GetSkillColliderData(dataBySkillID2.ColliderID);
                                if (skillColliderData != null && skillColliderData.fHitFlyTime > 0f && skillColliderData.fHitFlyTime < num2)
                                {
                                    if (fightObject2 != null)
                                    {
                                        this.queueActionFighter.Add(fightObject2);
                                    }
                                    num2 = skillColliderData.fHitFlyTime;
                                    fightObject2 = fighter;
                                }
                                else
                                {
                                    this.queueActionFighter.Add(fighter);
                                }
                            }
                            num += fighter.m_nAttackNum;
                            if (!fighter.IsAttackFinished())
                            {
                                flag = false;
                            }
                        }
                    }
                    if (num > 0 && fightObject2 != null)
                    {
                        this.queueActionFighter.Insert(0, fightObject2);
                    }
                    if (this.bEnableFileLog)
                    {
                        string text = "";
                        float num3 = this.m_fCurrFrameTime - this.fRoundStartTryAttackTime;
                        text = num3.ToString("G") + " AutoFightUnRole: ";
                        using (List<Fighter>.Enumerator enumerator = this.queueActionFighter.GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                Fighter fightObject = enumerator.Current;
                                text += fightObject.Id.ToString();
                                text += " ";
                            }
                        }
                        this.LogToFile(text);
                    }
                    // With no attacks left, the enemy team all in 17u and no live effect
                    // colliders, state 5 is set before anything is dispatched.
                    if (num <= 0 && this.m_EnemyTeam.CheckAllIn(17u) && EffectManager.Instance.m_EffectColliders.Count <= 0)
                    {
                        this.SetFightState(5);
                        return false;
                    }
                    if (!flag)
                    {
                        return false;
                    }
                }
            }
            Fighter fightObject3 = null;
            if (this.queueManualFighter.Count > 0)
            {
                fightObject3 = this.queueManualFighter[0];
                this.queueManualFighter.RemoveAt(0);
                if (fightObject3 != null)
                {
                    this.UnRoleTryManualSkill(fightObject3, fightObject3.Index);
                    return false;
                }
            }
            else if (this.queueActionFighter.Count > 0)
            {
                fightObject3 = this.queueActionFighter[0];
                this.queueActionFighter.RemoveAt(0);
                if (fightObject3 != null)
                {
                    this.UnRoleTryAttack(fightObject3, fightObject3.Index);
                }
            }
            return false;
        }
        /// <summary>
        /// Picks one enemy action per call in PVE. Manual skills come first, until a full scan
        /// finds no caster and sets bUnRoleManualSkillOver. After that, the first living,
        /// non-stunned enemy with attacks left attacks. Each action started pushes EnemyAttackTimer
        /// to now plus MonsterAttackInterval and returns false.
        /// </summary>
        public bool OnUnRolePVEFight()
        {
            if (this.IsCanPlayManualSkill() && !this.bUnRoleManualSkillOver)
            {
                for (int i = 0; i < this.EnemyFighter.Count; i++)
                {
                    Fighter fightObject = this.EnemyFighter[i];
                    if (fightObject != null && !fightObject.IsDead())
                    {
                        // An enemy casts only if it has a manual skill id, a cooldown of 0 or
                        // less, is not stunned and does not have XP disabled, and only outside a
                        // replay.
                        if (fightObject.ManualSkillId != 0 && fightObject.ManualSkillCooldown <= 0 && !this.IsReplay() && !fightObject.m_bStun && !fightObject.m_bDisableXP)
                        {
                            this.EnemyAttackTimer = this.m_fCurrFrameTime + GameConfig.Instance.GetFloat("MonsterAttackInterval");
                            this.UnRoleTryManualSkill(fightObject, fightObject.Index);
                            return false;
                        }
                    }
                }
                // The scan that finds no caster sets this flag and returns, so normal attacks
                // begin on the next call.
                this.bUnRoleManualSkillOver = true;
                return false;
            }
            for (int j = 0; j < this.EnemyFighter.Count; j++)
            {
                Fighter fightObject2 = this.EnemyFighter[j];
                if (fightObject2 != null && !fightObject2.IsDead())
                {
                    if (fightObject2.m_nAttackNum > 0 && !this.IsReplay() && !fightObject2.m_bStun)
                    {
                        this.EnemyAttackTimer = this.m_fCurrFrameTime + GameConfig.Instance.GetFloat("MonsterAttackInterval");
                        this.UnRoleTryAttack(fightObject2, fightObject2.Index);
                        return false;
                    }
                }
            }
            // When no attack was started, state 5 is set once IsAttackFinished holds, the enemy
            // team is all in 4113u and no effect colliders remain. True is returned only when
            // nothing was started and no state was set.
            if (this.IsAttackFinished() && this.m_EnemyTeam.CheckAllIn(4113u) && EffectManager.Instance.m_EffectColliders.Count <= 0)
            {
                this.SetFightState(5);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Round step, called with a6996, which this method does not read. Role rounds and PVP go
        /// to OnRoleFight. Otherwise both teams are checked for being wiped out before any enemy
        /// acts.
        /// </summary>
        public void OnProcessRoundFight(int a6996)
        {
            if (this.m_bRoleRound || this.IsPVP())
            {
                this.OnRoleFight();
                return;
            }
            // A wiped-out role team with no relive sets state 3. With relive available, state 12
            // is set once the enemy team is all in 1u; until then the round goes on.
            if (this.m_RoleTeam.CheckAllDead())
            {
                if (!this.m_RoleTeam.HaveReliveFighter())
                {
                    this.SetFightState(3);
                    return;
                }
                if (this.m_EnemyTeam.CheckAllIn(1u))
                {
                    this.SetFightState(12);
                    return;
                }
            }
            // A wiped-out enemy team with no relive clears the effect caster and ends the round.
            // It sets state 3 on the last round or in PVP, and state 5 otherwise, showing the PK
            // warning first when IsLastRound holds.
            if (this.m_EnemyTeam.CheckAllDead() && !this.m_EnemyTeam.HaveReliveFighter())
            {
                EffectManager.Instance.SetEffectCaster(this.ActiveEffectCasterId, 0u, 0u);
                if (this.RecordSkillId + 1 >= this.MaxRoundCount || this.IsPVP() || this.IsAutoPVP())
                {
                    this.SetFightState(3);
                }
                else
                {
                    if (this.IsLastRound())
                    {
                        Game.UI.DlgBase<DlgFight, DlgFightBehaviour>.singleton.StartPKWarning();
                    }
                    this.SetFightState(5);
                }
                return;
            }
            // Enemy actions are throttled. The timer is first set to now plus 0.5, and an action
            // started in OnUnRolePVEFight replaces that with now plus MonsterAttackInterval.
            // Example: at time 10 with an interval of 1.5, the next action waits until 11.5
            // instead of 10.5.
            if (this.m_fCurrFrameTime < this.EnemyAttackTimer)
            {
                return;
            }
            this.EnemyAttackTimer = this.m_fCurrFrameTime + 0.5f;
            if (this.IsAutoPVP())
            {
                if (!this.OnUnRoleAutoPVPFight())
                {
                    return;
                }
            }
            else if (!this.OnUnRolePVEFight())
            {
                return;
            }
            // Reached only when the chosen enemy method returns true. State 12 is set when the
            // role team is all in 8193u and the enemy team is all in 1u.
            if (this.m_RoleTeam.CheckAllIn(8193u) && this.m_EnemyTeam.CheckAllIn(1u))
            {
                this.SetFightState(12);
            }
        }

        /// <summary>
        /// Resets the per-fight values when a fight gets ready: phase 0, the fight start time, the
        /// base time scale, the special monster break flag, and the recover and damage
        /// dictionaries.
        /// </summary>
        public void OnEnterFightReady()
        {
            this.FightPhase = 0;
            fFightTime = Time.time;
            DlgBase<FlyTextDialog, FlyTextPanel>.singleton.EnabelFightTime(true);
            Time.timeScale = GetBaseTimeScale();
            m_bSpecialMonsterEnterBreak = false;
            this.dicFighterRecover.Clear();
            this.dicFighterBeDamage.Clear();
            // Removes autofight.log, resolved against the working directory. File.Delete does not
            // throw when the file does not exist.
            System.IO.File.Delete("autofight.log");
        }

        /// <summary>
        /// Per-round reset. With HP logging on, every non-null attacker and defender first gets an
        /// entry for CurrRoundNum. The script is then asked to submit the fight log, and lFightLog
        /// is cleared only after that call returns.
        /// </summary>
        public void OnEnterRoundStart()
        {
            if (Instance.IsEnableHPLog())
            {
                for (int i = 0; i < this.AttackFighter.Count; i++)
                {
                    Fighter fightObject = this.AttackFighter[i];
                    if (fightObject != null)
                    {
                        Instance.AddFightLog(fightObject, null, false, 999999, (int)this.CurrRoundNum, null);
                    }
                }
                for (int j = 0; j < this.DefendFighter.Count; j++)
                {
                    Fighter fightObject2 = this.DefendFighter[j];
                    if (fightObject2 != null)
                    {
                        Instance.AddFightLog(fightObject2, null, false, 999999, (int)this.CurrRoundNum, null);
                    }
                }
            }
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "OnSubmitFightLog");
            this.lFightLog.Clear();
            // The -1 marks a new round, and the auto-fight methods turn it into 0 on their first
            // call. Emptying both queues makes the next auto-fight call refill them. This method
            // does not reset bAutoManualSkill.
            this.fRoundStartTryAttackTime = -1f;
            this.queueManualFighter.Clear();
            this.queueActionFighter.Clear();
            // The three guard timers restart at 0 for every round.
            this.fGuardDamageTime = 0f;
            this.fGuardFeatureTime = 0f;
            this.fGuardEffectTime = 0f;
        }
    }
}

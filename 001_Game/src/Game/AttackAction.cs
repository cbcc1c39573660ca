/*
 * Runs one fighter's skill from start to finish inside a frame-driven battle loop. OnStart sets up
 * the action: it resolves awakening bonuses, rolls execute rates, plays the animation and effects,
 * and records the hit anchor positions. OnUpdate then moves the action through the states Ready,
 * Attack, End and WaitEnd. At each collider entry's hit time it calls OnAttackHit, which sends the
 * hit to the damage, heal, revive, power or status paths by the skill's DamageType; damage then
 * goes through ApplySkillDamage and ApplyDamage. OnFinish is the single teardown: it commits any
 * cast movement, applies the end-of-skill HP change once, and destroys every collider and
 * afterimage the action created.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Game.Common;
using Game.UI;

namespace Game
{
    /// <summary>
    /// A new action starts Idle and Finished. OnStart arms it, OnUpdate must then be called every
    /// frame until it calls OnFinish, and the per-action dictionaries and once-flags are only reset
    /// in OnStart, so an instance can be reused for the next skill.
    /// </summary>
    public class AttackAction : StateAction
    {
        /// <summary>
        /// Targets for multi-target hits. Non-single skills iterate this list directly in OnStart
        /// and OnUpdate, so it must be set before OnStart. An awakening AOE trigger replaces it
        /// with the defending side's list, and the status steps use it in preference to SelTarget
        /// whenever it is non-null.
        /// </summary>
        public List<Fighter> TargetList = null;
        /// <summary>
        /// The chosen target. A Single-type skill with no target here ends in OnStart without
        /// playing anything.
        /// </summary>
        public Fighter SelTarget = null;
        /// <summary>
        /// Shared by every instance. OnStart fills it from Client.Instance.AlphaBlendedMat on first
        /// use, and its tint is rewritten from the ShadowColor config keys each time an afterimage
        /// is made.
        /// </summary>
        public static Material SharedShadowMat = null;

        /// <summary>
        /// Public accessors over the private backing fields declared at the end of the class; none
        /// of them validates or clamps.
        /// </summary>
        public Fighter BoundFighter { get { return m_boundFighter; } set { m_boundFighter = value; } }
        public DataSkill Skill { get { return m_skill; } set { m_skill = value; } }
        public SkillColliderData SkillCollider { get { return m_skillCollider; } set { m_skillCollider = value; } }
        public BattleState State { get { return m_state; } set { m_state = value; } }
        public float AttackStartTimeValue { get { return m_attackStartTime; } set { m_attackStartTime = value; } }
        public float NextShadowTimeValue { get { return m_nextShadowTime; } set { m_nextShadowTime = value; } }
        public float AttackEndTimeValue { get { return m_attackEndTime; } set { m_attackEndTime = value; } }
        /// <summary>
        /// 1-based: hit N reads collider entry N-1. OnStart sets it to 1 and OnUpdate advances it
        /// after each hit until it reaches the collider count.
        /// </summary>
        public int HitIndex { get { return m_hitIndex; } set { m_hitIndex = value; } }
        /// <summary>
        /// Index of the next ShakeData entry to wait for. Entries fire in order, one at most per
        /// update.
        /// </summary>
        public int nShakeCount { get { return m_shakeCount; } set { m_shakeCount = value; } }
        /// <summary>
        /// Set to 1 when OnStart arms the action.
        /// </summary>
        public int AttackPhaseValue { get { return m_attackPhase; } set { m_attackPhase = value; } }
        public float ExtraTimeValue { get { return m_extraTime; } set { m_extraTime = value; } }


        /// <summary>
        /// Per-defender extra damage rate from awakening effects, keyed by fighter Id. It is
        /// cleared in OnStart and looked up by defender Id in ApplySkillDamage, and a later trigger
        /// overwrites an earlier entry rather than adding to it.
        /// </summary>
        public System.Collections.Generic.Dictionary<uint, float> TargetBuffDamageRate = new System.Collections.Generic.Dictionary<uint, float>();
        /// <summary>
        /// Attacker position taken at the end of OnStart; colliders whose offset type is Offset_Me
        /// are placed here.
        /// </summary>
        public Vector3 SelfHitPos;
        /// <summary>
        /// Anchor for Offset_Target colliders. For single targets it is the target's position at
        /// the default ground height; otherwise it comes from FightManager.GetAttackPos.
        /// </summary>
        public Vector3 TargetHitPos;
        /// <summary>
        /// Loaded from the BeAttackPowerRate config key in OnStart. ApplyDamage multiplies it by
        /// the fraction of MaxHP lost to get the power a hit fighter gains.
        /// </summary>
        public float BeAttackPowerRate = 0f;

        /// <summary>
        /// Attacker's skill level, read in OnStart before any awakening skill swap, so a replaced
        /// skill is still calculated at the original skill's level.
        /// </summary>
        private int nSkillLevel = 0;

        /// <summary>
        /// Starts Idle and Finished, so the action reads as inactive until OnStart runs.
        /// </summary>
        public AttackAction()
        {
            State = BattleState.Idle;
            Finished = true;
            if (TargetList != null)
            {
                TargetList.Clear();
            }
            this.SelTarget = null;
        }

        /// <summary>
        /// 激活显示物体
        /// </summary>
        public void ActiveObject()
        {
            // Expects Owner2 to be a Fighter and both ShadowObject and the target's
            // TempColliderObject to already exist; there is no null check here.
            Fighter owner = this.Owner2 as Fighter;
            owner.ShadowObject.SetActive(true);
            SelTarget.TempColliderObject.SetActive(true);
        }

        /// <summary>
        /// Rewrites the tint of the static shared material from the four ShadowColor config values
        /// before handing it out. Every renderer still sharing that material picks up the new
        /// colour.
        /// </summary>
        public void ShadowMaterial(out Material _mat)
        {
            SharedShadowMat.SetColor("_TintColor", new UnityEngine.Color((float)GameConfig.Instance.GetFloat("ShadowColorR"), (float)GameConfig.Instance.GetFloat("ShadowColorG"), (float)GameConfig.Instance.GetFloat("ShadowColorB"), (float)GameConfig.Instance.GetFloat("ShadowColorA")));
            _mat = SharedShadowMat;
            
        }
        protected override bool HasOwner()
        {
            return (this.Owner2 != null);
        }

        public override ActionState CreateResult()
        {
            return ActionState.Attack;
        }

        /// <summary>
        /// Teardown for both normal completion and early exits from OnStart and OnUpdate. It
        /// applies end-of-skill effects, resets targeting and state, and destroys every collider,
        /// afterimage and debug shape the action created.
        /// </summary>
        protected override void OnFinish()
        {
            if (FightManager.Instance.IsManualSkillState()) {
            }
            // Turns off the update-layer flag on the skill effect started in OnStart.
            EffectManager.Instance.SetEffectUpdateLayer(EffectId, false);
            Fighter fighter = this.Owner2 as Fighter;
            // Cast-move position is only committed here when the action stops in Attack or End.
            // WaitEnd is left out because the End branch of OnUpdate has already moved the
            // fighter.
            if (State == BattleState.End ||
                State == BattleState.Attack) {
                if (SkillCollider.bCastMove) {
                    // The elapsed time since nAttackTime is integer-divided by 33 to pick the
                    // frame of the cast animation; for example, 660 elapsed gives frame 20.
                    Vector3 ActionCastPosition = fighter.GetSkillCastPosition(strSkillAnim, (FightManager.Instance.m_nCurrFrameTime - nAttackTime) / 33);
                    Vector3 OutPos = fighter.Object.transform.TransformPoint(ActionCastPosition);
                    // Only the x of the animated cast position is taken; height and depth keep the
                    // fighter's current values.
                    OutPos.y = fighter.Pos.y;
                    OutPos.z = fighter.Pos.z;
                    fighter.Pos = OutPos;
                    if (fighter.planeObject != null)
                        fighter.planeObject.transform.localPosition = Vector3.zero;
                    fighter.Play("idle", 0, false);
                    fighter.ModelAnimator.SetBool("movecast", false);
                    Vector3 OffsetPos = fighter.Pos - fighter.InitPos;
                    
                    XDebug.Log(FightManager.Instance.m_nCurrFrameTime + " " + fighter.Id + " AttackBreak: PosOffset:(" + Mathf.Abs(OffsetPos.x).ToString("F4") + "," + Mathf.Abs(OffsetPos.y).ToString("F4") + ") Frame:" + (FightManager.Instance.m_nCurrFrameTime - nAttackTime) / 33);
                }
            }
            if (fighter != null && Skill != null)
            {
                // The Finished check makes this run at most once per action, because Finished is
                // set to true at the end of this method. A positive rate heals and a negative one
                // damages.
                if (Skill.SkillOverRecover != 0 && !Finished)
                {
                    // The rate is a fraction of MaxHP; for example, MaxHP 1000 and rate -0.1 give
                    // recoverHp -100.
                    int recoverHp = (int)((float)fighter.MaxHP * Skill.SkillOverRecover);
                    if (recoverHp > 0)
                    {
                        fighter.Hp = (uint)Math.Min(fighter.Hp + recoverHp, fighter.MaxHP);
                        fighter.ShowRecoverText((uint)recoverHp);
                    }
                    else
                    {
                        // Hp is unsigned, so the loss is compared before subtracting: with Hp 60
                        // and a loss of 100, Hp is set to 0 instead of wrapping around.
                        if (fighter.Hp > (-recoverHp))
                        {
                            fighter.Hp = (uint)(fighter.Hp + recoverHp);
                        }
                        else
                        {
                            fighter.Hp = 0;
                        }
                        fighter.ShowDamageText((uint)-recoverHp, 2, 240, false, false, false, false);
                    }
                    // If IsDead() holds after the HP change, the same relive roll and dead-state
                    // entry as in ApplyDamage are applied here.
                    if (fighter.IsDead())
                    {
                        // Relive is decided by a CheckOdds roll against ReliveOdds; on success the
                        // fighter is marked revivable with ReliveHP as a fraction of MaxHP, for
                        // example 0.3 of 1000 gives 300.
                        if ((fighter.ReliveOdds > 0) && (FightManager.Instance.CheckOdds(20001, fighter.ReliveOdds)))
                        {
                            fighter.m_bCanRelive = true;                           
                            fighter.m_nReliveHP = (uint)((float)fighter.MaxHP * fighter.ReliveHP);
                        }
                        // Moves to DeadBegin only from a non-dead state, so a fighter already in
                        // any dead phase is not restarted.
                        if (fighter != null && fighter.State != FightFlags.eFight_DeadBegin && fighter.State != FightFlags.eFight_DeadAnim
                            && fighter.State != FightFlags.eFight_DeadFade && fighter.State != FightFlags.eFight_DeadOver)
                        {
                            fighter.State = FightFlags.eFight_DeadBegin;
                            FightManager.Instance.RequestRefresh();
                        }
                    }
                }
            }

            // From here on the action is idle again, whichever path led into OnFinish.
            SelTarget = null;
            State = BattleState.Idle;
            Finished = true;
            // Only the Collider components are destroyed; the GameObject that carries them (the
            // owner's ShadowObject) is kept for the next hit.
            foreach (Collider col in HitColliders)
            {
                if (col != null)
                {
                    UnityEngine.Object.Destroy(col);
                }
            }
            HitColliders.Clear();
            foreach (GameObject obj in ShadowObjects)
            {
                GameObject gameobject = obj;
                if (gameobject != null)
                {
                    UnityEngine.Object.Destroy(gameobject);
                }
            }
            ShadowObjects.Clear();
            foreach (GameObject obj in DebugColliderObjects)
            {
                GameObject gameobject = obj;
                if (gameobject != null)
                {
                    UnityEngine.Object.Destroy(gameobject);
                }
            }
            DebugColliderObjects.Clear();
            // Refreshes head info so HP changes made above show up.
            FightManager.Instance.RefreshCharacterHeadInfo();
        }

        /// <summary>
        /// Turns a layer name into a single-bit mask; layer 8 gives 256. Unity returns -1 for an
        /// unknown name, and C# masks the shift count to 31, so the result is then int.MinValue.
        /// </summary>
        public int GetLayerMask(string strLayer)
        {
            return 1 << LayerMask.NameToLayer(strLayer);
        }

        //攻击触发的因子Key:被攻击者
        public Dictionary<uint, float> dicExecuteDamage = new Dictionary<uint, float>();

        /// <summary>
        /// Keyed by skill ID; an entry means this action's hits count as critical. It is filled
        /// once per action by OnAttackHit.
        /// </summary>
        public Dictionary<int, bool> bCrit = new Dictionary<int, bool>();
        /// <summary>
        /// Keyed by skill ID; marks that the crit roll was already made this action, so every later
        /// hit reuses the first result.
        /// </summary>
        public Dictionary<int, bool> bCalcCrit = new Dictionary<int, bool>();
        /// <summary>
        /// Once-per-action flags for the target status, self/team status and status cleaning steps.
        /// OnStart clears them and OnUpdate sets each one when its step runs.
        /// </summary>
        public bool bAddStatus = false;
        public bool bSelfStatus = false;
        public bool bCleanStatus = false;
        /// <summary>
        /// Seconds between afterimage snapshots and the size of the afterimage ring, both read from
        /// config in OnStart.
        /// </summary>
        public float ShadowInterval = 0f;
        public int ShadowCount = 0;        
        /// <summary>
        /// Collider index (HitIndex - 1) after which TimeSystem.StopTime is called; -1 turns this
        /// off.
        /// </summary>
        public int StopTimeHitIndex = -1;
        /// <summary>
        /// Arms the action. Any missing skill, collider data or required target ends it at once
        /// through OnFinish; otherwise it starts the animation, effects and camera, and precomputes
        /// awakening and execute rates for the hits that follow.
        /// </summary>
        protected override void OnStart()
        {
            // The awakening results are cleared before anything else, so an early return cannot
            // leave bonuses from the previous skill behind.
            bAOEDamage = false;

            FightManager.Instance.RefreshCharacterHeadInfo();
            bAwakeTrigger = false;
            fAwakeDamageRate = 0.0f;
            fSelfBuffDamageRate = 0.0f;
            TargetBuffDamageRate.Clear();
            // Initialized lazily because the material is static and shared by all instances.
            if (SharedShadowMat == null)
            {
                SharedShadowMat = Client.Instance.AlphaBlendedMat;
            }
            
            if (Skill == null)
            {
                OnFinish();
                return;
            }

            Fighter attacker = this.Owner2 as Fighter;
            // Read before the possible awakening swap below.
            nSkillLevel = attacker.GetSkillLevel(Skill.SkillID);
            //Awake Trigger
            {
                // Looks up awakening data by skill ID and the attacker's awakening level for it;
                // with no matching entry, this whole block is skipped.
                DataSkillAwake awakedata = DataSkillAwakeManager.GetInstance().GetDataBySkillID(Skill.SkillID, (sbyte)attacker.GetSkillAwakeLevel((uint)Skill.SkillID));
                if (awakedata != null)
                {
                    // Other_SkillAwake replaces the skill outright, so the collider data,
                    // animation and effects loaded below come from the skill whose ID is in
                    // TriggerParam1.
                    if (awakedata.TriggerEffect == (uint)ESkillAwakeTriggerEffect.Other_SkillAwake)
                    {
                        Skill = DataSkillManager.GetInstance().GetDataBySkillID((int)awakedata.TriggerParam1);
                    }
                    // Only SkillCalc triggers are decided at cast time; hit-based trigger types
                    // are decided by OnHitTrigger when damage lands.
                    if (awakedata.TriggerType == (uint)ESkillAwakeTriggerType.SkillCalc)
                    {
                        // The team's current combo count must be at least TriggerNeedHit before
                        // the trigger chance is rolled.
                        if (awakedata.TriggerNeedHit <= FightManager.Instance.CurrTeam.ComboNum)
                        {
                            if (FightManager.Instance.CheckOdds(22222, awakedata.TriggerRate))
                            {
                                List<Fighter> trigger = new List<Fighter>();
                                // Self_A takes the selected target, Foe_A the living DefendFighter
                                // entries, Self the attacker, and Foe the living AttackFighter
                                // entries; entries for which IsDead() is true are skipped.
                                switch ((uint)awakedata.TriggerTarget)
                                {
                                    case (uint)ESkillAwakeTarget.Self_A:
                                        trigger.Add(SelTarget);
                                        break;
                                    case (uint)ESkillAwakeTarget.Foe_A:
                                        {
                                            foreach (Fighter fighter in FightManager.Instance.DefendFighter)
                                            {
                                                if (fighter != null && !fighter.IsDead())
                                                {
                                                    trigger.Add(fighter);
                                                }
                                            }
                                        }
                                        break;
                                    case (uint)ESkillAwakeTarget.Self:
                                        trigger.Add(attacker);
                                        break;
                                    case (uint)ESkillAwakeTarget.Foe:
                                        {
                                            foreach (Fighter fighter in FightManager.Instance.AttackFighter)
                                            {
                                                if (fighter != null && !fighter.IsDead())
                                                {
                                                    trigger.Add(fighter);
                                                }
                                            }
                                        }
                                        break;
                                }
                                bool bDamageEffect = false;
                                // Only the damage-rate effects are handled at cast time; any other
                                // TriggerEffect value leaves bDamageEffect false, so nothing is
                                // armed here.
                                switch ((uint)awakedata.TriggerEffect)
                                {
                                    case (uint)ESkillAwakeTriggerEffect.Other_Damage:
                                        {
                                            // A flat extra damage rate that ApplySkillDamage
                                            // passes into CalcSkillDamage for every hit.
                                            fAwakeDamageRate = awakedata.TriggerParam1;
                                            bDamageEffect = true;
                                        }
                                        break;
                                    case (uint)ESkillAwakeTriggerEffect.Self_Buff:
                                        {
                                            foreach (Fighter fighter in trigger)
                                            {
                                                if (fighter != null && !fighter.IsDead())
                                                {
                                                    // The per-target bonus grows with the number of
                                                    // buffs, up to MaxBuffNum; for example, rate 0.1
                                                    // with MaxBuffNum 3 and 5 buffs gives 0.3.
                                                    float awakedamage = awakedata.TriggerParam1 * Math.Min(awakedata.MaxBuffNum, fighter.GetBuffNum());
                                                    if (TargetBuffDamageRate.ContainsKey(fighter.Id))
                                                    {
                                                        TargetBuffDamageRate[fighter.Id] = awakedamage;
                                                    }
                                                    else
                                                    {
                                                        TargetBuffDamageRate.Add(fighter.Id, awakedamage);
                                                    }
                                                }
                                            }
                                            bDamageEffect = true;
                                        }
                                        break;
                                    case (uint)ESkillAwakeTriggerEffect.Self_Debuff:
                                        {
                                            foreach (Fighter fighter in trigger)
                                            {
                                                if (fighter != null && !fighter.IsDead())
                                                {
                                                    float awakedamage = awakedata.TriggerParam1 * Math.Min(awakedata.MaxBuffNum, fighter.GetDebuffNum());
                                                    if (TargetBuffDamageRate.ContainsKey(fighter.Id))
                                                    {
                                                        TargetBuffDamageRate[fighter.Id] = awakedamage;
                                                    }
                                                    else
                                                    {
                                                        TargetBuffDamageRate.Add(fighter.Id, awakedamage);
                                                    }
                                                }
                                            }
                                            bDamageEffect = true;
                                        }
                                        break;
                                    case (uint)ESkillAwakeTriggerEffect.Self_Status:
                                        {
                                            foreach (Fighter fighter in trigger)
                                            {
                                                if (fighter != null && !fighter.IsDead())
                                                {
                                                    float awakedamage = awakedata.TriggerParam1 * Math.Min(awakedata.MaxBuffNum, fighter.GetStatusNum());
                                                    if (TargetBuffDamageRate.ContainsKey(fighter.Id))
                                                    {
                                                        TargetBuffDamageRate[fighter.Id] = awakedamage;
                                                    }
                                                    else
                                                    {
                                                        TargetBuffDamageRate.Add(fighter.Id, awakedamage);
                                                    }
                                                }
                                            }
                                            bDamageEffect = true;
                                        }
                                        break;
                                    case (uint)ESkillAwakeTriggerEffect.Foe_Buff:
                                        {
                                            // The Foe_ effects count the attacker's own buffs,
                                            // debuffs or statuses and store one shared rate rather
                                            // than a per-target one.
                                            fSelfBuffDamageRate = awakedata.TriggerParam1 * Math.Min(awakedata.MaxBuffNum, attacker.GetBuffNum());
                                            bDamageEffect = true;
                                        }
                                        break;
                                    case (uint)ESkillAwakeTriggerEffect.Foe_Debuff:
                                        {
                                            fSelfBuffDamageRate = awakedata.TriggerParam1 * Math.Min(awakedata.MaxBuffNum, attacker.GetDebuffNum());
                                            bDamageEffect = true;
                                        }
                                        break;
                                    case (uint)ESkillAwakeTriggerEffect.Foe_Status:
                                        {
                                            fSelfBuffDamageRate = awakedata.TriggerParam1 * Math.Min(awakedata.MaxBuffNum, attacker.GetStatusNum());
                                            bDamageEffect = true;
                                        }
                                        break;
                                }

                                // Setting bAwakeTrigger here makes OnHitTrigger return at once, so
                                // a cast-time trigger cannot fire a second time on hit.
                                if (bDamageEffect)
                                {
                                    bAwakeTrigger = true;
                                    // An AOE trigger turns even a single-target skill into a hit
                                    // on every defender by swapping TargetList.
                                    if (awakedata.TriggerAOE)
                                    {
                                        bAOEDamage = true;
                                        TargetList = FightManager.Instance.DefendFighter;
                                    }
                                }
                            }
                        }
                    }
                }
            }


            m_ManualSkillFeatureEffectID = 0;
            // Number of shakes used when a hit is blocked; the block shake duration is also
            // divided by it.
            BlockShakeNum = GameConfig.Instance.GetInt("BlockShakeNum");

            HitAddSP = GameConfig.Instance.GetFloat("HitAddSP");
            attacker.m_bSortLayer = true;
            // Without collider data there are no hit times, so the action ends before any
            // animation starts.
            SkillCollider = SkillColliderManager.Instance.GetSkillColliderData(Skill.ColliderID);
            if (SkillCollider == null)
            {
                OnFinish();
                return;
            }

            // Single-target skills need a selected target; other types use TargetList.
            if (Skill.AttackType == (uint)Common.ESkillAttackType.Single)
            {
                if (SelTarget == null)
                {
                    OnFinish();
                    return;
                }
            }
            // The Attack state is what makes OnUpdate start checking hit times.
            AttackPhaseValue = 1;
            State = BattleState.Attack;
#region Init Data
            bDropHPBall = false;

            if (FightManager.Instance.IsEnableFightLog())
            {
                FightManager.Instance.AddFightLog(attacker, SelTarget, FightManager.Instance.IsManualSkillState(), Skill.SkillID, -2, null);
            }
            FightManager fightMgr = FightManager.Instance;
            HitIndex = 1;
            nShakeCount = 0;
            // Float seconds are used for timing windows and statuses, while the integer
            // nAttackTime is the base for the cast-move frame count.
            AttackStartTimeValue = fightMgr.m_fCurrFrameTime;
            nAttackTime = fightMgr.m_nCurrFrameTime;
            if (SkillCollider.data.Count > 0)
            {
                // A first end time of the last collider's hittime plus 0.1 s. The End branch of
                // OnUpdate replaces it before WaitEnd compares against it.
                AttackEndTimeValue = fightMgr.m_fCurrFrameTime + SkillCollider.GetColliderData(SkillCollider.data.Count - 1).hittime + 0.1f;
            }
            NextShadowTimeValue = fightMgr.m_fCurrFrameTime;
            // Keeps the animator's movecast flag matching whether this skill moves the fighter
            // during the cast.
            if (attacker.ModelAnimator)
            {
                if (SkillCollider.bCastMove)
                {
                    attacker.ModelAnimator.SetBool("movecast", true);
                }
                else
                {
                    attacker.ModelAnimator.SetBool("movecast", false);
                }
            }
#endregion Init Data
            // Length of the skill animation, used to scale every collider hittime.
            AnimLength = attacker.GetAnimLength(Skill.GetSkillAction());

            nAnimTime = (int)(AnimLength * 1000);
            strSkillAnim = Skill.GetSkillAction();
            //播放技能动作
            if (attacker.ModelAnimator)
            {
                attacker.Play(Skill.GetSkillAction(), 0, false);
            }
            else
            {
                attacker.AnimationMgr.PlayAnimation(Skill.GetSkillAction(), AnimationManager.Priority.High, WrapMode.Once, true);
            }

            // A missing or zero-length clip falls back to 1 second, so hit times stay spread
            // instead of all landing at the start.
            if (AnimLength <= 0)
            {
                AnimLength = 1f;
                nAnimTime = 1000;
            }
            // Area skills play the cast and hit effects once at the computed attack position
            // without binding them to a target.
            if (Skill.AttackType != (uint)Common.ESkillAttackType.Single)
            {
                TargetHitPos = FightManager.Instance.GetAttackPos(Skill, attacker, SelTarget, false);
                Vector3 attackpos = FightManager.Instance.GetAttackPos(Skill, attacker, SelTarget, true);
                //创建技能特效
                EffectId = EffectManager.Instance.PlayEffectNamedCollider(Skill.EffectIndex, attacker.Id, 0, attackpos, "");
                fEffectTime = EffectManager.Instance.GetEffectLife(EffectId);
                EffectManager.Instance.PlayEffectNamedCollider(Skill.HitEffectIndex, attacker.Id, 0, attackpos, "");
            }
            else
            {
                // Single-target effects start at the attacker and are also registered as effect
                // colliders for the target under the skill ID.
                EffectId = EffectManager.Instance.PlayEffectNamedCollider(Skill.EffectIndex, attacker.Id, SelTarget.Id, attacker.Pos, Skill.SkillID.ToString());
				EffectManager.Instance.AddEffectCollider(Skill.EffectIndex, attacker.Id, SelTarget.Id, Skill.SkillID);
                fEffectTime = EffectManager.Instance.GetEffectLife(EffectId);
                EffectManager.Instance.PlayEffectNamedCollider(Skill.HitEffectIndex, attacker.Id, SelTarget.Id, attacker.Pos, Skill.SkillID.ToString());
				EffectManager.Instance.AddEffectCollider(Skill.HitEffectIndex, attacker.Id, SelTarget.Id, Skill.SkillID);
                // The target's position is flattened to the scene's default height so
                // ground-anchored colliders line up.
                if (SelTarget != null && SelTarget.Object != null)
                {
                    TargetHitPos = SelTarget.Object.transform.position;
                    TargetHitPos.y = GamePortal.Instance.DefaultHeight;
                }
            }
            // Non-single skills keep no target on the attacker and aim at the computed position
            // instead.
            if (Skill.AttackType != (uint)Common.ESkillAttackType.Single)
            {
                attacker.Target = null;
                attacker.AttackTargetPos = TargetHitPos;
            }
            attacker.UpdateLookAt();
            // Taken after UpdateLookAt() so the anchor uses the attacker's current position.
            SelfHitPos = attacker.Pos;
#region Damage
            nHitOverTime = 0;
            StartTime = FightManager.Instance.m_fCurrFrameTime;
            ShadowInterval = GameConfig.Instance.GetFloat("ShadowStep");
            ShadowCount = GameConfig.Instance.GetInt("ShadowNum");
            // The first afterimage needs the time to pass NextShadowTimeValue + ShadowInterval.
            // With an interval of 0.1 s and a start at 5.0 s, the first one appears after 5.2 s.
            NextShadowTimeValue = FightManager.Instance.m_fCurrFrameTime + ShadowInterval;
            BeAttackPowerRate = GameConfig.Instance.GetFloat("BeAttackPowerRate");
            fManualSkillEffectTime = 0f;
            // Only skills with a camera path get the close-up: the feature effect time is set and
            // the camera track starts here. OnUpdate pauses hit processing while that camera
            // plays.
            if (SkillCollider.strCameraPath != null && SkillCollider.strCameraPath.Length > 0)
            {
                fManualSkillEffectTime = FightManager.Instance.m_fCurrFrameTime + SkillCollider.fFeatureTime;
                CameraTestDataMgr.Instance.Play(SkillCollider.strCameraPath, attacker);
                FightManager.Instance.RequestRefresh();
            }
            dicExecuteDamage.Clear();
            // An idle target that has a block rate and ModelAnimator is switched into its defend pose, and
            // a block recovery time is scheduled. ApplySkillDamage then tests for that defend
            // animation when the hit lands.
            if (Skill.AttackType == (uint)(Common.ESkillAttackType.Single))
            {
                if (SelTarget != null && SelTarget.IsPlay(Game.Common.CAnimName.idle) && SelTarget.m_fInitBlockRate > 0 && SelTarget.ModelAnimator != null)
                {
                    SelTarget.Play("defend", 0, false);
                    SelTarget.ModelAnimator.SetBool("def", true);
                    SelTarget.m_fBlockRateRecoverTime = FightManager.Instance.m_fCurrFrameTime + FightManager.Instance.BlockRecoverInterval;
                }

                float fDamageRate1 = 0.0f;
                float fHPRate1 = 0.0f;
                // The skill's execute threshold grows with level. For example, KillTriggerHP 0.2
                // and KillTriggerHPUp 0.05 at level 3 give 0.3, so a target at 250/1000 HP gets
                // KillDamageRate + KillDamageRateUp * 2.
                if (Skill.KillTriggerHP > 0 || Skill.KillTriggerHPUp > 0)
                {
                    fHPRate1 = Skill.KillTriggerHP + Skill.KillTriggerHPUp * (attacker.GetSkillLevel(Skill.SkillID) - 1);
                    if ((float)SelTarget.Hp < (float)SelTarget.MaxHP * fHPRate1)
                    {
                        fDamageRate1 = Skill.KillDamageRate + Skill.KillDamageRateUp * (attacker.GetSkillLevel(Skill.SkillID) - 1);
                        dicExecuteDamage.Add(SelTarget.Id, fDamageRate1);
                    }
                }
                // A passive execute applies only if its HP threshold is met and its rate beats the
                // skill's own rate; the higher rate then replaces the skill's entry.
                if (attacker.PassiveExecuteDamageRate > 0.0f &&
                    attacker.PassiveExecuteTriggerRate > 0.0f)
                {
                    if ((float)SelTarget.Hp < (float)SelTarget.MaxHP * attacker.PassiveExecuteTriggerRate)
                    {
                        if (attacker.PassiveExecuteDamageRate > fDamageRate1)
                        {
                            if (dicExecuteDamage.ContainsKey(SelTarget.Id))
                            {
                                dicExecuteDamage[SelTarget.Id] = attacker.PassiveExecuteDamageRate;
                            }
                            else
                            {
                                dicExecuteDamage.Add(SelTarget.Id, attacker.PassiveExecuteDamageRate);
                            }
                        }
                    }
                }
            }
            else
            {
                // Same execute rules per target; null entries are skipped.
                for (int i = 0; i < TargetList.Count; i++)
                {
                    Fighter fighter = TargetList[i];
                    if (fighter == null)
                        continue;
                    float fDamageRate1 = 0.0f;
                    float fHPRate1 = 0.0f;
                    if (Skill.KillTriggerHP > 0 || Skill.KillTriggerHPUp > 0)
                    {
                        fHPRate1 = Skill.KillTriggerHP + Skill.KillTriggerHPUp * (attacker.GetSkillLevel(Skill.SkillID) - 1);
                        if ((float)fighter.Hp < (float)fighter.MaxHP * fHPRate1)
                        {
                            fDamageRate1 = Skill.KillDamageRate + Skill.KillDamageRateUp * (attacker.GetSkillLevel(Skill.SkillID) - 1);
                            dicExecuteDamage.Add(fighter.Id, fDamageRate1);
                        }
                    }
                    if (attacker.PassiveExecuteDamageRate > 0.0f &&
                        attacker.PassiveExecuteTriggerRate > 0.0f)
                    {
                        if ((float)fighter.Hp < (float)fighter.MaxHP * attacker.PassiveExecuteTriggerRate)
                        {
                            if (attacker.PassiveExecuteDamageRate > fDamageRate1)
                            {
                                if (dicExecuteDamage.ContainsKey(fighter.Id))
                                {
                                    dicExecuteDamage[fighter.Id] = attacker.PassiveExecuteDamageRate;
                                }
                                else
                                {
                                    dicExecuteDamage.Add(fighter.Id, attacker.PassiveExecuteDamageRate);
                                }
                            }
                        }
                    }
                }
            }
            // Crit is rolled fresh for each action, on its first hit.
            bCalcCrit.Clear();
            bCrit.Clear();
            // Per-skill cast counts are kept only for attackers for which IsHero() is true.
            if (attacker.IsHero())
            {
                if (FightManager.Instance.m_dicSkillCast.ContainsKey(Skill.SkillID))
                {
                    FightManager.Instance.m_dicSkillCast[Skill.SkillID] += 1;
                }
                else
                {
                    FightManager.Instance.m_dicSkillCast.Add(Skill.SkillID, 1);
                }
            }
            bAddStatus = false;
            bSelfStatus = false;
            bCleanStatus = false;
#endregion Damage
        }

        /// <summary>
        /// Destroys the Collider components from the last hit but keeps the object that carries
        /// them. It is called before each hit's colliders are built, after the hit, and once the
        /// fixed frame has passed.
        /// </summary>
        public void ClearHitColliders()
        {
            foreach (Collider col in HitColliders)
            {
                if (col != null)
                {
                    UnityEngine.Object.Destroy(col);
                }
            }
            HitColliders.Clear();
        }
#region Charge
        /// <summary>
        /// Callback run when the power-ball effect plays; it moves the drop record to the effect's
        /// position.
        /// </summary>
        public void OnPowerBallEffectPlay(UnityEngine.Vector3 vPos, int effectId)
        {
            FightManager.Instance.UpdateDropPosition(effectId, vPos);
        }

        /// <summary>
        /// Called once per landed damage hit. It clears the hit colliders and resets the pending
        /// clear, then may spawn a collectible power drop at the target.
        /// </summary>
        public void TryDropPowerBall(Fighter _Target)
        {
            nHitOverTime = 0;
            ClearHitColliders();
            // Drops are only possible for targets that have ModelAnimator, outside the manual-skill round,
            // and during the player's round or a PVP or auto-PVP fight.
            if (_Target != null && _Target.ModelAnimator != null && FightManager.Instance.GetState() != FightState.Round_ManualSkill && (FightManager.Instance.IsYouRound() || FightManager.Instance.IsAutoPVP() || FightManager.Instance.IsPVP()))
            {
                AnimatorStateInfo stateInfo = _Target.ModelAnimator.GetCurrentAnimatorStateInfo(0);
                // Needs both the global drop switch and a successful CheckAPOdds roll; the effect
                // ID is registered with AddAPDrop so the callback above can update it.
                if (FightManager.Instance.m_bPowerBallDrop && FightManager.Instance.CheckAPOdds())
                {
                    int dropEffectId = EffectManager.Instance.PlayEffectDelayable(GameConfig.Instance.GetInt("GetAPEffect"), _Target.Pos, _Target.Pos, new Action<Vector3, int>(OnPowerBallEffectPlay), true);
                    FightManager.Instance.AddAPDrop(_Target.Pos, dropEffectId);
                }
            }
        }

#endregion
        /// <summary>
        /// Fixed-frame count of the last hit. Zero means nothing is pending; otherwise the
        /// colliders are cleared once FixedFrameCount moves past it.
        /// </summary>
        public int nHitOverTime = 0;
        /// <summary>
        /// ID of the main skill effect. It is scaled with the model and has its update layer flag
        /// turned off in OnFinish.
        /// </summary>
        public int EffectId = 0;
        /// <summary>
        /// Colliders added to the owner's ShadowObject for the current hit.
        /// </summary>
        public List<UnityEngine.Collider> HitColliders = new List<UnityEngine.Collider>();
        /// <summary>
        /// Visible shapes that show the colliders while aiming is being tested; each lives for one
        /// update only.
        /// </summary>
        public List<UnityEngine.GameObject> DebugColliderObjects = new List<UnityEngine.GameObject>();
        /// <summary>
        /// Ring position of the afterimage to reuse next.
        /// </summary>
        public int ShadowIndex = 0;
        public List<UnityEngine.GameObject> ShadowObjects = new List<UnityEngine.GameObject>();
        /// <summary>
        /// Runs every frame while the action is active. It maintains afterimages and model scale,
        /// fires camera shakes, then either runs the close-up sequence or advances statuses, hits
        /// and the end states.
        /// </summary>
        protected override void OnUpdate()
        {
            // Debug collider shapes from the previous update are removed first, so each one is
            // visible for a single frame.
            foreach (GameObject obj in DebugColliderObjects)
            {
                if (obj != null)
                {
                    UnityEngine.Object.Destroy(obj);
                }
            }
            DebugColliderObjects.Clear();
            Fighter owner = this.Owner2 as Fighter;
            // Nothing advances while the owner lacks ModelAnimator or its scene object, and the action
            // does not finish on its own in that case.
            if (owner.ModelAnimator == null || owner.Object == null)
            {
                return;
            }
            FightManager fightMgr = FightManager.Instance;
            // Afterimages are only made while IsFightBreak() holds.
            if (fightMgr.IsFightBreak())
            {
                // A snapshot is due once the time is past the last snapshot plus ShadowInterval.
                if (fightMgr.m_fCurrFrameTime > NextShadowTimeValue + ShadowInterval)
                {
                    MeshFilter _mf = null;
                    MeshRenderer _mr = null;
                    // The ring grows to ShadowCount objects and then reuses them in order; with
                    // ShadowCount 4 the index runs 0, 1, 2, 3, 0.
                    if (ShadowObjects.Count < ShadowCount)
                    {
                        GameObject obj = new GameObject("shadow");
                        ShadowObjects.Add(obj);
                        ShadowIndex = ShadowObjects.Count - 1;
                        _mf = ShadowObjects[ShadowIndex].AddComponent<MeshFilter>();
                        _mr = ShadowObjects[ShadowIndex].AddComponent<MeshRenderer>();
                    }
                    else
                    {
                        ShadowIndex++;
                        if (ShadowIndex >= ShadowCount)
                        {
                            ShadowIndex = 0;
                        }
                        _mf = ShadowObjects[ShadowIndex].GetComponent<MeshFilter>();
                        _mr = ShadowObjects[ShadowIndex].GetComponent<MeshRenderer>();
                    }
                    if (_mf != null && _mr != null && owner.BodySkinnedRenderer != null)
                    {
                        // Clearing the mesh makes the MeshFilter.mesh getter create a fresh mesh,
                        // so BakeMesh writes the current skinned pose into a new mesh instead of
                        // the old snapshot.
                        UnityEngine.Object.Destroy(_mf.sharedMesh);
                        _mf.mesh = null;
                        owner.BodySkinnedRenderer.BakeMesh(_mf.mesh);
                        ShadowObjects[ShadowIndex].name = "shadow";
                        ShadowObjects[ShadowIndex].transform.position = owner.BodySkinnedRenderer.transform.position;
                        ShadowObjects[ShadowIndex].transform.rotation = owner.BodySkinnedRenderer.transform.rotation;
                        ShadowObjects[ShadowIndex].layer = owner.Object.layer;
                        SharedShadowMat.SetColor("_TintColor", new UnityEngine.Color((float)GameConfig.Instance.GetFloat("ShadowColorR"), (float)GameConfig.Instance.GetFloat("ShadowColorG"), (float)GameConfig.Instance.GetFloat("ShadowColorB"), (float)GameConfig.Instance.GetFloat("ShadowColorA")));
                        // The instance the last snapshot made for this object goes first.
                        if (_mr.sharedMaterial != SharedShadowMat)
                            UnityEngine.Object.Destroy(_mr.sharedMaterial);
                        _mr.material = SharedShadowMat;
                        // Reading Renderer.material gives each afterimage its own material
                        // instance. The texture, queue and fading tint are therefore per object,
                        // and the queue is 100 below the body's.
                        _mr.material.mainTexture = owner.BodySkinnedRenderer.material.mainTexture;
                        _mr.material.renderQueue = owner.BodySkinnedRenderer.material.renderQueue - 100;
                        NextShadowTimeValue = fightMgr.m_fCurrFrameTime;
                    }
                }
                // Every afterimage fades each frame; for example, ShadowAlpha 2 with a frame of
                // 0.05 s takes 0.1 off the alpha.
                foreach (GameObject obj in ShadowObjects)
                {
                    GameObject gameobject = obj;
                    MeshRenderer _mr = gameobject.GetComponent<MeshRenderer>();
                    if (_mr.material.HasProperty("_TintColor"))
                    {
                        Color _ac = _mr.material.GetColor("_TintColor");
                        _ac.a -= GameConfig.Instance.GetFloat("ShadowAlpha") * Time.deltaTime;
                        _mr.material.SetColor("_TintColor", _ac);
                    }
                }
            }
            // A Ready action restarts the attack clock here, so hit times count from this frame
            // rather than from OnStart.
            if (State == BattleState.Ready)
            {
                State = BattleState.Attack;
                HitIndex = 1;
                nShakeCount = 0;
                AttackStartTimeValue = FightManager.Instance.m_fCurrFrameTime;
                nAttackTime = FightManager.Instance.m_nCurrFrameTime;
                if (SkillCollider.data.Count > 0)
                {
                    AttackEndTimeValue = FightManager.Instance.m_fCurrFrameTime + SkillCollider.GetColliderData(SkillCollider.data.Count - 1).hittime + 0.1f;
                }
                NextShadowTimeValue = FightManager.Instance.m_fCurrFrameTime;
            }
            else
            {
                // Scales the model up and back down over the animation when both the target scale
                // and the start time are non-zero.
                if (SkillCollider.fModelScale != 0 && SkillCollider.fScaleStartTime != 0)
                {
                    float fRuntime = FightManager.Instance.m_fCurrFrameTime - AttackStartTimeValue;
                    float fScale = 1;

                    // Ramp-up: with fModelScale 1.5 and fScaleStartTime 0.2, a runtime of 0.1
                    // gives 1 + 0.5 * 0.1 / 0.2 = 1.25.
                    if (fRuntime < SkillCollider.fScaleStartTime)
                    {
                        fScale += (SkillCollider.fModelScale - 1) * fRuntime / SkillCollider.fScaleStartTime;
                    }
                    else if (fRuntime < SkillCollider.fScaleEndTime)
                    {
                        fScale = SkillCollider.fModelScale;
                    }
                    else if (fRuntime <= AnimLength)
                    {
                        fScale = SkillCollider.fModelScale;
                        fScale += (1 - SkillCollider.fModelScale) * Mathf.Pow((fRuntime - SkillCollider.fScaleEndTime) / (AnimLength - SkillCollider.fScaleEndTime), 2);
                    }
                    // The result is clamped to the range from 1 to fModelScale, so it never goes
                    // past either end.
                    if (fScale > SkillCollider.fModelScale)
                    {
                        fScale = SkillCollider.fModelScale;
                    }
                    if (fScale < 1)
                    {
                        fScale = 1;
                    }
                    
                    
                    Vector3 v1 = owner.Object.transform.localScale;
                    // The sign of x is kept so the fighter still faces the same way while being
                    // scaled.
                    v1.Set(v1.x > 0 ? fScale : -fScale, fScale, fScale);
                    owner.Object.transform.localScale = v1;
                    if (EffectId != 0)
                    {
                        EffectManager.Instance.SetEffectScale(EffectId, fScale);
                    }                    
                }
            }
            // Only the next shake entry is checked. Once its time has passed, the index moves on
            // even if ShakeLife is 0 and nothing shakes.
            ShakeData nShake = SkillCollider.GetShakeData(nShakeCount);
            if (nShake != null)
            {
                if (fightMgr.m_fCurrFrameTime >= AttackStartTimeValue + nShake.ShakeTime)
                {
                    nShakeCount++;
                    if (nShake.ShakeLife > 0)
                    {
                        CameraShaker.Instance.Start(nShake.ShakeLife, nShake.ShakeFrequency, nShake.ShakeDeltaMin, nShake.ShakeDeltaMax);
                    }
                }
            }
            // While the camera track plays, only the close-up effect is handled; statuses, hits
            // and end states wait until it stops.
            if (CameraTestDataMgr.Instance.IsPlay())
            {
                if (m_ManualSkillFeatureEffectID == 0)
                {
                    // The close-up effect appears once the time passes start + fFeatureTime. Its
                    // six texture slots get the owner's feature texture and the skill-name dialog
                    // is shown.
                    if (fManualSkillEffectTime != 0 && fightMgr.m_fCurrFrameTime > fManualSkillEffectTime)
                    {
                        int skilleffect = EffectManager.Instance.PlayEffectAtPosition(GameConfig.Instance.GetInt("ManualSkillFeatureEffect"), this.Owner2.Id, Vector3.zero);
                        EffectManager.Instance.SetEffectTexture(skilleffect, "bisha_full_a", owner.FeatureTexturePath, Vector4.zero);
                        EffectManager.Instance.SetEffectTexture(skilleffect, "bisha_full_b", owner.FeatureTexturePath, Vector4.zero);
                        EffectManager.Instance.SetEffectTexture(skilleffect, "bisha_full_c", owner.FeatureTexturePath, Vector4.zero);
                        EffectManager.Instance.SetEffectTexture(skilleffect, "bisha_full_d", owner.FeatureTexturePath, Vector4.zero);
                        EffectManager.Instance.SetEffectTexture(skilleffect, "bisha_full_e", owner.FeatureTexturePath, Vector4.zero);
                        EffectManager.Instance.SetEffectTexture(skilleffect, "bisha_full_f", owner.FeatureTexturePath, Vector4.zero);

                        // From here on fManualSkillEffectTime is the removal time, 2 seconds
                        // later.
                        fManualSkillEffectTime = fightMgr.m_fCurrFrameTime + 2f;
                        m_ManualSkillFeatureEffectID = skilleffect;
                        Game.Common.Singleton<UIManager>.singleton.SetVisible("DlgFightSkillName", true, "");
                    }
                }
                else if (m_ManualSkillFeatureEffectID != 0)
                {
                    // Removes the close-up and hides the skill-name dialog; both values go back to
                    // 0 so the effect can be shown again.
                    if (fightMgr.m_fCurrFrameTime > fManualSkillEffectTime)
                    {
                        EffectManager.Instance.DestroyEffect(m_ManualSkillFeatureEffectID);
                        Game.Common.Singleton<UIManager>.singleton.SetVisible("DlgFightSkillName", false, "");
                        m_ManualSkillFeatureEffectID = 0;
                        fManualSkillEffectTime = 0;
                    }
                }
            }
            else
            {
                // The colliders of the last hit are removed once the next fixed frame has started.
                if (nHitOverTime != 0)
                {
                    if (fightMgr.FixedFrameCount > nHitOverTime)
                    {
                        ClearHitColliders();
                        nHitOverTime = 0;
                    }
                }
                // During Attack and End, planeObject follows the animated cast position at ground
                // height; OnFinish or the End branch commits the real position later.
                if (State != BattleState.WaitEnd)
                    if (SkillCollider.bCastMove)
                    {
                        if (owner.planeObject != null)
                        {
                            Vector3 ActionCastPosition = owner.GetSkillCastPosition(strSkillAnim, (FightManager.Instance.m_nCurrFrameTime - nAttackTime) / 33);
                            Vector3 OutPos = owner.Object.transform.TransformPoint(ActionCastPosition);
                            OutPos.y = GamePortal.Instance.DefaultHeight;
                            OutPos.z = owner.Pos.z;
                            owner.planeObject.transform.position = OutPos;
                        }
                    }
                // Self and team statuses are applied once, after fSelfStatusTime seconds.
                if (FightManager.Instance.m_fCurrFrameTime - AttackStartTimeValue >= SkillCollider.fSelfStatusTime && !bSelfStatus)
                {
                    bool bStatusEffect = false;
                    int iIndex = 0;
                    for (; iIndex < Skill.SelfStatus.Count; iIndex++)
                    {
                        owner.AddStatus(Skill.SelfStatus[iIndex], owner.GetSkillLevel(Skill.SkillID), owner);
                        bStatusEffect = true;
                    }
                    if (bStatusEffect)
                    {
                        owner.ProcessStatus(false, false, false);
                        DlgBase<HeadInfoDialog, CharacterInfo>.singleton.Refresh(owner);
                    }
                    bool bTeamStatus = false;
                    iIndex = 0;
                    // Team statuses go to every AttackFighter entry for which IsDead() is false.
                    // Each of them is then processed and its head info refreshed once all statuses
                    // are added.
                    for (; iIndex < Skill.TeamStatus.Count; iIndex++)
                    {
                        for (int j = 0; j < fightMgr.AttackFighter.Count; j++)
                        {
                            if (fightMgr.AttackFighter[j] != null && !fightMgr.AttackFighter[j].IsDead())
                            {
                                fightMgr.AttackFighter[j].AddStatus(Skill.TeamStatus[iIndex], owner.GetSkillLevel(Skill.SkillID), owner);
                            }
                        }
                        bTeamStatus = true;
                    }
                    if (bTeamStatus)
                    {
                        for (int j = 0; j < fightMgr.AttackFighter.Count; j++)
                        {
                            if (fightMgr.AttackFighter[j] != null && !fightMgr.AttackFighter[j].IsDead())
                            {
                                fightMgr.AttackFighter[j].ProcessStatus(false, false, false);
                                DlgBase<HeadInfoDialog, CharacterInfo>.singleton.Refresh(fightMgr.AttackFighter[j]);
                            }
                        }
                    }
                    bSelfStatus = true;
                }
                // Target statuses are applied once, after fAddStatusTime seconds, with one chance
                // roll per target.
                if (!bAddStatus && FightManager.Instance.m_fCurrFrameTime - AttackStartTimeValue >= SkillCollider.fAddStatusTime)
                {
                    if (FightManager.Instance.bEnableFileLog)
                        FightManager.Instance.LogToFile(FightManager.Instance.m_fCurrFrameTime - FightManager.Instance.fRoundStartTryAttackTime + " " + this.Skill.SkillID + " AddStatus " + (FightManager.Instance.m_fCurrFrameTime - AttackStartTimeValue) + " >= " + SkillCollider.fAddStatusTime);
                    if (TargetList != null)
                    {
                        foreach (Fighter fighter in TargetList)
                        {
                            // The roll is reduced modulo 10000, so AddStatusRate is compared on a
                            // 0–9999 scale; a rate of 2500 passes when the reduced roll is below
                            // 2500.
                            if (fighter != null && !fighter.IsDead() && FightManager.Instance.random(10000) % 10000 < Skill.AddStatusRate)
                            {
                                bool bStatusEffect = false;
                                int iIndex = 0;
                                for (; iIndex < Skill.AddStatus.Count; iIndex++)
                                {
                                    fighter.AddStatus(Skill.AddStatus[iIndex], owner.GetSkillLevel(Skill.SkillID), owner);
                                    bStatusEffect = true;
                                }
                                if (bStatusEffect)
                                {
                                    fighter.ProcessStatus(false, false, false);
                                    DlgBase<HeadInfoDialog, CharacterInfo>.singleton.Refresh(fighter);
                                }
                            }
                        }
                    }
                    else if (SelTarget != null)
                    {
                        if (SelTarget != null && !SelTarget.IsDead() && FightManager.Instance.random(10006) % 10000 < Skill.AddStatusRate)
                        {
                            bool bStatusEffect = false;
                            int iIndex = 0;
                            for (; iIndex < Skill.AddStatus.Count; iIndex++)
                            {
                                SelTarget.AddStatus(Skill.AddStatus[iIndex], owner.GetSkillLevel(Skill.SkillID), owner);
                                bStatusEffect = true;
                            }
                            if (bStatusEffect)
                            {
                                SelTarget.ProcessStatus(false, false, false);
                                DlgBase<HeadInfoDialog, CharacterInfo>.singleton.Refresh(SelTarget);
                            }
                        }
                    }
                    bAddStatus = true;
                }
                // Status cleaning runs once, after CleanStatusTime seconds, and only when
                // CleanStatusRate is positive; the flag is set first.
                if (!bCleanStatus && Skill.CleanStatusRate > 0 && FightManager.Instance.m_fCurrFrameTime - AttackStartTimeValue >= Skill.CleanStatusTime)
                {
                    bCleanStatus = true;
                    if (TargetList != null)
                    {
                        foreach (Fighter fighter in TargetList)
                        {
                            if (fighter != null && !fighter.IsDead())
                            {
                                bool bCleanEffect = false;
                                int iIndex = 0;
                                // Each target gets CleanStatusNum separate chances, each rolled
                                // against CleanStatusRate. The tip and refresh only appear if at
                                // least one CleanStatus call returned true.
                                for (; iIndex < Skill.CleanStatusNum; iIndex++)
                                {
                                    if (FightManager.Instance.random(10004) % 10000 < Skill.CleanStatusRate)
                                    {
                                        if (fighter.CleanStatus(Skill.CleanBuff ? 1 : 0))
                                        {
                                            bCleanEffect = true;
                                        }
                                    }
                                }
                                if (bCleanEffect)
                                {
                                    if (Skill.CleanBuff)
                                    {
                                        fighter.PushStatusTip(Client.Instance.GetString("CleanBuffTip"));
                                    }
                                    else
                                    {
                                        fighter.PushStatusTip(Client.Instance.GetString("CleanDebuffTip"));
                                    }
                                    fighter.ProcessStatus(false, false, false);
                                    DlgBase<HeadInfoDialog, CharacterInfo>.singleton.Refresh(fighter);
                                }
                            }
                        }
                    }
                    else if (SelTarget != null && !SelTarget.IsDead())
                    {
                        bool bCleanEffect = false;
                        int iIndex = 0;
                        for (; iIndex < Skill.CleanStatusNum; iIndex++)
                        {
                            if (FightManager.Instance.random(10003) % 10000 < Skill.CleanStatusRate)
                            {
                                if (SelTarget.CleanStatus(Skill.CleanBuff ? 1 : 0))
                                {
                                    bCleanEffect = true;
                                }
                            }
                        }
                        if (bCleanEffect)
                        {
                            if (Skill.CleanBuff)
                            {
                                SelTarget.PushStatusTip(Client.Instance.GetString("CleanBuffTip"));
                            }
                            else
                            {
                                SelTarget.PushStatusTip(Client.Instance.GetString("CleanDebuffTip"));
                            }
                            SelTarget.ProcessStatus(false, false, false);
                            DlgBase<HeadInfoDialog, CharacterInfo>.singleton.Refresh(SelTarget);
                        }
                    }
                }
                // In Attack, each update waits for the hit time of collider entry HitIndex - 1 and
                // fires at most one hit.
                if (State == BattleState.Attack)
                {
                    // A missing collider entry ends the action at once.
                    ColliderData vAttackData = SkillCollider.GetColliderData(HitIndex - 1);
                    if (vAttackData == null)
                    {
                        OnFinish();
                        return;
                    }
                    // hittime is a fraction of the animation length, and the result is compared
                    // against the integer frame clock. For example, hittime 0.5, AnimLength 2 and
                    // a start at 10.0 s give 11000.
                    int nHitTime = (int)((vAttackData.hittime * AnimLength + AttackStartTimeValue) * 1000f);
                    if (fightMgr.m_nCurrFrameTime >= nHitTime)
                    {
                        if (fightMgr.bEnableFileLog)
                        {
                            fightMgr.LogToFile("AttackHit:" + FightManager.Instance.m_nCurrFrameTime + " > " + nHitTime + " hit:" + vAttackData.hittime + " anim:" + AnimLength + " attack:" + AttackStartTimeValue);
                        }
                        {
                            // Defend animation speeds are reset before the hit is applied.
                            fightMgr.ResetDefendAnimSpeed();
                            // Area skills and AOE awakening triggers hit every TargetList entry
                            // for which IsDeadOrDying() is false, without building colliders.
                            if (Skill.AttackType != (uint)Common.ESkillAttackType.Single
                                || bAOEDamage
                                )
                            {
                                foreach (Fighter fighter in TargetList)
                                {
                                    if (fighter != null && !fighter.IsDeadOrDying())
                                    {
                                        OnAttackHit(owner, fighter, Skill, SkillCollider, HitIndex, 0, vAttackData.fDamageRate);                                       
                                    }
                                }
                            }
                            else
                            {
                                // Single-target hits build this hit's trigger colliders on the
                                // owner's ShadowObject, record statistics and apply the hit.
                                if (SelTarget != null)
                                {
                                    fightMgr.m_uAttackNum++;
                                    // Colliders from the previous hit are removed before new ones
                                    // are added.
                                    ClearHitColliders();
                                    // The carrier object is created once per owner, on the
                                    // Collider layer, and kept between hits.
                                    if (owner.ShadowObject == null)
                                    {
                                        GameObject gameobject = new GameObject(owner.Id + "_AtkObj");
                                        gameobject.layer = LayerMask.NameToLayer("Collider");
                                        owner.ShadowObject = gameobject;
                                        XDebug.Log("AttackUpdate " + gameobject.name);     
                                    }
                                    bool bMatch = false;
                                    if (owner.ShadowObject != null && SelTarget.TempColliderObject != null)
                                    {
                                        owner.ShadowObject.SetActive(true);
                                        SelTarget.TempColliderObject.SetActive(true);
                                        // Renamed for each hit as ownerId_skillId_hitIndex.
                                        owner.ShadowObject.name = owner.Id + "_" + Skill.SkillID + "_" + HitIndex;
                                        if (HitIndex - 1 < SkillCollider.data.Count)
                                        {
                                            ColliderData vChild = SkillCollider.GetColliderData(HitIndex - 1);
                                            // Offset_Me places the colliders at the attacker's
                                            // start position and Offset_Target at the target
                                            // anchor; any other type leaves the object where it
                                            // was.
                                            if (vChild.offsettype == ColliderOffsetType.Offset_Me)
                                            {
                                                owner.ShadowObject.transform.position = SelfHitPos;
                                            }
                                            else if (vChild.offsettype == ColliderOffsetType.Offset_Target)
                                            {
                                                owner.ShadowObject.transform.position = TargetHitPos;
                                            } 
                                            foreach (ColliderBase vBase in vChild.lCollider)
                                            {
                                                bMatch = true;
                                                switch (vBase.type)
                                                {
                                                    case ColliderType.Collider_Box:
                                                        {
                                                            ColliderBox c = vBase as ColliderBox;
                                                            BoxCollider Box = owner.ShadowObject.AddComponent<BoxCollider>();
                                                            Box.isTrigger = true;
                                                            Box.center = c.center;
                                                            // When the owner faces left (negative x scale), the
                                                            // centre is mirrored; (1, 0, 0) becomes (-1, 0, 0).
                                                            if (owner.Object.transform.localScale.x < 0)
                                                            {
                                                                Vector3 _center = new Vector3(-Box.center.x, Box.center.y, Box.center.z);
                                                                Box.center = _center;
                                                            }
                                                            Box.size = c.size;
                                                            HitColliders.Add(Box);

                                                            // While aiming is being tested, a magenta cube of
                                                            // the collider's size is drawn; it is removed on the
                                                            // next update.
                                                            if (fightMgr.IsSkillAimingState)
                                                            {
                                                                GameObject glf = UnityEngine.GameObject.CreatePrimitive(PrimitiveType.Cube);
                                                                glf.transform.localPosition = owner.ShadowObject.transform.position + Box.center;
                                                                glf.transform.localScale = c.size;
                                                                glf.name = "collider_Skill" + Skill.SkillID + "_Hit" + HitIndex;
                                                                glf.layer = LayerMask.NameToLayer("Collider");
                                                                glf.GetComponent<Renderer>().material.color = new Color(1, 0, 1);
                                                                DebugColliderObjects.Add(glf);
                                                            }
                                                        }
                                                        break;
                                                    case ColliderType.Collider_Sphere:
                                                        {
                                                            ColliderSphere c = vBase as ColliderSphere;
                                                            SphereCollider Sphere = owner.ShadowObject.AddComponent<SphereCollider>();
                                                            Sphere.isTrigger = true;
                                                            Sphere.center = c.center;
                                                            if (owner.Object.transform.localScale.x < 0)
                                                            {
                                                                Vector3 _center = new Vector3(-Sphere.center.x, Sphere.center.y, Sphere.center.z);
                                                                Sphere.center = _center;
                                                            }
                                                            Sphere.radius = c.radius;
                                                            HitColliders.Add(Sphere);

                                                            // The debug sphere's scale is the diameter, twice
                                                            // the collider radius.
                                                            if (fightMgr.IsSkillAimingState)
                                                            {
                                                                GameObject glf = UnityEngine.GameObject.CreatePrimitive(PrimitiveType.Sphere);
                                                                glf.transform.localPosition = owner.ShadowObject.transform.position + Sphere.center;
                                                                glf.transform.localScale = new Vector3(c.radius * 2, c.radius * 2, c.radius * 2);
                                                                glf.name = "collider_Skill" + Skill.SkillID + "_Hit" + HitIndex;
                                                                glf.layer = LayerMask.NameToLayer("Collider");
                                                                glf.GetComponent<Renderer>().material.color = new Color(1, 0, 1);
                                                                DebugColliderObjects.Add(glf);
                                                            }
                                                        }
                                                        break;
                                                }
                                            }
                                            // The hit counts only if the entry defines at least
                                            // one box or sphere. Damage is then applied directly
                                            // to the selected target; no physics overlap is
                                            // tested.
                                            if (bMatch)
                                            {
                                                // Hit-point and hit counts are kept per skill only
                                                // for attackers for which IsHero() is true.
                                                if (owner.IsHero())
                                                {
                                                    if (FightManager.Instance.m_dicSkillHitPoint.ContainsKey(Skill.SkillID))
                                                    {
                                                        FightManager.Instance.m_dicSkillHitPoint[Skill.SkillID] += 1;
                                                    }
                                                    else
                                                    {
                                                        FightManager.Instance.m_dicSkillHitPoint.Add(Skill.SkillID, 1);
                                                    }
                                                    if (FightManager.Instance.m_dicSkillHit.ContainsKey(Skill.SkillID))
                                                    {
                                                        FightManager.Instance.m_dicSkillHit[Skill.SkillID] += 1;
                                                    }
                                                    else
                                                    {
                                                        FightManager.Instance.m_dicSkillHit.Add(Skill.SkillID, 1);
                                                    }
                                                }
                                                OnAttackHit(owner, SelTarget, Skill, SkillCollider, HitIndex, 0, vChild.fDamageRate);
                                            }
                                        }
                                        // Colliders are removed right after the hit they were
                                        // built for.
                                        ClearHitColliders();
                                    }
                                }
                            }
                            // HitIndex has not yet moved on, so HitIndex - 1 is the index of the
                            // collider that just hit.
                            if (StopTimeHitIndex != -1 && StopTimeHitIndex == HitIndex - 1)
                            {
                                Game.Common.TimeSystem.StopTime();
                            }
                            if (fightMgr.m_bNextStopFight)
                            {
                                Game.Common.TimeSystem.StopTime();
                            }
                            // Either the next entry becomes current, or after the last one the
                            // action moves to End. Both paths record the fixed frame so the
                            // colliders get cleared.
                            if (HitIndex < SkillCollider.data.Count)
                            {
                                nHitOverTime = fightMgr.FixedFrameCount;
                                HitIndex++;
                            }
                            else
                            {
                                State = BattleState.End;
                                if (SkillCollider.data.Count > 0)
                                {
                                    nHitOverTime = fightMgr.FixedFrameCount;
                                }
                                else
                                {
                                    nHitOverTime = fightMgr.FixedFrameCount;
                                }
                            }
                        }
                    }
                }
                // End waits for the animation, or the longer of animation and effect, before
                // leaving the attack pose.
                if (State == BattleState.End)
                {
                    // For attackers for which IsHero() is true, only the animation length counts,
                    // so a longer effect does not delay them.
                    float fAnimTime = Mathf.Max(AnimLength, fEffectTime);
                    if (owner.IsHero())
                    {
                        fAnimTime = AnimLength;
                    }
                    if (FightManager.Instance.m_fCurrFrameTime >= AttackStartTimeValue + fAnimTime)
                    {
                        // Commits the cast-move position: x follows the animated root, y and z
                        // stay, and planeObject returns to the fighter's origin.
                        if (SkillCollider.bCastMove)
                        {
                            Vector3 ActionCastPosition = owner.GetSkillCastPosition(strSkillAnim, (FightManager.Instance.m_nCurrFrameTime - nAttackTime) / 33);
                            Vector3 OutPos = owner.Object.transform.TransformPoint(ActionCastPosition);
                            OutPos.y = owner.Pos.y;
                            OutPos.z = owner.Pos.z;
                            owner.Pos = OutPos;
                            if (owner.planeObject != null)
                                owner.planeObject.transform.localPosition = Vector3.zero;
                            owner.m_bSortLayer = false;
                            owner.Play(Game.Common.CAnimName.idle, 0, false);
                            owner.ModelAnimator.SetBool("movecast", false);
                            Vector3 OffsetPos = owner.Pos - owner.InitPos;
                            XDebug.Log(FightManager.Instance.m_nCurrFrameTime + " " + owner.Id + " AttackEnd: PosOffset:(" + Mathf.Abs(OffsetPos.x).ToString("F4") + "," + Mathf.Abs(OffsetPos.y).ToString("F4") + ") Frame:" + (FightManager.Instance.m_nCurrFrameTime - nAttackTime) / 33);
                        }

                        // 张飞是单段 没播idle
                        if (SkillCollider.strCameraPath != null && SkillCollider.strCameraPath.Length > 0)
                        {
                            owner.Play(Game.Common.CAnimName.idle, 0, false);
                        }

                        // If the fighter is not idle during a fight, the move flag is cleared.
                        if (!this.Owner2.IsPlay(Game.Common.CAnimName.idle) && FightManager.Instance.IsFighting()
                            && this.Owner2.ModelAnimator != null)
                        {
                            this.Owner2.ModelAnimator.SetBool("move", false);
                        }
                        // WaitEnd gives a fixed 0.1 s tail before OnFinish.
                        State = BattleState.WaitEnd;
                        AttackEndTimeValue = FightManager.Instance.m_fCurrFrameTime + 0.1f;
                        return;
                    }
                }
                // After the tail, the action finishes; cast-move skills first restore the render
                // layer and sorting.
                if (State == BattleState.WaitEnd)
                {
                    if (SkillCollider.bCastMove)
                    {
                        if (FightManager.Instance.m_fCurrFrameTime >= AttackEndTimeValue)
                        {
                            {
                                // The render layer index is set to -1 and then the saved index is
                                // applied again through SetRenderLayer.
                                int iLayerIndex = owner.m_nRenderLayerIndex;
                                owner.m_nRenderLayerIndex = -1;
                                owner.SetRenderLayer(iLayerIndex);
                                owner.m_bSortLayer = true;
                                owner.UpdateLookAt();
                                OnFinish();
                            }
                        }
                    }
                    else
                    {
                        if (FightManager.Instance.m_fCurrFrameTime >= AttackEndTimeValue)
                        {
                            OnFinish();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Hit-time awakening check. Only the first call after OnStart evaluates, because
        /// bAwakeTrigger is set before the type, combo and chance checks; a failed check uses up
        /// the one chance for this action.
        /// </summary>
        public void OnHitTrigger(Fighter attacker, Fighter defender, bool IsFly, bool IsFloor)
        {
            DataSkillAwake awakedata = DataSkillAwakeManager.GetInstance().GetDataBySkillID(Skill.SkillID, (sbyte)attacker.GetSkillAwakeLevel((uint)Skill.SkillID));
            if (awakedata == null)
                return;
            if (bAwakeTrigger)
                return;
            bAwakeTrigger = true;
            switch ((uint)awakedata.TriggerType)
            {
                // Hit_Fly needs the defender to be flying and Hit_GroPallyn needs it on the floor;
                // other trigger types pass this filter.
                case (uint)ESkillAwakeTriggerType.Hit_Fly:
                    {
                        if (!IsFly)
                        {
                            return;
                        }
                    }
                    break;
                case (uint)ESkillAwakeTriggerType.Hit_GroPallyn:
                    {
                        if (!IsFloor)
                        {
                            return;
                        }
                    }
                    break;
            }
            // The team combo must be at least TriggerNeedHit, then a CheckOdds roll on TriggerRate
            // must succeed.
            if (awakedata.TriggerNeedHit > FightManager.Instance.CurrTeam.ComboNum)
            {
                return;
            }
            if (!FightManager.Instance.CheckOdds(22222, awakedata.TriggerRate))
            {
                return;
            }
            // AOE also takes effect for the remaining hits of this action, because TargetList is
            // swapped.
            if (awakedata.TriggerAOE)
            {
                bAOEDamage = true;
                TargetList = FightManager.Instance.DefendFighter;
            }
            // The private list is reused by every call, so it is cleared first.
            lTargetList.Clear();
            switch ((uint)awakedata.TriggerTarget)
            {
                // Self_A takes the defender just hit, unlike the cast-time path, which uses the
                // selected target.
                case (uint)ESkillAwakeTarget.Self_A:
                    lTargetList.Add(defender);
                    break;
                case (uint)ESkillAwakeTarget.Foe_A:
                    {
                        for (int i = 0; i < FightManager.Instance.DefendFighter.Count; i++)
                        {
                            Fighter fighter = FightManager.Instance.DefendFighter[i];
                            if (fighter != null && !fighter.IsDead())
                            {
                                lTargetList.Add(fighter);
                            }
                        }
                    }
                    break;
                case (uint)ESkillAwakeTarget.Self:
                    lTargetList.Add(attacker);
                    break;
                case (uint)ESkillAwakeTarget.Foe:
                    {
                        for (int i = 0; i < FightManager.Instance.AttackFighter.Count; i++)
                        {
                            Fighter fighter = FightManager.Instance.AttackFighter[i];
                            if (fighter != null && !fighter.IsDead())
                            {
                                lTargetList.Add(fighter);
                            }
                        }
                    }
                    break;
            }
            switch ((uint)awakedata.TriggerEffect)
            {
                // TriggerParam1 is the status ID and TriggerParam2 is passed as its level.
                case (uint)ESkillAwakeTriggerEffect.Target_Add_Status:
                    {
                        foreach (Fighter fighter in lTargetList)
                        {
                            fighter.AddStatus((uint)awakedata.TriggerParam1, (int)awakedata.TriggerParam2, attacker);
                            fighter.ProcessStatus(false, false, false);
                            DlgBase<HeadInfoDialog, CharacterInfo>.singleton.Refresh(fighter);
                        }
                    }
                    break;
                // TriggerParam1 attempts, each passing a CheckOdds roll on TriggerParam2, remove
                // buffs; the target is reprocessed only if something was removed.
                case (uint)ESkillAwakeTriggerEffect.Target_Del_Buff_Status:
                    {
                        foreach (Fighter fighter in lTargetList)
                        {
                            bool bCleanEffect = false;
                            int iIndex = 0;
                            for (; iIndex < (int)awakedata.TriggerParam1; iIndex++)
                            {
                                if (FightManager.Instance.CheckOdds(10004, awakedata.TriggerParam2))
                                {
                                    if (fighter.CleanStatus((int)ECleanStatusType.Buff))
                                    {
                                        bCleanEffect = true;
                                    }
                                }
                            }
                            if (bCleanEffect)
                            {
                                fighter.ProcessStatus(false, false, false);
                                DlgBase<HeadInfoDialog, CharacterInfo>.singleton.Refresh(fighter);
                            }
                        }
                    }
                    break;
                case (uint)ESkillAwakeTriggerEffect.Target_Del_Debuff_Status:
                    {
                        foreach (Fighter fighter in lTargetList)
                        {
                            bool bCleanEffect = false;
                            int iIndex = 0;
                            for (; iIndex < (int)awakedata.TriggerParam1; iIndex++)
                            {
                                if (FightManager.Instance.CheckOdds(10004, awakedata.TriggerParam2))
                                {
                                    if (fighter.CleanStatus((int)ECleanStatusType.Debuff))
                                    {
                                        bCleanEffect = true;
                                    }
                                }
                            }
                            if (bCleanEffect)
                            {
                                fighter.ProcessStatus(false, false, false);
                                DlgBase<HeadInfoDialog, CharacterInfo>.singleton.Refresh(fighter);
                            }
                        }
                    }
                    break;
                // Heals a fraction of MaxHP, reduced by HealDec; for example, MaxHP 2000, rate 0.1
                // and HealDec 0.25 give 150. HP is capped at MaxHP.
                case (uint)ESkillAwakeTriggerEffect.Target_Hp_Heal:
                    {
                        foreach (Fighter fighter in lTargetList)
                        {
                            UInt32 healvalue = (UInt32)((float)fighter.MaxHP * awakedata.TriggerParam1);
                            healvalue = (uint)((float)healvalue*(1f - fighter.HealDec));
                            fighter.ShowRecoverText(healvalue);
                            fighter.Hp = fighter.Hp + healvalue;

                            if (fighter.Hp > fighter.MaxHP)
                            {
                                fighter.Hp = fighter.MaxHP;
                            }
                            DlgBase<HeadInfoDialog, CharacterInfo>.singleton.Refresh(fighter);
                            FightManager.Instance.IsHpChanged = true;
                            FightManager.Instance.RequestRefresh();
                        }
                    }
                    break;
                // RecoverPower is scaled by TriggerParam1 and reduced by HealDec, then added to
                // Hp, capped at MaxHP.
                case (uint)ESkillAwakeTriggerEffect.Target_Ap_Heal:
                    {
                        foreach (Fighter fighter in lTargetList)
                        {
                            UInt32 healvalue = (UInt32)((float)fighter.RecoverPower * awakedata.TriggerParam1);
                            healvalue = (uint)((float)healvalue * (1f - fighter.HealDec));
                            fighter.ShowRecoverText(healvalue);
                            fighter.Hp = fighter.Hp + healvalue;

                            if (fighter.Hp > fighter.MaxHP)
                            {
                                fighter.Hp = fighter.MaxHP;
                            }
                            DlgBase<HeadInfoDialog, CharacterInfo>.singleton.Refresh(fighter);
                            FightManager.Instance.IsHpChanged = true;
                            FightManager.Instance.RequestRefresh();
                        }
                    }
                    break;
                // Adds TriggerParam1 power to each chosen fighter.
                case (uint)ESkillAwakeTriggerEffect.Target_Ap_Up:
                    {
                        foreach (Fighter fighter in lTargetList)
                        {
                            FightManager.Instance.ChangePower(fighter.Id, awakedata.TriggerParam1);
                            FightManager.Instance.IsHpChanged = true;
                            FightManager.Instance.RequestRefresh();
                        }
                    }
                    break;
                // Sets the flat extra damage rate used by the next damage calculations of this
                // action.
                case (uint)ESkillAwakeTriggerEffect.Other_Damage:
                    {
                        fAwakeDamageRate = awakedata.TriggerParam1;
                    }
                    break;
                // Same per-target buff, debuff and status counting as at cast time, filling
                // TargetBuffDamageRate for later hits.
                case (uint)ESkillAwakeTriggerEffect.Self_Buff:
                    {
                        foreach (Fighter fighter in lTargetList)
                        {
                            if (fighter != null && !fighter.IsDead())
                            {
                                float awakedamage = awakedata.TriggerParam1 * Math.Min(awakedata.MaxBuffNum, fighter.GetBuffNum());
                                if (TargetBuffDamageRate.ContainsKey(fighter.Id))
                                {
                                    TargetBuffDamageRate[fighter.Id] = awakedamage;
                                }
                                else
                                {
                                    TargetBuffDamageRate.Add(fighter.Id, awakedamage);
                                }
                            }
                        }
                    }
                    break;
                case (uint)ESkillAwakeTriggerEffect.Self_Debuff:
                    {
                        foreach (Fighter fighter in lTargetList)
                        {
                            if (fighter != null && !fighter.IsDead())
                            {
                                float awakedamage = awakedata.TriggerParam1 * Math.Min(awakedata.MaxBuffNum, fighter.GetDebuffNum());
                                if (TargetBuffDamageRate.ContainsKey(fighter.Id))
                                {
                                    TargetBuffDamageRate[fighter.Id] = awakedamage;
                                }
                                else
                                {
                                    TargetBuffDamageRate.Add(fighter.Id, awakedamage);
                                }
                            }
                        }
                    }
                    break;
                case (uint)ESkillAwakeTriggerEffect.Self_Status:
                    {
                        foreach (Fighter fighter in lTargetList)
                        {
                            if (fighter != null && !fighter.IsDead())
                            {
                                float awakedamage = awakedata.TriggerParam1 * Math.Min(awakedata.MaxBuffNum, fighter.GetStatusNum());
                                if (TargetBuffDamageRate.ContainsKey(fighter.Id))
                                {
                                    TargetBuffDamageRate[fighter.Id] = awakedamage;
                                }
                                else
                                {
                                    TargetBuffDamageRate.Add(fighter.Id, awakedamage);
                                }
                            }
                        }
                    }
                    break;
                // Counts the attacker's own buffs, debuffs or statuses into the shared rate.
                case (uint)ESkillAwakeTriggerEffect.Foe_Buff:
                    {
                        fSelfBuffDamageRate = awakedata.TriggerParam1 * Math.Min(awakedata.MaxBuffNum, attacker.GetBuffNum());
                    }
                    break;
                case (uint)ESkillAwakeTriggerEffect.Foe_Debuff:
                    {
                        fSelfBuffDamageRate = awakedata.TriggerParam1 * Math.Min(awakedata.MaxBuffNum, attacker.GetDebuffNum());
                    }
                    break;
                case (uint)ESkillAwakeTriggerEffect.Foe_Status:
                    {
                        fSelfBuffDamageRate = awakedata.TriggerParam1 * Math.Min(awakedata.MaxBuffNum, attacker.GetStatusNum());
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies one computed hit: splits damage across life-linked and damage-sharing fighters,
        /// lowers HP, hands out power, and records deaths and relive rolls. It then runs life
        /// steal, returned damage and status procs in both directions.
        /// </summary>
        public void ApplyDamage(Fighter attacker, Fighter defender, DataSkill skill, UInt32 Damage, sbyte resulttype, int mistype, bool IsCrit, bool IsFly, bool IsFloor, bool IsKill, bool IsStatus, int nHitNum, float fDamageRate, SDamageCalc DamageCalc)
        {
            FightManager fightMgr = FightManager.Instance;
            // These lists are static and shared by all actions, so their contents are only valid
            // until the next ApplyDamage call.
            LinkFighterList.Clear();
            DeadFighterList.Clear();
            UInt32 MissedDamage = 0;
            // Life link splits damage evenly and the defender keeps the remainder: 1000 over 3
            // links gives each link 333, and Damage becomes 1000 - 333 * 2 = 334.
            if (defender.m_bLifeLink && defender.m_Team != null)
            {
                for (int i = 0; i < defender.m_Team.m_FighterList.Count; i++)
                {
                    Fighter fighter = defender.m_Team.m_FighterList[i];
                    if (fighter != null && !fighter.IsDead() && fighter.m_bLifeLink)
                    {
                        LinkFighterList.Add(fighter);
                    }
                }
                // A defender already dead is not in the list, and with no other living link there
                // is nothing to split.
                if (LinkFighterList.Count > 0)
                {
                    MissedDamage = (uint)((long)Damage / LinkFighterList.Count);
                    Damage = (uint)((long)Damage - (long) MissedDamage * (LinkFighterList.Count - 1)); 
                }
            }
            Fighter ShareTarget = null;
            uint ShareDamage = 0;
            // A share target takes part of the hit, at a rate capped at 0.99; for example, 334 at
            // rate 0.3 moves 100 away and leaves the defender 234.
            if (defender.uDamageShareID != 0 && defender.fDamageShareRate > 0f)
            {
                ShareTarget = EntityManager.Instance.FindEntity(defender.uDamageShareID) as Fighter;
                if (ShareTarget != null && !ShareTarget.IsDead())
                {
                    ShareDamage = (uint)((float)Damage * Mathf.Min(0.99f, defender.fDamageShareRate));
                    Damage -= ShareDamage;
                }
            }


            // ShowDamageText gets the final damage and hit flags before HP is changed, and the hit is
            // recorded under the attacker's SessionId.
            defender.ShowDamageText(Damage, resulttype, mistype, IsCrit, IsFly, IsKill, IsFloor);
            //伤害记录
            FightManager.Instance.RecordFighterBeDamage(defender, attacker.SessionId, Damage);
            // Remembers whether the defender was already at 0 HP, so it is not added to the dead
            // list twice.
            bool alreadyKilled = true;
            if (defender.Hp != 0)
            {
                alreadyKilled = false;
            }
            UInt32 hp = defender.Hp;

            // HP only changes outside test fights, fight tests, training and VR mode; in those
            // modes the damage is only shown and recorded.
            if (!fightMgr.IsTestFight() && !fightMgr.m_bFightTest && !fightMgr.m_bTrain && !GamePortal.Instance.VRMode)
            {
                if (defender.Hp > Damage)
                {
                    defender.Hp -= Damage;
                    defender.LastDamage = Damage;
                    defender.LastDamageTime = Time.realtimeSinceStartup;
                    defender.m_CauseDieSkillID = -1;
                }
                else
                {
                    // The killing skill is recorded on the first lethal hit. Later hits from a
                    // different skill while in DeadBegin add their damage to m_uMissHurt.
                    if (skill != null)
                    {
                        if (defender.State != FightFlags.eFight_DeadBegin)
                        {
                            defender.m_CauseDieSkillID = skill.SkillID;
                        }
                        else
                        {
                            //大技能死亡后 解决打两个格挡一个的问题
                            if (defender.m_CauseDieSkillID != skill.SkillID)
                            {
                                fightMgr.m_uMissHurt += Damage;
                            }
                        }
                    }
                    defender.Hp = 0;
                    if (!alreadyKilled)
                    {
                        DeadFighterList.Add(defender);
                    }
                }
            }
            
            // Power from being hit is the lost fraction of MaxHP times BeAttackPowerRate; for
            // example, 200 of 1000 at rate 50 gives 10, which is then scaled by 1 +
            // BeAttackAddPower.
            float fPowerScale = (float)Damage * 1 / ((float)(defender.MaxHP)) * BeAttackPowerRate;
            if (skill != null)
            {
                if (!IsStatus)
                {
                    // Status-driven damage does not get the skill's flat TargetAddPower, which is
                    // otherwise spread over the hit count.
                    fPowerScale += skill.TargetAddPower / nHitNum;
                }
                if (attacker != null && attacker.ManualSkillId == skill.SkillID)
                {
                    fPowerScale *= fightMgr.BeXPAttackPowerRate;
                }
            }
            FightManager.Instance.ChangePower(defender.Id, fPowerScale*(1+defender.BeAttackAddPower));

            // Each other linked fighter in the list loses the split amount, gains power and plays
            // hurt if idle, hurt or running; the same mode check guards its HP. The defender took
            // its share above.
            for (int i = 0; i < LinkFighterList.Count; i++)
            {
                Fighter fighter = LinkFighterList[i];
                if (fighter != null && fighter != defender && !fighter.IsDead() && MissedDamage != 0)
                {
                    if (!fightMgr.IsTestFight() && !fightMgr.m_bFightTest && !fightMgr.m_bTrain)
                    {
                        if (fighter.Hp > MissedDamage)
                        {
                            fighter.Hp -= MissedDamage;
                        }
                        else
                        {
                            fighter.Hp = 0;
                            DeadFighterList.Add(fighter);
                        }
                    }

                    fPowerScale = (float)MissedDamage * 1 / ((float)(fighter.MaxHP)) * BeAttackPowerRate;
                    if (attacker != null && skill != null && attacker.ManualSkillId == skill.SkillID)
                    {
                        fPowerScale *= fightMgr.BeXPAttackPowerRate;
                    }
                    FightManager.Instance.ChangePower(fighter.Id, fPowerScale * (1 + fighter.BeAttackAddPower));

                    if (fighter.IsPlay(Game.Common.CAnimName.idle) ||
                        fighter.IsPlay(Game.Common.CAnimName.hurt) ||
                        fighter.IsPlay(Game.Common.CAnimName.run))
                    {
                        fighter.Play(Common.CAnimName.hurt, 0.25f, false);
                    }
                    fighter.ShowDamageText(MissedDamage, resulttype, mistype, false, false, false, false);
                    FightManager.Instance.RecordFighterBeDamage(fighter, attacker.SessionId, MissedDamage);
                    if (fightMgr.bEnableFileLog)
                    {
                        float _time = fightMgr.m_fCurrFrameTime - FightManager.Instance.fRoundStartTryAttackTime;
                        fightMgr.LogToFile(_time + " " + fighter.Id + " LinkDamage:" + Damage + " HP:" + fighter.Hp + "/" + fighter.MaxHP);
                    }
                }
            }

            // The share target loses the shared damage, capped at the HP the defender actually
            // lost this hit.
            if (ShareTarget != null && !ShareTarget.IsDead() && ShareDamage != 0)
            {
                if (!fightMgr.IsTestFight() && !fightMgr.m_bFightTest && !fightMgr.m_bTrain)
                {
                    // For example, a share of 200 against a defender that had only 120 HP left
                    // becomes 120.
                    ShareDamage = Math.Min(ShareDamage, hp - defender.Hp);

                    if (ShareTarget.Hp > ShareDamage)
                    {
                        ShareTarget.Hp -= ShareDamage;
                    }
                    else
                    {
                        ShareTarget.Hp = 0;
                        DeadFighterList.Add(ShareTarget);
                    }
                }
                if (fightMgr.bEnableFileLog)
                {
                    float _time = fightMgr.m_fCurrFrameTime - FightManager.Instance.fRoundStartTryAttackTime;
                    fightMgr.LogToFile(_time + " " + ShareTarget.Id + " ShareDamage:" + Damage + " HP:" + ShareTarget.Hp + "/" + ShareTarget.MaxHP);
                }

                fPowerScale = (float)ShareDamage * 1 / ((float)(ShareTarget.MaxHP)) * BeAttackPowerRate;
                if (attacker != null && skill != null && attacker.ManualSkillId == skill.SkillID)
                {
                    fPowerScale *= fightMgr.BeXPAttackPowerRate;
                }
                FightManager.Instance.ChangePower(ShareTarget.Id, fPowerScale * (1 + ShareTarget.BeAttackAddPower));

                if (ShareTarget.IsPlay(Game.Common.CAnimName.idle) ||
                    ShareTarget.IsPlay(Game.Common.CAnimName.hurt) ||
                    ShareTarget.IsPlay(Game.Common.CAnimName.run))
                {
                    ShareTarget.Play(Common.CAnimName.hurt, 0.25f, false);
                }
                ShareTarget.ShowDamageText(ShareDamage, resulttype, mistype, false, false, false, false);
                FightManager.Instance.RecordFighterBeDamage(ShareTarget, attacker.SessionId, ShareDamage);
            }
            // Every fighter that died this hit is recorded by round under its SessionId key. Whether
            // the enemy or own table is used depends on the defender's team.
            for (int i = 0; i < DeadFighterList.Count; i++)
            {
                Fighter fighter = DeadFighterList[i];
                if (fightMgr.m_EnemyTeam == defender.m_Team)
                {
                    if (fighter.IsHero())
                    {
                        if (fightMgr.m_dicEnemyHeroDead.ContainsKey(fighter.SessionId))
                        {
                            fightMgr.m_dicEnemyHeroDead[fighter.SessionId].data.Add(fightMgr.m_uRealRoundNum);
                        }
                        else
                        {
                            SListData _list = new SListData();
                            _list.data.Add(fightMgr.m_uRealRoundNum);
                            fightMgr.m_dicEnemyHeroDead.Add(fighter.SessionId, _list);
                        }
                    }
                }
                else
                {
                    if (fightMgr.m_dicHeroDead.ContainsKey(fighter.SessionId))
                    {
                        fightMgr.m_dicHeroDead[fighter.SessionId].data.Add(fightMgr.m_uRealRoundNum);
                    }
                    else
                    {
                        SListData _list = new SListData();
                        _list.data.Add(fightMgr.m_uRealRoundNum);
                        fightMgr.m_dicHeroDead.Add(fighter.SessionId, _list);
                    }
                }
                // Relive roll for each newly dead fighter; on success it will come back with
                // ReliveHP times MaxHP.
                if ((fighter.ReliveOdds > 0) && (FightManager.Instance.CheckOdds(20001, fighter.ReliveOdds)))
                {
                    fighter.m_bCanRelive = true;                    
                    fighter.m_nReliveHP = (uint)((float)fighter.MaxHP * fighter.ReliveHP);
                }
                // A newly dead fighter enters DeadBegin, and the DeadAddPower config value goes to
                // AddPower on the attacker's team with the attacker's Id.
                if (attacker != null && fighter.State != FightFlags.eFight_DeadBegin && fighter.State != FightFlags.eFight_DeadAnim
                            && fighter.State != FightFlags.eFight_DeadFade && fighter.State != FightFlags.eFight_DeadOver)
                {
                    fighter.State = FightFlags.eFight_DeadBegin;
                    attacker.m_Team.AddPower(attacker.Id, GameConfig.Instance.GetFloat("DeadAddPower"));
                    FightManager.Instance.RequestRefresh();
                }
            }

            // Life steal adds the skill's BloodSuck to the attacker's own rate; 300 damage at 0.2
            // heals 60, capped at MaxHP.
            float fBloodSuckRate = attacker.BloodSuckRate;
            if (skill != null && skill.BloodSuck > 0.0f)
            {
                fBloodSuckRate += skill.BloodSuck;
            }

            if (fBloodSuckRate > 0)
            {
                UInt32 HealValue = (UInt32)((float)Damage * fBloodSuckRate);
                attacker.Hp = attacker.Hp + HealValue;
                if (attacker.Hp > attacker.MaxHP)
                {
                    attacker.Hp = attacker.MaxHP;
                }
                attacker.ShowRecoverText(HealValue);
                if (fightMgr.bEnableFileLog)
                {
                    float _time = fightMgr.m_fCurrFrameTime - FightManager.Instance.fRoundStartTryAttackTime;
                    fightMgr.LogToFile(_time + " " + attacker.Id + " BloodSuck:" + HealValue + " HP:" + attacker.Hp + "/" + attacker.MaxHP);
                }
            }
            // Returned damage is Damage times ReturnDamageRate plus ReturnDamageValue. It never
            // takes the attacker below 1 HP.
            if (defender.ReturnDamageRate!=0 || defender.ReturnDamageValue!=0)
            {
                UInt32 Returnvalue = (UInt32)((float)Damage * defender.ReturnDamageRate + defender.ReturnDamageValue);
                if (Returnvalue < attacker.Hp)
                {
                    attacker.Hp -= Returnvalue;
                }
                else
                {
                    attacker.Hp = 1;
                }
                
                if (Returnvalue != 0 )
                {
                    attacker.ShowDamageText(Returnvalue, 0, 0, false, false, false, false);
                    FightManager.Instance.RecordFighterBeDamage(attacker, defender.SessionId, Returnvalue);
                    if (fightMgr.bEnableFileLog)
                    {
                        float _time = fightMgr.m_fCurrFrameTime - FightManager.Instance.fRoundStartTryAttackTime;
                        fightMgr.LogToFile(_time + " " + attacker.Id + " ReturnDamage:" + Returnvalue + " HP:" + attacker.Hp + "/" + attacker.MaxHP);
                    }
                }
            }

            // The attacker's on-hit statuses are only tried while IsDead() is false for the
            // defender.
            if (!defender.IsDead())
            {
                foreach (System.Collections.Generic.KeyValuePair<uint, float> status in attacker.PassiveAttackAddStatus)
                {
                    System.Collections.Generic.KeyValuePair<uint, float> node = status;
                    float fRate = node.Value;
                    // Chances below 1 are spread over the skill's hits; 0.3 over 3 hits gives 0.1
                    // per hit. A chance of 1 or more applies on every hit.
                    if (fRate < 1)
                    {
                        fRate /= nHitNum;
                    }
                    if (FightManager.Instance.CheckOdds(20003, fRate))
                    {
                        defender.AddStatus(node.Key, attacker.PassiveAttackAddStatusLevel[node.Key], attacker);
                    }
                }
                foreach (System.Collections.Generic.KeyValuePair<uint, float> status in attacker.StatusAttackAddStatus)
                {
                    System.Collections.Generic.KeyValuePair<uint, float> node = status;
                    float fRate = node.Value;
                    if (fRate < 1)
                    {
                        fRate /= nHitNum;
                    }
                    if (FightManager.Instance.CheckOdds(20004, fRate))
                    {
                        defender.AddStatus(node.Key, attacker.StatusAttackAddStatusLevel[node.Key], attacker);
                    }
                }
            }
            // Statuses the defender applies back to the attacker use their full chance on every
            // hit, without dividing by the hit count.
            foreach (System.Collections.Generic.KeyValuePair<uint, float> status in defender.PassiveBeAttackAddStatus)
            {
                System.Collections.Generic.KeyValuePair<uint, float> node = status;
                if (FightManager.Instance.bEnableFileLog)
                    FightManager.Instance.LogToFile("PassiveBeAttackAddStatus " + node.Key);
                if (FightManager.Instance.CheckOdds(20005, node.Value))
                {
                    attacker.AddStatus(node.Key, defender.PassiveBeAttackAddStatusLevel[node.Key], defender);
                }
            }
            foreach (System.Collections.Generic.KeyValuePair<uint, float> status in defender.StatusBeAttackAddStatus)
            {
                System.Collections.Generic.KeyValuePair<uint, float> node = status;
                if (FightManager.Instance.CheckOdds(20006, node.Value))
                {
                    attacker.AddStatus(node.Key, defender.StatusBeAttackAddStatusLevel[node.Key], defender);
                }
            }

            if (FightManager.Instance.IsEnableFightLog())
            {
                FightManager.Instance.AddFightLog(attacker, defender, FightManager.Instance.IsManualSkillState(), Skill.SkillID, (int)Damage,DamageCalc);
            }
        }

        /// <summary>
        /// Works out and applies one damaging hit. It settles blocking first, then computes damage
        /// with every active bonus, plays reactions and updates combo, power and statistics.
        /// ApplyDamage and the hit-time awakening check follow, then last-hit power wash, effects
        /// and knockback.
        /// </summary>
        public void ApplySkillDamage(Fighter attacker, Fighter defender, DataSkill skill, SkillColliderData _SkillCollider, int child, int uTotalHitNum, float fDamageRate)
        {
            // OnUpdate passes 0, so damage is split over the number of collider entries; with 3
            // entries each hit uses 3.
            if (uTotalHitNum <= 0)
            {
                uTotalHitNum = _SkillCollider.data.Count;
            }
			FightManager fightMgr = FightManager.Instance;
            float BlockingtimeScale = 0.0f;
            ColliderData _child = null;
            if (_SkillCollider == null)
            {
                return;
            }
            if (attacker != null && defender != null && skill != null)
            {
                // The attacker must have an AttackAction registered as its Attack action; that
                // action is also where the power drop is attempted.
                AttackAction _SkillAttackState = attacker.Actions[ActionState.Attack] as AttackAction;
                if (_SkillAttackState == null)
                {
                    return;
                }
                // child is 1-based; both 0 and 1 read the first collider entry.
                if (child == 0)
                {
                    _child = _SkillCollider.GetColliderData(child);
                }
                else
                {
                    _child = _SkillCollider.GetColliderData(child - 1);
                }

                bool isBlock = false;
                // A block is only tested while the defender plays its defend animation, outside
                // the manual-skill round, and for skills without a camera path.
                if (defender.IsPlay(Game.Common.CAnimName.defend) && fightMgr.GetState() != FightState.Round_ManualSkill && (_SkillCollider.strCameraPath == null || _SkillCollider.strCameraPath.Length <= 0))
                {
                    // The skill's BlockIgnore lowers the defender's block chance, floored at 0;
                    // 0.6 with 0.2 ignored leaves 0.4.
                    float SkillBlockRate = Mathf.Max(defender.m_fBlockRate - skill.BlockIgnore, 0);
                    float DefenderBlockRate = (float)fightMgr.m_fightRandom.NextDouble();
                    // A successful block plays the block effect, shakes and knocks the defender
                    // and returns before any damage is dealt.
                    if (SkillBlockRate > 0 && fightMgr.CheckOdds(20007, SkillBlockRate))
                    {
                        fightMgr.AddDelayEffect(FightManager.Instance.BlockEffect, defender.Id, "", 0);
                        defender.PushHit(0, 0.5f, 0, (attacker.Object.transform.localScale.x < 0));
                        //格挡震动幅度
                        defender.ShakePos(BlockShakeNum, 0.1f, FightManager.Instance.BlockShakeTime/BlockShakeNum);
                        // Each block wears down the block rate by BlockReduce spread over the
                        // hits; 0.3 over 3 hits costs 0.1 per block.
                        defender.m_fBlockRate -= skill.BlockReduce / uTotalHitNum;
                        if (defender.m_fBlockRate <= 0)
                        {
                            defender.m_fBlockRate = 0;
                        }
                        return;
                    }
                    // A failed roll breaks the guard: block rate goes to 0, the screen flashes, a
                    // pause is scheduled, and the hit counts as critical.
                    isBlock = true;
                    fightMgr.AddDelayEffect(FightManager.Instance.BlockOverEffect, defender.Id, "", 0);
                    defender.m_fBlockRate = 0;
                    //格挡爆裂震动幅度
                    defender.ShakePos(FightManager.Instance.BlockOverShakeNum, 0.1f, FightManager.Instance.BlockOverShakeTime / BlockShakeNum);
                    Color _ac = FightManager.Instance.BlockFlashColor;
                    fightMgr.FlashSceneColor(_ac, _ac, FightManager.Instance.BlockOverPauseTime, FightManager.Instance.BlockOverFlashTime);
                    BlockingtimeScale = FightManager.Instance.BlockOverPauseTime;
                }
                sbyte nAttackType = 0;              //攻击类型
                int nMissType = 0;                  //闪避类型
                // Critical if the crit roll for this skill succeeded or the guard was just broken.
                bool isCrit = bCrit.ContainsKey(skill.SkillID) ? true : isBlock;            //是否暴击
                bool bIsFly = false;            //被攻击者是飞行
                bool bIsFloor = false;          //被攻击者是地面
                bool bKill = false;             //秒杀
                float fExecuteRate = 0f;
                // Any positive execute rate for this defender marks the hit as an execute and
                // passes the rate on to the damage calculation.
                if (dicExecuteDamage.ContainsKey(defender.Id))
                {
                    fExecuteRate = dicExecuteDamage[defender.Id];
                }
                if (fExecuteRate > 0)
                {
                    bKill = true;
                }

                float TargetBuffDamage = 0.0f;
                if (TargetBuffDamageRate.ContainsKey(defender.Id))
                {
                    TargetBuffDamage = TargetBuffDamageRate[defender.Id];
                }
                SDamageCalc DamageCalc = null;
                //伤害计算
                uint nSkillDamage = fightMgr.CalcSkillDamage(attacker, defender, skill, _SkillCollider, uTotalHitNum, fDamageRate, out nAttackType, out nMissType, isCrit, out bIsFly, out bIsFloor, fExecuteRate, out DamageCalc, fAwakeDamageRate,fSelfBuffDamageRate,TargetBuffDamage,nSkillLevel);
                // A guarding defender takes exactly 1 damage, whatever the calculation returned.
                if (defender.m_bGuard)
                {
                    nSkillDamage = 1;
                }
                fightMgr.IsHpChanged = true;
                defender.LastHitTime = fightMgr.m_fCurrFrameTime;
                float fHitFly = 0;
                // With no knock-up on this entry, an airborne defender is kept in the air: low
                // defenders get DefaultHitFly and higher ones a token 0.01.
                if (_child != null)
                {
                    fHitFly = _child.hitfly;
                    if (fHitFly == 0 && (defender.IsPlay(Game.Common.CAnimName.fly) || defender.IsPlay(Game.Common.CAnimName.fall) || defender.IsPlay(Game.Common.CAnimName.floatname)))
                    {
                        if (defender.Pos.y <= FightManager.Instance.DefaultHitFlyLimit)
                        {
                            fHitFly = FightManager.Instance.DefaultHitFly;
                        }
                        else
                        {
                            fHitFly = 0.01f;
                        }
                    }                    
                }                
                // Hurt only plays when there is no real knock-up and the defender is idle, hurt or
                // running; after a guard break it blends over 0.25 s.
                if (defender.ModelAnimator != null)
                {
                    if (fHitFly <= 0.01f && (defender.IsPlay(Game.Common.CAnimName.idle) ||
                    defender.IsPlay(Game.Common.CAnimName.hurt) ||
                    defender.IsPlay(Game.Common.CAnimName.run)))
                    {
                        if(isBlock)
                            defender.Play(Game.Common.CAnimName.hurt, 0.25f, false);
                        else
                            defender.Play(Game.Common.CAnimName.hurt, 0f, false);
                    }
                }
                else
                {
                    defender.AnimationMgr.PlayAnimation(Game.Common.CAnimName.hurt, AnimationManager.Priority.High, WrapMode.Once, false);
                }


                // Combo hits are counted separately for the manual-skill round and normal rounds.
                if (FightManager.Instance.GetState() == FightState.Round_ManualSkill)
                {
                    fightMgr.CurrTeam.m_XPComboNum++;
                }
                else
                {
                    fightMgr.CurrTeam.m_NormalComboNum++;
                }
                fightMgr.CurrTeam.m_uComboDamage += nSkillDamage;
                // The defender's combo bonus raises the team's combo damage rate, from the XP base
                // or the normal base depending on the round.
                if (defender.ComboDamageRateAdd > 0)
                {
                    if (FightManager.Instance.GetState() == FightState.Round_ManualSkill)
                    {
                        fightMgr.CurrTeam.m_fComboDamageRateAdd += defender.BaseXPComboDamageRate * defender.ComboDamageRateAdd;
                    }
                    else
                    {
                        fightMgr.CurrTeam.m_fComboDamageRateAdd += defender.BaseComboDamageRate * defender.ComboDamageRateAdd;
                    }
                }
                fightMgr.m_bPvpEnded = true;
                // Track the best combo count, combo damage and round combo; a new round best also
                // adds one to the special combo count.
                if (fightMgr.CurrTeam.ComboNum > fightMgr.CurrTeam.m_uMaxComboNum)
                {
                    fightMgr.CurrTeam.m_uMaxComboNum = fightMgr.CurrTeam.ComboNum;
                }
                if (fightMgr.CurrTeam.m_uComboDamage > fightMgr.CurrTeam.m_uMaxComboDamage)
                {
                    fightMgr.CurrTeam.m_uMaxComboDamage = fightMgr.CurrTeam.m_uComboDamage;
                }
                if (fightMgr.CurrTeam.ComboNum > fightMgr.CurrTeam.m_uRoundMaxComboNum)
                {
                    fightMgr.CurrTeam.m_uRoundMaxComboNum = fightMgr.CurrTeam.ComboNum;
                    fightMgr.CurrTeam.m_uSpecialComboNum += 1;
                }
                fightMgr.CurrTeam.m_uCalcComboNum = fightMgr.CurrTeam.ComboNum;
                fightMgr.CurrTeam.m_uCalcMaxComboNum = Math.Max(fightMgr.CurrTeam.m_uCalcMaxComboNum, fightMgr.CurrTeam.m_uRoundMaxComboNum);
                // Outside the manual-skill round the attacker gains power; for example, BaseDamage
                // 300 over 3 hits and 2 SkillCount with AttackAddPower 0.5 gives 75, and airborne
                // hits gain AirHitAddPowerRate more.
                if (fightMgr.GetState() != FightState.Round_ManualSkill)
                {
                    float fPower = skill.BaseDamage / uTotalHitNum / attacker.SkillCount * (1 + attacker.AttackAddPower);
                    if (bIsFly)
                    {
                        fPower *= (1 + FightManager.Instance.AirHitAddPowerRate);
                    }
                    fightMgr.ChangePower(attacker.Id, fPower);
                }
                //出手计数加1
                FightManager.Instance.m_uDemageNum = FightManager.Instance.m_uDemageNum + 1;
                fightMgr.CurrTeam.m_uTotalDamage += (int)nSkillDamage;//当前伤害
                fightMgr.CurrTeam.m_uRoundDamage += (int)nSkillDamage;//回合伤害
                fightMgr.CurrTeam.m_uSpecialComboDamage += nSkillDamage; //记录当前回合连击伤害
                //发送伤害消息
                if (defender.IsMonster())
                {
                    ScriptInstanceState.Instance.CallFunction2("ScriptMain", "OnBeAttack", typeof(Fighter), defender, typeof(System.UInt32), nSkillDamage);
                }
                //统计
                if (fightMgr.IsYouRound())
                {
                    fightMgr.m_nTotalDamage += nSkillDamage;
                    if (fightMgr.m_dicSkillDamage.ContainsKey(skill.SkillID))
                    {
                        fightMgr.m_dicSkillDamage[skill.SkillID] += nSkillDamage;
                    }
                    else
                    {
                        fightMgr.m_dicSkillDamage.Add(skill.SkillID, nSkillDamage);
                    }
                    if (fightMgr.m_dicHeroDamage.ContainsKey(attacker.SessionId))
                    {
                        fightMgr.m_dicHeroDamage[attacker.SessionId] += nSkillDamage;
                    }
                    else
                    {
                        fightMgr.m_dicHeroDamage.Add(attacker.SessionId, nSkillDamage);
                    }
                }
                else if (attacker.IsHero())
                {
                    fightMgr.m_nEnemyTotalDamage += nSkillDamage;
                    if (fightMgr.m_dicEnemySkillDamage.ContainsKey(skill.SkillID))
                    {
                        fightMgr.m_dicEnemySkillDamage[skill.SkillID] += nSkillDamage;
                    }
                    else
                    {
                        fightMgr.m_dicEnemySkillDamage.Add(skill.SkillID, nSkillDamage);
                    }
                    if (fightMgr.m_dicEnemyHeroDamage.ContainsKey(attacker.SessionId))
                    {
                        fightMgr.m_dicEnemyHeroDamage[attacker.SessionId] += nSkillDamage;
                    }
                    else
                    {
                        fightMgr.m_dicEnemyHeroDamage.Add(attacker.SessionId, nSkillDamage);
                    }
                }
                // fHitFly is passed in the fDamageRate position of ApplyDamage.
                ApplyDamage(attacker, defender, skill, nSkillDamage, nAttackType, nMissType, isCrit, bIsFly, bIsFloor, bKill, false, (int)uTotalHitNum, fHitFly, DamageCalc);
                // Called after the damage, so hit-time awakening bonuses affect only the later
                // hits of this action.
                OnHitTrigger(attacker, defender, bIsFly, bIsFloor);
                fightMgr.RecordDamage(attacker, defender, skill, nSkillDamage, child);
                // Power wash runs only on the last hit, when child equals the total; with 3
                // entries that is the third hit. It removes PowerMax * PowerWashRate + PowerWash
                // from the defender.
                if (skill.PowerWash > 0f || skill.PowerWashRate > 0f)
                {
                    //至少清空一次大招怒气
                    if (child == uTotalHitNum)
                    {
                        float _power = 0 - (fightMgr.PowerMax * skill.PowerWashRate + skill.PowerWash);
                        fightMgr.ChangePower(defender.Id, _power);
                    }
                }
                
                // Plays the skill's hit effect and hit sound on the defender.
                fightMgr.AddDelayEffect(skill.BuffIndex, defender.Id, skill.GetHitSound(), 1);
                if (_child.ShakeLife > 0)
                {
                    CameraShaker.Instance.Start(_child.ShakeLife, _child.ShakeFrequency, _child.ShakeDeltaMin, _child.ShakeDeltaMax);
                }
                
                if (fightMgr.CanDefend)
                {
                    Game.Common.TimeSystem.StopTime();
                }                   
                if (_SkillAttackState != null)
                {
                    _SkillAttackState.TryDropPowerBall(defender);
                }
                // Knockback uses the attacker's facing, and the hit pause is the longer of the
                // entry's pause frames and any guard-break pause.
                if (_child != null)
                {
                    if (attacker.Object != null)
                        defender.PushHit(fHitFly, _child.hitback, _child.hitflyback, (attacker.Object.transform.localScale.x < 0));
                    if(_child.HitPauseFrame > 0 ||BlockingtimeScale>0)
                        FightManager.Instance.SetBreakPause(Math.Max(_child.HitPauseFrame, BlockingtimeScale));
                }
                // In break-test pause mode, outside the manual-skill round, the attacker gets a
                // flat 2000 power on every hit.
                if (fightMgr.m_bBreakTestPause && FightManager.Instance.GetState() != FightState.Round_ManualSkill)
                {
                    fightMgr.ChangePower(attacker.Id, 2000);
                }
            }
        }
        /// <summary>
        /// Heals one target by the calculated skill heal, never crits, and caps HP at MaxHP. It
        /// then plays the buff effect, shakes the camera and possibly stops time.
        /// </summary>
        public void ApplySkillHeal(Fighter attacker, Fighter defender, DataSkill skill, SkillColliderData _SkillCollider, int child)
        {
            ColliderData _child = null;
            if (_SkillCollider == null)
            {
                return;
            }
            //攻击者和技能合法并且
            if (attacker != null && defender != null && skill != null)
            {
                AttackAction _SkillAttackState = attacker.Actions[ActionState.Attack] as AttackAction;
                if (_SkillAttackState == null)
                {
                    return;
                }
                if (child == 0)
                {
                    _child = _SkillCollider.GetColliderData(child);
                }
                else
                {
                    _child = _SkillCollider.GetColliderData(child - 1);
                }
                bool isCrit =false;
                uint nSkillHeal = FightManager.Instance.CalcSkillHeal(attacker, defender, skill, _SkillCollider,isCrit,nSkillLevel);
                // HealDec cuts the heal by a fraction; 500 at HealDec 0.2 becomes 400.
                nSkillHeal = (uint)((float)nSkillHeal * (1f - defender.HealDec));
                defender.ShowRecoverText(nSkillHeal);
                defender.Hp = defender.Hp + nSkillHeal;
                if (defender.Hp > defender.MaxHP)
                {
                    defender.Hp = defender.MaxHP;
                }
                FightManager.Instance.AddDelayEffect(skill.BuffIndex, defender.Id, "", 1);
                if (_child.ShakeLife > 0)
                {
                    CameraShaker.Instance.Start(_child.ShakeLife, _child.ShakeFrequency, _child.ShakeDeltaMin, _child.ShakeDeltaMax);
                }
                
                if (FightManager.Instance.CanDefend)
                {
                    Game.Common.TimeSystem.StopTime();
                }
            }
        }

        /// <summary>
        /// Revives a target only while IsDead() is true for it, by giving back the calculated heal.
        /// OnAttackHit then resets its position, state and animation.
        /// </summary>
        public void ApplySkillRelive(Fighter attacker, Fighter defender, DataSkill skill, SkillColliderData _SkillCollider, int child)
        {
            ColliderData _child = null;
            if (_SkillCollider == null)
            {
                return;
            }
            //攻击者和技能合法并且
            if (attacker != null && defender != null && skill != null&&defender.IsDead())
            {
                AttackAction _SkillAttackState = attacker.Actions[ActionState.Attack] as AttackAction;
                if (_SkillAttackState == null)
                {
                    return;
                }
                if (child == 0)
                {
                    _child = _SkillCollider.GetColliderData(child);
                }
                else
                {
                    _child = _SkillCollider.GetColliderData(child - 1);
                }
                bool isCrit = false;
                uint nSkillHeal = FightManager.Instance.CalcSkillHeal(attacker, defender, skill, _SkillCollider, isCrit,nSkillLevel);
                nSkillHeal = (uint)((float)nSkillHeal * (1f - defender.HealDec));
                defender.ShowRecoverText(nSkillHeal);
                defender.ProcessStatus(false, false, false);
                // At least 1 HP is given back, so the revive still lifts HP above 0 when the heal
                // rounds to nothing.
                defender.Hp = defender.Hp + Math.Max(nSkillHeal,1);
                if (defender.Hp > defender.MaxHP)
                {
                    defender.Hp = defender.MaxHP;
                }
                FightManager.Instance.AddDelayEffect(skill.BuffIndex, defender.Id, "", 1);
                if (_child.ShakeLife > 0)
                {
                    CameraShaker.Instance.Start(_child.ShakeLife, _child.ShakeFrequency, _child.ShakeDeltaMin, _child.ShakeDeltaMax);
                }
                
                if (FightManager.Instance.CanDefend)
                {
                    Game.Common.TimeSystem.StopTime();
                }
            }
        }
        /// <summary>
        /// Entry point for one hit on one target. It makes the once-per-action crit roll, then
        /// dispatches by the skill's DamageType.
        /// </summary>
        public void OnAttackHit(Fighter attacker, Fighter defender, DataSkill skill, SkillColliderData _SkillCollider, int child, int uTotalHitNum, float fDamageRate)
        {
            // The crit is rolled on the first hit only. CritRateTotal of 1 or more always crits,
            // and skills marked NoCrit never crit.
            if (!bCalcCrit.ContainsKey(skill.SkillID))
            {
                bCalcCrit.Add(skill.SkillID, true);
                if (attacker.CritRateTotal > 0 && !skill.NoCrit)
                {
                    if (attacker.CritRateTotal < 1)
                    {
                        if (FightManager.Instance.CheckOdds(200000000 + (int)attacker.SessionId, attacker.CritRateTotal))
                        {
                            bCrit.Add(skill.SkillID, true);
                        }
                    }
                    else
                    {
                        bCrit.Add(skill.SkillID, true);
                    }
                }
            }
			FightManager fightMgr = FightManager.Instance;
            ESkillType SkillType = (ESkillType)skill.DamageType;
            switch (SkillType)
            {
                case ESkillType.eSkill_Damage:
                case ESkillType.eSkill_Break:
                    {
                        ApplySkillDamage(attacker, defender, skill, _SkillCollider, child, uTotalHitNum, fDamageRate);
                        // Break skills deal normal damage and also set the team's break trigger.
                        if (SkillType == ESkillType.eSkill_Break)
                        {
                            FightManager.Instance.CurrTeam.m_bBreakTrigger = true;
                        }
                    }
                    break;
                case ESkillType.eSkill_Heal:
                    {
                        ApplySkillHeal(attacker, defender, skill, _SkillCollider, child);
                        DlgBase<HeadInfoDialog, CharacterInfo>.singleton.Refresh(defender);
                        FightManager.Instance.IsHpChanged = true;
                        FightManager.Instance.RequestRefresh();
                    }
                    break;
                // After the HP change, the revived fighter returns to its start position and idle
                // state at normal speed, with its full attack count.
                case ESkillType.eSkill_Relive:
                    {
                        ApplySkillRelive(attacker, defender, skill, _SkillCollider, child);
                        defender.Pos = defender.InitPos;
                        defender.State = FightFlags.eFight_Idle;
                        defender.Play(Game.Common.CAnimName.idle, 0, false);
                        defender.SetAnimSpeed(1);
                        defender.UpdateLookAt();
                        defender.m_nAttackNum = defender.SkillCount;
                        DlgBase<HeadInfoDialog, CharacterInfo>.singleton.Refresh(defender);
                        if (defender.IsRoleSide())
                        {
                            FightManager.Instance.IsHpChanged = true;
                            FightManager.Instance.RequestSkillCountUpdate();
                            FightManager.Instance.RequestRefresh();
                        }
                    }
                    break;
                case ESkillType.eSkill_AddPower:
                    {
                        // Power given is AttackPower * DamageRate + DamageAdd + DmgLvUp per extra
                        // level plus the plus value, split over the collider entries. For example,
                        // 100 * 0.5 + 10 + 5 * 2 = 70 over 2 entries gives 35; Convert.ToUInt32
                        // rounds to the nearest whole number.
                        float Power1 =(float) attacker.AttackPower * skill.DamageRate + skill.DamageAdd+skill.DmgLvUp*(nSkillLevel-1);
                        Power1 += fightMgr.GetSkillPlusValue(attacker, defender, skill,nSkillLevel);
                        UInt32 Power = Convert.ToUInt32(Power1 / _SkillCollider.data.Count);
                        FightManager.Instance.ChangePower(defender.Id, (float)Power);
                        FightManager.Instance.AddDelayEffect(skill.BuffIndex, defender.Id, "", 1);
                    }
                    break;
                // Only the visual buff effect is played here; the actual statuses are added by
                // OnUpdate's timed status step.
                case ESkillType.eSkill_AddStatus:
                    {
                        FightManager.Instance.AddDelayEffect(skill.BuffIndex, defender.Id, "", 1);
                    }
                    break;
            }
        }

        /// <summary>
        /// Static buffers shared by all instances and reused by ApplyDamage on every hit.
        /// </summary>
        public static List<Fighter> LinkFighterList = new List<Fighter>();
        public static List<Fighter> DeadFighterList = new List<Fighter>();

        /// <summary>
        /// Awakening damage bonuses: a flat extra rate for every hit, and a rate from the
        /// attacker's own buff, debuff or status count. Both are reset in OnStart.
        /// </summary>
        public float fAwakeDamageRate = 0.0f;
        public float fSelfBuffDamageRate = 0.0f;
        /// <summary>
        /// Set once an awakening trigger has been used, at cast time or on the first hit; it blocks
        /// any further check this action.
        /// </summary>
        public bool bAwakeTrigger = false;

        /// <summary>
        /// ID of the close-up effect on screen; 0 means none is showing.
        /// </summary>
        public int m_ManualSkillFeatureEffectID = 0;
        /// <summary>
        /// Targets chosen by OnHitTrigger, cleared on each evaluation.
        /// </summary>
        private List<Fighter> lTargetList = new List<Fighter>();

        /// <summary>
        /// Loaded from config in OnStart. It sets the number of block shakes and divides the shake
        /// time.
        /// </summary>
        public int BlockShakeNum = 1;
        public float HitAddSP = 1f;
        public float StartTime;
        public bool bDropHPBall = false;
        private Fighter m_boundFighter;//我的战士
        private DataSkill m_skill;//技能
        private SkillColliderData m_skillCollider;//碰撞数据
        /// <summary>
        /// Seconds of the skill animation; every collider hittime is multiplied by it.
        /// </summary>
        public float AnimLength;//持续时间
        /// <summary>
        /// Animation length in milliseconds, taken at the same time as AnimLength.
        /// </summary>
        public int nAnimTime;                   //动画持续时间

        /// <summary>
        /// Lifetime of the main skill effect; the End state can wait for it.
        /// </summary>
        public float fEffectTime;               //特效持续时间
        /// <summary>
        /// Time at which the close-up effect appears, then the time at which it is removed; 0 when
        /// unused.
        /// </summary>
        public float fManualSkillEffectTime;    //特写演示技能持续时间
        /// <summary>
        /// Frame clock value when the attack started; the cast-move frame is counted from it.
        /// </summary>
        public int nAttackTime;                 //攻击开始的时间
        private BattleState m_state;//状态
        private float m_attackStartTime;//攻击开始点
        private float m_nextShadowTime;
        public sbyte DamageType;
        public int DamageSubType;
        private float m_attackEndTime;//攻击结束点
        private int m_hitIndex;//当前出手序列
        public bool IsFly;
        public bool IsFloor;
        /// <summary>
        /// 抖动直数
        /// </summary>
        private int m_shakeCount;

        private int m_attackPhase;
        private float m_extraTime;

        /// <summary>
        /// True when hits go to the whole TargetList even for a single-target skill.
        /// </summary>
        public bool bAOEDamage = false;
		/// <summary>
		/// Name of the animation clip played, used to look up the cast-move position.
		/// </summary>
		public string strSkillAnim = "";
    }
}

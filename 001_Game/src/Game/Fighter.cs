/*
 * Runs one combatant in a turn-based fight. Stats come in three layers: base values, a status
 * layer rebuilt from the timed lStatus by ProcessStatus, and a passive layer rebuilt from
 * lPassiveStatus by ProcessPassiveStatus. Totals such as MaxHP and AttackPower combine the layers
 * when read. Behaviour is a state machine set up in Init and stepped at the end of FixedUpdate:
 * TryAttack enters eFight_Go, OnProcessFightGo starts the attack, OnFightAttack and the jump
 * handlers bring the fighter home, and the dead states play out a death. FixedUpdate also carries
 * the fighter through knock-ups and pushes from PushHit and through jump arcs from PushJump.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game {
    /// <summary>
    /// Subclass of CharacterBase. Init, Release, Reset, FixedUpdate, Update, OnEnter and
    /// OnModelReady each call the base version; OnSetup replaces it without calling base. Members
    /// such as Hp, Pos, Object, ModelAnimator, Actions, Play and IsPlay are inherited rather than
    /// declared here.
    /// </summary>
    public class Fighter : CharacterBase {
        public string XPSkillSound;             // 必杀技音效
        public AudioClip m_XPSkillClip;         // 必杀技音效
        /// <summary>
        /// Load handle returned by AssetBundleManager.AddTask in OnModelReady. Release and Reset
        /// treat 0 as nothing pending. Otherwise they remove LoadedXPSkillSoundHandler from the
        /// task and zero the handle, so the handler is not called for a fighter that is being torn
        /// down.
        /// </summary>
        public uint m_XPSkillSoundLoadTask;     // 必杀技音效

        public int m_AttackRange;
        /// <summary>
        /// Alias of AttackCount. OnPlayRoundStart refills it, GetNextSkillId turns it into an index
        /// into ManualSkillList, and OnFightAttack treats a value of 0 or less as the hero's last
        /// attack of the round.
        /// </summary>
        public int m_nAttackNum
        {
            get { return AttackCount; }
            set { AttackCount = value; }
        }
        public int AttackCount = 0;

        /// <summary>
        /// Team this fighter belongs to; Init clears it. OnEnterFightDeadBegin skips the teammate
        /// power gain while it is null. TryAttack, however, walks m_Team.m_FighterList whenever the
        /// skill has a nonzero TeamAddPower, so the team must be set before such a skill is used.
        /// </summary>
        public FightTeam m_Team = null;


        // 战斗位置
        public float TargetZOffset            = 0f;
        /// <summary>
        /// Row derived from Index in OnSetup. Monsters use Index / 3, so Index 4 gives row 1. Other
        /// fighters use (Index + 1) / 2, so Index 4 gives row 2. Init puts it back to 0.
        /// </summary>
        public int nRow             = 0;

        // 门神
        public int nFightPower;
        /// <summary>
        /// Read only in the Fight_Break state, where GetNextSkillId picks
        /// ManualSkillList[BreakSkillIndex % SkillCount]. For example, index 5 with SkillCount 3
        /// picks entry 2. The modulo requires SkillCount to be above zero.
        /// </summary>
        public int BreakSkillIndex;

        // 战斗动作
        public GStateMachine StateMachine = new GStateMachine(5);
        /// <summary>
        /// Reads and writes the state machine through FightFlags casts. The setter goes through
        /// ChangeState, just as the numeric calls elsewhere in this class do, so either form can be
        /// used.
        /// </summary>
        public FightFlags State
        {
            get { return (FightFlags)StateMachine.GetState(); }
            set { StateMachine.ChangeState((int)value); }
        }

        public sbyte uSpecialMonsterLiveRound       = 0;        // 怪物存活回合
        public int nLastSpecialRewardNum            = 0;        // 上次怪物生命值总和
        /// <summary>
        /// Reward total that OnRewardEffectEnd counts the UI toward. nLastSpecialRewardNum holds
        /// the total already shown, and the difference between the two is spread across the flying
        /// reward effects.
        /// </summary>
        public int nSpecialRewardNum                = 0;        // 怪物生命值总和
        public int nSpecialRewardDropNum            = 0;        // 掉落剩余
        /// <summary>
        /// Effect handles of reward effects attached to this fighter. CheckSpecialRewardEffect
        /// sends them all flying to the drop UI and then forgets them; Init destroys any that are
        /// still listed.
        /// </summary>
        public List<int> lSpecialRewardEffect       = new List<int>();

        /// <summary>
        /// Divisor for knockback. PushHit divides both fly height and back distance by it after
        /// scaling, so a weight of 2 halves how high and how far a hit sends the fighter.
        /// </summary>
        public float m_fCharacterWeight = 1.0f;
        /// <summary>
        /// Timer for the death sequence. OnEnterFightDeadBegin and OnFightDeadBegin stamp the
        /// current frame time. OnFightDeadAnim and OnFightDeadFade then move it forward by 0.1 each
        /// time it is reached, which replays the frozen hurt pose every tenth of a second.
        /// </summary>
        public float DeadStartTime;
        /// <summary>
        /// X position captured when the death animation starts. OnFightDeadAnim jitters the model
        /// around this fixed x rather than around its moving current position.
        /// </summary>
        public float DeadPosX;
        /// <summary>
        /// Home position. FixedUpdate, GetLeftLimit and GetRightLimit keep knockback within
        /// HitBackSelfLimit of its x. OnFightHit walks the fighter back to it after a hit, and
        /// TryAttack aims at a dead target's InitPos.
        /// </summary>
        public Vector3 InitPos;
        /// <summary>
        /// Slide after a jump lands. PushJump sets the speed, deceleration and distance.
        /// FixedUpdate then moves the fighter from PushEndPos toward AttackTargetPos; the slid
        /// distance is speed times time minus half the deceleration times time squared, taken as a
        /// fraction of the slide distance.
        /// </summary>
        public float BackSlipSpeed;             // 后跳速度
        public float BackSlipDecel;             // 后跳加速度
        public float BackSlipDistance;          // 滑动距离
        /// <summary>
        /// Control points of the jump arc set by PushJump. The start is the current position, the
        /// end stops BackSlipDistance short of the target, and the midpoint is raised to
        /// DefaultHeight plus BackJumpHeight. FixedUpdate blends the three as a quadratic Bezier
        /// curve.
        /// </summary>
        public Vector3 PushStartPos;
        public Vector3 PushMidPos;
        public Vector3 PushEndPos;
        /// <summary>
        /// Shared destination. TryAttack and the attack handlers store where the fighter should
        /// attack, and PushJump overwrites it with the jump target at DefaultHeight. UpdateLookAt
        /// faces it when there is no Target; a zero vector means there is no destination to face.
        /// </summary>
        public Vector3 AttackTargetPos;
        /// <summary>
        /// False from OnSetup until OnModelReady has finished wiring the model.
        /// </summary>
        public bool IsSetUp;
        /// <summary>
        /// First transform named Bip001 or Bip01 under the animator, found in OnModelReady. It
        /// keeps its previous value when neither name exists.
        /// </summary>
        public Transform BipRoot;
        public float fAddDamage;
        public float fDamageDec;

        // 特殊怪物
        public float m_fBlockRate;
        /// <summary>
        /// Block rate to return to. FixedUpdate resets m_fBlockRate to it whenever the idle
        /// animation plays. Otherwise it raises m_fBlockRate by m_fBlockRateRecover per step, but
        /// never above this value.
        /// </summary>
        public float m_fInitBlockRate;
        public float m_fBlockRateRecover;
        /// <summary>
        /// Frame time of the next recovery step. Each step pushes it forward by FightManager's
        /// BlockRecoverInterval; for example, recovering 0.05 every 0.5 seconds takes 2 seconds to
        /// regain 0.2.
        /// </summary>
        public float m_fBlockRateRecoverTime;
        public int nLiveRound = 0;

        public GameObject ShadowObject = null;
        /// <summary>
        /// Collider object used for targeting. OnModelReady either creates a child named tempcol
        /// with a radius-1 sphere or takes the GameObject of the model's first SphereCollider. Init
        /// destroys whichever it holds, and OnModelReady turns it on or off depending on side and
        /// round.
        /// </summary>
        public GameObject TempColliderObject = null;
        public GameObject _CollShowObject = null;
        public MeshCollider BodyCollider = null;
        public List<SphereCollider> SphereColliders = new List<SphereCollider>();
        public MeshFilter ColliderMesh = null;
        /// <summary>
        /// Mesh sources for the body. OnModelReady fills them only when both are null, preferring
        /// the v_body child's SkinnedMeshRenderer and falling back to its MeshFilter. Init destroys
        /// them along with ColliderMesh and ColliderSkinnedRenderer.
        /// </summary>
        public MeshFilter BodyMeshFilter = null;
        public SkinnedMeshRenderer BodySkinnedRenderer = null;
        public SkinnedMeshRenderer ColliderSkinnedRenderer = null;
        public GameObject WeaponObject = null;
        public GameObject BodyObject = null;
        /// <summary>
        /// AudioSource added to the model in OnModelReady with minDistance 100; PlayXPSkillSound
        /// plays the loaded clip through it.
        /// </summary>
        public AudioSource XPSkillAudioSource = null;

        /// <summary>
        /// Target of the previous TryAttack. When the next attack aims at the same fighter and the
        /// collider data does not keep position, TryAttack caps the cast distance at the current
        /// gap, so the move never goes farther from the target than the fighter already is.
        /// </summary>
        public Fighter LastTarget = null;
        /// <summary>
        /// Skill slot index passed to TryAttack; it is -1 until the first attack.
        /// </summary>
        public int SkillCastIndex = -1;
        /// <summary>
        /// 0 male, otherwise female (the sex damage rates).
        /// </summary>
        public int Faction = 0;
        /// <summary>
        /// Skill that dealt the killing hit; -1 while alive.
        /// </summary>
        public int m_CauseDieSkillID = -1;

        /// <summary>
        /// Position the fighter jumps back to after attacking. OnFightAttack, OnFightJump,
        /// OnFightReJump and OnFightFightIdle all measure against it.
        /// </summary>
        public Vector3 ForwardPos { get; set; }
        public DataSkill CurrentSkill { get; set; }
        public SkillColliderData CurrentCollider { get; set; }
        public Vector3 LastPosition { get; set; }
        /// <summary>
        /// Fighter chosen by TryAttack. OnProcessFightGo builds the target list around it. The
        /// facing and jump-back code read its position, or its vDeadPos once it is dead or dying.
        /// </summary>
        public Fighter Target { get; set; }
        /// <summary>
        /// Frame time tied to the current attack. OnProcessFightGo sets it to now when the attack
        /// starts, or to now plus the xpcast length to delay OnFightXPCast. CanAttack and
        /// GetAttackOverTime add the skill duration to it, and a value of 0 or less counts as no
        /// attack in progress.
        /// </summary>
        public float AttackStartTime { get; set; }

        /// <summary>
        /// Returns the fighter to a blank state. Steps: base reset, every stat layer back to its
        /// start values, timed status and reward effects destroyed, states re-registered, collider
        /// and mesh helpers found or built by OnModelReady destroyed, and the fighter parked
        /// off-stage.
        /// </summary>
        public override void Init() {
            base.Init();
            m_PassiveSkill.Clear();

            m_Team = null;
            // 一阶属性
            BaseHPMax = 0;
            BaseDamage = 0;
            BaseRecover = 0;
            // 防御
            BaseDefense = 0f;
            // 暴击几率
            BaseCritRate = 0f;
            // 暴伤
            BaseCritDamageRate = 0f;
            // 浮空附加
            BaseAirDamageRate = 0f;
            // 倒地附加
            BaseFloorDamageRate = 0f;
            // 连击附加
            BaseComboDamageRate = 0f;
            BaseXPComboDamageRate = 0f;
            // 减伤
            BaseDamageReduce = 1f;
            // 状态
            StatusHPMax = 0;
            StatusDamage = 0f;
            StatusRecover = 0;
            StatusDefenseRate = 0f;
            StatusCritRate = 0f;
            StatusCritDamageRate = 0f;
            StatusAirDamageRate = 0f;
            StatusFloorDamageRate = 0f;
            StatusComboDamageRate = 0f;
            StatusDamageReduce = 0f;
            StatusHealDec = 0f;
            StatusMaleDamageRate = 0f;     
            StatusFemaleDamageRate = 0f; 
            StatusBeMaleDamageRate = 0f;
            StatusBeFemaleDamageRate = 0f; 
            StatusAttackAddPower = 0f; 
            StatusBeAttackAddPower = 0f; 
            StatusStartFightAddPower = 0f; 
            StatusTeamDeadAddPower = 0f; 
            StatusOtherXPAddPower = 0f;
            StatusComboDamageRateAdd = 0f;
            StatusReliveOdds = 0f;
            StatusReliveHP = 0f;
            StatusImmuneDebuffOdds = 0f;
            StatusIgnoreDefenceRate = 0f;
            StatusIgnoreDefenceValue = 0f;
            StatusAttackAddStatus.Clear();
            StatusAttackAddStatusLevel.Clear();
            StatusBeAttackAddStatus.Clear();
            StatusBeAttackAddStatusLevel.Clear();
            StatusFightStartAddStatus.Clear();
            StatusFightStartAddStatusLevel.Clear();
            StatusFightStartAddStatusTarget.Clear();
            StatusRoundStartAddStatus.Clear();
            StatusRoundStartAddStatusLevel.Clear();
            StatusRoundStartAddStatusTarget.Clear();
            StatusReturnDamageRate = 0f;
            StatusReturnDamageValue = 0f;
            StatusExecuteDamageRate = 0f;
            StatusExecuteTriggerRate = 0f;
            // 被动状态
            PassiveHPMax = 0;
            PassiveDamage = 0f;
            PassiveRecover = 0f;
            PassiveDefenseRate = 0f;
            PassiveCritRate = 0f;
            PassiveCritDamageRate = 0f;
            PassiveAirDamageRate = 0f;
            PassiveFloorDamageRate = 0f;
            PassiveComboDamageRate = 0f;
            PassiveDamageReduce = 0f;
            PassiveHealDec = 0f;
            PassiveMaleDamageRate =0f;
            PassiveFemaleDamageRate = 0f;
            PassiveBeMaleDamageRate = 0f;
            PassiveBeFemaleDamageRate = 0f;
            PassiveAttackAddPower = 0f;
            PassiveBeAttackAddPower = 0f;
            PassiveStartFightAddPower = 0f;
            PassiveTeamDeadAddPower = 0f;
            PassiveOtherXPAddPower = 0f;
            PassiveComboDamageRateAdd = 0f;
            PassiveReliveOdds = 0f;
            PassiveReliveHP = 0f;
            PassiveImmuneDebuffOdds = 0f;
            PassiveIgnoreDefenceRate = 0f;
            PassiveIgnoreDefenceValue = 0f;
            PassiveAttackAddStatus.Clear();
            PassiveAttackAddStatusLevel.Clear();
            PassiveBeAttackAddStatus.Clear();
            PassiveBeAttackAddStatusLevel.Clear();
            PassiveFightStartAddStatus.Clear();
            PassiveFightStartAddStatusLevel.Clear();
            PassiveFightStartAddStatusTarget.Clear();
            PassiveRoundStartAddStatus.Clear();
            PassiveRoundStartAddStatusLevel.Clear();
            PassiveRoundStartAddStatusTarget.Clear();
            PassiveReturnDamageRate = 0f;
            PassiveReturnDamageValue = 0f;
            PassiveExecuteDamageRate = 0f;
            PassiveExecuteTriggerRate = 0f;

        fAddDamage = 0f;
            fDamageDec = 0f;
            // Clears all five element slots of the base layer. The status and passive arrays are
            // instead zeroed each time ProcessStatus and ProcessPassiveStatus run.
            fBaseElemetDamageDec[0] = 0f;
            fBaseElemetDamageDec[1] = 0f;
            fBaseElemetDamageDec[2] = 0f;
            fBaseElemetDamageDec[3] = 0f;
            fBaseElemetDamageDec[4] = 0f;

            // Destroys each timed status effect through the handle stored in Priority. It walks a
            // copy, so the loop does not depend on lStatus staying unchanged, and then empties
            // both status lists.
            List<SStatus> temp = new List<SStatus>(lStatus);
            for (int i = 0; i < temp.Count; i++) {
                EffectManager.Instance.DestroyEffect(temp[i].Priority);
            }
            lStatus.Clear();
            lPassiveStatus.Clear();

            // Reward effects not yet sent flying by CheckSpecialRewardEffect are destroyed here,
            // so none stay on stage after reuse.
            for (int i = 0; i < lSpecialRewardEffect.Count; i++)
            {
                EffectManager.Instance.DestroyEffect(lSpecialRewardEffect[i]);
            }
            lSpecialRewardEffect.Clear();

            // 重置ScriptState
            StateMachine.Clear();
            // Clearing first drops any handlers bound to this instance by an earlier setup. Each
            // state is then registered under its flag number, with enter handlers in the second
            // slot and per-step handlers, which take an int, in the third.
            StateMachine.RegisterState(1, new GState("eFight_Idle", null, OnFightIdle, null));
            StateMachine.RegisterState(2, new GState("eFight_Go", null, OnProcessFightGo, null));
            StateMachine.RegisterState(4, new GState("eFight_XPCast", null, OnFightXPCast, null));
            StateMachine.RegisterState(8, new GState("eFight_Attack", null, OnFightAttack, null));
            StateMachine.RegisterState(16, new GState("eFight_FightIdle", OnEnterFightFightIdle, OnFightFightIdle, null));
            StateMachine.RegisterState(32, new GState("eFight_Jump", null, OnFightJump, null));
            StateMachine.RegisterState(64, new GState("eFight_ReJump", null, OnFightReJump, null));
            StateMachine.RegisterState(128, new GState("eFight_Back", null, OnFightBack, null));
            StateMachine.RegisterState(256, new GState("eFight_End", null, OnFightEnd, null));

            StateMachine.RegisterState(512, new GState("eFight_DeadBegin", OnEnterFightDeadBegin, OnFightDeadBegin, null));
            StateMachine.RegisterState(1024, new GState("eFight_DeadAnim", null, OnFightDeadAnim, null));
            StateMachine.RegisterState(2048, new GState("eFight_DeadFade", null, OnFightDeadFade, null));
            StateMachine.RegisterState(4096, new GState("eFight_DeadOver", OnEnterFightDeadOver, null, null));

            StateMachine.RegisterState(8192, new GState("eFight_Hit", null, OnFightHit, null));

            StateMachine.RegisterState(16384, new GState("eFight_Escape", null, OnFightEscape, null));

            // Every fighter starts in eFight_Idle (1); OnModelReady sets this state again once the
            // model is ready.
            StateMachine.ChangeState(1);
            IsJumping = false;

            m_nShakePosNum = 0;
            // Parks the fighter off-stage. FixedUpdate treats an x of -1000 as parked when placing
            // planeObject. OnModelReady disables the animator of a monster loaded at that x while
            // a fight is running.
            Pos = new Vector3(-1000, -1000, -1000);

            if (ShadowObject != null) {
                UnityEngine.Object.Destroy(ShadowObject);
            }
            ShadowObject = null;
            if (TempColliderObject  != null) {
                UnityEngine.Object.Destroy(TempColliderObject );
                TempColliderObject  = null;
            }
            if (BodyCollider  != null) {
                UnityEngine.Object.Destroy(BodyCollider );
                BodyCollider  = null;
            }
            if (SphereColliders.Count > 0) {
                foreach (SphereCollider sphere in SphereColliders) {
                    UnityEngine.Object.Destroy(sphere);
                }
                SphereColliders.Clear();
            }
            if (ColliderMesh  != null) {
                UnityEngine.Object.Destroy(ColliderMesh );
                ColliderMesh  = null;
            }
            if (BodyMeshFilter  != null) {
                UnityEngine.Object.Destroy(BodyMeshFilter );
                BodyMeshFilter  = null;
            }
            if (BodySkinnedRenderer  != null) {
                UnityEngine.Object.Destroy(BodySkinnedRenderer );
                BodySkinnedRenderer  = null;
            }
            if (ColliderSkinnedRenderer  != null) {
                UnityEngine.Object.Destroy(ColliderSkinnedRenderer );
                ColliderSkinnedRenderer  = null;
            }

            UseSkillLayer = false;

            // The linked fighter is removed from EntityManager and the link is dropped.
            if (LinkedFighter != null) {
                EntityManager.Instance.RemoveEntity(LinkedFighter.Id);
                LinkedFighter = null;
            }

            // Resetting the layer index to -1 makes the next SetRenderLayer(int) call take effect
            // even if it asks for the same index as before.
            m_RenderObjects.Clear();
            m_nRenderLayerIndex = -1;
            // 掉落
            nDropAPEffectNum = 0;
            nDropHPEffectNum = 0;

            // 特殊怪物
            m_fBlockRate = 0f;
            m_fInitBlockRate = 0f;
            m_fBlockRateRecover = 0f;
            m_fBlockRateRecoverTime = 0f;
            nLiveRound = 0;
            nSpecialRewardNum = 0;
            nLastSpecialRewardNum = 0;
            nSpecialRewardDropNum = 0;
            uSpecialMonsterLiveRound = 0;

            // 主动技
            LastJumpTime = 0f;
            AttackStartTime = 0f;
            ManualSkillCooldown = 0;
            m_ManualSkillInitCD = 0;

            m_bCanRelive = false;

            nTotalEffectNum = 0;
            nSpecialEffectNum = 0;
            fSpecialEffectTime = 0f;

            nRow = 0;
        }

        /// <summary>
        /// True only while the attack action is running and its TargetList contains target. A
        /// finished action, a null list or a missing action all give false.
        /// </summary>
        public bool CheckAttackTarget(Fighter target) {
            AttackAction action = Actions[ActionState.Attack] as AttackAction;
            if (action != null && !action.Finished && action.TargetList != null) {
                if (action.TargetList.IndexOf(target) == -1) {
                    return false;
                }
                return true;
            }
            return false;
        }

        #region 战斗属性 & 状态
        /// <summary>
        /// Number of effect instances launched by the last CheckSpecialRewardEffect.
        /// OnRewardEffectEnd divides by it and shows nothing while it is 0.
        /// </summary>
        private int nTotalEffectNum = 0;
        public int nSpecialEffectNum = 0;
        public float fSpecialEffectTime = 0f;
        public float fDefFact = 0f;
        public float fCritFact = 0f;

        /// <summary>
        /// Called as each flying reward effect arrives. It shows a running total that climbs from
        /// nLastSpecialRewardNum to nSpecialRewardNum in integer steps. With 100 shown, 160 to
        /// reach and 4 effects, the arrivals show 115, 130, 145 and then 160. Starting from 0 with
        /// 10 to gain over 4 effects, the truncated values are 2, 5, 7 and 10.
        /// </summary>
        public void OnRewardEffectEnd(int effectId) {
            int comNum = nSpecialRewardNum - nLastSpecialRewardNum;
            nSpecialEffectNum++;
            if (nTotalEffectNum > 0) {
                int leftNum = (int)((nSpecialEffectNum * comNum) / nTotalEffectNum) + nLastSpecialRewardNum;
                // The last arrival snaps to the exact total, makes it the new baseline, restarts
                // the count and moves fSpecialEffectTime to one second from now.
                if (nSpecialEffectNum >= nTotalEffectNum) {
                    leftNum = nSpecialRewardNum;
                    nLastSpecialRewardNum = nSpecialRewardNum;
                    nSpecialEffectNum = 0;
                    fSpecialEffectTime = Time.time + 1f;
                }
                Game.UI.DlgFight.singleton.AddSpecialReward(leftNum);
                XDebug.Log("OnRewardEffectEnd:" + nSpecialRewardNum + "  " + nLastSpecialRewardNum + "  " + leftNum);
            }
        }

        /// <summary>
        /// Counts every instance of the listed reward effects and sends each effect flying to
        /// FightManager's DropUIWorldPos. Each gets a random value in [5, 6) and OnRewardEffectEnd
        /// as its arrival callback. The list is then emptied, and fSpecialEffectTime is pushed 100
        /// seconds ahead while any instance is in flight.
        /// </summary>
        public void CheckSpecialRewardEffect() {
            XDebug.Log("CheckSpecialRewardEffect");
            System.Random rand = new System.Random();
            if (lSpecialRewardEffect.Count <= 0) {
                return;
            }
            nTotalEffectNum = 0;
            for (int i = 0; i < lSpecialRewardEffect.Count; i++) {
                nTotalEffectNum += EffectManager.Instance.GetEffectInstanceCount(lSpecialRewardEffect[i]);
                EffectManager.Instance.SetEffectFly(lSpecialRewardEffect[i], FightManager.Instance.DropUIWorldPos, (float)rand.NextDouble()+5, OnRewardEffectEnd);
            }
            // After this clear, Init no longer destroys these effects.
            lSpecialRewardEffect.Clear();
            if(nTotalEffectNum>0)
                fSpecialEffectTime = Time.time + 100;
        }

        /// <summary>
        /// Slot index that OnSetup turns into nRow.
        /// </summary>
        public uint Index        { get; set; }
        public bool NeedBornAnim { get; set; }
        public uint Slot         { get; set; }

        /// <summary>
        /// Fraction of life left; for example, 300 of 1200 gives 0.25. Because this is float
        /// division, a MaxHP of 0 yields NaN or infinity instead of throwing.
        /// </summary>
        public float GetHPAndHPMaxPer() {
            return (float)Hp / (float)MaxHP;
        }

        public string GetHPAndHPMaxStr() {
            string hpStr = string.Format("{0}/{1}", Hp, MaxHP);
            return hpStr;
        }

        /// <summary>
        /// Base maximum scaled by both percentage layers. For example, 1000 with StatusHPMax 0.5
        /// and PassiveHPMax 0.25 gives 1000 * 1.5 * 1.25 = 1875, truncated to a whole number.
        /// </summary>
        public uint MaxHP {
            get { return (uint)(BaseHPMax * (1 + StatusHPMax) * (1 + PassiveHPMax)); }
        }

        /// <summary>
        /// Same two-layer scaling as MaxHP; 500 with +0.5 from statuses and nothing from passives
        /// gives 750.
        /// </summary>
        public uint AttackPower {
            get { return (uint)(BaseDamage * (1 + StatusDamage) * (1 + PassiveDamage)); }
        }

        public uint RecoverPower {
            get { return (uint)(BaseRecover * (1 + StatusRecover) * (1 + PassiveRecover)); }
        }

        /// <summary>
        /// Defence is scaled the same way but stays a float.
        /// </summary>
        public float DefensePower {
            get { return BaseDefense * (1 + StatusDefenseRate) * (1 + PassiveDefenseRate); }
        }

        /// <summary>
        /// The rate totals below are plain sums of the layers, unlike the multiplied stats above.
        /// For example, a base crit rate of 0.1 with +0.05 from statuses and +0.05 from passives
        /// totals 0.2.
        /// </summary>
        public float CritRateTotal {
            get { return BaseCritRate + StatusCritRate + PassiveCritRate; }
        }

        public float CritDamageRate {
            get { return BaseCritDamageRate + StatusCritDamageRate + PassiveCritDamageRate; }
        }
        public float AirDamageRate {
            get { return BaseAirDamageRate  + StatusAirDamageRate  + PassiveAirDamageRate; }
        }
        public float FloorDamageRate {
            get { return BaseFloorDamageRate + StatusFloorDamageRate + PassiveFloorDamageRate; }
        }
        public float ComboDamageRate {
            get { return BaseComboDamageRate + StatusComboDamageRate + PassiveComboDamageRate; }
        }
        /// <summary>
        /// Comes from the base layer only; no status or passive attribute feeds it.
        /// </summary>
        public float XPComboDamageRate {
            get { return BaseXPComboDamageRate; }
        }
        /// <summary>
        /// Multiplied rather than summed. ProcessStatus and ProcessPassiveStatus start their layer
        /// at 1 and subtract each reduction. So statuses of 0.1 and 0.1 plus a passive of 0.1 give
        /// 1 * 0.8 * 0.9 = 0.72.
        /// </summary>
        public float DamageReduce {
            get { return BaseDamageReduce * StatusDamageReduce * PassiveDamageReduce; }
        }
        public float HealDec {
            get { return BaseHealDec + StatusHealDec + PassiveHealDec; }
        }
        /// <summary>
        /// This rate and the ones that follow have no base term; they come only from statuses and
        /// passives.
        /// </summary>
        public float MaleDamageRate {
            get { return StatusMaleDamageRate + PassiveMaleDamageRate; }
        }
        public float FemaleDamageRate {
            get { return StatusFemaleDamageRate + PassiveFemaleDamageRate; }
        }
        public float BeMaleDamageRate {
            get { return StatusBeMaleDamageRate + PassiveBeMaleDamageRate; }
        }
        public float BeFemaleDamageRate {
            get { return StatusBeFemaleDamageRate + PassiveBeFemaleDamageRate; }
        }
        public float AttackAddPower {
            get { return StatusAttackAddPower + PassiveAttackAddPower; }
        }
        public float BeAttackAddPower {
            get { return StatusBeAttackAddPower + PassiveBeAttackAddPower; }
        }
        public float StartFightAddPower {
            get { return StatusStartFightAddPower + PassiveStartFightAddPower; }
        }
        public float TeamDeadAddPower {
            get { return StatusTeamDeadAddPower + PassiveTeamDeadAddPower; }
        }
        public float OtherXPAddPower {
            get { return StatusOtherXPAddPower + PassiveOtherXPAddPower; }
        }
        public float ComboDamageRateAdd {
            get { return StatusComboDamageRateAdd + PassiveComboDamageRateAdd; }
        }
        public float ReliveOdds {
            get { return StatusReliveOdds + PassiveReliveOdds; }
        }
        public float ReliveHP {
            get { return StatusReliveHP + PassiveReliveHP; }
        }
        public float ImmuneDebuffOdds {
            get { return StatusImmuneDebuffOdds + PassiveImmuneDebuffOdds; }
        }
        public float IgnoreDefenceRate {
            get { return StatusIgnoreDefenceRate + PassiveIgnoreDefenceRate; }
        }
        public float IgnoreDefenceValue {
            get { return StatusIgnoreDefenceValue + PassiveIgnoreDefenceValue; }
        }
        public float ReturnDamageRate {
            get { return StatusReturnDamageRate + PassiveReturnDamageRate; }
        }
        public float ReturnDamageValue {
            get { return StatusReturnDamageValue + PassiveReturnDamageValue; }
        }
        /// <summary>
        /// Product of the three final-damage factors. The base starts at 1, and both processed
        /// layers start at 1 and are floored at 0.1 after each addition.
        /// </summary>
        public float FinalDamage {
            get { return BaseFinalDamage * StatusFinalDamage * PassiveFinalDamage; }
        }
        public float BloodSuckRate {
            get { return StatusBloodSuckRate + PassiveBloodSuckRate; }
        }

        /// <summary>
        /// Base HP, damage and recovery are stored in the library's ObscuredUInt and exposed as
        /// plain uint through the properties below. These three private fields are read and written
        /// only through those properties.
        /// </summary>
        ObscuredUInt _BaseHPMax = 0;
        ObscuredUInt _BaseDamage = 0;
        ObscuredUInt _BaseRecover = 0;

        public uint BaseHPMax {
            get { return (uint)_BaseHPMax; }
            set { _BaseHPMax = value; }
        }
        public uint BaseDamage {
            get { return (uint)_BaseDamage; }
            set { _BaseDamage = value; }
        }
        public uint BaseRecover {
            get { return (uint)_BaseRecover; }
            set { _BaseRecover = value; }
        }

        public float BaseDefense = 0f;
        public float BaseCritRate = 0f;
        public float BaseCritDamageRate = 0f;
        public float BaseAirDamageRate = 0f;
        public float BaseFloorDamageRate = 0f;
        public float BaseComboDamageRate = 0f;
        public float BaseXPComboDamageRate = 0f;
        /// <summary>
        /// Neutral multiplier for DamageReduce.
        /// </summary>
        public float BaseDamageReduce = 1f;
        public float BaseHealDec = 0f;
        /// <summary>
        /// Neutral multiplier for FinalDamage.
        /// </summary>
        public float BaseFinalDamage = 1f;

        /// <summary>
        /// Status layer, rebuilt from lStatus on every ProcessStatus. There, additive entries start
        /// at 0 and the multiplier entries, DamageReduce and FinalDamage, start at 1.
        /// </summary>
        public float StatusHPMax = 0f;
        public float StatusDamage = 0f;
        public float StatusRecover = 0f;
        public float StatusDefenseRate = 0f;
        public float StatusCritRate = 0f;
        public float StatusCritDamageRate = 0f;
        public float StatusAirDamageRate = 0f;
        public float StatusFloorDamageRate = 0f;
        public float StatusComboDamageRate = 0f;
        public float StatusDamageReduce = 1f;
        public float StatusHealDec = 0f;
        public float StatusMaleDamageRate = 0f;
        public float StatusFemaleDamageRate = 0f;
        public float StatusBeMaleDamageRate = 0f;
        public float StatusBeFemaleDamageRate = 0f;
        public float StatusAttackAddPower = 0f;
        public float StatusBeAttackAddPower = 0f;
        public float StatusStartFightAddPower = 0f;
        public float StatusTeamDeadAddPower = 0f;
        public float StatusOtherXPAddPower = 0f;
        public float StatusComboDamageRateAdd = 0f;
        public float StatusFinalDamage = 1f;
        public float StatusBloodSuckRate = 0f;
        public float StatusReliveOdds = 0f;
        public float StatusReliveHP = 0f;
        public float StatusImmuneDebuffOdds = 0f;
        public float StatusIgnoreDefenceRate = 0f;
        public float StatusIgnoreDefenceValue = 0f;
        /// <summary>
        /// Per-status-id triggers for the status layer. The float maps hold the chance (fParam) of
        /// adding that status, the Level maps hold the highest level seen, and the Target maps hold
        /// the status's Value. ProcessStatus refills them from lStatus.
        /// </summary>
        public Dictionary<uint, float> StatusAttackAddStatus = new Dictionary<uint, float>();
        public Dictionary<uint, int> StatusAttackAddStatusLevel = new Dictionary<uint, int>();
        public Dictionary<uint, float> StatusBeAttackAddStatus = new Dictionary<uint, float>();
        public Dictionary<uint, int> StatusBeAttackAddStatusLevel = new Dictionary<uint, int>();
        public Dictionary<uint, float> StatusFightStartAddStatus = new Dictionary<uint, float>();
        public Dictionary<uint, int> StatusFightStartAddStatusLevel = new Dictionary<uint, int>();
        public Dictionary<uint, int> StatusFightStartAddStatusTarget = new Dictionary<uint, int>();
        public Dictionary<uint, float> StatusRoundStartAddStatus = new Dictionary<uint, float>();
        public Dictionary<uint, int> StatusRoundStartAddStatusLevel = new Dictionary<uint, int>();
        public Dictionary<uint, int> StatusRoundStartAddStatusTarget = new Dictionary<uint, int>();
        public float StatusReturnDamageRate = 0f;
        public float StatusReturnDamageValue = 0f;
        public float StatusExecuteDamageRate = 0f;
        public float StatusExecuteTriggerRate = 0f;

        //PassiveStatus---------------------------
        public float PassiveHPMax = 0f;
        /// <summary>
        /// Passive layer, rebuilt from lPassiveStatus by ProcessPassiveStatus with the same start
        /// values as the status layer.
        /// </summary>
        public float PassiveDamage = 0f;
        public float PassiveRecover = 0f;
        public float PassiveDefenseRate = 0f;
        public float PassiveCritRate = 0f;
        public float PassiveCritDamageRate = 0f;
        public float PassiveAirDamageRate = 0f;
        public float PassiveFloorDamageRate = 0f;
        public float PassiveComboDamageRate = 0f;
        public float PassiveDamageReduce = 1f;
        public float PassiveHealDec = 0f;
        public float PassiveMaleDamageRate = 0f;
        public float PassiveFemaleDamageRate = 0f;
        public float PassiveBeMaleDamageRate = 0f;
        public float PassiveBeFemaleDamageRate = 0f;
        public float PassiveAttackAddPower = 0f;
        public float PassiveBeAttackAddPower = 0f;
        public float PassiveStartFightAddPower = 0f;
        public float PassiveTeamDeadAddPower = 0f;
        public float PassiveOtherXPAddPower = 0f;
        public float PassiveComboDamageRateAdd = 0f;
        public float PassiveFinalDamage = 1f;
        public float PassiveBloodSuckRate = 0f;
        public float PassiveReliveOdds = 0f;
        public float PassiveReliveHP = 0f;
        public float PassiveImmuneDebuffOdds = 0f;
        public float PassiveIgnoreDefenceRate = 0f;
        public float PassiveIgnoreDefenceValue = 0f;
        public Dictionary<uint, float> PassiveAttackAddStatus = new Dictionary<uint, float>();
        public Dictionary<uint, int> PassiveAttackAddStatusLevel = new Dictionary<uint, int>();
        public Dictionary<uint, float> PassiveBeAttackAddStatus = new Dictionary<uint, float>();
        public Dictionary<uint, int> PassiveBeAttackAddStatusLevel = new Dictionary<uint, int>();
        public Dictionary<uint, float> PassiveFightStartAddStatus = new Dictionary<uint, float>();
        public Dictionary<uint, int> PassiveFightStartAddStatusLevel = new Dictionary<uint, int>();
        public Dictionary<uint, int> PassiveFightStartAddStatusTarget = new Dictionary<uint, int>();
        public Dictionary<uint, float> PassiveRoundStartAddStatus = new Dictionary<uint, float>();
        public Dictionary<uint, int> PassiveRoundStartAddStatusLevel = new Dictionary<uint, int>();
        public Dictionary<uint, int> PassiveRoundStartAddStatusTarget = new Dictionary<uint, int>();
        public float PassiveReturnDamageRate = 0f;
        public float PassiveReturnDamageValue = 0f;
        public float PassiveExecuteDamageRate = 0f;
        public float PassiveExecuteTriggerRate = 0f;
        public float fCostPower = 0f;

        public bool m_bCanRelive = false;
        public float m_fWaitReliveTime = 0f;
        public uint m_nReliveHP = 0;

        /// <summary>
        /// Stun, silence, guard, life link and buff or debuff immunity are tracked per layer. The
        /// m_bStun family of properties below ORs each pair, so rebuilding one layer never clears a
        /// flag set by the other.
        /// </summary>
        public bool m_bStatusStun = false;
        public bool m_bStatusDisableXP = false;
        public bool m_bStatusGuard = false;
        public bool m_bStatusLifeLink = false;
        public bool m_bStatusDisableBuff = false;
        public bool m_bStatusDisableDebuff = false;
        public bool m_bPassiveStun = false;
        public bool m_bPassiveDisableXP = false;
        public bool m_bPassiveGuard = false;
        public bool m_bPassiveLifeLink = false;
        public bool m_bPassiveDisableBuff = false;
        public bool m_bPassiveDisableDebuff = false;

        public bool IsDisableXP() {
            return m_bDisableXP;
        }

        /// <summary>
        /// True if either layer stuns. CanAttack refuses to start an attack while it holds.
        /// </summary>
        public bool m_bStun
        {
            get
            {
                return m_bStatusStun || m_bPassiveStun;
            }
        }
        public bool m_bDisableXP
        {
            get
            {
                return m_bStatusDisableXP || m_bPassiveDisableXP;
            }
        }
        public bool m_bGuard
        {
            get
            {
                return m_bStatusGuard || m_bPassiveGuard;
            }
        }
        public bool m_bLifeLink
        {
            get
            {
                return m_bStatusLifeLink || m_bPassiveLifeLink;
            }
        }
        public bool m_bDisableBuff
        {
            get
            {
                return m_bStatusDisableBuff || m_bPassiveDisableBuff;
            }
        }
        public bool m_bDisableDebuff
        {
            get
            {
                return m_bStatusDisableDebuff || m_bPassiveDisableDebuff;
            }
        }

        /// <summary>
        /// When set, OnModelReady moves the model and its direct children to the Skill layer, moves
        /// it to x and z of -1000, and switches off its target collider.
        /// </summary>
        public bool UseSkillLayer = false;  // 不设可视对象
        public bool IsEnabled = true;
        /// <summary>
        /// Fighter removed from EntityManager when this one goes through Init or Release.
        /// </summary>
        public Fighter LinkedFighter = null;

        /// <summary>
        /// Timed statuses added by AddStatus. Each holds its effect handle in Priority, and every
        /// path that removes a timed status also destroys that effect.
        /// </summary>
        public List<SStatus> lStatus = new List<SStatus>();
        /// <summary>
        /// Passive statuses added by AddPassiveStatus. They are matched by status ID and get no
        /// duration countdown in ProcessPassiveStatus.
        /// </summary>
        public List<SStatus> lPassiveStatus = new List<SStatus>();

        /// <summary>
        /// Seeded from the current tick count, with its low 32 bits ORed with its high bits.
        /// </summary>
        public System.Random RandomGenerator = new System.Random((int)(DateTime.Now.Ticks & 0xffffffff) | (int)(DateTime.Now.Ticks >> 32));
        #endregion

        #region 战斗中变量
        /// <summary>
        /// Set by PushJump. It is cleared when the jump and its slide end, when PushHit lands a new
        /// hit, or when a flight touches the ground; the jump-back handlers wait for it to be
        /// false.
        /// </summary>
        public bool IsJumping = false;
        /// <summary>
        /// Marks the first FixedUpdate step at or past the end of the arc. That step stamps
        /// LastJumpTime and fires the jumpdown trigger exactly once.
        /// </summary>
        public bool HasLanded = false;
        public float JumpStartTime = 0f;
        /// <summary>
        /// Landing time of the last jump. IsJumpEnd requires JumpInterval to pass after it before
        /// another jump may start.
        /// </summary>
        public float LastJumpTime = 0f;
        public float BackJumpDuration = 0f;
        public bool FlyToLeft = false;
        /// <summary>
        /// Nonzero while a ground knockback is sliding. FixedUpdate overwrites it with the current
        /// frame time on each step and sets it to 0 when the slide stops.
        /// </summary>
        public float PushXStartTime = 0f;
        /// <summary>
        /// Nonzero while airborne from a hit. Like PushXStartTime, it is restamped with the frame
        /// time each step, and it is reset to 0 on landing.
        /// </summary>
        public float FlyStartTime = 0f;
        public float XSpeed = 0f;
        public float YSpeed = 0f;
        /// <summary>
        /// Height at the moment a hit first lifted the fighter; PushHit measures flight height
        /// against it.
        /// </summary>
        public float FlyStartHeight = 0f;
        /// <summary>
        /// Hang deadline at the top of a knock-up. FixedUpdate holds the fighter in place until the
        /// frame time reaches it, then plays fall and clears it.
        /// </summary>
        public float fStayAirTime = 0f;

        /// <summary>
        /// Element damage reductions per layer, in five slots fed in order by the 元素减免1 to 元素减免5
        /// attributes.
        /// </summary>
        public float[] fBaseElemetDamageDec = new float[5];
        public float[] fStatusElemetDamageDec = new float[5];
        public float[] fPassiveElemetDamageDec = new float[5];

        public float fInitHealPer = 0f;
        public float fInitPowerPer = 0f;

        /// <summary>
        /// Share of damage passed to uDamageShareID, set from a 伤害分担 status or passive. Each
        /// processing pass clears it only when the other list holds no such entry.
        /// </summary>
        public float fDamageShareRate = 0f;
        public uint uDamageShareID = 0;

        // 掉落
        public int nDropAPEffectNum = 0;
        /// <summary>
        /// Pending drop balls. Update spawns one of each kind per frame while FightManager allows
        /// that drop; ProcessDropEffect spawns all pending balls at once.
        /// </summary>
        public int nDropHPEffectNum = 0;

        /// <summary>
        /// XP skill; in test fights, casting it brings the special xpcast animation, sound and
        /// effect.
        /// </summary>
        public int XPSkillId = 0;
        public int PassiveSkill = 0;
        public int XPSkillEffectId = 0;
        public string EffectPath = string.Empty;

        public Vector4 XPRect = Vector4.zero;
        public string FeatureTexturePath = String.Empty;
        // 震动
        public int m_nShakePosNum = 0;
        public float m_fShakePosX = 0f;
        public float m_fShakeInterval = 0f;
        public float m_fShakeTime = 0f;
        /// <summary>
        /// Position stored when death begins. Attackers aim at it instead of the live position once
        /// this fighter is dead or dying.
        /// </summary>
        public Vector3 vDeadPos;

        // 死亡
        public bool bOverAttack = false;
        /// <summary>
        /// Marks a fighter on the opposing side even when its Type is hero. IsRoleSide then returns
        /// false, IsYouRound ignores Type, IsEnemy compares this flag, and OnFightAttack mirrors
        /// the jump-back offset.
        /// </summary>
        public bool IsPvpEnemy = false;   //代表敌人方阵营,主要用于修炼场接口
        #endregion

        #region 渲染相关
        /// <summary>
        /// Every renderer and particle object under the model, collected in OnModelReady so
        /// SetRenderLayer can move them all at once.
        /// </summary>
        public List<GameObject> m_RenderObjects = new List<GameObject>();
        /// <summary>
        /// One shared material loaded from Resources in OnModelReady and swapped onto all renderers
        /// during the death and escape effects.
        /// </summary>
        public Material[] DeadMaterials = new Material[1];
        public Material[] ExtraMaterials;
        /// <summary>
        /// Materials taken off each renderer, keyed by renderer name, to be put back in
        /// OnEnterFightDeadOver. Renderer names must be unique within the model, because
        /// Dictionary.Add throws on a repeated key.
        /// </summary>
        public Dictionary<string, Material[]> backupmaterials = new Dictionary<string, Material[]>();
        public bool IsFlagged = false;
        /// <summary>
        /// Layer index last applied by SetRenderLayer(int). A value of -1 means none, so the next
        /// call always takes effect.
        /// </summary>
        public int m_nRenderLayerIndex = -1;
        /// <summary>
        /// When false, the next OnProcessFightGo step only reapplies the render layer, sets this
        /// back to true and does nothing else that step.
        /// </summary>
        public bool m_bSortLayer = true;

        #endregion

        #region 渲染相关
        /// <summary>
        /// Diameters of the model's sphere colliders in the order found, recorded in OnModelReady.
        /// </summary>
        public List<float> lColScale = new List<float>();
        public string PendingAnimName = "";
        public float PendingAnimTime = 0f;
        /// <summary>
        /// Fly state from the last FixedUpdate. A change is reported to the fight dialog, but only
        /// for the fighter selected as effect caster.
        /// </summary>
        private EFighterFlyState m_flystate = EFighterFlyState.eState_Normal;
        #endregion

        // 技能表信息
        public List<int> ManualSkillList = new List<int>(); // 技能表
        /// <summary>
        /// Per-skill levels for heroes; GetSkillLevel returns 1 for monsters without looking here.
        /// </summary>
        public Dictionary<int, int> m_mapSkillLevel = new Dictionary<int, int>();//技能等级
        public Dictionary<uint, UInt16> m_mapSkillAwakeLevel = new Dictionary<uint, UInt16>();//技能觉醒等级
        /// <summary>
        /// Number of attacks a hero gets each round, and the length of the ManualSkillList window
        /// that GetNextSkillId walks through.
        /// </summary>
        public int SkillCount = 0;
        public int m_nMaxHitNum = 0;
        /// <summary>
        /// Skill looked up by the manual-skill helpers near the end of the class. Each helper
        /// returns a neutral value when the lookup finds nothing.
        /// </summary>
        public int ManualSkillId = 0;
        public List<int> m_PassiveSkill = new List<int>();

        /// <summary>
        /// Set and consumed within OnEnter when the camera is locked.
        /// </summary>
        public bool RefreahMoveEd = false;
        public List<int> PendingSkillIds = new List<int>();

        #region New UI Data
        public string  NormalSkillName = string.Empty;
        public string ScriptSkillName = string.Empty;
        #endregion

        #region Skill CD
        /// <summary>
        /// Monster skill ids, filled by the script call in OnSetup and turned into
        /// m_CooldownSkillList there.
        /// </summary>
        public List<int> m_SkillID = new List<int>();
        #endregion

        #region New Skill CD
        /// <summary>
        /// A struct, so GetNextSkillId edits a copy and writes it back into the list. Assigning a
        /// field through the list indexer directly would not compile.
        /// </summary>
        public struct SSkillCooldown
        {
            public int nSkillID;
            public int nCooldown;
        }
        public List<SSkillCooldown> m_CooldownSkillList = new List<SSkillCooldown>();
        #endregion

        /// <summary>
        /// Manual skill cooldown counters, both zeroed by Init. IsManualSkillCD reports whether
        /// ManualSkillCooldown is above 0.
        /// </summary>
        public int m_ManualSkillInitCD = 0;
        public int ManualSkillCooldown = 0;

        /// <summary>
        /// m_bBrightnessShader switches on the outline pulse in Update, and m_bBrightness gives its
        /// direction (true shrinks, false grows). m_OldOutlineColor keeps the outline colour to
        /// restore later.
        /// </summary>
        public bool m_bBrightnessShader = false;
        public bool m_bBrightness = false;
        public Color m_OldOutlineColor = new Color();
        /// <summary>
        /// The shadow and background colours set here are set again in Reset.
        /// </summary>
        public Fighter() {
            shadowColor = Color.white;
            backgroundColor = Color.red;
        }

        #region 状态处理
        /// <summary>
        /// Removes one status whose buff type equals uCleanType, picked at random from the fight's
        /// random source. It returns false when none match. The removed status's effect is
        /// destroyed here.
        /// </summary>
        public bool CleanStatus(int uCleanType) {
            List<SStatus> Buffs = new List<SStatus>();
            foreach (var status in lStatus) {
                if ((uint)uCleanType == status.uBuffType) {
                    Buffs.Add(status);
                }
            }
            if (Buffs.Count > 0) {
                // Picks the entry using the fight's random draw modulo the match count, so a draw
                // of 7 with 3 matches removes index 1.
                var buffs = Buffs[(int)FightManager.Instance.random(10005) % Buffs.Count];
                EffectManager.Instance.DestroyEffect(buffs.Priority);
                lStatus.Remove(buffs);
                return true;
            }
            return false;
        }

        public int GetStatusNum() {
            return lStatus.Count;
        }
        /// <summary>
        /// Counts timed statuses whose buff type is 1; passive statuses are not counted.
        /// </summary>
        public int GetBuffNum() {
            int num = 0;
            foreach (var buff in lStatus) {
                if (buff.uBuffType == (uint)1) {
                    num++;
                }
            }
            return num;
        }
        /// <summary>
        /// Counts timed statuses whose buff type is 0.
        /// </summary>
        public int GetDebuffNum() {
            int num = 0;
            foreach (var debuff in lStatus) {
                if (debuff.uBuffType == (uint)0) {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// Applies one status from config at a given level; a missing config does nothing. A status
        /// blocked by immunity or the debuff dodge roll is dropped with no tip. HP and power
        /// attributes take effect at once and are not stored. Every other attribute becomes an
        /// SStatus in lStatus, whose stats ProcessStatus folds in later.
        /// </summary>
        public void AddStatus(uint uStatusID, int nLevel, Fighter caster) {
            var statuscfg = DataStatusManager.GetInstance().GetDataByStatusID(uStatusID);
            if (statuscfg != null) {
                // Immunity to buffs or debuffs, from either layer, rejects the status silently.
                if (m_bDisableBuff && statuscfg.IsBuff == 1) {
                    return;
                }
                if (m_bDisableDebuff && statuscfg.IsBuff == 0) {
                    return;
                }
                if (ImmuneDebuffOdds > 0 && statuscfg.IsBuff == 0) {
                    // The draw modulo 10000, divided by 10000, gives a value below 1. With
                    // ImmuneDebuffOdds 0.3, any value below 0.3 ignores the debuff.
                    var Rate = (float)(FightManager.Instance.random(10001) % 10000) / 10000f;
                    if (Rate < ImmuneDebuffOdds) {
                        return;
                    }
                }
                // The config's attribute name, lowercased, must match an EStatusAttr member;
                // otherwise Enum.Parse throws ArgumentException.
                var attr = (EStatusAttr)Enum.Parse(typeof(EStatusAttr), statuscfg.GetAttrType().ToLower());
                // Level scaling: the base value plus the per-level increase times (level minus 1).
                // So a base of 0.1 with 0.02 per level gives 0.14 at level 3, and just the base
                // value at level 1.
                float baseValue = statuscfg.BaseValue + statuscfg.AttrValueUp * (nLevel - 1);
                float fParam = statuscfg.AttrParam + statuscfg.AttrParamUp * (nLevel - 1);
                // Extra value from FightManager for this caster, target and level. It is added to
                // the scaled base here, and again whenever a dynamic status is recomputed.
                float plusValue = FightManager.Instance.GetStatusPlusValue(caster, this, statuscfg, nLevel);
                // This attribute sets Hp to the computed value rather than adding to it, then
                // refreshes the head info. For the role side it also flags the HP display for an
                // update.
                if (attr == EStatusAttr.改变生命) {
                        Hp = (uint)(baseValue + plusValue);
                        Game.UI.DlgBase<Game.UI.HeadInfoDialog, CharacterInfo>.singleton.Refresh(this);
                        if (IsRoleSide()) {
                            FightManager.Instance.bNeedUpdateUI_MyHP = true;
                        }
                    } else if (attr == EStatusAttr.改变能量) {
                        // This attribute adds power through FightManager immediately.
                        FightManager.Instance.ChangePower(Id, baseValue + plusValue);
                        if (IsRoleSide()) {
                            FightManager.Instance.bNeedUpdateUI_MyHP = true;
                        }
                    } else {
                        // Looks for an existing status with the same buff type, attribute and
                        // stacking flag.
                        var status = lStatus.Find(delegate (SStatus find) { return find.uBuffType == statuscfg.IsBuff && find.attr == attr && find.bCanHeap == statuscfg.CanHeap; });
                        // A non-stacking match is replaced: its effect is destroyed and it is
                        // removed before the new one is added. Stacking statuses add another entry
                        // each time, and additive attributes sum those entries in ProcessStatus.
                        if (status != null && !statuscfg.CanHeap) {
                            EffectManager.Instance.DestroyEffect(status.Priority);
                            lStatus.Remove(status);
                        }

                        SStatus newStatus = new SStatus();
                        newStatus.attr = attr;
                        newStatus.Elapsed = baseValue + plusValue;
                        newStatus.fParam = fParam;
                        newStatus.Value = statuscfg.AttrParam1;
                        // Duration counter: MaxStack plus DurationUp for each extra level, cast to
                        // sbyte. MaxStack 2 with DurationUp 1 gives 4 at level 3.
                        newStatus.uRealDuration = (sbyte)(statuscfg.MaxStack + statuscfg.DurationUp * (nLevel - 1));
                        newStatus.ID = statuscfg.StatusID;
                        // The effect handle is kept in Priority; every path that removes a timed
                        // status passes it to DestroyEffect.
                        newStatus.Priority = EffectManager.Instance.PlayEffectBetween(statuscfg.ParticleIndex, Id, Id);
                        newStatus.nLevel = nLevel;
                        newStatus.uBuffType = statuscfg.IsBuff;
                        // Dynamic statuses keep no fixed value. ProcessStatus recomputes base plus
                        // GetStatusPlusValue on each pass, so the value follows whatever the plus
                        // value depends on.
                        newStatus.bDynamicAttr = statuscfg.AttrValuePlusTarget == 0 && statuscfg.GetAttrValuePlusType() == "hp";
                        newStatus.bCanHeap = statuscfg.CanHeap;
                        if (caster != null) {
                            newStatus.uCasterID = caster.Id;
                            // The caster's bodyType is kept in Ticks. It is later passed to
                            // GetElementRelation when damage over time ticks, even if the caster
                            // no longer exists by then.
                            newStatus.Ticks = caster.bodyType;
                        }
                        lStatus.Add(newStatus);
                    }

                // The tip is shown for every applied status, including the immediate HP and power
                // ones.
                PushStatusTip(statuscfg.GetStatusTip());
            }
        }

        /// <summary>
        /// Adds or refreshes a passive status. Unlike AddStatus, there is no immunity check, no
        /// immediate HP or power effect and no tip. Entries are matched by status ID alone, so a
        /// second add refreshes the caster and duration but keeps the first value and level.
        /// </summary>
        public void AddPassiveStatus(uint uStatusID, int nLevel, Fighter caster) {
            var statuscfg = DataStatusManager.GetInstance().GetDataByStatusID(uStatusID);
            if (statuscfg != null) {
                var attr = (EStatusAttr)Enum.Parse(typeof(EStatusAttr), statuscfg.GetAttrType().ToLower());
                float baseValue = statuscfg.BaseValue + statuscfg.AttrValueUp * (nLevel - 1);
                float fParam = statuscfg.AttrParam + statuscfg.AttrParamUp * (nLevel - 1);
                float plusValue = FightManager.Instance.GetStatusPlusValue(caster, this, statuscfg, nLevel);

                var status = lPassiveStatus.Find(delegate (SStatus stat) { return stat.ID == statuscfg.StatusID; });
                if (status != null) {
                    if (caster != null) {
                        status.uCasterID = caster.Id;
                        status.Ticks = caster.bodyType;
                    }
                    // Keeps the longer duration: a new duration of 3 against a current uDuration
                    // of 5 leaves 5.
                    status.uRealDuration = (sbyte)Math.Max(statuscfg.MaxStack + statuscfg.DurationUp * (nLevel - 1), (float)status.uDuration);
                } else {
                    SStatus newStatus = new SStatus();
                    newStatus.attr = attr;
                    newStatus.Elapsed = baseValue + plusValue;
                    newStatus.fParam = fParam;
                    newStatus.Value = statuscfg.AttrParam1;
                    newStatus.uRealDuration = (sbyte)(statuscfg.MaxStack + statuscfg.DurationUp * (nLevel - 1));
                    newStatus.ID = statuscfg.StatusID;
                    newStatus.Priority = EffectManager.Instance.PlayEffectBetween(statuscfg.ParticleIndex, Id, Id);
                    newStatus.nLevel = nLevel;
                    newStatus.uBuffType = statuscfg.IsBuff;
                    newStatus.bDynamicAttr = statuscfg.AttrValuePlusTarget == 0 && statuscfg.GetAttrValuePlusType() == "hp";
                    if (caster != null) {
                        newStatus.uCasterID = caster.Id;
                        newStatus.Ticks = caster.bodyType;
                    }
                    lPassiveStatus.Add(newStatus);
                }
            }
        }

        /// <summary>
        /// Rebuilds the status layer from lStatus. bDecDuration ticks durations and drops expired
        /// entries, bProcess also applies per-turn healing, power and damage, and bNewRound only
        /// forces the UI refresh. Current HP is rescaled when MaxHP changes, and the head info and
        /// role HP display refresh when anything visible changed.
        /// </summary>
        public void ProcessStatus(bool bNewRound, bool bProcess, bool bDecDuration) {
            // Snapshots taken before the reset, so the HP rescale and the refresh test below can
            // compare against them.
            uint oldMaxHP = MaxHP;
            uint oldHp = Hp;

            StatusHPMax = 0;
            StatusDamage = 0f;
            StatusRecover = 0;
            StatusDefenseRate = 0f;
            StatusCritRate = 0f;
            StatusCritDamageRate = 0f;
            StatusAirDamageRate = 0f;
            StatusFloorDamageRate = 0f;
            StatusComboDamageRate = 0f;
            StatusDamageReduce = 1f;
            StatusHealDec = 0f;
            StatusComboDamageRateAdd = 0f;
            StatusMaleDamageRate = 0f;
            StatusFemaleDamageRate = 0f;
            StatusBeMaleDamageRate = 0f;
            StatusBeFemaleDamageRate = 0f;
            StatusAttackAddPower = 0f;
            StatusBeAttackAddPower = 0f;
            StatusStartFightAddPower = 0f;
            StatusTeamDeadAddPower = 0f;
            StatusOtherXPAddPower = 0f;
            StatusFinalDamage = 1f;
            StatusBloodSuckRate = 0f;
            // Mirror of the rule in ProcessPassiveStatus: the damage-share link is cleared here
            // only if no passive holds one.
            if (!lPassiveStatus.Exists(delegate (SStatus find) { return find.attr == EStatusAttr.伤害分担; })) {
                fDamageShareRate = 0f;
                uDamageShareID = 0;
            }
            StatusReliveOdds = 0f;
            StatusReliveHP = 0f;
            StatusImmuneDebuffOdds = 0f;
            StatusIgnoreDefenceRate = 0f;
            StatusIgnoreDefenceValue = 0f;
            StatusAttackAddStatus.Clear();
            StatusAttackAddStatusLevel.Clear();
            StatusBeAttackAddStatus.Clear();
            StatusBeAttackAddStatusLevel.Clear();
            StatusFightStartAddStatus.Clear();
            StatusFightStartAddStatusLevel.Clear();
            StatusFightStartAddStatusTarget.Clear();
            StatusRoundStartAddStatus.Clear();
            StatusRoundStartAddStatusLevel.Clear();
            StatusRoundStartAddStatusTarget.Clear();
            StatusReturnDamageRate = 0f;
            StatusReturnDamageValue = 0f;
            StatusExecuteDamageRate = 0f;
            StatusExecuteTriggerRate = 0f;

            // Element reductions and the control flags are cleared too, so a status that expired
            // or was removed stops counting on this pass.
            for (int i = 0; i < fStatusElemetDamageDec.Length; i++) {
                fStatusElemetDamageDec[i] = 0f;
            }

            m_bStatusStun = false;
            m_bStatusDisableXP = false;
            m_bStatusGuard = false;
            m_bStatusDisableBuff = false;
            m_bStatusDisableDebuff = false;
            m_bStatusLifeLink = false;

            // Walks a copy from the end, so expired entries can be removed from lStatus in the
            // middle of the loop.
            List<SStatus> temp = new List<SStatus>(lStatus);
            List<SStatus> MantissaStatusList = new List<SStatus>();
            for (int i = temp.Count - 1; i >= 0; i--) {
                SStatus status = temp[i];
                // Each call with bDecDuration lowers the remaining-duration counter. An entry
                // whose uDuration is then 0 or less is destroyed and skipped.
                if (bDecDuration) {
                    status.uRealDuration--;
                    if (status.uDuration <= 0) {
                        EffectManager.Instance.DestroyEffect(status.Priority);
                        lStatus.Remove(status);
                        continue;
                    }
                }
                float val = status.Elapsed;
                float fParam = status.fParam;
                // Dynamic entries recompute their value from config and the caster, which may no
                // longer exist. A missing config keeps the stored value.
                if (status.bDynamicAttr) {
                    var statuscfg = DataStatusManager.GetInstance().GetDataByStatusID(status.ID);
                    var caster = EntityManager.Instance.FindEntity(status.uCasterID) as Fighter;
                    if (statuscfg != null) {
                        val = statuscfg.BaseValue + statuscfg.AttrValueUp * (status.nLevel - 1);
                        val += FightManager.Instance.GetStatusPlusValue(caster, this, statuscfg, status.nLevel);
                    }
                }
                switch (status.attr) {
                    case EStatusAttr.攻击: {
                            StatusDamage += val;
                        }
                        break;
                    case EStatusAttr.回复: {
                            StatusRecover += val;
                        }
                        break;
                    case EStatusAttr.防御: {
                            StatusDefenseRate += val;
                        }
                        break;
                    case EStatusAttr.暴击: {
                            StatusCritRate += val;
                        }
                        break;
                    case EStatusAttr.暴伤: {
                            StatusCritDamageRate += val;
                        }
                        break;
                    case EStatusAttr.生命上限: {
                            StatusHPMax += val;
                        }
                        break;
                    // Reductions subtract from the layer's starting value of 1, so two 0.1
                    // reductions leave 0.8.
                    case EStatusAttr.伤害减免: {
                            StatusDamageReduce -= val;
                        }
                        break;
                    case EStatusAttr.浮空伤害: {
                            StatusAirDamageRate += val;
                        }
                        break;
                    case EStatusAttr.倒地伤害: {
                            StatusFloorDamageRate += val;
                        }
                        break;
                    case EStatusAttr.连击伤害: {
                            StatusComboDamageRate += val;
                        }
                        break;
                    case EStatusAttr.连击加成: {
                            StatusComboDamageRateAdd += val;
                        }
                        break;
                    case EStatusAttr.眩晕: {
                            m_bStatusStun = true;
                        }
                        break;
                    case EStatusAttr.沉默: {
                            m_bStatusDisableXP = true;
                        }
                        break;
                    case EStatusAttr.无敌: {
                            m_bStatusGuard = true;
                        }
                        break;
                    case EStatusAttr.生命链接: {
                            m_bStatusLifeLink = true;
                        }
                        break;
                    case EStatusAttr.免疫增益: {
                            m_bStatusDisableBuff = true;
                        }
                        break;
                    case EStatusAttr.免疫减益: {
                            m_bStatusDisableDebuff = true;
                        }
                        break;
                    case EStatusAttr.治疗削弱: {
                            StatusHealDec += val;
                        }
                        break;
                    case EStatusAttr.元素减免1: {
                            fStatusElemetDamageDec[0] += val;
                        }
                        break;
                    case EStatusAttr.元素减免2: {
                            fStatusElemetDamageDec[1] += val;
                        }
                        break;
                    case EStatusAttr.元素减免3: {
                            fStatusElemetDamageDec[2] += val;
                        }
                        break;
                    case EStatusAttr.元素减免4: {
                            fStatusElemetDamageDec[3] += val;
                        }
                        break;
                    case EStatusAttr.元素减免5: {
                            fStatusElemetDamageDec[4] += val;
                        }
                        break;
                    // For single-valued attributes such as this one and 斩杀, a later assignment
                    // overwrites an earlier one. Because the loop runs from the end of the list,
                    // the entry nearest the start of lStatus is the one left in effect.
                    case EStatusAttr.伤害分担: {
                            fDamageShareRate = val;
                            uDamageShareID = status.uCasterID;
                        }
                        break;
                    case EStatusAttr.对男性伤害: {
                            StatusMaleDamageRate += val;
                        }
                        break;
                    case EStatusAttr.对女性伤害: {
                            StatusFemaleDamageRate += val;
                        }
                        break;
                    case EStatusAttr.受男性伤害: {
                            StatusBeMaleDamageRate += val;
                        }
                        break;
                    case EStatusAttr.受女性伤害: {
                            StatusBeFemaleDamageRate += val;
                        }
                        break;
                    case EStatusAttr.攻击怒气: {
                            StatusAttackAddPower += val;
                        }
                        break;
                    case EStatusAttr.受击怒气: {
                            StatusBeAttackAddPower += val;
                        }
                        break;
                    case EStatusAttr.开战怒气: {
                            StatusStartFightAddPower += val;
                        }
                        break;
                    case EStatusAttr.队友死亡怒气: {
                            StatusTeamDeadAddPower += val;
                        }
                        break;
                    case EStatusAttr.他人必杀怒气: {
                            StatusOtherXPAddPower += val;
                        }
                        break;
                    // Sums both the revive chance and the revive HP, which is carried in fParam.
                    case EStatusAttr.复活几率: {
                            StatusReliveOdds += val;
                            StatusReliveHP += fParam;
                        }
                        break;
                    case EStatusAttr.免疫减益几率: {
                            StatusImmuneDebuffOdds += val;
                        }
                        break;
                    case EStatusAttr.忽视防御比例: {
                            StatusIgnoreDefenceRate += val;
                        }
                        break;
                    case EStatusAttr.忽视防御值: {
                            StatusIgnoreDefenceValue += val;
                        }
                        break;
                    // For trigger attributes, the status id is carried in the value and the chance
                    // in fParam. A repeated id keeps the higher chance and the higher level, so
                    // chances of 0.2 and 0.35 for the same id give 0.35.
                    case EStatusAttr.攻击附加状态: {
                            var statusid = (uint)val;
                            if (StatusAttackAddStatus.ContainsKey(statusid)) {
                                StatusAttackAddStatus[statusid] = Mathf.Max(fParam, StatusAttackAddStatus[statusid]);
                                StatusAttackAddStatusLevel[statusid] = Math.Max(status.nLevel, StatusAttackAddStatusLevel[statusid]);
                            } else {
                                StatusAttackAddStatus.Add(statusid, fParam);
                                StatusAttackAddStatusLevel.Add(statusid, status.nLevel);
                            }
                        }
                        break;
                    case EStatusAttr.受击附加状态: {
                            var statusid = (uint)val;
                            if (StatusBeAttackAddStatus.ContainsKey(statusid)) {
                                StatusBeAttackAddStatus[statusid] = Mathf.Max(fParam, StatusBeAttackAddStatus[statusid]);
                                StatusBeAttackAddStatusLevel[statusid] = Math.Max(status.nLevel, StatusBeAttackAddStatusLevel[statusid]);
                            } else {
                                StatusBeAttackAddStatus.Add(statusid, fParam);
                                StatusBeAttackAddStatusLevel.Add(statusid, status.nLevel);
                            }
                        }
                        break;
                    // Start-of-fight triggers keep the first chance and target seen for an id and
                    // only raise its level on repeats, unlike the attack triggers above.
                    case EStatusAttr.战斗开始增加状态: {
                            var statusid = (uint)val;
                            if (StatusFightStartAddStatus.ContainsKey(statusid)) {
                                StatusFightStartAddStatusLevel[statusid] = Math.Max(status.nLevel, StatusFightStartAddStatusLevel[statusid]);
                            } else {
                                StatusFightStartAddStatus.Add(statusid, fParam);
                                StatusFightStartAddStatusLevel.Add(statusid, status.nLevel);
                                StatusFightStartAddStatusTarget.Add(statusid, status.Value);
                            }
                        }
                        break;
                    case EStatusAttr.回合开始增加状态: {
                            var statusid = (uint)val;
                            if (StatusRoundStartAddStatus.ContainsKey(statusid)) {
                                StatusRoundStartAddStatusLevel[statusid] = Math.Max(status.nLevel, StatusRoundStartAddStatusLevel[statusid]);
                            } else {
                                StatusRoundStartAddStatus.Add(statusid, fParam);
                                StatusRoundStartAddStatusLevel.Add(statusid, status.nLevel);
                                StatusRoundStartAddStatusTarget.Add(statusid, status.Value);
                            }
                        }
                        break;
                    case EStatusAttr.反弹比例伤害: {
                            StatusReturnDamageRate += val;
                        }
                        break;
                    case EStatusAttr.反弹固定伤害: {
                            StatusReturnDamageValue += val;
                        }
                        break;
                    // Overwrites rather than sums, so execute damage and trigger rate both come
                    // from a single entry.
                    case EStatusAttr.斩杀: {
                            StatusExecuteDamageRate = val;
                            StatusExecuteTriggerRate = fParam;
                        }
                        break;
                    // Floored after each addition, so order matters. Starting from 1, -0.95 then
                    // +0.5 gives 0.05, floored to 0.1, then 0.6. In the other order, +0.5 then
                    // -0.95 gives 1.5, then 0.55.
                    case EStatusAttr.最终伤害: {
                            StatusFinalDamage += val;
                            if (StatusFinalDamage < 0.1f) {
                                StatusFinalDamage = 0.1f;
                            }
                        }
                        break;
                    case EStatusAttr.吸血: {
                            StatusBloodSuckRate += val;
                        }
                        break;
                    default:
                        break;
                }
            }

            //根据生命上限变化调整当前生命
            if (oldMaxHP != MaxHP) {
                // Keeps the HP fraction when MaxHP changes. For example, 500 of 1000 becomes 600
                // when MaxHP rises to 1200, and 250 when it falls to 500.
                float t2 = ((float)oldHp * 1.0f) / ((float)oldMaxHP);
                Hp = (uint)((float)MaxHP * t2);
            }

            // Per-turn effects run only when bProcess is set. They run after the stat rebuild, so
            // they use the updated MaxHP and HealDec.
            bool powerChanged = false;
            if (bProcess) {
                for (int i = temp.Count - 1; i >= 0; i--) {
                    SStatus status = temp[i];
                    switch (status.attr) {
                        case EStatusAttr.持续治疗: {
                                if (bProcess) {
                                    //状态持续血包类
                                    float val = status.Elapsed;
                                    if (status.bDynamicAttr) {
                                        var statuscfg = DataStatusManager.GetInstance().GetDataByStatusID(status.ID);
                                        var caster = EntityManager.Instance.FindEntity(status.uCasterID) as Fighter;
                                        if (statuscfg != null) {
                                            val = statuscfg.BaseValue + statuscfg.AttrValueUp * (status.nLevel - 1);
                                            val += FightManager.Instance.GetStatusPlusValue(caster, this, statuscfg, status.nLevel);
                                        }
                                    }
                                    // Healing shrinks by HealDec, so 200 with HealDec 0.25 heals
                                    // 150. The result is truncated, and healing stops at MaxHP.
                                    val *= (1f - HealDec);
                                    uint n = (uint)val;
                                    // A fighter already at full HP heals nothing and shows no
                                    // text.
                                    if (n > 0 && Hp < MaxHP) {
                                        Hp += n;
                                        if (Hp > MaxHP) {
                                            Hp = MaxHP;
                                        }
                                        ShowRecoverText(n);
                                    }

                                    if (FightManager.Instance.bEnableFileLog) {
                                        FightManager.Instance.LogToFile(Id + " Recover:" + n + " HP:" + Hp + "/" + MaxHP);
                                    }
                                }
                            }
                            break;
                        case EStatusAttr.持续怒气: {
                                if (bProcess) {
                                    //状态持续能量恢复类
                                    float val = status.Elapsed;
                                    if (status.bDynamicAttr) {
                                        var statuscfg = DataStatusManager.GetInstance().GetDataByStatusID(status.ID);
                                        var caster = EntityManager.Instance.FindEntity(status.uCasterID) as Fighter;
                                        if (statuscfg != null) {
                                            val = statuscfg.BaseValue + statuscfg.AttrValueUp * (status.nLevel - 1);
                                            val += FightManager.Instance.GetStatusPlusValue(caster, this, statuscfg, status.nLevel);
                                        }
                                    }
                                    FightManager.Instance.ChangePower(Id, val);
                                    powerChanged = true;
                                }
                            }
                            break;
                        case EStatusAttr.持续伤害: {
                                if (bProcess) {
                                    // Damage entries are only collected here; they are applied
                                    // after this loop ends.
                                    MantissaStatusList.Add(status);
                                }
                                break;
                            }
                    }
                }
            }
            // Applies each collected damage-over-time entry through AttackAction.ApplyDamage.
            // Guard caps the value at 1. The caster's element against this fighter scales it by
            // the configured boost (effect 45) or resist (effect 240), and every tick deals at
            // least 1. For example, 80 with a boost of 1.5 deals 120.
            if (MantissaStatusList.Count > 0) {
                for (int i = MantissaStatusList.Count - 1; i >= 0; i--) {
                    SStatus status = MantissaStatusList[i];
                    float val = status.Elapsed;
                    if (status.bDynamicAttr) {
                        var statuscfg = DataStatusManager.GetInstance().GetDataByStatusID(status.ID);
                        if (statuscfg != null) {
                            val = statuscfg.BaseValue + statuscfg.AttrValueUp * (status.nLevel - 1);
                            // Recomputed with a null caster, unlike the stat and heal
                            // recomputations above.
                            val += FightManager.Instance.GetStatusPlusValue(null, this, statuscfg, status.nLevel);
                        }
                    }
                    EStatusAttr attr = status.attr;
                    if (attr == EStatusAttr.持续伤害) {
                        if (val > 1 && m_bGuard) {
                            val = 1;
                        }
                        float val2 = Mathf.Abs(val);
                        var caster = EntityManager.Instance.FindEntity(status.uCasterID) as Fighter;
                        // Relations 1 and 2 are the only ones that change the value; any other
                        // relation leaves it unchanged and passes effect 0.
                        sbyte relation = FightManager.Instance.GetElementRelation(status.Ticks, this.bodyType);
                        int skillEffectID = 0;
                        if (relation == 1) {
                            val2 *= GameConfig.Instance.GetFloat("ElementDamageBoost");
                            skillEffectID = 45;
                        } else if (relation == 2) {
                            val2 *= GameConfig.Instance.GetFloat("ElementDamageResist");
                            skillEffectID = 240;
                        }
                        if (val2 < 1) {
                            val2 = 1;
                        }
                        AttackAction action = Actions[ActionState.Attack] as AttackAction;
                        if (action != null) {
                            // No damage is dealt when the fighter has no AttackAction.
                            action.ApplyDamage(caster, this, null, (uint)val2, relation, skillEffectID, false, false, false, false, true, 1, 0f, null);
                        }
                    }
                }
            }

            // The refresh also follows any duration tick or new round, even when no number
            // changed.
            if (oldMaxHP != MaxHP || oldHp != Hp || bNewRound || powerChanged || bDecDuration) {
                Game.UI.DlgBase<Game.UI.HeadInfoDialog, CharacterInfo>.singleton.Refresh(this);
                if (IsRoleSide()) {
                    FightManager.Instance.IsHpChanged = true;
                    FightManager.Instance.RequestRefresh();
                }
            }
        }

        /// <summary>
        /// Rebuilds the passive layer from lPassiveStatus the same way ProcessStatus rebuilds the
        /// status layer, with three differences. Durations are never ticked, bStartFight grants the
        /// 开战怒气 power, and repeated attack or hit triggers keep the first chance and only raise the
        /// level.
        /// </summary>
        public void ProcessPassiveStatus(bool bNewRound, bool bProcess, bool bStartFight) {
            uint oldMaxHP = MaxHP;
            uint oldHp = Hp;

            PassiveHPMax = 0;
            PassiveDamage = 0f;
            PassiveRecover = 0f;
            PassiveDefenseRate = 0f;
            PassiveCritRate = 0f;
            PassiveCritDamageRate = 0f;
            PassiveAirDamageRate = 0f;
            PassiveFloorDamageRate = 0f;
            PassiveComboDamageRate = 0f;
            PassiveDamageReduce = 1f;
            PassiveHealDec = 0f;
            PassiveMaleDamageRate = 0f;
            PassiveFemaleDamageRate = 0f;
            PassiveBeMaleDamageRate = 0f;
            PassiveBeFemaleDamageRate = 0f;
            PassiveAttackAddPower = 0f;
            PassiveBeAttackAddPower = 0f;
            PassiveStartFightAddPower = 0f;
            PassiveTeamDeadAddPower = 0f;
            PassiveOtherXPAddPower = 0f;
            PassiveComboDamageRateAdd = 0f;
            PassiveFinalDamage = 1f;
            PassiveReliveOdds = 0f;
            PassiveReliveHP = 0f;
            PassiveImmuneDebuffOdds = 0f;
            PassiveIgnoreDefenceRate = 0f;
            PassiveIgnoreDefenceValue = 0f;
            PassiveAttackAddStatus.Clear();
            PassiveAttackAddStatusLevel.Clear();
            PassiveBeAttackAddStatus.Clear();
            PassiveBeAttackAddStatusLevel.Clear();
            PassiveFightStartAddStatus.Clear();
            PassiveFightStartAddStatusLevel.Clear();
            PassiveFightStartAddStatusTarget.Clear();
            PassiveRoundStartAddStatus.Clear();
            PassiveRoundStartAddStatusLevel.Clear();
            PassiveRoundStartAddStatusTarget.Clear();
            PassiveReturnDamageRate = 0f;
            PassiveReturnDamageValue = 0f;
            PassiveExecuteDamageRate = 0f;
            PassiveExecuteTriggerRate = 0f;

            PassiveBloodSuckRate = 0f;
            // The damage-share link is cleared here only when no timed status holds one, so a
            // link set by ProcessStatus is kept.
            if (!lStatus.Exists(delegate (SStatus find) { return find.attr == EStatusAttr.伤害分担; })) {
                fDamageShareRate = 0f;
                uDamageShareID = 0;
            }

            for (int i = 0; i < fPassiveElemetDamageDec.Length; i++) {
                fPassiveElemetDamageDec[i] = 0f;
            }

            m_bPassiveStun = false;
            m_bPassiveDisableXP = false;
            m_bPassiveGuard = false;
            m_bPassiveDisableBuff = false;
            m_bPassiveDisableDebuff = false;
            m_bPassiveLifeLink = false;

            List<SStatus> listMantissa = new List<SStatus>();

            // Walks a copy from the end, so the entry nearest the start of lPassiveStatus wins for
            // attributes that overwrite.
            List<SStatus> temp = new List<SStatus>(lPassiveStatus);
            for (int i = temp.Count - 1; i >= 0; i--) {
                SStatus status = temp[i];
                float val = status.Elapsed;
                float fParam = status.fParam;
                if (status.bDynamicAttr) {
                    var statuscfg = DataStatusManager.GetInstance().GetDataByStatusID(status.ID);
                    var caster = EntityManager.Instance.FindEntity(status.uCasterID) as Fighter;
                    if (statuscfg != null) {
                        val = statuscfg.BaseValue + statuscfg.AttrValueUp * (status.nLevel - 1);
                        val += FightManager.Instance.GetStatusPlusValue(caster, this, statuscfg, status.nLevel);
                    }
                }
                switch (status.attr) {
                    case EStatusAttr.攻击: {
                            PassiveDamage += val;
                        }
                        break;
                    case EStatusAttr.回复: {
                            PassiveRecover += val;
                        }
                        break;
                    case EStatusAttr.防御: {
                            PassiveDefenseRate += val;
                        }
                        break;
                    case EStatusAttr.暴击: {
                            PassiveCritRate += val;
                        }
                        break;
                    case EStatusAttr.暴伤: {
                            PassiveCritDamageRate += val;
                        }
                        break;
                    case EStatusAttr.生命上限: {
                            PassiveHPMax += val;
                        }
                        break;
                    case EStatusAttr.伤害减免: {
                            PassiveDamageReduce -= val;
                        }
                        break;
                    case EStatusAttr.浮空伤害: {
                            PassiveAirDamageRate += val;
                        }
                        break;
                    case EStatusAttr.倒地伤害: {
                            PassiveFloorDamageRate += val;
                        }
                        break;
                    case EStatusAttr.连击伤害: {
                            PassiveComboDamageRate += val;
                        }
                        break;
                    case EStatusAttr.连击加成: {
                            PassiveComboDamageRateAdd += val;
                        }
                        break;
                    case EStatusAttr.眩晕: {
                            m_bPassiveStun = true;
                        }
                        break;
                    case EStatusAttr.沉默: {
                            m_bPassiveDisableXP = true;
                        }
                        break;
                    case EStatusAttr.无敌: {
                            m_bPassiveGuard = true;
                        }
                        break;
                    case EStatusAttr.生命链接: {
                            m_bPassiveLifeLink = true;
                        }
                        break;
                    case EStatusAttr.免疫增益: {
                            m_bPassiveDisableBuff = true;
                        }
                        break;
                    case EStatusAttr.免疫减益: {
                            m_bPassiveDisableDebuff = true;
                        }
                        break;
                    case EStatusAttr.治疗削弱: {
                            PassiveHealDec += val;
                        }
                        break;
                    case EStatusAttr.元素减免1: {
                            fPassiveElemetDamageDec[0] += val;
                        }
                        break;
                    case EStatusAttr.元素减免2: {
                            fPassiveElemetDamageDec[1] += val;
                        }
                        break;
                    case EStatusAttr.元素减免3: {
                            fPassiveElemetDamageDec[2] += val;
                        }
                        break;
                    case EStatusAttr.元素减免4: {
                            fPassiveElemetDamageDec[3] += val;
                        }
                        break;
                    case EStatusAttr.元素减免5: {
                            fPassiveElemetDamageDec[4] += val;
                        }
                        break;
                    case EStatusAttr.伤害分担: {
                            fDamageShareRate = val;
                            uDamageShareID = status.uCasterID;
                        }
                        break;
                    case EStatusAttr.对男性伤害: {
                            PassiveMaleDamageRate += val;
                        }
                        break;
                    case EStatusAttr.对女性伤害: {
                            PassiveFemaleDamageRate += val;
                        }
                        break;
                    case EStatusAttr.受男性伤害: {
                            PassiveBeMaleDamageRate += val;
                        }
                        break;
                    case EStatusAttr.受女性伤害: {
                            PassiveBeFemaleDamageRate += val;
                        }
                        break;
                    case EStatusAttr.攻击怒气: {
                            PassiveAttackAddPower += val;
                        }
                        break;
                    case EStatusAttr.受击怒气: {
                            PassiveBeAttackAddPower += val;
                        }
                        break;
                    case EStatusAttr.开战怒气: {
                            PassiveStartFightAddPower += val;
                        }
                        break;
                    case EStatusAttr.队友死亡怒气: {
                            PassiveTeamDeadAddPower += val;
                        }
                        break;
                    case EStatusAttr.他人必杀怒气: {
                            PassiveOtherXPAddPower += val;
                        }
                        break;
                    case EStatusAttr.复活几率: {
                            PassiveReliveOdds += val;
                            PassiveReliveHP += fParam;
                        }
                        break;
                    case EStatusAttr.免疫减益几率: {
                            PassiveImmuneDebuffOdds += val;
                        }
                        break;
                    case EStatusAttr.忽视防御比例: {
                            PassiveIgnoreDefenceRate += val;
                        }
                        break;
                    case EStatusAttr.忽视防御值: {
                            PassiveIgnoreDefenceValue += val;
                        }
                        break;
                    // Unlike the status layer, a repeated id keeps the first chance seen here, and
                    // only its level rises.
                    case EStatusAttr.攻击附加状态: {
                            var statusid = (uint)val;
                            if (PassiveAttackAddStatus.ContainsKey(statusid)) {
                                PassiveAttackAddStatusLevel[statusid] = Math.Max(status.nLevel, PassiveAttackAddStatusLevel[statusid]);
                            } else {
                                PassiveAttackAddStatus.Add(statusid, fParam);
                                PassiveAttackAddStatusLevel.Add(statusid, status.nLevel);
                            }
                        }
                        break;
                    case EStatusAttr.受击附加状态: {
                            var statusid = (uint)val;
                            if (PassiveBeAttackAddStatus.ContainsKey(statusid)) {
                                PassiveBeAttackAddStatusLevel[statusid] = Math.Max(status.nLevel, PassiveBeAttackAddStatusLevel[statusid]);
                            } else {
                                PassiveBeAttackAddStatus.Add(statusid, fParam);
                                PassiveBeAttackAddStatusLevel.Add(statusid, status.nLevel);
                            }
                        }
                        break;
                    case EStatusAttr.战斗开始增加状态: {
                            var statusid = (uint)val;
                            if (PassiveFightStartAddStatus.ContainsKey(statusid)) {
                                PassiveFightStartAddStatusLevel[statusid] = Math.Max(status.nLevel, PassiveFightStartAddStatusLevel[statusid]);
                            } else {
                                PassiveFightStartAddStatus.Add(statusid, fParam);
                                PassiveFightStartAddStatusLevel.Add(statusid, status.nLevel);
                                PassiveFightStartAddStatusTarget.Add(statusid, status.Value);
                            }
                        }
                        break;
                    case EStatusAttr.回合开始增加状态: {
                            var statusid = (uint)val;
                            if (PassiveRoundStartAddStatus.ContainsKey(statusid)) {
                                PassiveRoundStartAddStatusLevel[statusid] = Math.Max(status.nLevel, PassiveRoundStartAddStatusLevel[statusid]);
                            } else {
                                PassiveRoundStartAddStatus.Add(statusid, fParam);
                                PassiveRoundStartAddStatusLevel.Add(statusid, status.nLevel);
                                PassiveRoundStartAddStatusTarget.Add(statusid, status.Value);
                            }
                        }
                        break;
                    case EStatusAttr.反弹比例伤害: {
                            PassiveReturnDamageRate += val;
                        }
                        break;
                    case EStatusAttr.反弹固定伤害: {
                            PassiveReturnDamageValue += val;
                        }
                        break;
                    case EStatusAttr.斩杀: {
                            PassiveExecuteDamageRate = val;
                            PassiveExecuteTriggerRate = fParam;
                        }
                        break;
                    case EStatusAttr.最终伤害: {
                            PassiveFinalDamage += val;
                            if (PassiveFinalDamage < 0.1f) {
                                PassiveFinalDamage = 0.1f;
                            }
                        }
                        break;
                    case EStatusAttr.吸血: {
                            PassiveBloodSuckRate += val;
                        }
                        break;
                    default:
                        break;
                }
            }

            //根据生命上限变化调整当前生命
            if (oldMaxHP != MaxHP) {
                // Same HP rescale as in ProcessStatus, this time for changes in the passive layer.
                float t2 = ((float)oldHp * 1.0f) / ((float)oldMaxHP);
                Hp = (uint)((float)MaxHP * t2);
            }

            bool powerChanged = false;
            // Power from 开战怒气 passives is granted only on the start-of-fight call. Otherwise those
            // entries only add to PassiveStartFightAddPower.
            if (bStartFight) {
                for (int i = temp.Count - 1; i >= 0; i--) {
                    SStatus status = temp[i];
                    EStatusAttr attrType = status.attr;
                    if (attrType == EStatusAttr.开战怒气) {
                        float val = status.Elapsed;
                        if (status.bDynamicAttr) {
                            var statuscfg = DataStatusManager.GetInstance().GetDataByStatusID(status.ID);
                            var caster = EntityManager.Instance.FindEntity(status.uCasterID) as Fighter;
                            if (statuscfg != null) {
                                val = statuscfg.BaseValue + statuscfg.AttrValueUp * (status.nLevel - 1);
                                val += FightManager.Instance.GetStatusPlusValue(caster, this, statuscfg, status.nLevel);
                            }
                        }
                        FightManager.Instance.ChangePower(Id, val);
                        powerChanged = true;
                    }
                }
            }
            // Per-turn heal, power and damage passives work exactly like their timed counterparts
            // in ProcessStatus, except that nothing is written to the file log.
            if (bProcess) {
                for (int i = temp.Count - 1; i >= 0; i--) {
                    SStatus status = temp[i];
                    switch (status.attr) {
                        case EStatusAttr.持续治疗: {
                                if (bProcess) {
                                    //状态持续血包类
                                    float val = status.Elapsed;
                                    if (status.bDynamicAttr) {
                                        var statuscfg = DataStatusManager.GetInstance().GetDataByStatusID(status.ID);
                                        var caster = EntityManager.Instance.FindEntity(status.uCasterID) as Fighter;
                                        if (statuscfg != null) {
                                            val = statuscfg.BaseValue + statuscfg.AttrValueUp * (status.nLevel - 1);
                                            val += FightManager.Instance.GetStatusPlusValue(caster, this, statuscfg, status.nLevel);
                                        }
                                    }
                                    val *= (1f - HealDec);
                                    uint n = (uint)val;
                                    if (n > 0 && Hp < MaxHP) {
                                        Hp += n;
                                        if (Hp > MaxHP) {
                                            Hp = MaxHP;
                                        }
                                        ShowRecoverText(n);
                                    }
                                }
                            }
                            break;
                        case EStatusAttr.持续怒气: {
                                if (bProcess) {
                                    //状态持续能量恢复类
                                    float val = status.Elapsed;
                                    if (status.bDynamicAttr) {
                                        var statuscfg = DataStatusManager.GetInstance().GetDataByStatusID(status.ID);
                                        var caster = EntityManager.Instance.FindEntity(status.uCasterID) as Fighter;
                                        if (statuscfg != null) {
                                            val = statuscfg.BaseValue + statuscfg.AttrValueUp * (status.nLevel - 1);
                                            val += FightManager.Instance.GetStatusPlusValue(caster, this, statuscfg, status.nLevel);
                                        }
                                    }
                                    FightManager.Instance.ChangePower(Id, val);
                                    powerChanged = true;
                                }
                            }
                            break;
                        case EStatusAttr.持续伤害: {
                                if (bProcess) {
                                    listMantissa.Add(status);
                                }
                                break;
                            }
                    }
                }
            }
            // Passive damage over time, applied the same way as the timed version.
            for (int i = listMantissa.Count - 1; i >= 0; i--) {
                SStatus status = listMantissa[i];
                float val = status.Elapsed;
                if (status.bDynamicAttr) {
                    var statuscfg = DataStatusManager.GetInstance().GetDataByStatusID(status.ID);
                    if (statuscfg != null) {
                        val = statuscfg.BaseValue + statuscfg.AttrValueUp * (status.nLevel - 1);
                        val += FightManager.Instance.GetStatusPlusValue(null, this, statuscfg, status.nLevel);
                    }
                }
                EStatusAttr attr = status.attr;
                if (attr == EStatusAttr.持续伤害) {
                    if (val > 1 && m_bGuard) {
                        val = 1;
                    }
                    float val2 = Mathf.Abs(val);
                    var caster = EntityManager.Instance.FindEntity(status.uCasterID) as Fighter;
                    sbyte relation = FightManager.Instance.GetElementRelation(status.Ticks, this.bodyType);
                    int skillEffectID = 0;
                    if (relation == 1) {
                        val2 *= GameConfig.Instance.GetFloat("ElementDamageBoost");
                        skillEffectID = 45;
                    } else if (relation == 2) {
                        val2 *= GameConfig.Instance.GetFloat("ElementDamageResist");
                        skillEffectID = 240;
                    }
                    if (val2 < 1) {
                        val2 = 1;
                    }
                    AttackAction action = Actions[ActionState.Attack] as AttackAction;
                    if (action != null) {
                        action.ApplyDamage(caster, this, null, (uint)val2, relation, skillEffectID, false, false, false, false, true, 1, 0f, null);
                    }
                }
            }
            // The refresh condition matches ProcessStatus, except that there is no duration tick
            // to trigger it.
            if (oldMaxHP != MaxHP || oldHp != Hp || bNewRound || powerChanged) {
                Game.UI.DlgBase<Game.UI.HeadInfoDialog, CharacterInfo>.singleton.Refresh(this);
                if (IsRoleSide()) {
                    FightManager.Instance.IsHpChanged = true;
                    FightManager.Instance.RequestRefresh();
                }
            }
        }
        #endregion

        #region 转向接口
        // 更新朝向
        public void UpdateLookAt(CharacterBase baseChar) {
            // Copies another character's rotation and scale, including any mirrored x scale, onto
            // this model when facing updates are enabled.
            if (!bUpdateLookAt)
                return;

            if (baseChar == null || baseChar.Object == null) {
                return;
            }
            Object.transform.localEulerAngles = baseChar.Object.transform.localEulerAngles;
            Object.transform.localScale = baseChar.Object.transform.localScale;
        }

        // 更新朝向
        public void UpdateLookAt() {
            // Sets facing from the current state. A locked camera uses the fixed yaw m_bToFaceDir,
            // and auto-move faces LookAt with yaw only. Otherwise the fighter faces 90 degrees
            // with normal x scale or 270 degrees with mirrored x scale, chosen as described below.
            if (!bUpdateLookAt || Object == null)
                return;

            Vector3 Scale = Object.transform.localScale;
            Scale.x = Mathf.Abs(Scale.x);
            if (isCameraLocked) {
                Object.transform.localEulerAngles = new Vector3(0, m_bToFaceDir, 0);
                Object.transform.localScale = Scale;
            } else if (isAutoMove) {
                Object.transform.LookAt(LookAt);
                Object.transform.localEulerAngles = new Vector3(0, Object.transform.localEulerAngles.y, 0);
            } else {

                Object.transform.localEulerAngles = new Vector3(0f, 90f, 0f);

                FightFlags state = (FightFlags)StateMachine.GetState();
                switch (state) {
                    case FightFlags.eFight_Go:
                    case FightFlags.eFight_Attack:
                    case FightFlags.eFight_FightIdle:
                    case FightFlags.eFight_XPCast:
                    case FightFlags.eFight_Escape: {
                            // In these active states the fighter turns toward Target, or toward
                            // AttackTargetPos when there is no target. With ur2 set, it faces 90
                            // degrees only when the target is to its right; without ur2, it faces
                            // 270 degrees only when the target is to its left.
                            if (Target != null) {
                                if (ur2) {
                                    if (Target.Pos.x > Pos.x) {
                                        Object.transform.localScale = Scale;
                                        return;
                                    }
                                } else {
                                    if (Target.Pos.x < Pos.x) {
                                        Scale.x = -Scale.x;
                                        Object.transform.localEulerAngles = new Vector3(0f, 270f, 0f);
                                        Object.transform.localScale = Scale;
                                        return;
                                    }
                                }
                            } else {
                                if (AttackTargetPos != Vector3.zero) {
                                    if (ur2) {
                                        if (AttackTargetPos.x > Pos.x) {
                                            Object.transform.localScale = Scale;
                                            return;
                                        }
                                    } else {
                                        if (AttackTargetPos.x < Pos.x) {
                                            Scale.x = -Scale.x;
                                            Object.transform.localEulerAngles = new Vector3(0f, 270f, 0f);
                                            Object.transform.localScale = Scale;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
                // Default when no target decided the facing: ur2 fighters face 270 degrees with
                // mirrored scale, and others face 90 degrees with normal scale.
                if (ur2) {
                    Object.transform.localEulerAngles = new Vector3(0f, 270f, 0f);
                    Scale.x = -Scale.x;
                }
                Object.transform.localScale = Scale;
            }
        }
        #endregion

        public void DrawDebugInfo(string strName, int x, int y) {
            Color oriColor = new Color(0f, 1f, 0f, 1f);
            if (IsMonster()) {
                oriColor = new Color(1f, 0f, 0f, 1f);
            }
            // Draws the state machine window, red for monsters and green for everyone else, and
            // takes the y below it for the current-animation box.
            y = StateMachine.DrawDebugWindowColor(strName, x, y, oriColor);
            GUI.Box(new Rect(x, y, 150, 25), "当前动作:" + strCurrAnim);
            y += 30;
        }

        /// <summary>
        /// Counts all descendants recursively; a root with two children, one of which has three
        /// children of its own, gives 5.
        /// </summary>
        private int GetChildCount(Transform transform) {
            int count = 0;
            foreach (Transform tran in transform) {
                count = count + 1 + GetChildCount(tran);
            }
            return count;
        }

        public void OnEnterFightFightIdle() {
        }

        /// <summary>
        /// Both drop callbacks pass the effect's current position to FightManager for that drop.
        /// </summary>
        public void OnPowerDropEffectPlayed(Vector3 vPos, int effectId) {
            FightManager.Instance.UpdateDropPosition(effectId, vPos);
        }

        public void OnRecoverDropEffectPlayed(Vector3 vPos, int effectId) {
            FightManager.Instance.UpdateDropPosition(effectId, vPos);
        }

        /// <summary>
        /// Spawns every pending drop ball at once, unlike Update, which spawns one per frame. Each
        /// ball is registered with FightManager under its effect id.
        /// </summary>
        public void ProcessDropEffect() {
            if (FightManager.Instance.m_bPowerBallDrop) {
                while (nDropAPEffectNum > 0) {
                    int effectId = EffectManager.Instance.PlayEffectDelayable(GameConfig.Instance.GetInt("GetAPEffect"), Pos, Pos, OnPowerDropEffectPlayed, true);
                    FightManager.Instance.AddAPDrop(Pos, effectId);
                    nDropAPEffectNum--;
                }
            }
            if (FightManager.Instance.m_bRecoverBallDrop) {
                while (nDropHPEffectNum > 0) {
                    int effectId = EffectManager.Instance.PlayEffectDelayable(GameConfig.Instance.GetInt("GetHPEffect"), Pos, Pos, OnRecoverDropEffectPlayed, true);
                    FightManager.Instance.AddHPDrop(Pos, effectId, 0f);
                    nDropHPEffectNum--;
                }
            }
        }

        /// <summary>
        /// Runs once when death begins. It drains this fighter's power, gives living teammates
        /// their TeamDeadAddPower, records vDeadPos and removes timed statuses. It then tells
        /// FightManager, queues monster drop balls, and works out whether this death leaves the
        /// side with no one alive.
        /// </summary>
        public void OnEnterFightDeadBegin() {
            FightManager.Instance.ChangePower(Id, -10000f);
            if (m_Team != null) {
                for (int i = 0; i < m_Team.m_FighterList.Count; i++) {
                    Fighter fighter = m_Team.m_FighterList[i];
                    if (fighter != null && !fighter.IsDead() && fighter.TeamDeadAddPower > 0) {
                        FightManager.Instance.ChangePower(fighter.Id, fighter.TeamDeadAddPower);
                    }
                }
            }
            vDeadPos = Pos;
            FightManager.Instance.UpdateSelectFighterRow();
            FightManager.Instance.RequestSkillCountUpdate();
            // Only timed statuses and their effects are removed; lPassiveStatus is left as it is.
            List<SStatus> temp = new List<SStatus>(lStatus);
            for (int i = 0; i < temp.Count; i++) {
                EffectManager.Instance.DestroyEffect(temp[i].Priority);
            }
            lStatus.Clear();

            FightManager.Instance.OnFighterDead(Id, SessionId);

            // Monster drops are queued only when the previous state was not already
            // eFight_DeadBegin, so re-entering that state does not queue them twice.
            if (IsMonster() && StateMachine.GetPreviousState() != (int)(FightFlags.eFight_DeadBegin)) {
                nDropAPEffectNum += GameConfig.Instance.GetInt("DeadDropAPBall");
                nDropHPEffectNum += GameConfig.Instance.GetInt("DeadDropHPBall");
            }
            // bOverAttack is true when no fighter on this side is left alive; it switches
            // OnFightDeadBegin to its last-fighter wait rule.
            if (IsRoleSide()) {
                bOverAttack = !FightManager.Instance.m_RoleTeam.HaveLiveFighter();
            } else {
                bOverAttack = !FightManager.Instance.m_EnemyTeam.HaveLiveFighter();
            }
            DeadStartTime = FightManager.Instance.m_fCurrFrameTime;
        }

        public void OnFightGoEnd() {
        }

        /// <summary>
        /// Starts the attack action directly with the given skill and no selected target, skipping
        /// the movement and state changes done by TryAttack.
        /// </summary>
        public void PlaySkill(DataSkill skill) {
            AttackAction action = Actions[ActionState.Attack] as AttackAction;
            if (action != null) {
                action.SelTarget = null;
                action.Skill = skill;
                action.Start();
            }
        }

        /// <summary>
        /// Per-step handler for eFight_Go. It waits for the approach move to finish. It then either
        /// begins an XP cast (heroes in test fights) or starts the attack action with its target
        /// list and switches to eFight_Attack.
        /// </summary>
        public void OnProcessFightGo(int nParam) {
            // A pending layer reapply uses up this whole step. The index is reset to -1 first, so
            // SetRenderLayer does not skip a repeat of the same index.
            if (!m_bSortLayer) {
                int nLayerIndex = m_nRenderLayerIndex;
                m_nRenderLayerIndex = -1;
                SetRenderLayer(nLayerIndex);
                m_bSortLayer = true;
            } else {
                if (FightManager.Instance.bEnableFileLog) {
                    float elapsed = FightManager.Instance.m_fCurrFrameTime - FightManager.Instance.fRoundStartTryAttackTime;
                    FightManager.Instance.LogToFile(elapsed + " " + Id +" OnProcessFightGo "+ CurrentSkill.SkillID+" "+Pos.x.ToString("F4"));
                }
                // Nothing happens until the move started by TryAttack has finished; facing is
                // refreshed before the attack.
                MoveAction moveAction = Actions[ActionState.Move] as MoveAction;
                if (moveAction != null && moveAction.Finished) {
                    UpdateLookAt();
                    //检查必杀技
                    if (IsHero() && FightManager.Instance.IsTestFight() && !GamePortal.Instance.bSkipXPCast) {
                        if (XPSkillId == CurrentSkill.SkillID) {
                            PlayXPSkillSound();
                            Play("xpcast", 0f, false);
                            EffectManager.Instance.PlayEffectNamedCollider(XPSkillEffectId, Id, Id, Pos, "");
                            AttackStartTime = FightManager.Instance.m_fCurrFrameTime + GetAnimLength("xpcast");
                            StateMachine.ChangeState(4);
                            return;
                        }
                    }

                    // 放技能
                    AttackAction action = Actions[ActionState.Attack] as AttackAction;
                    if (action != null) {
                    action.TargetList = null;
                    var casterskillcfg = CurrentSkill;
                    // An awakening with TriggerEffect 13 swaps in the skill named by TriggerParam1
                    // for picking targets, while the action still receives CurrentSkill.
                    var awakeskillcfg = DataSkillAwakeManager.GetInstance().GetDataBySkillID(CurrentSkill.SkillID, (sbyte)GetSkillAwakeLevel((uint)CurrentSkill.SkillID));
                    if (awakeskillcfg != null) {
                        if (awakeskillcfg.TriggerEffect == 13) {
                            casterskillcfg = DataSkillManager.GetInstance().GetDataBySkillID((int)awakeskillcfg.TriggerParam1);
                        }
                    }
                    // Skills with AttackType 0 get no target list; it stays null.
                    if (casterskillcfg.AttackType != 0) {
                        List<Fighter> fighters = null;
                        // In test fights the side comes from the fighter type. CastTarget 0 means
                        // the opposing side, so a monster gets RoleFighter and a hero gets
                        // EnemyFighter; any other CastTarget reverses that. Outside test fights,
                        // CastTarget 0 picks the defending team and anything else picks the
                        // current team.
                        if (FightManager.Instance.GetState() == FightState.Test_Fight
                           || FightManager.Instance.GetState() == FightState.Test_Ready) {
                            if (IsMonster()) {
                                if (CurrentSkill.CastTarget == 0) {
                                    fighters = FightManager.Instance.RoleFighter;
                                } else {
                                    fighters = FightManager.Instance.EnemyFighter;
                                }
                            } else {
                                if (CurrentSkill.CastTarget == 0) {
                                    fighters = FightManager.Instance.EnemyFighter;
                                } else {
                                    fighters = FightManager.Instance.RoleFighter;
                                }
                            }
                        } else {
                            if (CurrentSkill.CastTarget == 0) {
                                fighters = FightManager.Instance.DefendTeam.m_FighterList; //防守队伍
                            } else {
                                fighters = FightManager.Instance.CurrTeam.m_FighterList;//自己队伍
                            }
                        }
                        action.TargetList = FightManager.Instance.GetSkillFighter(Target, casterskillcfg, fighters);
                        // In auto-resolved fights, dead targets are replaced by null rather than
                        // removed, so the positions of the others in the list stay the same.
                        if (FightManager.Instance.m_bAutoFightResult) {
                            for (int i = 0; i < action.TargetList.Count; i++) {
                                if (action.TargetList[i] != null && action.TargetList[i].IsDead()) {
                                    action.TargetList[i] = null;
                                }
                            }
                        }
                    }
                    action.SelTarget = Target;
                    action.Skill = CurrentSkill;
                    action.Start();
                    // State 8 is eFight_Attack, whose handler waits for the action to finish.
                    StateMachine.ChangeState(8);
                    AttackStartTime = FightManager.Instance.m_fCurrFrameTime;
                        if (FightManager.Instance.bEnableFileLog) {
                            float elapsed = FightManager.Instance.m_fCurrFrameTime - FightManager.Instance.fRoundStartTryAttackTime;
                            FightManager.Instance.LogToFile(elapsed + " " + Id + " StartAttack " + CurrentSkill.SkillID + " " + Pos.x.ToString("F4"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Waits for the end of the xpcast animation, then starts the attack with the current
        /// target and skill and moves to eFight_Attack.
        /// </summary>
        public void OnFightXPCast(int nParam) {
            if (FightManager.Instance.m_fCurrFrameTime >= AttackStartTime) {
                // 放技能
                AttackAction action = Actions[ActionState.Attack] as AttackAction;
                if (action != null) {
                    action.SelTarget = Target;
                    action.Skill = CurrentSkill;
                    action.Start();
                    StateMachine.ChangeState(8);
                    AttackStartTime = FightManager.Instance.m_fCurrFrameTime;
                }
            }
        }

        /// <summary>
        /// Runs once the attack action finishes. Depending on fight mode, a hero that has used its
        /// last attack jumps to a point between the target and ForwardPos, and other fighters hop
        /// home when more than 1 unit away. The fighter then waits in eFight_FightIdle, except a
        /// non-hero in an auto PVP enemy round, which returns right after its hop.
        /// </summary>
        public void OnFightAttack(int nParam) {
            AttackAction action = Actions[ActionState.Attack] as AttackAction;
            if (action != null) {
                if (action.Finished) {
                    // When FightManager reports that all attacks are finished, your round computes
                    // the score and no jump is made; otherwise the jump rules below apply.
                    if (FightManager.Instance.IsYouRound() || FightManager.Instance.IsPVP()) {
                        if (FightManager.Instance.IsAllAttackFinished()) {
                            if (FightManager.Instance.IsYouRound()) {
                                // 结束后计算评分
                                FightManager.Instance.CalcFightScore();
                            }
                        } else {
                            if (IsHero()) {
                                // 子弹时间相关
                                if (m_nAttackNum <= 0 && CurrentCollider.fCastPosition != 0.0f && !FightManager.Instance.IsAttackFinished()) {
                                    // 目标点
                                    if (Target != null) {
                                        if (Target.IsDeadOrDying()) {
                                            AttackTargetPos = Target.vDeadPos;
                                        } else {
                                            AttackTargetPos = Target.Pos;
                                        }
                                    }
                                    // 攻击位置
                                    float distance = Distance(AttackTargetPos.x, AttackTargetPos.z, ForwardPos.x, ForwardPos.z);
                                    // 单位化方向向量
                                    float dx = ForwardPos.x - AttackTargetPos.x;
                                    float dz = ForwardPos.z - AttackTargetPos.z;

                                    // Jump point worked through: target at x 10, ForwardPos at x 2
                                    // (same z), fighter at x 8 and FightJumpDis 1. That gives
                                    // distance 8, dx -8, m -2 and an offset of 3, so with a
                                    // DistanceScale of 1 the point is x 7, before
                                    // ReserveBackJumpPosition adjusts it.
                                    float m = Pos.x - AttackTargetPos.x;
                                    float DisOff = Mathf.Abs(m) + GameConfig.Instance.GetFloat("FightJumpDis");
                                        float DisOff2 = m < 0 ? DisOff : -DisOff;
                                    // PVP enemies flip the sign of the offset for the same gap.
                                    if (IsPvpEnemy)
                                        DisOff2 = m < 0 ? -DisOff : DisOff;
                                    float xOff = ((float)DisOff2 / distance) * dx;
                                    float zOff = ((float)DisOff2 / distance) * dz;
                                    Vector3 target = default(Vector3);
                                    target.Set(AttackTargetPos.x + xOff * GamePortal.Instance.DistanceScale, ForwardPos.y, AttackTargetPos.z);
                                    target.x = FightManager.Instance.ReserveBackJumpPosition(target.x, m > 0);
                                    float fixOffset = target.x - AttackTargetPos.x; //限制修正
                                    // GUI log
                                    Vector3 end = target - InitPos;
                                    Vector3 self = Pos - InitPos;
                                    XDebug.Log(FightManager.Instance.m_nCurrFrameTime + " " + Id + " FightJump SrcPos:X " + Math.Abs(self.x).ToString("F4") + " Y " + Math.Abs(self.y).ToString("F4") + " DstPos:" + Math.Abs(end.x).ToString("F4") + " Y " + Math.Abs(end.y).ToString("F4"));
                                    PushJump(target);
                                }
                            } else {
                                Vector3 b2 = ForwardPos;
                                float dis = Distance(Pos.x, Pos.z, b2.x, b2.z);
                                if (dis > 1.0f) {
                                    Vector3 target = default(Vector3);
                                    target.Set(b2.x, b2.y, b2.z);
                                    PushJump(target);
                                }
                            }
                        }
                    } else if (FightManager.Instance.IsAutoPVP() && !FightManager.Instance.m_bRoleRound) {
                        // Auto PVP during the enemy's round uses the same jump for heroes, but
                        // subtracts the offset and does not flip it for PVP enemies.
                        if (IsHero()) {
                            // 子弹时间相关
                            if (m_nAttackNum <= 0 && CurrentCollider.fCastPosition != 0.0f && !FightManager.Instance.IsAttackFinished()) {
                                // 目标点
                                if (Target != null) {
                                    if (Target.IsDeadOrDying()) {
                                        AttackTargetPos = Target.vDeadPos;
                                    } else {
                                        AttackTargetPos = Target.Pos;
                                    }
                                }
                                // 攻击位置
                                float distance = Distance(AttackTargetPos.x, AttackTargetPos.z, ForwardPos.x, ForwardPos.z);
                                // 单位化方向向量
                                float dx = ForwardPos.x - AttackTargetPos.x;
                                float dz = ForwardPos.z - AttackTargetPos.z;

                                float m = Pos.x - AttackTargetPos.x;
                                float DisOff = Mathf.Abs(m) + GameConfig.Instance.GetFloat("FightJumpDis");
                                    float DisOff2 = m < 0 ? DisOff : -DisOff;
                                float xOff = ((float)DisOff2 / distance) * dx;
                                float zOff = ((float)DisOff2 / distance) * dz;
                                Vector3 target = default(Vector3);
                                target.Set(AttackTargetPos.x - xOff * GamePortal.Instance.DistanceScale, ForwardPos.y, AttackTargetPos.z);
                                target.x = FightManager.Instance.ReserveBackJumpPosition(target.x, m > 0);
                                PushJump(target);
                            }
                        } else {
                            Vector3 b2 = ForwardPos;
                            float dis = Distance(Pos.x, Pos.z, b2.x, b2.z);
                            if (dis > 1.0f) {
                                Vector3 target = default(Vector3);
                                target.Set(b2.x, b2.y, b2.z);
                                PushJump(target);
                            }
                            // Returns before the state change, so a non-hero here stays in
                            // eFight_Attack after its hop.
                            return;
                        }
                    }
                    StateMachine.ChangeState(16); // eFight_FightIdle
                }
            }
        }


        /// <summary>
        /// After the fight flow ends, walks an idle fighter to its idle position when it is more
        /// than 0.5 away and switches to eFight_Back. A zero position from FightManager means none
        /// is assigned, and nothing happens.
        /// </summary>
        public void OnFightIdle(int nParam) {
            if (FightManager.Instance.IsFightFlowFinished()) {
                Vector3 pos = FightManager.Instance.GetFighterIdlePos(Id);
                if (pos == Vector3.zero) {
                    return;
                }
                float dis = Distance(Pos.x, Pos.z, pos.x, pos.z);
                if (dis > 0.5f) {
                    MoveAction action1 = Actions[ActionState.Move] as MoveAction;
                    if (action1 != null) {
                        action1.Target = pos;
                        action1.Type = MoveType.Normal;
                        action1.Start();
                        StateMachine.ChangeState((int)FightFlags.eFight_Back);
                    }
                }
            }
        }

        public void OnFightFightIdle(int nParam) {
            if (IsHero()) {
                // Heroes wait until FightManager's back-jump window has passed, or until the flow
                // is over in a fight that is not auto-resolved. They also wait for their own jump
                // cooldown to finish.
                if ((FightManager.Instance.BackJumpStartTime != 0 && FightManager.Instance.m_fCurrFrameTime > FightManager.Instance.BackJumpStartTime + FightManager.Instance.BackJumpTime) || (FightManager.Instance.IsFightFlowFinished() && !FightManager.Instance.m_bAutoFightResult)) {
                    if (!IsJumping && IsJumpEnd()) {                        
                        if (Target != null) {
                            if (Target.IsDeadOrDying()) {
                                AttackTargetPos = Target.vDeadPos;
                            } else {
                                AttackTargetPos = Target.Pos;
                            }
                        }
                        float dis = Distance(AttackTargetPos.x, AttackTargetPos.z, ForwardPos.x, ForwardPos.z);
                        // A target position within 0.5 of ForwardPos sends the hero straight to
                        // eFight_Back; otherwise it goes to eFight_Jump (32).
                        if (dis < 0.5f) {
                            StateMachine.ChangeState((int)FightFlags.eFight_Back);
                        } else StateMachine.ChangeState(32);
                    }
                }
            } else {
                // Non-heroes move on to eFight_Jump right away.
                StateMachine.ChangeState((int)FightFlags.eFight_Jump);
            }
        }

        /// <summary>
        /// Once the fight flow is over or the round has ended, and the fighter is neither flying
        /// nor being pushed, it walks back to InitPos if more than 0.5 away and switches to
        /// eFight_Back.
        /// </summary>
        public void OnFightHit(int nParam) {
            if (FightManager.Instance.IsFightFlowFinished()
                || FightManager.Instance.GetState() == FightState.Round_End) {
                if (FlyStartTime == 0 && PushXStartTime == 0 && !IsFlying()) {
                    float dis = Distance(Pos.x, Pos.z, InitPos.x, InitPos.z);
                    if (dis > 0.5f) {
                        MoveAction action1 = Actions[ActionState.Move] as MoveAction;
                        if (action1 != null) {
                            action1.Target = InitPos;
                            action1.Type = MoveType.Normal;
                            action1.Start();

                        }
                    }
                    StateMachine.ChangeState((int)FightFlags.eFight_Back);
                }
            }
        }

        /// <summary>
        /// When the escape move ends, swaps every renderer to the dead material while backing up
        /// the old ones, goes to eFight_DeadOver and sets HP to 0.
        /// </summary>
        public void OnFightEscape(int nParam) {
            MoveAction action1 = Actions[ActionState.Move] as MoveAction;
            if (action1 != null) {
                if (action1.Finished) {
                    backupmaterials.Clear();

                    SkinnedMeshRenderer[] skinnedmeshs = Object.GetComponentsInChildren<SkinnedMeshRenderer>();
                    foreach (SkinnedMeshRenderer skinnedmesh in skinnedmeshs) {
                        backupmaterials.Add(skinnedmesh.name, skinnedmesh.materials);
                        skinnedmesh.materials = DeadMaterials;
                    }
                    MeshRenderer[] meshs = Object.GetComponents<MeshRenderer>();
                    foreach (MeshRenderer mesh in meshs) {
                        backupmaterials.Add(mesh.name, mesh.materials);
                        mesh.materials = DeadMaterials;
                    }
                    StateMachine.ChangeState((int)FightFlags.eFight_DeadOver);
                    Hp = 0;
                }
            }
        }

        /// <summary>
        /// True once JumpInterval has passed since the last landing. With LastJumpTime 5 and an
        /// interval of 0.3, it turns true at 5.3. After Init, LastJumpTime is 0, so it is true as
        /// soon as the frame time reaches the interval.
        /// </summary>
        public bool IsJumpEnd() {
            return FightManager.Instance.m_fCurrFrameTime >= (LastJumpTime + GameConfig.Instance.GetFloat("JumpInterval"));
        }

        public void OnFightJump(int nParam) {
            if (IsHero()) {
                if (!IsJumping && IsJumpEnd()) {
                    float dis = Distance(Pos.x, Pos.z, ForwardPos.x, ForwardPos.z);
                    float backJumpDis = GameConfig.Instance.GetFloat("BackJumpDis");
                    // Heroes within BackJumpDis of ForwardPos finish with one hop, skipped when
                    // within 0.1, and go to eFight_Back. Farther ones first jump to the midpoint
                    // and finish from eFight_ReJump; for example, 6 units away with BackJumpDis 4
                    // gives a first jump of 3 units.
                    if (dis <= backJumpDis) {
                        if (dis > 0.1f) {
                            PushJump(ForwardPos);
                        }
                        StateMachine.ChangeState((int)FightFlags.eFight_Back);
                    } else {
                        Vector3 target = default(Vector3);
                        float xx = (Pos.x + ForwardPos.x) / 2f;
                        float yy = (Pos.z + ForwardPos.z) / 2f;
                        target.Set(xx, ForwardPos.y, yy);
                        PushJump(target);
                        StateMachine.ChangeState(64);
                    }
                }
            } else {
                // Non-heroes always hop straight to ForwardPos when more than 0.2 away.
                if (!IsJumping && IsJumpEnd()) {
                    float _distance = Distance(Pos.x, Pos.z, ForwardPos.x, ForwardPos.z);
                    if (_distance > 0.2f) {
                        PushJump(ForwardPos);
                    }
                    StateMachine.ChangeState((int)FightFlags.eFight_Back);
                }
            }
        }

        /// <summary>
        /// Second half of a split jump: hops the rest of the way to ForwardPos once the first
        /// landing's cooldown has passed.
        /// </summary>
        public void OnFightReJump(int nParam) {
            if (!IsJumping && IsJumpEnd()) {
                PushJump(ForwardPos);
                StateMachine.ChangeState((int)FightFlags.eFight_Back);
            }
        }

        /// <summary>
        /// Returns to eFight_Idle only after any jump has landed and cooled down and the move
        /// action has finished.
        /// </summary>
        public void OnFightBack(int nParam) {
            if (!IsJumping && IsJumpEnd()) {
                MoveAction action1 = Actions[ActionState.Move] as MoveAction;
                if (action1 != null) {
                    if (action1.Finished) {
                        UpdateLookAt();
                        StateMachine.ChangeState(1);
                    }
                }
            }
        }

        public void OnFightEnd(int nParam) {
        }

        /// <summary>
        /// Releases part of the enemy's drop pool when a monster dies, and stops once RoleDropCount
        /// has reached EnemyDropCount. On the last combo hit, when EnemyComboHits + 1 equals
        /// RoleComboHits, it drops everything left. Otherwise it counts the hit and drops with
        /// probability 2 * EnemyDropCount * hits / RoleComboHits squared.
        /// </summary>
        public void TryDropReward(uint fighterId) {
            if (FightManager.Instance.RoleDropCount >= FightManager.Instance.EnemyDropCount) {
                return;
            }
            uint num = (uint)1;
            bool flag = false;
            if (FightManager.Instance.EnemyComboHits + 1 == FightManager.Instance.RoleComboHits) {
                flag = true;
                num = (uint)(FightManager.Instance.EnemyDropCount - FightManager.Instance.RoleDropCount);
            } else {
                FightManager.Instance.EnemyComboHits++;
                // With EnemyDropCount 10, RoleComboHits 10 and 3 hits counted, the chance is 60 /
                // 100 = 0.6.
                double num2 = (double)(2 * FightManager.Instance.EnemyDropCount * FightManager.Instance.EnemyComboHits) / Math.Pow((double)FightManager.Instance.RoleComboHits, 2.0);
                if (FightManager.Instance.m_fightRandom.NextDouble() < num2) {
                    flag = true;
                    // The batch is at most EnemyDropCount / RoleComboHits + 2, and at most what is
                    // left. Random.Next excludes its upper bound, so a cap of 3 gives 1 or 2, and
                    // a cap of 1 gives 1.
                    int num3 = Math.Min(FightManager.Instance.EnemyDropCount / FightManager.Instance.RoleComboHits + 2, FightManager.Instance.EnemyDropCount - FightManager.Instance.RoleDropCount);
                    if (num3 > 0) {
                        num = (uint)FightManager.Instance.m_fightRandom.Next(1, num3);
                    }
                }
            }
            if (flag) {
                // Each dropped item plays one drop effect at the dead fighter, and the script is
                // told the count.
                FightManager.Instance.RoleDropCount += (int)num;
                Fighter deadFighter = EntityManager.Instance.FindEntity(fighterId) as Fighter;
                if (deadFighter != null) {
                    for (uint num4 = 0u; num4 < num; num4 += 1u) {
                        EffectManager.Instance.PlayEffectInArena(GameConfig.Instance.GetInt("DropEffectID"), deadFighter.Pos, deadFighter.Pos);
                    }
                }
                ScriptInstanceState.Instance.CallFunction("ScriptMain", "AddDropCount", typeof(uint), num);
            }
        }

        /// <summary>
        /// Waits before starting the death animation, doing nothing while a living attacker is
        /// still walking toward this fighter. Otherwise the death plays once the hit reaction has
        /// settled into hurt, floor or idle after DeadWaitTime. For the side's last fighter, it
        /// plays once the current team is only idle. In both cases, 3 seconds after the last hit
        /// forces it.
        /// </summary>
        public void OnFightDeadBegin(int nParam) {
            int num = 0;
            if (IsRoleSide()) {
                num = FightManager.Instance.m_EnemyTeam.GetTotalAttackNum();
            } else {
                num = FightManager.Instance.m_RoleTeam.GetTotalAttackNum();
            }
            foreach (Fighter attacker in FightManager.Instance.AttackFighter) {
                if (attacker != null && !attacker.IsDead()) {
                    MoveAction moveAction = attacker.Actions[ActionState.Move] as MoveAction;
                    if (moveAction != null && !moveAction.Finished && moveAction.Type == MoveType.Go && moveAction.TargetFighter == this) {
                        return;
                    }
                }
            }
            if (!bOverAttack) {
                bool flag = FightManager.Instance.m_fCurrFrameTime >= LastHitTime + GameConfig.Instance.GetFloat("DeadWaitTime") && (IsPlay(Game.Common.CAnimName.hurt) || IsPlay(Game.Common.CAnimName.floor) || IsPlay(Game.Common.CAnimName.idle));
                if (flag || FightManager.Instance.m_fCurrFrameTime > LastHitTime + 3f) {
                    DeadPosX = Object.transform.position.x;
                    DeadStartTime = FightManager.Instance.m_fCurrFrameTime;
                    StateMachine.ChangeState(1024);
                    EffectManager.Instance.PlayEffectInArena(GameConfig.Instance.GetInt("DeadEffectID"), Pos, Pos);
                    if (IsMonster()) {
                        if (!FightManager.Instance.IsTestFight()) {
                            TryDropReward(Id);
                        }
                    }
                }
            } else {
                bool flag = (FightManager.Instance.CurrTeam.CheckOnly(FightFlags.eFight_Idle | FightFlags.eFight_FightIdle) && (IsPlay(Game.Common.CAnimName.hurt) || IsPlay(Game.Common.CAnimName.floor) || IsPlay(Game.Common.CAnimName.idle))) || FightManager.Instance.m_fCurrFrameTime > LastHitTime + 3f;
                if (flag) {
                    DeadPosX = Object.transform.position.x;
                    DeadStartTime = FightManager.Instance.m_fCurrFrameTime;
                    StateMachine.ChangeState(1024);
                    EffectManager.Instance.PlayEffectInArena(GameConfig.Instance.GetInt("DeadEffectID"), Pos, Pos);
                    if(IsMonster()) {
                        if(!FightManager.Instance.IsTestFight()) {
                            TryDropReward(Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Death stretch: each step freezes a hurt pose and stretches the model, raising y scale
        /// and lowering z scale by 0.03. Once y passes 1.6, about 20 steps from a scale of 1, it
        /// swaps to the dead material and moves to eFight_DeadFade.
        /// </summary>
        public void OnFightDeadAnim(int nParam) {
            if (FightManager.Instance.m_fCurrFrameTime >= DeadStartTime) {
                if (!IsPlay(Game.Common.CAnimName.hurt)) {
                    Play(Game.Common.CAnimName.hurt, 0.25f, false);
                    SetAnimSpeed(0f);
                }
                DeadStartTime += 0.1f;
            }

            if (FightManager.Instance.m_fCurrFrameTime >= DeadStartTime + 3.0f) {
                StateMachine.ChangeState(4096);
                return;
            }
            System.Random random = new System.Random();
            // Jitters x around DeadPosX by (n mod 10 - 5) / 100 for a random non-negative n, which
            // falls between -0.05 and 0.04.
            Object.transform.position = new Vector3(DeadPosX + (float)((random.Next() % 10 - 5) / 100f), Object.transform.position.y, Object.transform.position.z);
            if (Object.transform.localScale.y > 1.6f) {
                StateMachine.ChangeState(2048);
                backupmaterials.Clear();
                SkinnedMeshRenderer[] skinnedmeshs = Object.GetComponentsInChildren<SkinnedMeshRenderer>();
                foreach (SkinnedMeshRenderer skinnedmesh in skinnedmeshs) {
                    backupmaterials.Add(skinnedmesh.name, skinnedmesh.materials);
                    skinnedmesh.materials = DeadMaterials;
                }
                MeshRenderer[] meshs = Object.GetComponents<MeshRenderer>();
                foreach (MeshRenderer mesh in meshs) {
                    backupmaterials.Add(mesh.name, mesh.materials);
                    mesh.materials = DeadMaterials;
                }
                return;
            }
            float val = Object.transform.localScale.y + 0.03f;
            float val2 = Object.transform.localScale.z - 0.03f;
            Object.transform.localScale = new Vector3(1f, val, val2);
        }

        /// <summary>
        /// Fades every _TintColor material by 0.01 alpha per step and moves to eFight_DeadOver once
        /// the lowest alpha reaches 0, about 100 steps from full alpha.
        /// </summary>
        public void OnFightDeadFade(int nParam) {
            if (FightManager.Instance.m_fCurrFrameTime >= DeadStartTime) {
                Play("hurt", 0.25f, false);
                SetAnimSpeed(0);
                DeadStartTime += 0.1f;
            }
            if (FightManager.Instance.m_fCurrFrameTime >= DeadStartTime + 3.0f) {
                StateMachine.ChangeState(4096);
            } else {
                SkinnedMeshRenderer[] skinnedmeshs = Object.GetComponentsInChildren<SkinnedMeshRenderer>();
                float nMinAlp = 1.0f;
                foreach (SkinnedMeshRenderer skinnedmesh in skinnedmeshs) {
                    Material[] mats = skinnedmesh.materials;
                    foreach (var mat in mats) {
                        if (mat.HasProperty("_TintColor")) {
                            var c = mat.GetColor("_TintColor");
                            c.a -= 0.01f;
                            mat.SetColor("_TintColor", c);
                            if (c.a < nMinAlp) {
                                nMinAlp = c.a;
                            }
                        }
                    }
                }
                MeshRenderer[] meshs = Object.GetComponents<MeshRenderer>();
                foreach (MeshRenderer mesh in meshs) {
                    Material[] mats = mesh.materials;
                    foreach (var mat in mats) {
                        if (mat.HasProperty("_TintColor")) {
                            var c = mat.GetColor("_TintColor");
                            c.a -= 0.01f;
                            mat.SetColor("_TintColor", c);
                            if (c.a < nMinAlp) {
                                nMinAlp = c.a;
                            }
                        }
                    }
                }
                meshs = Object.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer mesh in meshs) {
                    Material[] mats = mesh.materials;
                    foreach (var mat in mats) {
                        if (mat.HasProperty("_TintColor")) {
                            var c = mat.GetColor("_TintColor");
                            c.a -= 0.01f;
                            mat.SetColor("_TintColor", c);
                            if (c.a < nMinAlp) {
                                nMinAlp = c.a;
                            }
                        }
                    }
                }
                if (nMinAlp <= 0f) {
                    StateMachine.ChangeState(4096);
                }
            }
        }

        /// <summary>
        /// Finishes a death. It puts back the backed-up materials by renderer name, parks the
        /// fighter at 10000, undoes the death stretch with a unit scale, clears it as selected
        /// effect caster and refreshes its head info.
        /// </summary>
        public void OnEnterFightDeadOver() {
            SkinnedMeshRenderer[] skinnedmeshs = Object.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer skinnedmesh in skinnedmeshs) {
                if (backupmaterials.ContainsKey(skinnedmesh.name))
                    skinnedmesh.materials = backupmaterials[skinnedmesh.name];
            }
            MeshRenderer[] meshs = Object.GetComponents<MeshRenderer>();
            foreach (MeshRenderer mesh in meshs) {
                if (backupmaterials.ContainsKey(mesh.name))
                    mesh.materials = backupmaterials[mesh.name];
            }
            Pos = new Vector3(10000, 10000, 10000);
            m_nShakePosNum = 0;
            Object.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            if (FightManager.Instance.EffectCasterId == Id) {
                FightManager.Instance.SetSelectFighter(0u);
            }
            Game.UI.DlgBase<Game.UI.HeadInfoDialog, CharacterInfo>.singleton.Refresh(this);
        }

        /// <summary>
        /// Heroes act in your round, and PVP enemies follow FightManager's round alone; other
        /// monsters never do.
        /// </summary>
        public bool IsYouRound() {
            if (!IsPvpEnemy) {
                return this.Type == FighterType.eHero && FightManager.Instance.IsYouRound();
            } else return FightManager.Instance.IsYouRound();
        }

        /// <summary>
        /// Only heroes that are not PVP enemies count as the player's side.
        /// </summary>
        public bool IsRoleSide() {
            if (!IsPvpEnemy) {
                return this.Type == FighterType.eHero;
            }else return false;
        }

        /// <summary>
        /// Dead, or already in one of the death states.
        /// </summary>
        public bool IsDeadBegin() {
            return IsDead() || State == FightFlags.eFight_DeadBegin || State == FightFlags.eFight_DeadAnim
                || State == FightFlags.eFight_DeadFade || State == FightFlags.eFight_DeadOver;
        }

        public bool IsDeadOver() {
            return State == FightFlags.eFight_DeadOver;
        }

        /// <summary>
        /// Dead with the death played out (parked in DeadOver).
        /// </summary>
        public bool IsDeadFinished() {
            return IsDead() && State == FightFlags.eFight_DeadOver;
        }

        /// <summary>
        /// Neither walking up to, casting nor playing an attack.
        /// </summary>
        public bool IsAttackFinished() {
            if (State == FightFlags.eFight_Go || State == FightFlags.eFight_XPCast || State == FightFlags.eFight_Attack) {
                return false;
            }
            return !Actions.IsWorking(ActionState.Attack);
        }

        /// <summary>
        /// A revive can start once the death has played out.
        /// </summary>
        public bool ReviveInFight() {
            return IsDeadOver();
        }

        /// <summary>
        /// A fighter back in the fight gets its attacks as at setup: a hero SkillCount, others
        /// 1, a stunned fighter none.
        /// </summary>
        public void OnPlayRoundStart() {
            if (IsHero())
                m_nAttackNum = m_bStun ? 0 : SkillCount;
            else
                m_nAttackNum = m_bStun ? 0 : 1;
            // An AttackStartTime of 0 lets CanAttack pass its timing check for the first attack of
            // the round.
            AttackStartTime = 0;
        }

        /// <summary>
        /// Different types are always enemies. With the same type the IsPvpEnemy flags decide, so a
        /// hero and a hero marked as PVP enemy are enemies.
        /// </summary>
        public bool IsEnemy(Fighter other) {
            if (other.Type != this.Type) {
                return true;
            } else return !(other.IsPvpEnemy == this.IsPvpEnemy);
        }

        /// <summary>
        /// Stores the loaded XP skill clip. Nothing is stored while sound is muted, and a null or
        /// non-audio asset is logged and ignored.
        /// </summary>
        public void LoadedXPSkillSoundHandler(UnityEngine.Object asset) {
            if (UserSettings.Instance.MuteSound) {
                return;
            }

            if (null == asset) {
                CharacterBase.Log.ErrorFormat("Fighter: Load XPSkill Sound {0} failed!", XPSkillSound);
                return;
            }

            m_XPSkillClip = asset as AudioClip;

            if (null == m_XPSkillClip) {
                m_XPSkillClip = null;
                CharacterBase.Log.ErrorFormat("Monster: Instantiate XPSkill Sound {0} failed!", XPSkillSound);
                return;
            }
        }

        /// <summary>
        /// Moves the model and every collected render object to layer "Player" plus the index, so
        /// index 2 uses Player2. A repeat of the current index does nothing.
        /// </summary>
        public void SetRenderLayer(int layerIndex) {
            if (m_nRenderLayerIndex == layerIndex) {
                return;
            }
            m_nRenderLayerIndex = layerIndex;
            int Layer = LayerMask.NameToLayer("Player" + layerIndex);
            modelObject.layer = Layer;
            foreach (GameObject render in m_RenderObjects) {
                render.layer = Layer;
            }
        }

        /// <summary>
        /// Named-layer version. It forgets the numeric index, so the next SetRenderLayer(int)
        /// always takes effect.
        /// </summary>
        public void SetRenderLayer(string strLayer) {
            m_nRenderLayerIndex = -1;
            int Layer = LayerMask.NameToLayer(strLayer);
            modelObject.layer = Layer;
            foreach (GameObject render in m_RenderObjects) {
                render.layer = Layer;
            }
        }

        /// <summary>
        /// Wires a freshly loaded model. It finds the weapon and body children, sets layers, loads
        /// the dead material, finds the bone root, and sets up the target collider and its hidden
        /// debug spheres. It then collects render objects, resets to idle, starts any move queued
        /// in vMovePos, finds body meshes, starts the XP sound load and freezes a parked monster's
        /// animator during a fight.
        /// </summary>
        protected override void OnModelReady() {
            base.OnModelReady();
            if (modelObject == null) {
                return;
            }
            string objectName = Object.name;

            // Children are looked up by path from the object name, so they must be direct children
            // named v_weapon and v_body; GameObject.Find gives null when they are absent.
            WeaponObject = GameObject.Find(objectName + "/v_weapon");

            BodyObject = GameObject.Find(objectName + "/v_body");

            // Skill-layer models change only the model and its direct children, then move to x and
            // z of -1000.
            if (UseSkillLayer) {
                modelObject.layer = LayerMask.NameToLayer("Skill");
                foreach (Transform transform in modelObject.transform) {
                    transform.gameObject.layer = LayerMask.NameToLayer("Skill");
                }
                MoveToXZ(-1000f, -1000f);
            }

            // Non-UI fighters get an AudioSource here; a second one, kept as XPSkillAudioSource,
            // is added further down.
            if (!UIPlayer) {
                modelObject.AddComponent<AudioSource>();
            }

            // Load DeadMaterial
            DeadMaterials[0] = Resources.Load("DeadMaterial", typeof(Material)) as Material;

            // Takes the first Bip001 or Bip01 transform under the animator as the bone root.
            Transform[] transforms = ModelAnimator.GetComponentsInChildren<Transform>();
            foreach (Transform transform in transforms) {
                if (transform.name.Equals("Bip001") || transform.name.Equals("Bip01")) {
                    BipRoot = transform;
                    break;
                }
            }

            // Target collider setup. Without any SphereCollider under the object, a radius-1
            // sphere named tempcol is created on the TargetCollider layer. Otherwise the first
            // collider's object is used and every collider moves to TargetCollider. Both ways
            // build an inactive tempcolrender object holding magenta spheres that match the
            // colliders, kept in _CollShowObject.
            SphereCollider[] cols = Object.GetComponentsInChildren<SphereCollider>();
            if (cols.Length <= 0) {
                GameObject ColliderObject = new GameObject("tempcol");
                ColliderObject.transform.parent = Object.transform;
                ColliderObject.transform.localPosition = Vector3.zero;
                SphereCollider col = ColliderObject.AddComponent<SphereCollider>();
                col.radius = 1.0f;
                ColliderObject.layer = LayerMask.NameToLayer("TargetCollider");
                TempColliderObject = ColliderObject;
                // build a rendercollider
                GameObject RenderColObject = new GameObject("tempcolrender");
                RenderColObject.transform.parent = TempColliderObject.transform.parent;
                RenderColObject.transform.localPosition = Vector3.zero;
                RenderColObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                RenderColObject.layer = LayerMask.NameToLayer("Player0");
                RenderColObject.SetActive(false);
                GameObject cubeRender = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                cubeRender.transform.parent = RenderColObject.transform;
                cubeRender.transform.localPosition = Vector3.zero;
                cubeRender.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                cubeRender.name = "sphere";
                cubeRender.GetComponent<Renderer>().material.color = new Color(1, 0, 1);
                _CollShowObject = RenderColObject;
            } else {
                TempColliderObject = cols[0].gameObject;
                // build a rendercollider
                GameObject RenderColObject = new GameObject("tempcolrender");
                RenderColObject.transform.parent = TempColliderObject.transform.parent;
                RenderColObject.transform.localPosition = TempColliderObject.transform.localPosition;
                RenderColObject.transform.localRotation = TempColliderObject.transform.localRotation;
                RenderColObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                RenderColObject.layer = LayerMask.NameToLayer("Player0");
                RenderColObject.SetActive(false);
                // Records each collider's diameter and gives its preview sphere the same centre
                // and diameter.
                lColScale.Clear();
                foreach (SphereCollider col in cols) {
                    col.gameObject.layer = LayerMask.NameToLayer("TargetCollider");
                    lColScale.Add(col.radius * 2f);
                    GameObject cubeRender = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    cubeRender.transform.parent = RenderColObject.transform;
                    cubeRender.transform.localPosition = col.center;
                    cubeRender.transform.localScale = new Vector3(col.radius * 2, col.radius * 2, col.radius * 2);
                    cubeRender.name = "sphere";
                    cubeRender.layer = LayerMask.NameToLayer("Player0");
                    cubeRender.GetComponent<Renderer>().material.color = new Color(1, 0, 1);
                }
                _CollShowObject = RenderColObject;
            }
            // Skill-layer models get their target collider switched off.
            if (UseSkillLayer && TempColliderObject != null) {
                TempColliderObject.SetActive(false);
            }

            // Renderers and particle systems anywhere under the model are gathered for
            // SetRenderLayer.
            SkinnedMeshRenderer[] skinnedMeshRenderers = modelObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer renderer in skinnedMeshRenderers) {
                m_RenderObjects.Add(renderer.gameObject);
            }
            MeshRenderer[] meshRenderers = modelObject.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer renderer in meshRenderers) {
                m_RenderObjects.Add(renderer.gameObject);
            }
            ParticleSystem[] particleSystems = modelObject.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particle in particleSystems) {
                m_RenderObjects.Add(particle.gameObject);
            }

            // Back to eFight_Idle and marked as set up. A move requested before the model was
            // ready (vMovePos) is started now and then cleared.
            StateMachine.ChangeState((int)FightFlags.eFight_Idle);
            IsSetUp = true;
            UpdateLookAt();
            if (vMovePos != Vector3.zero) {
                var moveAction = Actions[ActionState.Move] as MoveAction;
                if (moveAction != null) {
                    moveAction.Target = vMovePos;
                    moveAction.Type = MoveType.Normal;
                    moveAction.Start();
                }
                vMovePos = Vector3.zero;
            }
            // Outside UI scenes, the role side's collider is off during your round and on
            // otherwise.
            if (!UIPlayer) {
                if (IsRoleSide() && FightManager.Instance.IsYouRound()) {
                    TempColliderObject.SetActive(false);
                } else {
                    TempColliderObject.SetActive(true);
                }
            }
            if (Object != null) {
                // Body meshes are looked up only once. The v_body child supplies a
                // SkinnedMeshRenderer, or else a MeshFilter; without v_body, the first
                // SkinnedMeshRenderer under the object and the object's own MeshFilter are used.
                if (BodyMeshFilter == null && BodySkinnedRenderer == null) {
                    objectName = Object.name;

                    GameObject obj = GameObject.Find(objectName + "/v_body");
                    if (obj != null) {
                        BodySkinnedRenderer = obj.GetComponent<SkinnedMeshRenderer>();
                        if (BodySkinnedRenderer == null) {
                            BodyMeshFilter = obj.GetComponent<MeshFilter>();
                        }
                    } else {
                        BodySkinnedRenderer = Object.GetComponentInChildren<SkinnedMeshRenderer>();
                        BodyMeshFilter = Object.GetComponent<MeshFilter>();
                    }

                    // A col child, when present, supplies the collider mesh components.
                    GameObject col = GameObject.Find(objectName + "/col");
                    // 初始化骨装相关
                    if (col != null) {
                        ColliderMesh = col.GetComponent<MeshFilter>();
                        ColliderSkinnedRenderer = col.GetComponent<SkinnedMeshRenderer>();
                    }
                }
                // The XP sound load starts only when sound is on and a path is set; the handler
                // checks mute again when the asset arrives.
                if (!UserSettings.Instance.MuteSound) {
                    if (XPSkillSound != null && XPSkillSound.Length > 0) {
                        m_XPSkillSoundLoadTask = AssetBundleManager.Instance.AddTask(XPSkillSound, LoadedXPSkillSoundHandler);
                    }
                }
                XPSkillAudioSource = modelObject.AddComponent<AudioSource>();
                if (XPSkillAudioSource != null) {
                    XPSkillAudioSource.minDistance = 100.0f;
                }
                // A monster still parked at x -1000 during a fight has its animator disabled.
                if (IsMonster() && ModelAnimator != null && FightManager.Instance.IsFighting() && Pos.x == -1000) {
                    ModelAnimator.enabled = false;
                }
            }
        }

        /// <summary>
        /// Plays the XP clip once if sound is on and both the clip and the audio source exist.
        /// </summary>
        public void PlayXPSkillSound() {
            if (UserSettings.Instance.MuteSound) {
                return;
            }

            if (m_XPSkillClip != null) {
                if (XPSkillAudioSource != null) {
                    XPSkillAudioSource.PlayOneShot(m_XPSkillClip);
                }
            }
        }

        /// <summary>
        /// Tear-down: the pending sound load is unregistered before base.Release. Then timed status
        /// effects are destroyed and the linked fighter is removed from EntityManager.
        /// </summary>
        public override void Release() {
            if (m_XPSkillSoundLoadTask != 0) {
                AssetBundleManager.Instance.RemoveTaskCallback(m_XPSkillSoundLoadTask, LoadedXPSkillSoundHandler);
                m_XPSkillSoundLoadTask = 0;
            }
            m_XPSkillClip = null;

            base.Release();

            List<SStatus> temp = new List<SStatus>(lStatus);
            for (int i = 0; i < temp.Count; i++) {
                EffectManager.Instance.DestroyEffect(temp[i].Priority);
            }
            lStatus.Clear();
            if (LinkedFighter != null) {
                EntityManager.Instance.RemoveEntity(LinkedFighter.Id);
            }
        }

        /// <summary>
        /// Drops the sound load as Release does. After base.Reset, it restores the shadow and
        /// background colours that the constructor sets.
        /// </summary>
        public override void Reset() {
            if (m_XPSkillSoundLoadTask != 0) {
                AssetBundleManager.Instance.RemoveTaskCallback(m_XPSkillSoundLoadTask, LoadedXPSkillSoundHandler);
                m_XPSkillSoundLoadTask = 0;
            }
            m_XPSkillClip = null;

            base.Reset();
            shadowColor = Color.white;
            backgroundColor = Color.red;
        }

        /// <summary>
        /// End time of the current attack. Skills that allow moving while casting, unless
        /// FightManager breaks that, last the whole animation. Others last the animation length
        /// times fSkillTime capped at 1, so a 2-second animation with fSkillTime 0.6 ends 1.2
        /// seconds after AttackStartTime. Replays, a missing skill and missing collider data give
        /// 0.
        /// </summary>
        public float GetAttackOverTime() {
            if (CurrentSkill != null) {
                SkillColliderData data = SkillColliderManager.Instance.GetSkillColliderData(CurrentSkill.ColliderID);
                if (data != null) {
                    if (!FightManager.Instance.IsReplay()) {
                        // 能走位的技能 / 受击停顿
                        if (data.bCastMove && !FightManager.Instance.bBreakMoveCast) {
                            return AttackStartTime + GetAnimLength(CurrentSkill.GetSkillAction());
                        } else {// 无法走位的技能
                            float skillTime = GetAnimLength(CurrentSkill.GetSkillAction()) * UnityEngine.Mathf.Min(data.fSkillTime, 1.0f);
                            return AttackStartTime + skillTime;
                        }
                    }
                }
            }
            return 0f;
        }

        /// <summary>
        /// Decides whether a new attack may start. It refuses while going out, re-jumping or coming
        /// back; under root motion or a non-kinematic Rigidbody; while a move runs; and when
        /// stunned. It also refuses before the current skill's duration, measured as in
        /// GetAttackOverTime, has passed since AttackStartTime.
        /// </summary>
        public bool CanAttack() {
            if (State == FightFlags.eFight_Go ||
               State == FightFlags.eFight_ReJump ||
               State == FightFlags.eFight_Back) {
                return false;
            }
            if (ModelAnimator != null) {
                if (ModelAnimator.applyRootMotion || !Object.GetComponent<Rigidbody>().isKinematic) {
                    return false;
                }
            }
            MoveAction action = Actions[ActionState.Move] as MoveAction;
            if (action != null && !action.Finished) {
                return false;
            }
            if (m_bStun) {
                return false;
            }
            if (CurrentSkill != null) {
                SkillColliderData data = SkillColliderManager.Instance.GetSkillColliderData(CurrentSkill.ColliderID);
                if (data != null) {
                    if (!FightManager.Instance.IsReplay()) {
                        if (data.bCastMove && !FightManager.Instance.bBreakMoveCast) {
                            // An AttackStartTime of 0 or less means no attack is running, so the
                            // timing check passes.
                            return AttackStartTime <= 0 || FightManager.Instance.m_fCurrFrameTime >= AttackStartTime + GetAnimLength(CurrentSkill.GetSkillAction());
                        } else {
                            float skillTime = GetAnimLength(CurrentSkill.GetSkillAction()) * UnityEngine.Mathf.Min(data.fSkillTime, 1.0f);
                            return AttackStartTime <= 0 || FightManager.Instance.m_fCurrFrameTime >= AttackStartTime + skillTime;
                        }
                    }
                }
            }
            return !m_bStun;
        }

        /// <summary>
        /// Only stores the animation name and time; nothing is played here.
        /// </summary>
        public void PlayAnim(string animName, float fTime) {
            PendingAnimTime = fTime;
            PendingAnimName = animName;
        }

        /// <summary>
        /// Leftmost x a knockback may reach: the larger of FightManager's role bound and InitPos.x
        /// minus HitBackSelfLimit. For example, InitPos.x 5 and a limit of 2 give 3 when the bound
        /// is lower.
        /// </summary>
        public float GetLeftLimit() {
            return Mathf.Max(FightManager.Instance.GetRoleRoundTimer(), InitPos.x - GameConfig.Instance.GetFloat("HitBackSelfLimit"));
        }

        /// <summary>
        /// Rightmost x, mirroring GetLeftLimit: the smaller of the enemy bound and InitPos.x plus
        /// the limit.
        /// </summary>
        public float GetRightLimit() {
            return Mathf.Min(FightManager.Instance.GetEnemyRoundTimer(), InitPos.x + GameConfig.Instance.GetFloat("HitBackSelfLimit"));
        }


        /// <summary>
        /// Collider positions for the previous frame of the current animation, looked up by
        /// animator controller name.
        /// </summary>
        public List<UnityEngine.Vector3> GetCol() {
            return SkillColliderManager.Instance.GetColPos(ModelAnimator.runtimeAnimatorController.name, strCurrAnim, nCurrAnimFrame - 1);
        }

        public UnityEngine.Vector3 GetSkillCastPosition(string animName, int nFrame) {
            return SkillColliderManager.Instance.GetSkillCastPosition(ModelAnimator.runtimeAnimatorController.name, animName, nFrame);
        }

        /// <summary>
        /// Fixed-step update, in this order: position shake, block-rate recovery, animation frame
        /// counting, and knock-up and knockback integration at 0.033 seconds per step. Then
        /// recovery from the floor, the jump arc and slide, ground plane placement, fly-state
        /// reporting and finally one state-machine step.
        /// </summary>
        public override void FixedUpdate() {
            base.FixedUpdate();
            // Alternates the push each step: an even count adds m_fShakePosX and an odd one
            // subtracts it, reversed when ur2 is set. A count of 4 ends where it began, while an
            // odd count leaves one push in place.
            if (m_nShakePosNum > 0) {
                Vector3 newPos = Pos;
                float ratio = 1.0f;
                if (ur2) {
                    ratio = -1.0f;
                }

                switch (m_nShakePosNum % 2) {
                    case 0:
                        newPos.x += m_fShakePosX * ratio;
                        break;
                    case 1:
                        newPos.x -= m_fShakePosX * ratio;
                        break;
                }

                Vector3 offset = Pos - InitPos;
                Pos = newPos;
                m_nShakePosNum--;
            }
            // The block rate snaps back to its initial value whenever idle plays.
            if (IsPlay(Game.Common.CAnimName.idle)) {
                m_fBlockRate = m_fInitBlockRate;
            }
            if (m_fBlockRate > 0 && FightManager.Instance.m_fCurrFrameTime >= m_fBlockRateRecoverTime) {
                m_fBlockRateRecoverTime = FightManager.Instance.m_fCurrFrameTime + FightManager.Instance.BlockRecoverInterval;
                m_fBlockRate = Mathf.Min(m_fInitBlockRate, m_fBlockRate + m_fBlockRateRecover);
            }
            // Frame counter for fight animations, advanced by one per step up to the maximum.
            if (FightManager.Instance.IsFighting() && ModelAnimator != null && Object != null) {
                int curframe = nCurrAnimFrame;
                nCurrAnimFrame = Math.Min(nCurrAnimFrame + 1, nCurrAnimMaxFrame);
                //播放不可中断的动画
                if (strCurrAnim == Game.Common.CAnimName.down && nCurrAnimFrame >= nCurrAnimMaxFrame) {
                    // A finished down animation always continues into floor.
                    Play(Game.Common.CAnimName.floor, 0, false);
                }
                //受击、起身、必杀技动画
                if ((strCurrAnim == Game.Common.CAnimName.hurt ||
                   strCurrAnim == Game.Common.CAnimName.up ||
                   strCurrAnim == Game.Common.CAnimName.xpattack ||
                   strCurrAnim == Game.Common.CAnimName.attack1 ||
                   strCurrAnim == Game.Common.CAnimName.attack2 ||
                   strCurrAnim == Game.Common.CAnimName.attack3) && nCurrAnimFrame >= nCurrAnimMaxFrame) {
                    strCurrAnim = Game.Common.CAnimName.idle;
                    nCurrAnimFrame = 0;
                    // Finished reaction and attack animations drop to idle. Its frame count comes
                    // from the animator float named after idle plus Length, at 33 ms per frame, so
                    // a length of 1 second gives 30 frames.
                    nCurrAnimMaxFrame = (int)(ModelAnimator.GetFloat(strCurrAnim + "Length") / 0.033f);
                }
            }
            // 飞行法
            if (ModelAnimator != null) {
                // Knockback only advances while the animator runs; while it is paused, the start
                // times are kept at the current frame time.
                if (ModelAnimator.speed != 0f) {
                    if (FlyStartTime != 0 && FightManager.Instance.m_fCurrFrameTime - FlyStartTime > 0) {
                        // During a hang the method returns here, skipping floor recovery, the jump
                        // arc and the state-machine step until the hang ends.
                        if (fStayAirTime != 0f) {
                            if (FightManager.Instance.m_fCurrFrameTime >= fStayAirTime) {
                                Play(Game.Common.CAnimName.fall, 0f, false);
                                fStayAirTime = 0f;
                            } else {
                                return;
                            }
                        }

                        float yGravity = FightManager.Instance.Gravity;
                        float fModify = FightManager.Instance.GravityModifyHeight;

                        // Each step advances a fixed 0.033 seconds, and restamping FlyStartTime
                        // limits this to one step per frame time.
                        float fTime = 0.033f;
                        FlyStartTime = FightManager.Instance.m_fCurrFrameTime;
                        float lastYSpeed = YSpeed;

                        // Vertical motion under gravity, which is negative, as PushHit's square
                        // root of -2 * gravity * height requires. With gravity -20 and YSpeed 10,
                        // speed becomes 9.34 and height rises by (9.34 - 0.33) * 0.033, about
                        // 0.30.
                        YSpeed += fTime * yGravity;
                        float y = (YSpeed + 0.5f * yGravity * fTime) * fTime;

                        float fFriction = FightManager.Instance.Friction;
                        float xSpeed = 0;
                        // Friction slows horizontal speed, but while airborne it never brings the
                        // size of the speed below AirXSpeedLimit.
                        if (XSpeed > 0) {
                            XSpeed += fTime * fFriction;
                            if (XSpeed <= FightManager.Instance.AirXSpeedLimit)
                                XSpeed = FightManager.Instance.AirXSpeedLimit;
                            xSpeed = (XSpeed + 0.5f * fFriction * fTime) * fTime;
                            if (xSpeed < 0)
                                xSpeed = 0;
                        } else if (XSpeed < 0) {
                            XSpeed -= fTime * fFriction;
                            if (XSpeed >= -FightManager.Instance.AirXSpeedLimit)
                                XSpeed = -FightManager.Instance.AirXSpeedLimit;
                            xSpeed = -((Mathf.Abs(XSpeed) + 0.5f * fFriction * fTime) * fTime);
                            if (xSpeed > 0)
                                xSpeed = 0;
                        }

                        Vector3 newpos = Vector3.zero;
                        newpos = Pos;
                        newpos.y += y;
                        if (FlyToLeft) {
                            newpos.x -= xSpeed;
                        } else {
                            newpos.x += xSpeed;
                        }

                        Vector3 pos = Pos - InitPos;
                        float flyLimit = GameConfig.Instance.GetFloat("HitFlyLimit");
                        // Height is capped at HitFlyLimit, and upward speed is cut to 0 there,
                        // which starts the fall on the next step.
                        if (newpos.y > flyLimit) {
                            newpos.y = flyLimit;
                            //先停止上升，在hang一下然后再下坠
                            YSpeed = 0;
                        }
                        if (ModelAnimator != null) {
                            // At the top of the arc the float animation plays. PvE heroes fall on
                            // the next step; everyone else hangs for StayAirTime.
                            if (lastYSpeed >= 0 && YSpeed < 0) {
                                if (FightManager.Instance.IsPVE() && IsHero()) {
                                    fStayAirTime = FightManager.Instance.m_fCurrFrameTime;
                                    Play("float", 0f, false);
                                } else {
                                    fStayAirTime = FightManager.Instance.m_fCurrFrameTime + GameConfig.Instance.GetFloat("StayAirTime");
                                    Play("float", 0f, false);
                                }
                            }
                        }

                        // Landing at DefaultHeight ends both flight and push, clears IsJumping,
                        // plays down and records fLastFloorTime for floor recovery.
                        if (newpos.y <= GamePortal.Instance.DefaultHeight) {
                            newpos.y = GamePortal.Instance.DefaultHeight;
                            FlyStartTime = 0;
                            PushXStartTime = 0;
                            XSpeed = 0;
                            IsJumping = false;
                            Play(Game.Common.CAnimName.down, 0f, false);
                            fLastFloorTime = FightManager.Instance.m_fCurrFrameTime;
                            ModelAnimator.SetBool(Game.Common.CAnimName.floor, true);
                        }

                        // The horizontal position is clamped to the same bounds as GetLeftLimit
                        // and GetRightLimit.
                        float minX = Mathf.Max(FightManager.Instance.GetRoleRoundTimer(), InitPos.x - GameConfig.Instance.GetFloat("HitBackSelfLimit"));
                        float maxX = Mathf.Min(FightManager.Instance.GetEnemyRoundTimer(), InitPos.x + GameConfig.Instance.GetFloat("HitBackSelfLimit"));

                        if (newpos.x < minX) {
                            newpos.x = minX;
                        }
                        if (newpos.x > maxX) {
                            newpos.x = maxX;
                        }

                        Pos = newpos;

                        Vector3 v3 = Pos - InitPos;
                    } else if (PushXStartTime != 0 && FightManager.Instance.m_fCurrFrameTime - PushXStartTime > 0) {
                        // Ground knockback: friction slows the push until its speed crosses zero,
                        // which ends the push.
                        float fTime = 0.033f;
                        PushXStartTime = FightManager.Instance.m_fCurrFrameTime;

                        float fFriction = FightManager.Instance.Friction;
                        float xSpeed = 0;
                        if (XSpeed > 0) {
                            XSpeed += fTime * fFriction;
                            if (XSpeed <= 0) {
                                XSpeed = 0;
                                PushXStartTime = 0;
                                XSpeed = 0;
                            }
                            xSpeed = (XSpeed + 0.5f * fFriction * fTime) * fTime;
                        } else {
                            XSpeed -= fTime * fFriction;
                            if (XSpeed >= 0) {
                                XSpeed = 0;
                                PushXStartTime = 0;
                                XSpeed = 0;
                            }
                            xSpeed = -((Mathf.Abs(XSpeed) + 0.5f * fFriction * fTime) * fTime);
                        }

                        Vector3 newpos = Vector3.zero;
                        newpos = Pos;
                        if (FlyToLeft) {
                            newpos.x -= xSpeed;
                        } else {
                            newpos.x += xSpeed;
                        }

                        Vector3 pos = Pos - InitPos;

                        float minX = Mathf.Max(FightManager.Instance.GetRoleRoundTimer(), InitPos.x - GameConfig.Instance.GetFloat("HitBackSelfLimit"));
                        float maxX = Mathf.Min(FightManager.Instance.GetEnemyRoundTimer(), InitPos.x + GameConfig.Instance.GetFloat("HitBackSelfLimit"));

                        if (newpos.x < minX)
                            newpos.x = minX;
                        if (newpos.x > maxX)
                            newpos.x = maxX;

                        Pos = newpos;
                    } else {
                        // A dead fighter lying on the floor with no motion left freezes and gets a
                        // long, small shake of 1000 steps at 0.05.
                        if (IsDead() && IsPlay(Game.Common.CAnimName.floor)) {
                            SetAnimSpeed(0);
                            ShakePos(1000, 0.05f, 0.06f);
                        }
                    }
                } else {
                    if (FlyStartTime != 0) {
                        //2017-12-24 暂停动画的时候，暂停飞行状态计时
                        FlyStartTime = FightManager.Instance.m_fCurrFrameTime;
                    }
                    if (PushXStartTime != 0) {
                        //2017-12-24 暂停动画的时候，暂停飞行状态计时
                        PushXStartTime = FightManager.Instance.m_fCurrFrameTime;
                    }
                }
            }
            // 特殊动画 - 倒地状恢复到原始状态
            if (ModelAnimator != null && !IsDead()) {
                // Living fighters on the floor stand up after FloorTime, counted from the later of
                // the last hit and the last landing, or as soon as FightManager reports attacks
                // finished. Standing resets height to fInitHeight and stops any shake.
                if (IsPlay(Game.Common.CAnimName.floor)) {
                    float floorStart = Mathf.Max(LastHitTime, fLastFloorTime);
                    if (FightManager.Instance.m_fCurrFrameTime >= (floorStart + GameConfig.Instance.GetFloat("FloorTime")) ||
                       FightManager.Instance.IsAttackFinished()) {
                        Play(Game.Common.CAnimName.up, 0f, false);
                        Vector3 upPos = default(Vector3);
                        upPos = Pos;
                        upPos.y = fInitHeight;
                        Pos = upPos;
                        m_nShakePosNum = 0;
                    }
                    else if (FightManager.Instance.m_fCurrFrameTime >= (floorStart + GameConfig.Instance.GetFloat("FloorTime") - GameConfig.Instance.GetFloat("FloorSnakeTime"))) {
                        if (m_nShakePosNum <= 0 && !FightManager.Instance.m_bAutoFightResult) {//自动战斗降低倒地时长避免排队
                            // Shake before standing: the step count is FloorSnakeTime times
                            // FloorSnakeInterval, so 0.5 seconds at 20 per second gives 10 steps.
                            // Auto-resolved fights skip the shake.
                            float fRatio = 1 / GameConfig.Instance.GetFloat("FloorSnakeInterval");
                            float snakenum = GameConfig.Instance.GetFloat("FloorSnakeTime") / fRatio;
                            ShakePos((int)snakenum, GameConfig.Instance.GetFloat("FloorSnakeDis"), fRatio);
                        }
                    }
                }
            }
            // 击飞接口 - 精灵跳
            if (IsJumping) {
                UpdateLookAt();
                // Jump progress, running from 0 to 1 over BackJumpDuration.
                float jumpRate = (FightManager.Instance.m_fCurrFrameTime - JumpStartTime) / BackJumpDuration;
                if (jumpRate > 0) {
                    // The first step at or past 1 lands the jump. Later steps run the slide, which
                    // ends when the slid fraction reaches 1, or at once when there is no slide
                    // distance.
                    if (jumpRate >= 1) {
                        if (!HasLanded) {
                            LastJumpTime = FightManager.Instance.m_fCurrFrameTime;
                            HasLanded = true;
                            jumpRate = 1f;
                            ModelAnimator.SetTrigger("jumpdown");
                        } else {
                            if (BackSlipDistance > 0) {
                                float tt = FightManager.Instance.m_fCurrFrameTime - LastJumpTime;
                                // With BackSlipSpeed 8 and deceleration 32, after 0.125 seconds
                                // the slide has covered 8 * 0.125 - 32 * 0.015625 / 2 = 0.75.
                                float slipDist = BackSlipSpeed * tt - BackSlipDecel * Mathf.Pow(tt, 2) / 2f;
                                float delotime = slipDist / BackSlipDistance;
                                if (delotime >= 1) {
                                    delotime = 1;
                                    IsJumping = false;
                                    SetAnimSpeed(1f);
                                }
                                Vector3 slipPos = Vector3.zero;

                                slipPos.x = PushEndPos.x + (AttackTargetPos.x - PushEndPos.x) * delotime;
                                slipPos.y = GamePortal.Instance.DefaultHeight;
                                slipPos.z = PushEndPos.z + (AttackTargetPos.z - PushEndPos.z) * delotime;
                                Pos = slipPos;
                            } else {
                                IsJumping = false;
                                SetAnimSpeed(1f);
                            }
                        }
                    }
                    if (jumpRate <= 1) {
                        // Quadratic Bezier through the three push points, computed as two nested
                        // lerps. At progress 0.5 the result is a quarter of the start, half the
                        // midpoint and a quarter of the end.
                        float x1 = PushStartPos.x + (PushMidPos.x - PushStartPos.x) * jumpRate;
                        float y1 = PushStartPos.y + (PushMidPos.y - PushStartPos.y) * jumpRate;
                        float z1 = PushStartPos.z + (PushMidPos.z - PushStartPos.z) * jumpRate;

                        float x2 = PushMidPos.x + (PushEndPos.x - PushMidPos.x) * jumpRate;
                        float y2 = PushMidPos.y + (PushEndPos.y - PushMidPos.y) * jumpRate;
                        float z2 = PushMidPos.z + (PushEndPos.z - PushMidPos.z) * jumpRate;

                        Vector3 v3 = Pos;
                        v3.x = x1 + (x2 - x1) * jumpRate;
                        v3.y = y1 + (y2 - y1) * jumpRate;
                        v3.z = z1 + (z2 - z1) * jumpRate;

                        Pos = v3;
                    }


                }
            }
            // UI models stop here, so they never step the state machine.
            if (UIPlayer)
                return;

            // Keeps the ground plane at height 0 while the fighter is on stage, and recentres it
            // under a parked fighter.
            if (planeObject != null) {
                if (Pos.x != -1000.0f) {
                    planeObject.transform.position = new Vector3(planeObject.transform.position.x, 0.0f, planeObject.transform.position.z);
                } else {
                    if (planeObject.transform.localPosition.x != 0.0f) {
                        planeObject.transform.localPosition = new Vector3(0, 0, 0);
                    }
                }
            }

            // Flight animations report Fly, and floor animations report Down.
            EFighterFlyState state = EFighterFlyState.eState_Normal;
            if (IsPlay(Game.Common.CAnimName.fly) || IsPlay(Game.Common.CAnimName.floatname) || IsPlay(Game.Common.CAnimName.fall)) {
                state = EFighterFlyState.eState_Fly;
            } else if (IsPlay(Game.Common.CAnimName.down) || IsPlay(Game.Common.CAnimName.floor) || IsPlay(Game.Common.CAnimName.up)) {
                state = EFighterFlyState.eState_Down;
            }
            if (state != m_flystate && FightManager.Instance.EffectCasterId == Id) {
                Game.UI.DlgFight.singleton.OnSelectFighterStateChange(state);
            }
            m_flystate = state;
            // The state machine runs only for fighters that FightManager still knows by Id.
            if (FightManager.Instance.GetFighter(Id) != null) {
                StateMachine.Process();
            }
        }

        /// <summary>
        /// Applies a hit's knock-up and knockback. A nonzero fFlyBackDis replaces fBackDis;
        /// otherwise a fighter already in the air or on the floor gets no push back. Distances are
        /// scaled by DistanceScale and divided by m_fCharacterWeight. A positive height launches
        /// upward, a negative one slams down, and the push back sets a horizontal speed. A living
        /// fighter that is launched or pushed enters eFight_Hit.
        /// </summary>
        public void PushHit(float fFlyHeight, float fBackDis, float fFlyBackDis, bool bFlyToLeft) {
            if (FightManager.Instance.bEnableFileLog) {
                float elapsed = FightManager.Instance.m_fCurrFrameTime - FightManager.Instance.fRoundStartTryAttackTime;
                FightManager.Instance.LogToFile(elapsed + " " + Id + " PushHit: FlyHeight:" + fFlyHeight + " BackDis:" + fBackDis + " FlyBackDis" + fFlyBackDis + " YSpeed:" + YSpeed);
            }
            if (fFlyBackDis != 0) {
                fBackDis = fFlyBackDis;
            } else {
                if (IsPlay(Game.Common.CAnimName.fly)
                    || IsPlay(Game.Common.CAnimName.fall)
                    || IsPlay(Game.Common.CAnimName.floatname)
                    || IsPlay(Game.Common.CAnimName.floor)
                    || IsPlay(Game.Common.CAnimName.down)) {
                    fBackDis = 0f;
                }
            }
            fFlyHeight *= GamePortal.Instance.DistanceScale;
            fBackDis *= GamePortal.Instance.DistanceScale;
            fFlyBackDis *= GamePortal.Instance.DistanceScale;
            fFlyHeight /= m_fCharacterWeight;
            fBackDis /= m_fCharacterWeight;
            IsJumping = false;
            FlyToLeft = bFlyToLeft;
            if (fFlyHeight > 0) {
                fStayAirTime = 0f;
                float lastYSpeed = YSpeed;
                ModelAnimator.SetBool(Game.Common.CAnimName.down, false);
                float gravity = FightManager.Instance.Gravity * GamePortal.Instance.DistanceScale;
                if (FlyStartTime == 0) {
                    FlyStartHeight = Pos.y;
                    FlyStartTime = FightManager.Instance.m_fCurrFrameTime;
                    // Launch speed that reaches the height under gravity is sqrt(-2 * gravity *
                    // height), so gravity -20 and height 2.5 give 10. A fighter already airborne
                    // only has its speed raised, never lowered.
                    YSpeed = Mathf.Sqrt(-2f * gravity * fFlyHeight);
                } else {
                    float val = Mathf.Sqrt(-2f * gravity * fFlyHeight);
                    if (YSpeed < val) {
                        YSpeed = val;
                    }
                }
                // The fly animation starts only when the vertical speed turns from falling or
                // resting to rising.
                if (lastYSpeed <= 0 && YSpeed > 0) {
                    Play(Game.Common.CAnimName.fly, 0f, false);
                }
                if (FightManager.Instance.bEnableFileLog) {
                    float elapsed = FightManager.Instance.m_fCurrFrameTime - FightManager.Instance.fRoundStartTryAttackTime;
                    FightManager.Instance.LogToFile(elapsed + " " + Id + " fFlyHeight > 0:" + fFlyHeight + " YSpeed:" + YSpeed);
                }
            } else if (fFlyHeight < 0) {
                // A negative height is used directly as downward speed, with no hang. The fall
                // animation plays unless the fighter is already falling, down, on the floor or
                // getting up.
                fStayAirTime = 0f;
                float lastYSpeed = YSpeed;
                ModelAnimator.SetBool(Game.Common.CAnimName.down, true);
                float gravity = FightManager.Instance.Gravity * GamePortal.Instance.DistanceScale;
                if (FlyStartTime == 0) {
                    if (!IsPlay(Game.Common.CAnimName.fall)
                        && !IsPlay(Game.Common.CAnimName.down)
                        && !IsPlay(Game.Common.CAnimName.floor)
                        && !IsPlay(Game.Common.CAnimName.up)) {
                        Play(Game.Common.CAnimName.fall, 0f, false);
                    }
                    YSpeed = fFlyHeight;
                    FlyStartTime = FightManager.Instance.m_fCurrFrameTime;
                    fStayAirTime = FightManager.Instance.m_fCurrFrameTime;
                } else {
                    //修复服务器压制问题
                    YSpeed = fFlyHeight;
                    fStayAirTime = FightManager.Instance.m_fCurrFrameTime;
                }
                if (FightManager.Instance.bEnableFileLog) {
                    float elapsed = FightManager.Instance.m_fCurrFrameTime - FightManager.Instance.fRoundStartTryAttackTime;
                    FightManager.Instance.LogToFile(elapsed + " " + Id + " fFlyHeight < 0:" + fFlyHeight + " YSpeed:" + YSpeed);
                }
            }
            if (fBackDis != 0) {
                bool flag = true; //往前飞
                if (fBackDis < 0) {
                    flag = false;   //往后飞
                }
                fBackDis = Mathf.Abs(fBackDis);
                // Horizontal speed that friction brings to rest over the distance: sqrt(-2 *
                // friction * distance), so friction -8 and distance 1 give 4. An ongoing push
                // keeps the larger speed, and the sign follows the direction, negative for a
                // backward push.
                float fFriction = FightManager.Instance.Friction * GamePortal.Instance.DistanceScale;
                float flyHeight = Pos.y - FlyStartHeight;
                float fDurationTime = fBackDis / (2 * Mathf.Sqrt(-2 * flyHeight / fFriction)) * 1.0f;
                float startSpeed = Mathf.Sqrt(-2 * fFriction * fBackDis);
                if (PushXStartTime == 0) {
                    XSpeed = Mathf.Sqrt(-2 * fFriction * fBackDis);
                } else {
                    XSpeed = Mathf.Max(XSpeed, Mathf.Sqrt(-2 * fFriction * fBackDis));
                }
                PushXStartTime = FightManager.Instance.m_fCurrFrameTime;
                if (!flag) {
                    XSpeed = -XSpeed;
                }
            }
            // The check uses the absolute push distance, so backward pushes also enter eFight_Hit.
            if (!IsDead() && (fFlyHeight > 0 || fBackDis > 0)) {
                StateMachine.ChangeState((int)FightFlags.eFight_Hit);
            }
            if (FightManager.Instance.bEnableFileLog) {
                float elapsed = FightManager.Instance.m_fCurrFrameTime - FightManager.Instance.fRoundStartTryAttackTime;
                FightManager.Instance.LogToFile(elapsed + " " + Id + " PushHitEnd  XSpeed:" + XSpeed + " YSpeed:" + YSpeed + " x:" + Pos.x + " y:" + Pos.y);
            }
        }

        /// <summary>
        /// Sets up a jump to targetPos. When the distance is longer than BackSlipDistance, it is
        /// split into an arc and a slide of that length; 5 units with a slide of 1 give an arc to
        /// the 80% point and a 1-unit slide. The arc peaks halfway at DefaultHeight plus
        /// BackJumpHeight and lasts BackJumpCost. The animation speeds up for arcs longer than
        /// BackJumpDistance.
        /// </summary>
        public void PushJump(Vector3 targetPos) {
            PushStartPos = Pos;
            AttackTargetPos = targetPos;
            AttackTargetPos.y = GamePortal.Instance.DefaultHeight;
            float totalDis = Distance(PushStartPos.x, PushStartPos.z, AttackTargetPos.x, AttackTargetPos.z);
            float jumpDis = totalDis;
            BackSlipDistance = 0f;
            if (totalDis > GameConfig.Instance.GetFloat("BackSlipDistance")) {
                jumpDis = totalDis - GameConfig.Instance.GetFloat("BackSlipDistance");
                BackSlipDistance = GameConfig.Instance.GetFloat("BackSlipDistance");
            }
            float per = jumpDis / totalDis;
            PushEndPos.x = PushStartPos.x + (AttackTargetPos.x - PushStartPos.x) * per;
            PushEndPos.z = PushStartPos.z + (AttackTargetPos.z - PushStartPos.z) * per;
            PushEndPos.y = PushStartPos.y + (AttackTargetPos.y - PushStartPos.y) * per;

            PushMidPos.x = PushStartPos.x + (PushEndPos.x - PushStartPos.x) * 0.5f;
            PushMidPos.z = PushStartPos.z + (PushEndPos.z - PushStartPos.z) * 0.5f;
            PushMidPos.y = GamePortal.Instance.DefaultHeight + GameConfig.Instance.GetFloat("BackJumpHeight");
            BackJumpDuration = GameConfig.Instance.GetFloat("BackJumpCost");
            SetAnimSpeed(UnityEngine.Mathf.Max(1f, jumpDis / GameConfig.Instance.GetFloat("BackJumpDistance")));
            ModelAnimator.SetTrigger("jumpstart");
            IsJumping = true;
            HasLanded = false;
            JumpStartTime = FightManager.Instance.m_fCurrFrameTime;
            // The slide's start speed matches the arc's average speed. The deceleration is chosen
            // so the slide covers BackSlipDistance in BackSlipTime: a = 2 * (v * T - D) / T
            // squared, so v 8, T 0.25 and D 1 give 32.
            BackSlipSpeed = jumpDis / BackJumpDuration;
            BackSlipDecel = (BackSlipSpeed * GameConfig.Instance.GetFloat("BackSlipTime") - BackSlipDistance) * 2 / Mathf.Pow(GameConfig.Instance.GetFloat("BackSlipTime"), 2);
            if (AttackTargetPos.y < 1f) {
                XDebug.Log("PushJump:" + (object)AttackTargetPos.y);
            }
        }

        public void ShowLookAtWindow(int windowID) {
            UnityEngine.GUI.skin.label.fontSize = 12;
            GUI.Label(new Rect(5, 25, 100, 30), LookAt.ToString());
            UnityEngine.GUI.skin.label.fontSize = 24;
        }

        /// <summary>
        /// Starts a shake of shakeNum FixedUpdate steps, each pushing x by fShake in alternating
        /// directions.
        /// </summary>
        public void ShakePos(int shakeNum, float fShake, float fInterval) {
            m_nShakePosNum = shakeNum;
            m_fShakePosX = fShake;
            m_fShakeTime = FightManager.Instance.m_fCurrFrameTime;
        }

        /// <summary>
        /// Per-frame work outside UI scenes: the outline pulse, the animator's dead flag, the
        /// one-time born animation and one drop ball of each kind per frame.
        /// </summary>
        public override void Update() {
            base.Update();
            if (UIPlayer)
                return;


            // The outline width swings between 1 and 3.5 by 0.15 per frame, about 17 frames each
            // way, on every material that has _Outline.
            if (m_bBrightnessShader && Object != null) {
                SkinnedMeshRenderer[] skinnedmeshs = Object.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int i = 0; i < skinnedmeshs.Length; i++) {
                    SkinnedMeshRenderer skinnedmesh = skinnedmeshs[i];
                    if (skinnedmesh.material.HasProperty("_Outline")) {
                        float outline = skinnedmesh.material.GetFloat("_Outline");
                        if (m_bBrightness) {
                            outline -= 0.15f;
                            if (outline <= 1.0f) {
                                outline = 1.0f;
                                m_bBrightness = false;
                            }
                        } else {
                            outline += 0.15f;
                            if (outline >= 3.5f) {
                                outline = 3.5f;
                                m_bBrightness = true;
                            }

                        }
                        skinnedmesh.material.SetFloat("_Outline", outline);
                    }
                }
            }


            if (ModelAnimator != null) {
                if (IsDead()) {
                    ModelAnimator.SetBool("dead", true);
                } else {
                    ModelAnimator.SetBool("dead", false);
                }
            }
            // 播放出生动画
            if (NeedBornAnim && Object != null) {
                // The born animation plays once, through the Animator or else the animation
                // manager, and then the flag clears.
                if (ModelAnimator != null) {
                    Play("born", 0f, false);
                } else if (AnimationMgr != null) {
                    AnimationMgr.PlayAnimation(AnimationManager.StateType.Born, AnimationManager.Priority.Highest, WrapMode.Once, false, 1f);
                }
                NeedBornAnim = false;
            }

            if (nDropAPEffectNum > 0 && FightManager.Instance.m_bPowerBallDrop) {
                nDropAPEffectNum--;
                int effectId = EffectManager.Instance.PlayEffectDelayable(GameConfig.Instance.GetInt("GetAPEffect"), Pos, Pos, OnPowerDropEffectPlayed, true);
                FightManager.Instance.AddAPDrop(Pos, effectId);
            }
            if (nDropHPEffectNum > 0 && FightManager.Instance.m_bRecoverBallDrop) {
                nDropHPEffectNum--;
                int effectId = EffectManager.Instance.PlayEffectDelayable(GameConfig.Instance.GetInt("GetHPEffect"), Pos, Pos, OnRecoverDropEffectPlayed, true);
                FightManager.Instance.AddHPDrop(Pos, effectId, 0f);
            }
        }

        /// <summary>
        /// Plain 2D distance on the two given axes; (0,0) to (3,4) is 5.
        /// </summary>
        public float Distance(float x1, float y1, float x2, float y2) {
            return (float)System.Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
        }

        public bool IsInAttack() {
            return StateMachine.GetState() == (int)(FightFlags.eFight_Attack);
        }

        /// <summary>
        /// Begins an attack. It validates, picks the skill with the awakening swap, works out the
        /// attack point and starts a move to the cast position. It then logs, counts hits, enters
        /// eFight_Go, gives teammates TeamAddPower and shifts the team's air and floor damage
        /// balance. It returns false without attacking when it cannot attack, when target or skill
        /// is null, or when the skill has no collider data.
        /// </summary>
        public bool TryAttack(DataSkill skillData, Fighter targetFighter, int skillIndex) {
            if (!CanAttack()) {
                return false;
            }
            if (targetFighter == null) {
                return false;
            }
            if (skillData == null) {
                return false;
            }
            Target = targetFighter;
            CurrentSkill = skillData;
            // An awakening with TriggerEffect 13 swaps CurrentSkill for the skill in TriggerParam1
            // during this setup; the last line puts skillData back.
            var awakeskillcfg = DataSkillAwakeManager.GetInstance().GetDataBySkillID(CurrentSkill.SkillID, (sbyte)GetSkillAwakeLevel((uint)CurrentSkill.SkillID));
            if (awakeskillcfg != null) {
                if (awakeskillcfg.TriggerEffect == 13) {
                    CurrentSkill = DataSkillManager.GetInstance().GetDataBySkillID((int)awakeskillcfg.TriggerParam1);
                }
            }
            AttackTargetPos = Target.Pos;
            if (Target.IsDead()) {
                AttackTargetPos = Target.InitPos;
            }
            // By this return, Target and CurrentSkill have already been replaced.
            CurrentCollider = SkillColliderManager.Instance.GetSkillColliderData(CurrentSkill.ColliderID);
            if (CurrentCollider == null) {
                return false;
            }
            // FightManager's attack position replaces the rough target point chosen above.
            AttackTargetPos = FightManager.Instance.GetAttackPos(skillData, this, targetFighter, false);

            int num = 0;
            SkillCastIndex = skillIndex;
            Vector3 v3 = default(Vector3);
            
            AttackAction isngleAttackActionData = (AttackAction)Actions[ActionState.Attack];
            MoveAction moveActionData = (MoveAction)Actions[ActionState.Move];
            //强制移动到攻击位置
            if (moveActionData != null) {
                // An attack action that is still running is ended before the new approach starts.
                if (!isngleAttackActionData.Finished) {
                    isngleAttackActionData.End();
                }
                //攻击距离
                float castPosition = CurrentCollider.fCastPosition;
                // The cast distance is how far short of the target the fighter stops.
                float dis = System.Math.Abs(Pos.x - AttackTargetPos.x);
                //for格挡类移动到敌方单元格边缘        
                if (!CurrentCollider.bKeepPosition && LastTarget == Target) {
                    // Repeat attacks on the same target never move the fighter farther from it
                    // than it already is.
                    castPosition = System.Math.Min(castPosition, dis);
                }
                // A zero cast distance means attacking from where the fighter stands.
                if (CurrentCollider.fCastPosition == 0) {
                    castPosition = System.Math.Abs(Pos.x - AttackTargetPos.x);
                }
                // The fighter moves only for skills with CastTarget 0, only when more than 0.1
                // from the attack point, and only when the collider data asks for a cast position,
                // keeping position or alignment. It stops castPosition short on its own side, at
                // the target's z plus TargetZOffset; attacking from x 0 toward x 10 with
                // castPosition 2 stops at x 8.
                if (CurrentSkill.CastTarget == 0
                    && Distance(Pos.x, Pos.z, AttackTargetPos.x, AttackTargetPos.z) > 0.1f
                     && (CurrentCollider.fCastPosition > 0 || CurrentCollider.bKeepPosition || CurrentCollider.bCastAline)) {
                    Vector3 target = default(Vector3);
                    if (AttackTargetPos.x > Pos.x) {
                        target.Set(AttackTargetPos.x - castPosition, Pos.y, AttackTargetPos.z + Target.TargetZOffset);
                    } else {
                        target.Set(AttackTargetPos.x + castPosition, Pos.y, AttackTargetPos.z + Target.TargetZOffset);
                    }
                    if (CurrentCollider.fCastPosition != 0 || CurrentCollider.bCastAline) {
                        float dis2 = Distance(Pos.x, Pos.z, target.x, target.z);
                        // With a cast position, the move tracks the target fighter from its
                        // current position; alignment-only moves go to a fixed point.
                        if (CurrentCollider.fCastPosition != 0) {
                            moveActionData.fInitDistance = dis2;
                            moveActionData.TargetFighter = Target;
                            moveActionData.TargetInitPos = moveActionData.TargetFighter.Pos;
                        } else {
                            moveActionData.TargetInitPos = Vector3.zero;
                            moveActionData.fInitDistance = 0f;
                            moveActionData.TargetFighter = null;
                        }
                        moveActionData.Target = target;
                        moveActionData.Type = MoveType.Go;
                        moveActionData.MoveAnim = CurrentSkill.GetMoveAction();
                        moveActionData.Start();
                        float moveTime = dis2 / FightManager.Instance.AttackMoveSpeed;
                        // Estimated move time in milliseconds, in whole 33 ms frames plus one. For
                        // example, 3.5 units at speed 10 take 0.35 s, giving (int)(10.6 + 1) * 33
                        // = 363.
                        num = (int)((moveTime / 0.033f + 1f)) * 33;
                        v3 = target;
                    }
                }
                UpdateLookAt();

                Vector3 end = Target.Pos - Target.InitPos;
                Vector3 self = Pos - InitPos;
                if (FightManager.Instance.bEnableFileLog) {
                    float elapsed = FightManager.Instance.m_fCurrFrameTime - FightManager.Instance.fRoundStartTryAttackTime;
                    FightManager.Instance.LogToFile(elapsed + " " + Id + ">" + Target.Id + " " + CurrentSkill.SkillID + " TryAttack Src:" + Pos.x.ToString("F4") + " Dst:" + moveActionData.Target.x.ToString("F4") + " Target:" + Target.Pos.x);
                }
            }
            if (FightManager.Instance.IsEnableFightLog()) {
                SDamageCalc damageCalc = default(SDamageCalc);
                // The fight log reuses SDamageCalc fields to carry positions: own x, the move
                // destination's x and z, and the target's x and z.
                damageCalc.BaseDamage = Pos.x;
                damageCalc.AirDamageRate = v3.x;
                damageCalc.ComboDamageRate = v3.z;
                damageCalc.CritDamageRate = targetFighter.Pos.x;
                damageCalc.DamageAdd = targetFighter.Pos.z;
                FightManager.Instance.AddFightLog(this, targetFighter, FightManager.Instance.IsManualSkillState(),skillData.SkillID,-1, damageCalc);
                float endtime = (float)(num + FightManager.Instance.m_nCurrFrameTime) / 1000f;
            }
            // Skills with AttackType 0 add the collider's entry count to the team's attack hit
            // total once, provided any entry has colliders.
            if (CurrentSkill.AttackType == 0) {
                for (int i = 0; i < CurrentCollider.data.Count; i++) {
                    if (CurrentCollider.data[i].lCollider.Count > 0) {
                        FightManager.Instance.CurrTeam.AddAttackHitNum(CurrentCollider.data.Count,false);
                        break;
                    }
                }
            }
            LastTarget = Target;
            StateMachine.ChangeState((int)FightFlags.eFight_Go);
            // Every other member of the team gets TeamAddPower.
            if (CurrentSkill.TeamAddPower != 0) {
                foreach (var fighter in m_Team.m_FighterList) {
                    if (fighter.Id != Id) {
                        FightManager.Instance.ChangePower(fighter.Id, CurrentSkill.TeamAddPower);
                    }
                }
            }
            //如果不是必杀技，一个回合只有一个技能带空飞比非空飞
            if (!FightManager.Instance.IsManualSkillState()) {
                // Outside manual-skill state, a launching skill raises the team's air damage rate
                // and lowers its floor rate, and a knockdown skill does the reverse. Each rate is
                // kept between 0 and its configured maximum; for example, with steps of 0.1 and an
                // air maximum of 0.3, four launches in a row leave the air rate at 0.3.
                if (CurrentCollider.fHitFlyTime > 0) {
                    FightManager.Instance.CurrTeam.m_fAirDamageRate += GameConfig.Instance.GetFloat("AirSkillDamageRate");
                    if (FightManager.Instance.CurrTeam.m_fAirDamageRate > GameConfig.Instance.GetFloat("AirSkillDamageRateMax")) {
                        FightManager.Instance.CurrTeam.m_fAirDamageRate = GameConfig.Instance.GetFloat("AirSkillDamageRateMax");
                    }
                    FightManager.Instance.CurrTeam.m_fFloorDamageRate -= GameConfig.Instance.GetFloat("FloorSkillRecoverRate");
                    if (FightManager.Instance.CurrTeam.m_fFloorDamageRate < 0) {
                        FightManager.Instance.CurrTeam.m_fFloorDamageRate = 0;
                    }
                    if (FightManager.Instance.bEnableFileLog) {
                        float elapsed = FightManager.Instance.m_fCurrFrameTime - FightManager.Instance.fRoundStartTryAttackTime;
                        FightManager.Instance.LogToFile(elapsed + " Skill:" + skillData.SkillID + " FloorDamageRate- " + FightManager.Instance.CurrTeam.m_fFloorDamageRate);
                    }
                } else if (CurrentCollider.fHitDownTime > 0) {
                    FightManager.Instance.CurrTeam.m_fFloorDamageRate += GameConfig.Instance.GetFloat("FloorSkillRecoverRate");
                    if (FightManager.Instance.CurrTeam.m_fFloorDamageRate > GameConfig.Instance.GetFloat("FloorSkillRecoverRateMax")) {
                        FightManager.Instance.CurrTeam.m_fFloorDamageRate = GameConfig.Instance.GetFloat("FloorSkillRecoverRateMax");
                    }
                    FightManager.Instance.CurrTeam.m_fAirDamageRate -= GameConfig.Instance.GetFloat("AirSkillDamageRate");
                    if (FightManager.Instance.CurrTeam.m_fAirDamageRate < 0) {
                        FightManager.Instance.CurrTeam.m_fAirDamageRate = 0;
                    }
                    if (FightManager.Instance.bEnableFileLog) {
                        float elapsed = FightManager.Instance.m_fCurrFrameTime - FightManager.Instance.fRoundStartTryAttackTime;
                        FightManager.Instance.LogToFile(elapsed + " Skill:" + skillData.SkillID + " FloorDamageRate+ " + FightManager.Instance.CurrTeam.m_fFloorDamageRate);
                    }
                }
            }
            // Restores the requested skill, undoing the awakening swap used during setup;
            // OnProcessFightGo applies the swap again for targeting.
            CurrentSkill = skillData;
            return true;
        }

        /// <summary>
        /// Prepares a fighter for a fight without calling the base version. Monsters get their
        /// skill ids from a script call, start at fInitHeight, get cooldowns from each skill's
        /// InitCooldown and take row Index / 3. Heroes take row (Index + 1) / 2 and refresh their
        /// card through a script call chosen by IsPvpEnemy.
        /// </summary>
        public override void OnSetup() {
            FlyStartTime = 0;
            PushXStartTime = 0;
            IsSetUp = false;
            if (IsMonster()) {
                m_SkillID.Clear();
                m_CooldownSkillList.Clear();
                ScriptInstanceState.Instance.CallFunction2("ScriptMain", "a6376", typeof(uint), (uint)Id, typeof(bool), IsUIScene);
                Vector3 pos = default(Vector3);
                pos = Pos;
                pos.y = fInitHeight;
                Pos = pos;
                // Skill ids with no config are skipped and get no cooldown entry.
                foreach (var skillid in m_SkillID) {
                    var skillcfg = DataSkillManager.GetInstance().GetDataBySkillID(skillid);
                    if (skillcfg != null) {
                        SSkillCooldown temp = new SSkillCooldown();
                        temp.nSkillID = skillid;
                        temp.nCooldown = skillcfg.InitCooldown;
                        m_CooldownSkillList.Add(temp);
                    }
                }
                nRow = (int)(Index) / 3;//0~5
            } else {
                nRow = (int)(Index + 1) / 2;//0~5
                if (IsPvpEnemy) {
                    ScriptInstanceState.Instance.CallFunction2("ScriptMain", "Hero_RefreshPVPEnemyCard", typeof(uint), (uint)Id, typeof(bool), IsUIScene);
                }else
                ScriptInstanceState.Instance.CallFunction2("ScriptMain", "Hero_RefreshLogicCard1", typeof(uint), (uint)Id, typeof(bool), IsUIScene);
            }
        }

        /// <summary>
        /// Starts the move action toward targetpos with the given move type, without changing
        /// state.
        /// </summary>
        public void Move(Vector3 targetpos, MoveType Type) {
            MoveAction action = Actions[ActionState.Move] as MoveAction;
            if(action != null) {
                action.Target = targetpos;
                action.Type = Type;
                action.Start();
            }
        }

        /// <summary>
        /// When the camera is locked, refreshes facing and plays victory during auto-move; the flag
        /// is set and cleared within this call.
        /// </summary>
        public override void OnEnter() {
            base.OnEnter();
            RefreahMoveEd = true;
            if (isCameraLocked) {
                if (RefreahMoveEd) {
                    UpdateLookAt();
                    if (isAutoMove) {
                        Play("victory", 0f, false);
                    }
                    RefreahMoveEd = false;
                }
            }
        }

        /// <summary>
        /// Monsters always use level 1; heroes use their stored level, or 0 for an unknown skill.
        /// </summary>
        public int GetSkillLevel(int nSkillID) {
            if (IsMonster())
                return 1;

            if (m_mapSkillLevel.ContainsKey(nSkillID)) {
                return m_mapSkillLevel[nSkillID];
            }
            return 0;
        }

        /// <summary>
        /// Awakening level, which is always 0 for monsters and for unknown hero skills.
        /// </summary>
        public int GetSkillAwakeLevel(uint nSkillID) {
            if (IsMonster())
                return 0;

            if (m_mapSkillAwakeLevel.ContainsKey(nSkillID)) {
                return m_mapSkillAwakeLevel[nSkillID];
            }
            return 0;
        }

        /// <summary>
        /// Chooses the next skill. Monsters take the first skill whose cooldown is 0 or less and
        /// reset it to its Cooldown, while every other skill still cooling down loses one; so [A at
        /// 0, B at 2] returns A and leaves B at 1, and -1 means none was ready. Heroes walk
        /// ManualSkillList by attacks left, so SkillCount 3 with 3 left gives index 0, and they
        /// return 0 when none remain.
        /// </summary>
        public int GetNextSkillId() {
            if (IsMonster()) {
                int skillid = -1;
                for (int i = 0; i < m_CooldownSkillList.Count; i++) {
                    SSkillCooldown temp = m_CooldownSkillList[i];
                    XDebug.Log("skill:" + temp.nSkillID + " cd:" + temp.nCooldown);
                    if (skillid==-1 && temp.nCooldown <= 0) {
                        skillid = temp.nSkillID;
                        var skillcfg = DataSkillManager.GetInstance().GetDataBySkillID(skillid);
                        if (skillcfg != null) {
                            temp.nCooldown = skillcfg.Cooldown;
                        }
                    } else {
                        if (temp.nCooldown > 0) {
                           temp.nCooldown--;
                        }
                    }
                    // Writes the edited struct copy back into the list.
                    m_CooldownSkillList[i] = temp;
                }
                return skillid;
            } else {
                // Break fights ignore the attacks left and use BreakSkillIndex.
                if (FightManager.Instance.GetState() == FightState.Fight_Break)
                    return ManualSkillList[BreakSkillIndex % SkillCount]; //闯关的情况下，直接使用默认技能
                if (m_nAttackNum <= 0)
                    return 0; //无默认技能(require事先调用)
                return ManualSkillList[SkillCount-m_nAttackNum];
            }
        }

        /// <summary>
        /// Monsters show their script skill name, and others their normal skill name.
        /// </summary>
        public override string SubTitle {
            get {
                if (IsMonster())
                    return ScriptSkillName;
                return NormalSkillName;
                }
            }




        /// <summary>
        /// The manual-skill helpers all look up ManualSkillId and fall back to false, "0", 0 or an
        /// empty icon when it has no config.
        /// </summary>
        public bool IsHaveManualSkill() {
            var skillcfg = DataSkillManager.GetInstance().GetDataBySkillID(ManualSkillId);
            if (skillcfg != null) {
                return true;
            }
            return false;
        }

        public string GetManualSkillCostString() {
            var skillcfg = DataSkillManager.GetInstance().GetDataBySkillID(ManualSkillId);
            if (skillcfg != null) {
                // Cost shown without decimals, rounded, so 12.6 shows as 13.
                return skillcfg.CostSP.ToString("F0");
            }
            return "0";
        }

        public float GetManualSkillCost() {
            var skillcfg = DataSkillManager.GetInstance().GetDataBySkillID(ManualSkillId);
            if (skillcfg != null) {
                return skillcfg.CostSP;
            }
            return 0;
        }

        public string GetManualSkillIcon() {
            var skillcfg = DataSkillManager.GetInstance().GetDataBySkillID(ManualSkillId);
            if (skillcfg != null) {
                return skillcfg.GetIconFile();
            }
            return "";
        }

        public bool IsManualSkillCD() {
            return ManualSkillCooldown > 0;
        }

        /// <summary>
        /// Highlights or restores the outline, only on materials using the TSM2/BaseOutline1 or
        /// TSM2/Base1 shader. Highlighting switches to the outline shader, saves the outline colour
        /// and sets the new colour at width 1. Restoring brings back the saved colour at width 0.8,
        /// or the plain shader, depending on the outline setting. With several renderers, the saved
        /// colour is the last one read.
        /// </summary>
        public void BrightnessModel(bool bBrightness, Color color) {
            if (Object != null) {
                SkinnedMeshRenderer[] skinnedmeshs = Object.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int i = 0; i < skinnedmeshs.Length; i++) {
                    SkinnedMeshRenderer skinnedmesh = skinnedmeshs[i];
                    if (skinnedmesh.material.shader.name != "TSM2/BaseOutline1"
                        && skinnedmesh.material.shader.name != "TSM2/Base1") {
                        continue;
                    }
                    if (bBrightness) {
                        skinnedmesh.material.shader = Shader.Find("TSM2/BaseOutline1");
                        m_OldOutlineColor = skinnedmesh.material.GetColor("_OutlineColor");
                        skinnedmesh.material.SetColor("_OutlineColor", color);
                        skinnedmesh.material.SetFloat("_Outline", 1f);
                    } else {
                        if (UserSettings.Instance.CharacterOutline) {
                            skinnedmesh.material.shader = Shader.Find("TSM2/BaseOutline1");
                            skinnedmesh.material.SetColor("_OutlineColor", m_OldOutlineColor);
                            skinnedmesh.material.SetFloat("_Outline", 0.8f);
                        } else {
                            skinnedmesh.material.shader = Shader.Find("TSM2/Base1");
                        }
                    }
                }
                // The pulse in Update follows the highlight flag and starts by shrinking the
                // width.
                m_bBrightnessShader = bBrightness;
                m_bBrightness = true;
            }
        }
    }
}

/*
 * Drives a character's legacy Animation component and the particle effects tied to its clips.
 * AnimationManager is bound to a character by Attach. Each PlayAnimation call then sets layer,
 * wrap mode, speed and start time on the named clip, mirrors the call onto an optional linked
 * Animation set by SwapAnimation, and asks the character's EffectController to spawn that clip's
 * effect. Upper-body plays go through a spine-masked copy of the clip under UpperActionName.
 * PlayAnimation and StopAnimation share comboAction and comboMixing to switch between that copy
 * and the full-body clip as running starts and stops. EffectController keeps one live effect per
 * name and, with AutoSpawnEffects set, matches effects to the playing clips every frame.
 */
using UnityEngine;
using log4net;
using System;


public class EffectController : MonoBehaviour
{
    const int NotFound = -1;
    public bool AutoSpawnEffects = false;
    /// <summary>
    /// Created on the first SpawnEffect with effectNames.Length slots and never resized; slot i
    /// holds the live instance for effectNames[i], or null when none is alive. Until then
    /// StopEffect and StopAllEffects do nothing.
    /// </summary>
    GameObject[] spawnedEffects = null;

    //-- 获得指定动作的索引
    int FindEffectIndex(string name)
    {
        // Linear search on exact string equality; with duplicate names the first position wins, so
        // later duplicates are never used.
        for (int i = 0; i < effectNames.Length; i++)
        {
            if (name == effectNames[i])
                return i;
        }
        return NotFound;
    }

    /// <summary>
    /// effectAnchors, effectNames and effectPrefabs are parallel: entry i of each describes one
    /// effect, e.g. the name at position 2 spawns effectPrefabs[2] under effectAnchors[2]. Their
    /// lengths may differ, so each access is bounds-checked.
    /// </summary>
    public Transform[] effectAnchors = new Transform[0];
    public string[] effectNames = new string[0];
    public GameObject[] effectPrefabs = new GameObject[0];

    public void SpawnEffect(string name)
    {
        if (spawnedEffects == null)
        {
            spawnedEffects = new GameObject[effectNames.Length];
        }

        // Each guard below returns without spawning: unknown name, anchor missing, prefab missing,
        // or index past the spawned array.
        int i = FindEffectIndex(name);
        if (i < 0 || i >= effectAnchors.Length)
        {
            return;
        }

        Transform trans = effectAnchors[i];
        if (trans == null)
        {
            return;
        }

        if (i < 0 || i >= effectPrefabs.Length)
        {
            return;
        }

        if (effectPrefabs[i] == null)
        {
            return;
        }

        if (i < 0 || i >= spawnedEffects.Length)
        {
            return;
        }

        // A live instance blocks a second spawn, so repeated calls keep one copy. The instance is
        // placed at the anchor with identity rotation, then parented so it follows the anchor;
        // setting Transform.parent keeps the world position just set.
        if (spawnedEffects[i] == null)
        {
            spawnedEffects[i] = Instantiate(effectPrefabs[i], trans.position, Quaternion.identity) as GameObject;
            spawnedEffects[i].transform.parent = trans;

            // Every ParticleSystem in the instance, its root included, is started explicitly.
            Component[] compts = spawnedEffects[i].GetComponentsInChildren(typeof(ParticleSystem));
            foreach (Component c in compts)
            {
                ParticleSystem ps = c as ParticleSystem;
                if (ps != null)
                {
                    ps.Play();
                }
            }
        }
    }

    /// <summary>
    /// Runs StopEffect for every configured name; returns early before anything has been spawned.
    /// </summary>
    public void StopAllEffects()
    {
        if (spawnedEffects == null)
        {
            return;
        }

        string[] actions = effectNames;
        foreach (string action in actions)
        {
            StopEffect(action);
        }
    }

    /// <summary>
    /// Destroys the instance for a name and clears its slot so the next SpawnEffect creates a fresh
    /// one; uses the same lookup guards as SpawnEffect before touching the slot.
    /// </summary>
    void StopEffect(string name)
    {
        if (spawnedEffects == null)
        {
            return;
        }

        int i = FindEffectIndex(name);
        if (i < 0 || i >= effectAnchors.Length)
        {
            return;
        }

        Transform trans = effectAnchors[i];
        if (trans == null)
        {
            return;
        }

        if (i < 0 || i >= effectPrefabs.Length)
        {
            return;
        }

        GameObject go = effectPrefabs[i];
        if (go == null)
        {
            return;
        }

        if (i < 0 || i >= spawnedEffects.Length)
        {
            return;
        }

        if (spawnedEffects[i] != null)
        {
            Destroy(spawnedEffects[i]);
            spawnedEffects[i] = null;
        }
    }

    /// <summary>
    /// With AutoSpawnEffects set, keeps effects in step with the Animation component every frame:
    /// names whose clip is not playing are stopped, and names whose clip is playing get an instance
    /// if their slot is empty. Needs an Animation component on the same object when enabled.
    /// </summary>
    public void Update()
    {
        if (AutoSpawnEffects)
        {
            Animation animation = GetComponent<Animation>();
            string[] actions = effectNames;
            foreach (string action in actions)
            {
                if (!animation.IsPlaying(action))
                {
                    StopEffect(action);
                }
                else
                {
                    //-- 动画循环播放时需要，动画不循环则不需要
                    if (spawnedEffects != null)
                    {
                        int i = FindEffectIndex(action);
                        // Only an empty slot is refilled; a live instance is left alone.
                        if (i >= 0 && i < spawnedEffects.Length && spawnedEffects[i] == null)
                        {
                            SpawnEffect(action);
                        }
                    }
                    else
                    {
                        // Before the first spawn the array does not exist yet; SpawnEffect creates
                        // it.
                        SpawnEffect(action);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 关闭普通攻击以外的动作特效(连续技能处理)
    /// </summary>
    public void StopFinishedEffects(string upperAction)
    {
        // Does nothing without an Animation component. Stops effects whose clip is no longer
        // playing but always spares upperAction, so that clip's effect survives even while its own
        // name is not playing.
        Animation animation = GetComponent<Animation>();
        if (animation == null)
        {
            return;
        }

        string[] actions = effectNames;
        foreach (string action in actions)
        {
            if (!animation.IsPlaying(action) && action != upperAction)
            {
                StopEffect(action);
            }
        }
    }
}
namespace Game
{
    /// <summary>
    /// 动画管理类
    /// </summary>
    public class AnimationManager
    {
        /// <summary>
        /// Each value is written straight into AnimationState.layer, so a higher priority plays on
        /// a higher layer and takes precedence over lower ones in Unity's legacy blending.
        /// </summary>
        public enum Priority : int
        {
            Lowest = 0,
            Low = 1,
            Normal = 2,
            High = 3,
            Higher = 4,
            Highest = 5
        };

        // 角色动作
        public enum StateType : int
        {
            /// <summary>
            /// GetStateName turns each value into the clip name looked up on the Animation
            /// component.
            /// </summary>
            Idle = 0,       // 待机
            SpecialIdle,    // 特殊待机(非战斗状态下的待机)
            Run,            // 移动
            Dead,            // 死亡
            Born,           // 出生
            CreateIdle,     // 创建角色待机
            CreateShow,     // 创建角色展示特殊待机（武将说话）
        };

        static ILog Log = LogManager.GetLogger(typeof(AnimationManager));
        /// <summary>
        /// Bone path below the model root that upper-body plays are restricted to; mixing is
        /// recursive, so the spine and every bone under it follow the copied clip.
        /// </summary>
        const string SpineBonePath = "Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1";
        /// <summary>
        /// Name of the clip copy added for upper-body plays; it exists only while comboAction is
        /// set.
        /// </summary>
        const string UpperActionName = "UpperAction";
        /// <summary>
        /// Cross-fade duration in seconds for every fade here, except the untimed fade at the start
        /// of a combo switch.
        /// </summary>
        const float CrossFadeTime = 0.2f;
        bool trailFinished = false;
        bool trailStarted = false;
        bool trailFading = false;
        /// <summary>
        /// Set by Attach and cleared by Reset and Release; the public methods check it and do
        /// nothing, or return false or 0, while it is null.
        /// </summary>
        Animation mainAnimation = null;
        CharacterBase character = null;
        /// <summary>
        /// skillStartTime and currentSkill mark the clip with ClipSettings played last; an empty
        /// currentSkill means none is active.
        /// </summary>
        float skillStartTime = 0f;
        string currentSkill = "";
        /// <summary>
        /// Optional second Animation set by SwapAnimation that mirrors the main one, using the
        /// collapsed names from GetLinkedName.
        /// </summary>
        Animation linkedAnimation = null;
        /// <summary>
        /// Name of the clip last played with upperBody set, or empty when none.
        /// </summary>
        string comboAction = "";   // 连续技
        /// <summary>
        /// True while the UpperActionName copy plays the combo over a run, false while the
        /// full-body comboAction clip plays it.
        /// </summary>
        bool comboMixing = false;
        /// <summary>
        /// TimedEffect children captured when a skill starts and stopped by ResetSkill.
        /// </summary>
        TimedEffect[] trails = null;

        public string AnimationName { get; set; }
        public uint SequenceId { get; set; }
        public Vector3 TargetPosition { get; set; }

        private string GetStateName(StateType type)
        {
            // Any value outside the listed ones falls back to "idle".
            switch (type)
            {
                case StateType.Idle:
                    {
                        return "idle";
                    }
                case StateType.SpecialIdle:
                    {
                        return "specialidle";
                    }
                case StateType.Run:
                    {
                        return "run";
                    }
                case StateType.Dead:
                    {
                        return "dead";
                    }
                case StateType.Born:
                    {
                        return "born";
                    }
                case StateType.CreateIdle:
                    {
                        return "creat_idle";
                    }
                case StateType.CreateShow:
                    {
                        return "creat_show";
                    }
                default:
                    {
                        return "idle";
                    }
            }
        }

        /// <summary>
        /// Clip names SwapAnimation looks for when handing playback over to a new linked Animation.
        /// </summary>
        private static string[] LinkedNames = new string[] { "idle", "idleshow", "dead", "run", "attack" };

        /// <summary>
        /// Returns the first ClipSettings on the character object whose Name equals name, or null
        /// when there is none or no character is attached.
        /// </summary>
        private ClipSettings FindClipSettings(string name)
        {
            if (character != null && character.Object != null)
            {
                ClipSettings[] infos = character.Object.GetComponents<ClipSettings>();
                foreach (ClipSettings info in infos)
                {
                    if (info != null)
                    {
                        if (info.Name == name)
                        {
                            return info;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获得技能时间
        /// </summary>
        public float GetClipDuration(string name)
        {
            // The duration comes from the authored durationFrames, not from the clip itself, and
            // is 0 when no ClipSettings matches; e.g. 60 frames gives 60 × 0.01667 ≈ 1.0 seconds.
            ClipSettings info = FindClipSettings(name);
            if (info != null)
            {
                return info.Duration;
            }

            return 0f;
        }

        string GetLinkedName(string name)
        {
            // Only idle, run and dead keep their name on the linked Animation; every other name,
            // "specialidle" or a skill name included, is played there as "attack".
            if (name == "idle" || name == "run" || name == "dead")
            {
                return name;
            }
            return "attack";
        }
        /// <summary>
        /// 动作是否正在播放
        /// </summary>
        /// <returns></returns>
        public bool IsPlaying(string name)
        {
            // Returns false before Attach instead of throwing.
            if (mainAnimation == null)
            {
                return false;
            }
            return mainAnimation.IsPlaying(name);
        }

        public bool IsPlaying(StateType type)
        {
            if (mainAnimation == null)
            {
                return false;
            }
            return mainAnimation.IsPlaying(GetStateName(type));
        }

        /// <summary>
        /// Used by PlayAnimation to decide whether an upper-body clip mixes over a run.
        /// </summary>
        public bool IsRunning()
        {
            if (mainAnimation == null)
            {
                return false;
            }
            return mainAnimation.IsPlaying(GetStateName(StateType.Run));
        }

        /// <summary>
        /// 播放动画
        /// </summary>
        public void PlayAnimation(StateType type, Priority priority, WrapMode wrapMode, bool upperBody, float speed)
        {
            // Starts at normalized time 0.
            PlayAnimation(GetStateName(type), priority, wrapMode, upperBody, speed, 0f);
        }

        /// <summary>
        /// Every other overload ends here. Nothing happens before Attach or when the clip name is
        /// unknown, and then neither the linked Animation nor the effects are touched.
        /// </summary>
        public void PlayAnimation(string name, Priority priority, WrapMode wrapMode, bool upperBody, float speed, float startNormalizedTime)
        {
            if (mainAnimation == null || character == null || character.Object == null)
            {
                return;
            }

            AnimationState state = mainAnimation[name];
            if (state == null)
            {

                return;
            }

            //-- 人物动作融合
            if (linkedAnimation != null)
            {
                // The linked model gets the same layer, wrap mode, speed and start time under its
                // collapsed name, so a skill name becomes "attack" there.
                string linkedName = GetLinkedName(name);
                AnimationState state2 = linkedAnimation[linkedName];
                if (state2 != null)
                {
                    // Only a non-looping clip that is already playing is rewound; a looping one
                    // keeps running.
                    if (linkedAnimation.IsPlaying(state2.name) && state2.wrapMode != WrapMode.Loop)
                    {
                        state2.time = 0;
                    }

                    state2.layer = (int)priority;
                    state2.wrapMode = wrapMode;
                    state2.speed = speed;
                    state2.normalizedTime = startNormalizedTime;
                    linkedAnimation.CrossFade(linkedName, CrossFadeTime);
                }
            }

            if (mainAnimation.IsPlaying(state.name) && state.wrapMode != WrapMode.Loop)
            {
                state.time = 0;
            }

            // WrapMode.Default keeps the clip's own wrap mode, so the value written below is never
            // Default on the main clip.
            if (wrapMode == WrapMode.Default)
            {
                wrapMode = state.wrapMode;
            }

            state.layer = (int)priority;
            state.wrapMode = wrapMode;
            state.speed = speed;
            state.normalizedTime = startNormalizedTime;
            // Upper-body play adds the clip again under UpperActionName with a spine mask. If the
            // character is running, the masked copy is faded in so the legs keep running;
            // otherwise the full clip plays under its own name. comboMixing records which of the
            // two is active so StopAnimation and a later run can switch between them.
            if (upperBody)
            {
                //-- 过期连续技能需要重新清理
                if (comboAction != "" && mainAnimation.GetClip(UpperActionName) != null)
                {
                    // Removes the copy left by an earlier combo before the new clip is added under
                    // the same name.
                    mainAnimation.RemoveClip(UpperActionName);
                }
                comboAction = name;
                mainAnimation.AddClip(state.clip, UpperActionName);
                mainAnimation[UpperActionName].layer = (int)priority;
                mainAnimation[UpperActionName].wrapMode = wrapMode;

                Transform trans = character.Object.transform.Find(SpineBonePath);
                if (trans != null)
                {
                    // Without the spine bone the copy gets no mixing transform and drives the
                    // whole body.
                    mainAnimation[UpperActionName].AddMixingTransform(trans, true);
                }

                if (IsRunning())
                {
                    mainAnimation.CrossFade(UpperActionName, CrossFadeTime);
                    comboMixing = true;
                }
                else
                {
                    mainAnimation.CrossFade(comboAction, CrossFadeTime);
                    comboMixing = false;
                }
            }
            else
            {
                //-- 连续技从移动到攻击缓冲(先手)，技能时间需要调整
                if (name == GetStateName(StateType.Run) && comboAction != "" && !comboMixing)
                {
                    // Starting to run while the full-body combo plays: the masked copy takes over
                    // at the combo clip's current time, so the attack continues on the upper body
                    // without restarting, then the run is faded in.
                    mainAnimation.CrossFade(UpperActionName);
                    mainAnimation[UpperActionName].time = mainAnimation[comboAction].time;
                    comboMixing = true;
                }

                mainAnimation.CrossFade(name, CrossFadeTime);
            }

            // Applies the new states at once instead of waiting for the next animation update.
            mainAnimation.Sample();

            //-- 特效序列播放控制，待机动作也需要停止
            ClipSettings info = FindClipSettings(name);
            // A clip with ClipSettings counts as a skill. Any previous skill is reset first, which
            // stops its trails, before the start time and the character's TimedEffect children are
            // captured again.
            if (info != null)
            {
                if (currentSkill != "")
                {
                    ResetSkill();
                }
                currentSkill = name;
                skillStartTime = Time.time;
                trails = character.Object.GetComponentsInChildren<TimedEffect>();
            }

            if (character != null && character.Object != null)
            {
                // global:: is needed because EffectController is declared outside the Game
                // namespace. Every play, skill or not, is forwarded so an effect named like the
                // clip can spawn.
                global::EffectController effect = character.Object.GetComponent<global::EffectController>();
                if (effect != null)
                {
                    effect.SpawnEffect(name);
                }
            }
        }

        /// <summary>
        /// Returns the clip's length in seconds from its AnimationState, or 0 when there is no
        /// Animation or no such clip; unlike GetClipDuration it ignores ClipSettings.
        /// </summary>
        public float GetClipLength(string linkedName)
        {
            if (mainAnimation != null)
            {
                AnimationState state = mainAnimation[linkedName];
                if (state != null)
                {
                    return state.length;
                }
            }
            return 0f;
        }

        public void PlayAnimation(string name, Priority priority, WrapMode wrapMode, bool upperBody)
        {
            // Plays at normal speed from the start.
            PlayAnimation(name, priority, wrapMode, upperBody, 1f, 0f);
        }

        public void PlayAnimation(StateType type, Priority priority, WrapMode wrapMode, bool upperBody, float speed, float startNormalizedTime)
        {
            PlayAnimation(GetStateName(type), priority, wrapMode, upperBody, speed, startNormalizedTime);
        }

        public void PlayAnimation(StateType type, Priority priority, WrapMode wrapMode)
        {
            PlayAnimation(GetStateName(type), priority, wrapMode, false, 1f, 0f);
        }

        public void PlayAnimation(StateType type, Priority priority, WrapMode wrapMode, bool upperBody)
        {
            PlayAnimation(GetStateName(type), priority, wrapMode, upperBody, 1f, 0f);
        }

        /// <summary>
        /// 播放动画
        /// </summary>
        public void PlayAnimation(string name)
        {
            // Replays a clip full body from the start, with its current layer, wrap mode and
            // speed. The layer is cast back to Priority even if it lies outside the enum's values.
            if (mainAnimation == null)
            {
                return;
            }

            AnimationState state = mainAnimation[name];
            if (state == null)
            {
                return;
            }

            PlayAnimation(name, (Priority)state.layer, state.wrapMode, false, state.speed, 0f);
        }

        public void Release()
        {
            // Release also drops the character; Reset keeps it. Neither stops playback nor clears
            // combo or skill state, and PlayAnimation does nothing until Attach is called again.
            character = null;
            mainAnimation = null;
            linkedAnimation = null;
        }

        public void Reset()
        {
            mainAnimation = null;
            linkedAnimation = null;
        }

        public void Attach(CharacterBase owner)
        {
            // owner and owner.Object must be non-null; the linked Animation is left as it was.
            character = owner;
            mainAnimation = character.Object.GetComponent<Animation>();
        }

        /// <summary>
        /// 设置动作播放速度
        /// </summary>
        public void SetSpeed(StateType type, float speed)
        {
            if (mainAnimation != null)
            {
                AnimationState state = mainAnimation[GetStateName(type)];
                if (state != null)
                {
                    state.speed = speed;

                    // Sample applies the new speed right away.
                    mainAnimation.Sample();
                }
            }
        }

        /// <summary>
        /// 人物动作融合
        /// </summary>
        public void SwapAnimation(Animation animation)
        {
            // Switching to a different Animation hands over what is playing. From an old linked
            // Animation, every LinkedNames clip it plays is copied with its time. With no old one,
            // the main Animation's clips are copied without time, and "attack" is skipped. Passing
            // null drops the link with no handover; passing the current one does nothing.
            if (linkedAnimation != animation)
            {
                if (animation != null)
                {
                    if (linkedAnimation != null)
                    {
                        string[] animationNames = LinkedNames;
                        foreach (string animationName in animationNames)
                        {
                            if (linkedAnimation.IsPlaying(animationName))
                            {
                                AnimationState state = linkedAnimation[animationName];
                                AnimationState state2 = animation[animationName];
                                if (state != null && state2 != null)
                                {
                                    state2.time = state.time;
                                    state2.layer = state.layer;
                                    state2.wrapMode = state.wrapMode;
                                    state2.speed = state.speed;
                                    state2.normalizedTime = state.normalizedTime;
                                    animation.Play(animationName);
                                }
                            }
                        }
                    }
                    else
                    {
                        string[] animationNames = LinkedNames;
                        foreach (string animationName in animationNames)
                        {
                            if (animationName != "attack" && mainAnimation.IsPlaying(animationName))
                            {
                                AnimationState state = mainAnimation[animationName];
                                AnimationState state2 = animation[animationName];
                                if (state != null && state2 != null)
                                {
                                    state2.layer = state.layer;
                                    state2.wrapMode = state.wrapMode;
                                    state2.speed = state.speed;
                                    animation.Play(animationName);
                                }
                            }
                        }
                    }
                }
                linkedAnimation = animation;
            }
        }

        /// <summary>
        /// 停止动画
        /// </summary>
        public void StopAnimation(string name)
        {
            // The linked counterpart is stopped first under its collapsed name, so stopping any
            // skill name stops "attack" on the linked model.
            if (linkedAnimation != null)
            {
                string  linkedName = GetLinkedName(name);
                linkedAnimation.Stop(linkedName);
            }

            if (mainAnimation != null)
            {
                // Stopping the combo stops whichever form is active, removes the masked copy and
                // clears comboAction.
                if (name == comboAction)
                {
                    if (comboMixing)
                    {
                        mainAnimation.Stop(UpperActionName);
                        comboMixing = false;
                    }
                    else
                    {
                        mainAnimation.Stop(name);
                    }

                    if (mainAnimation.GetClip(UpperActionName) != null)
                    {
                        mainAnimation.RemoveClip(UpperActionName);
                    }

                    comboAction = "";
                }
                else
                {
                    //-- 连续技从移动到攻击缓冲(先手)，技能时间需要调整
                    if (name == GetStateName(StateType.Run) && comboMixing)
                    {
                        mainAnimation.CrossFade(comboAction, CrossFadeTime);
                        mainAnimation[comboAction].time = mainAnimation[UpperActionName].time;
                        comboMixing = false;
                    }
                    mainAnimation.Stop(name);
                }

                // Sample makes the stop visible at once.
                mainAnimation.Sample();
            }

            //-- 特效序列播放控制，待机动作也需要停止
            if (name == currentSkill)
            {
                ResetSkill();
            }
        }

        public void StopAnimation()
        {
            if (mainAnimation != null)
            {
                // Stops every clip on both Animations; combo, skill and trail state stay as they
                // are, so a later StopAnimation(name) still clears them.
                mainAnimation.Stop();
            }
            if (linkedAnimation != null)
            {
                linkedAnimation.Stop();
            }
        }

        public void StopAnimation(StateType type)
        {
            StopAnimation(GetStateName(type));
        }

        /// <summary>
        /// Clears the skill markers and stops each captured trail; the trails array is kept, so a
        /// later reset stops the same trails again.
        /// </summary>
        private void ResetSkill()
        {
            currentSkill = "";
            skillStartTime = 0f;
            trailStarted = false;
            trailFinished = false;
            trailFading = false;
            if (trails != null)
            {
                foreach (TimedEffect st in trails)
                {
                    st.StopTrail();
                }
            }
        }

        public void Update()
        {
        }
    }
}

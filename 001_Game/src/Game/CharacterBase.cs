/*
 * Base of every character in a scene: fighters, walkers, buildings and clash units. It keeps the
 * identity and head-info flags, the position, the action slots (idle, move, attack) and the event
 * queue. Once ModelPath is set, Update loads the model through AssetBundleManager; the model
 * instance then becomes Object (null until then, while Pos is kept aside), the animation manager
 * attaches, OnModelReady runs and the arrival callback fires. Actions tick once per FixedUpdate,
 * which is one 33 ms fight frame; events run in Update.
 */
global using ActorUnit = Game.CharacterBase;

using Game.Common;
using Game.UI;
using log4net;
using UnityEngine;

namespace Game
{
    public class CharacterBase
    {
        public delegate void ArrivalCallback();

        public static readonly ILog Log = LogManager.GetLogger(typeof(CharacterBase));

        public uint Id;
        public FighterType Type;
        public string Name = "";
        /// <summary>
        /// Table id of the character (hero, monster or clash unit row).
        /// </summary>
        public uint SessionId;
        /// <summary>
        /// Element.
        /// </summary>
        public sbyte bodyType;
        public uint Hp;
        public float Height;
        public int Camp;
        public bool IsUIScene;
        public bool UIPlayer;
        public bool SimpleAnimationModel;
        public string ModelPath;
        public string ScriptTypeName = "";
        public string ScriptFunctionName = "";
        public Transform ParentTransform;
        public float distanceToPlayer;
        public float NpcDistance;
        public float LastHitTime;
        public uint LastDamage;
        public float LastDamageTime;
        /// <summary>
        /// When the fight dialog last looked at this character's health bar.
        /// </summary>
        public float LastDamageCheckTime;

        // 模型
        public GameObject Object;
        public GameObject modelObject;
        public GameObject planeObject;
        public Animator ModelAnimator;
        public AnimationManager AnimationMgr = new AnimationManager();
        public ActionStates Actions;

        // 当前动作, counted in 33 ms frames by the fight
        public string strCurrAnim = "";
        public int nCurrAnimFrame;
        public int nCurrAnimMaxFrame;

        // 移动与朝向
        public Vector3 vMovePos;
        public Vector3 LookAt;
        public float fInitHeight;
        public float fLastFloorTime;
        /// <summary>
        /// Y angle the character faces while the camera is locked.
        /// </summary>
        public float m_bToFaceDir;
        public bool isCameraLocked;
        public bool isAutoMove;
        public bool bUpdateLookAt = true;
        /// <summary>
        /// True on the right-hand side of the arena (enemies), which faces left.
        /// </summary>
        public bool ur2;

        // 头顶信息
        public bool showBlood;
        public bool showGuildName;
        public bool ShowBlood { get { return showBlood; } set { showBlood = value; } }
        public bool ShowGuildName { get { return showGuildName; } set { showGuildName = value; } }
        public bool ShowTitle = true;
        public bool ShowMood;
        public bool ShowHeadName = true;
        public bool HeadInfoActive = true;
        public Color nameColor = Color.white;
        public Color shadowColor = Color.white;
        public Color backgroundColor = Color.red;
        public Color BackgroundColor { get { return backgroundColor; } set { backgroundColor = value; } }
        public Texture HeadPic;
        public string MoodName = "";
        public float randomOffset;

        private Vector3 m_Pos;
        private EventQueue m_Events = new EventQueue();
        private ArrivalCallback m_ArrivalCallback;
        private bool m_bLoading;
        private string m_LoadingPath;
        private string m_ModelPath;

        public CharacterBase()
        {
            Actions = new ActionStates(this);
        }

        public virtual string SubTitle { get { return ""; } }
        public virtual string TitleBack { get { return ""; } }

        /// <summary>
        /// True while the model is being loaded.
        /// </summary>
        public bool IsLoading { get { return m_bLoading; } }

        /// <summary>
        /// The model's position once it exists; before that the position it will be placed at.
        /// </summary>
        public Vector3 Pos
        {
            get { return Object != null ? Object.transform.position : m_Pos; }
            set
            {
                m_Pos = value;
                if (Object != null)
                    Object.transform.position = value;
            }
        }

        #region 类型判断
        public bool IsDead() { return Hp == 0; }
        public bool IsDeadOrDying() { return Hp == 0; }
        public bool IsHero() { return Type == FighterType.eHero; }
        public bool IsMonster() { return Type == FighterType.eMonster; }
        public bool IsNpc() { return Type == FighterType.eNpc; }
        public bool IsPlayer() { return Type == FighterType.ePlayer || Type == FighterType.ePlayerRole; }
        public bool IsPlayerRole() { return Type == FighterType.ePlayerRole; }
        public bool IsClash() { return Type == FighterType.eClash; }

        public bool IsMoving()
        {
            return Actions.IsWorking(ActionState.Move);
        }

        /// <summary>
        /// Above the height it stands at.
        /// </summary>
        public bool IsFlying()
        {
            return Pos.y > fInitHeight + 0.01f;
        }

        /// <summary>
        /// A dead hero or monster shows no blood bar.
        /// </summary>
        public bool IsBloodHidden()
        {
            return (IsHero() || IsMonster()) && IsDead();
        }

        /// <summary>
        /// Characters of two different non-zero camps are hostile.
        /// </summary>
        public bool IsHostileTo(CharacterBase other)
        {
            return other != null && other != this && Camp != 0 && other.Camp != 0 && Camp != other.Camp;
        }
        #endregion

        #region 生命周期
        public virtual void Init()
        {
            Hp = 0;
            LastHitTime = 0f;
            LastDamage = 0;
            LastDamageTime = 0f;
            strCurrAnim = "";
            nCurrAnimFrame = 0;
            nCurrAnimMaxFrame = 0;
            vMovePos = Vector3.zero;
            m_Events.Clear();
            Actions.Reset();
        }

        public virtual void OnSetup()
        {
        }

        public virtual void OnEnter()
        {
        }

        /// <summary>
        /// Hides the character until its (next) model is in place.
        /// </summary>
        public virtual void Deactivate()
        {
            if (Object != null)
                Object.SetActive(false);
        }

        /// <summary>
        /// Runs after the model is in place: attaches the animation manager and finds the animator
        /// and the shadow plane ("shadow").
        /// </summary>
        protected virtual void OnModelReady()
        {
            ModelAnimator = Object.GetComponentInChildren<Animator>();
            Transform shadow = Object.transform.Find("shadow");
            planeObject = shadow != null ? shadow.gameObject : null;
            AnimationMgr.Attach(this);
            Play(CAnimName.idle, 0f, false);
        }

        /// <summary>
        /// Gone for good: the scene objects are destroyed and the pending load dropped.
        /// </summary>
        public virtual void Release()
        {
            Actions.Reset();
            m_Events.Clear();
            m_ArrivalCallback = null;
            DestroyModel();
            AnimationMgr.Release();
        }

        /// <summary>
        /// Back to the pool: the same clean-up, ready for Init.
        /// </summary>
        public virtual void Reset()
        {
            Actions.Reset();
            m_Events.Clear();
            m_ArrivalCallback = null;
            DestroyModel();
            AnimationMgr.Reset();
        }

        void DestroyModel()
        {
            m_bLoading = false;
            if (Object != null)
                UnityEngine.Object.Destroy(Object);
            if (modelObject != null && modelObject != Object)
                UnityEngine.Object.Destroy(modelObject);
            Object = null;
            modelObject = null;
            planeObject = null;
            ModelAnimator = null;
            m_ModelPath = null;
            m_LoadingPath = null;
        }

        public virtual void Update()
        {
            if (!m_bLoading && !string.IsNullOrEmpty(ModelPath)
                && (modelObject == null || ModelPath != m_ModelPath)
                && ModelPath != m_LoadingPath)
            {
                LoadModel();
            }
            m_Events.Update();
            AnimationMgr.Update();
        }

        public virtual void FixedUpdate()
        {
            Actions.Update();
        }
        #endregion

        #region 模型加载
        void LoadModel()
        {
            m_bLoading = true;
            m_LoadingPath = ModelPath;
            if (SimpleAnimationModel)
                AssetBundleManager.Instance.AddTaskSimpleAnimsModelQueue(ModelPath, OnModelLoaded);
            else
                AssetBundleManager.Instance.AddTaskFullAnimsModelQueue(ModelPath, OnModelLoaded);
        }

        /// <summary>
        /// A failed load is not retried until ModelPath changes.
        /// </summary>
        void OnModelLoaded(UnityEngine.Object asset)
        {
            if (!m_bLoading)
                return;
            m_bLoading = false;
            GameObject model = asset != null ? UnityEngine.Object.Instantiate(asset) as GameObject : null;
            if (model == null)
            {
                Log.ErrorFormat("Character {0}: model {1} failed to load", Id, m_LoadingPath);
                return;
            }
            m_ModelPath = m_LoadingPath;
            m_LoadingPath = null;

            Vector3 pos = Pos;
            if (Object != null)
                UnityEngine.Object.Destroy(Object);
            if (modelObject != null && modelObject != Object)
                UnityEngine.Object.Destroy(modelObject);
            model.name = Type + "_" + Id;
            if (ParentTransform != null)
                model.transform.parent = ParentTransform;
            Object = model;
            modelObject = model;
            Object.transform.position = pos;
            Object.SetActive(true);

            OnModelReady();
            if (m_ArrivalCallback != null)
                m_ArrivalCallback();
        }

        public void SetArrivalCallback(ArrivalCallback callback)
        {
            m_ArrivalCallback = callback;
        }
        #endregion

        #region 动作
        /// <summary>
        /// Plays a clip from fTime (normalized). The frame counter restarts at the same share of
        /// the clip length, which the animator holds as the float "&lt;anim&gt;Length".
        /// </summary>
        public void Play(string anim, float fTime, bool bCrossFade)
        {
            strCurrAnim = anim;
            nCurrAnimMaxFrame = (int)(GetAnimLength(anim) / 0.033f);
            nCurrAnimFrame = (int)(nCurrAnimMaxFrame * fTime);
            if (ModelAnimator != null)
            {
                if (bCrossFade)
                    ModelAnimator.CrossFade(anim, 0.1f);
                else
                    ModelAnimator.Play(anim, 0, fTime);
            }
            else if (AnimationMgr != null)
            {
                AnimationMgr.PlayAnimation(anim);
            }
        }

        public bool IsPlay(string anim)
        {
            return strCurrAnim == anim;
        }

        public void SetAnimSpeed(float speed)
        {
            if (ModelAnimator != null)
                ModelAnimator.speed = speed;
        }

        /// <summary>
        /// Clip length in seconds, 0 when unknown.
        /// </summary>
        public float GetAnimLength(string anim)
        {
            if (ModelAnimator != null)
                return ModelAnimator.GetFloat(anim + "Length");
            return AnimationMgr.GetClipDuration(anim);
        }
        #endregion

        #region 移动
        public void MoveToXZ(float x, float z)
        {
            Vector3 pos = Pos;
            pos.x = x;
            pos.z = z;
            Pos = pos;
        }

        public void MoveToNormal(Vector3 target)
        {
            MoveAction action = Actions[ActionState.Move] as MoveAction;
            if (action != null)
            {
                action.Target = target;
                action.Type = MoveType.Normal;
                action.Start();
            }
        }

        public void SnapToGround()
        {
            Vector3 pos = Pos;
            pos.y = fInitHeight;
            Pos = pos;
        }

        public void EnqueueEvent(Event e)
        {
            e.EventOwner = this;
            m_Events.Push(e);
        }

        public void ClearEventQueue()
        {
            m_Events.Clear();
        }
        #endregion

        #region 显示
        public void SetActive(bool active)
        {
            if (Object != null && Object.activeSelf != active)
                Object.SetActive(active);
        }

        /// <summary>
        /// Applies the outline setting to the character's outline-capable materials.
        /// </summary>
        public void ProcessOutLine()
        {
            if (modelObject == null)
                return;
            foreach (SkinnedMeshRenderer renderer in modelObject.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                string shader = renderer.material.shader.name;
                if (shader != "TSM2/BaseOutline1" && shader != "TSM2/Base1")
                    continue;
                renderer.material.shader = Shader.Find(UserSettings.Instance.CharacterOutline ? "TSM2/BaseOutline1" : "TSM2/Base1");
            }
        }

        public void SetParticlesVisible(bool visible)
        {
            if (modelObject == null)
                return;
            foreach (ParticleSystem particle in modelObject.GetComponentsInChildren<ParticleSystem>())
            {
                if (particle.gameObject != modelObject)
                    particle.gameObject.SetActive(visible);
            }
        }

        public static void SetLayerRecursive(Transform root, int layer)
        {
            root.gameObject.layer = layer;
            foreach (Transform child in root)
            {
                SetLayerRecursive(child, layer);
            }
        }

        /// <summary>
        /// Queued with the fight's fly texts; the element relation picks the style.
        /// </summary>
        public void ShowDamageText(uint damage, int relation, int missType, bool bCrit, bool bFly, bool bKill, bool bFloor)
        {
            FlyTextType type = bCrit ? FlyTextType.eFlyTextType_Crit : FlyTextType.eFlyTextType_Damage;
            FightManager.Instance.AddDelayFlyText(damage.ToString(), Id, type, relation);
        }

        public void ShowRecoverText(uint value)
        {
            FightManager.Instance.AddDelayFlyText("+" + value, Id, FlyTextType.eFlyTextType_Cure, 0);
        }

        public void PushStatusTip(string tip)
        {
            FightManager.Instance.AddDelayFlyText(tip, Id, FlyTextType.eFlyTextType_Status, 0);
        }
        #endregion
    }
}

/*
 * Describes and runs visual effects built from several parts. EffectInstanceData holds the
 * settings of one part. Load reads them from a SecurityElement tree and Save writes them back;
 * OnEnter and OnExit read and write them as a binary stream. Settings that may vary are
 * EffectDataRange pairs, and their Value draws a random number between min and max.
 * EffectRunner.Load takes an EffectData, builds one EffectController per listed instance and keeps
 * those that load. EffectRunner.Update then marks the effect finished once every kept controller
 * is finished or a set expiry time has passed.
 */
using System;
using System.Collections.Generic;
using System.Security;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Owns the EffectController list for one playing effect and forwards settings to it. Load
    /// rebuilds that list, so any Set call made before Load is lost with the old controllers; call
    /// the setters after Load.
    /// </summary>
    public class EffectRunner
    {
        /// <summary>
        /// Counts only controllers whose own Load succeeded, so it can be smaller than the number
        /// of instances in Data.
        /// </summary>
        public int InstanceNum
        {
            get
            {
                int count = this.controllers.Count;
                return count;
            }
        }

        public CharacterBase Caster
        {
            get
            {
                // Looked up through EntityManager on every access rather than cached, so the
                // result follows whatever entity currently has CasterId.
                CharacterBase caster = EntityManager.Instance.FindEntity(this.CasterId);
                return caster;
            }
        }

        public uint CasterId
        {
            get => casterId;
            set => casterId = value;
        }

        public string ColliderName
        {
            get => colliderName;
            set => colliderName = value;
        }

        public string Sound
        {
            get => sound;
            set => sound = value;
        }

        public bool IsFinished
        {
            get => isFinished;
            set => isFinished = value;
        }

        /// <summary>
        /// Falls back to 0 when no EffectData has been loaded yet.
        /// </summary>
        public float m_Life
        {
            get
            {
                if (this.Data != null)
                {
                    return this.Data.Life;
                }

                return 0f;
            }
        }

        public bool IsSelfCaster
        {
            get
            {
                // A CasterId of 0 never counts as the local player, even if the player's Id were
                // 0.
                return this.CasterId != 0u && this.CasterId == PlayerMover.Instance.Id;
            }
        }

        public float PlaySpeed
        {
            get => playSpeed;
            set => playSpeed = value;
        }

        public CharacterBase Target
        {
            // Like Caster, resolved on each access from TargetId.
            get { return EntityManager.Instance.FindEntity(this.TargetId); }
        }

        public uint TargetId
        {
            get => targetId;
            set => targetId = value;
        }

        public Transform BindTransform
        {
            get { return this.bindTransform; }
            set { this.bindTransform = value; }
        }

        /// <summary>
        /// PlaySpeed starts at 1. An expireTime of 0 means no expiry is armed.
        /// </summary>
        public EffectRunner()
        {
            this.PlaySpeed = 1;
            this.expireTime = 0;
            this.fSimulateTime = 0f;
        }

        /// <summary>
        /// Removes the owned GameObject first, then asks each controller to tear itself down; the
        /// controller list itself is not cleared here.
        /// </summary>
        public void Destroy()
        {
            if (effectObject != null)
            {
                UnityEngine.Object.Destroy(effectObject);
                effectObject = null;
            }

            for (int i = 0; i < this.controllers.Count; i++)
            {
                this.controllers[i].Destroy();
            }
        }

        /// <summary>
        /// Arms an absolute deadline that Update compares against Time.time. Example: at Time.time
        /// 5 with fTime 3, expireTime becomes 8, and the effect finishes on the first Update at or
        /// after 8. Load resets expireTime to 0, so this must be called after Load to take effect.
        /// </summary>
        public void SetExpireAfter(float fTime)
        {
            float num = UnityEngine.Time.time;
            this.expireTime = num + fTime;
        }

        /// <summary>
        /// Forwards the flight target, speed and end callback to every current controller; each
        /// controller decides how to use them.
        /// </summary>
        public void SetEffectFly(Vector3 vPos, float fSpeed, Action<int> funcEnd)
        {
            foreach (var current in this.controllers)
            {
                current.SetEffectFly(vPos, fSpeed, funcEnd);
            }
        }

        /// <summary>
        /// Sets the named animator bool on every controller currently in the list.
        /// </summary>
        public void SetEffectFlag(string name, bool bParam)
        {
            foreach (var current in this.controllers)
            {
                current.SetAnimatorBool(name, bParam);
            }
        }

        public void SetEffectCaster(uint uCasterID, uint uTargetID)
        {
            this.CasterId = uCasterID;
            this.TargetId = uTargetID;
        }

        /// <summary>
        /// Passes the text to each controller as an animator trigger name, not as displayed text.
        /// </summary>
        public void SetEffectText(string text)
        {
            foreach (var current in this.controllers)
            {
                current.SetAnimatorTrigger(text);
            }
        }

        /// <summary>
        /// Sets the preload flag directly on each existing controller; controllers made by a later
        /// Load do not get it.
        /// </summary>
        public void SetEffectPreLoad()
        {
            foreach (var current in this.controllers)
            {
                current.m_PreLoad = true;
            }
        }

        /// <summary>
        /// Each controller receives the same texture name, path and rectangle.
        /// </summary>
        public void SetEffectTexture(string name, string strTexurePath, Vector4 XPRect)
        {
            foreach (var current in this.controllers)
            {
                current.AddTextureString(name, strTexurePath, XPRect);
            }
        }

        /// <summary>
        /// Reports the first controller's position as the effect's position. It returns the zero
        /// vector while bDelayLoad is set or when no controller loaded.
        /// </summary>
        public Vector3 GetPosition()
        {
            if (this.bDelayLoad)
            {
                return Vector3.zero;
            }

            if (this.controllers.Count > 0)
            {
                return this.controllers[0].Pos;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Forwards only to controllers; the runner's own ColliderName property is not changed
        /// here.
        /// </summary>
        public void SetEffectColliderName(string strColliderName)
        {
            foreach (var current in this.controllers)
            {
                current.SetEffectColliderName(strColliderName);
            }
        }

        /// <summary>
        /// Rebuilds the runner from data. The controller list is emptied first, even when data is
        /// null, so a failed call leaves the runner with no controllers. Data and isLoaded are not
        /// touched on that path.
        /// </summary>
        public bool Load(EffectData data)
        {
            // The list is created on declaration, so this branch only matters if something set it
            // to null.
            if (this.controllers == null)
            {
                this.controllers = new List<EffectController>();
            }
            else
            {
                this.controllers.Clear();
            }

            if (data == null)
            {
                return false;
            }

            this.bNeedUpdateLayer = true;
            this.Data = data;

            EffectController controller;
            // Each controller gets this runner as its Context before loading, so it can reach
            // caster, target and runner settings during Load. Instances whose Load returns false
            // are dropped silently.
            foreach (EffectInstanceData instanceData in this.Data.InstanceDatas)
            {
                controller = new EffectController();
                controller.Context = this;
                if (controller.Load(instanceData))
                {
                    this.controllers.Add(controller);
                }
            }

            // Restarts the life clock at the current time and clears any earlier expiry. Example:
            // with Data.Life 2 and Load at Time.time 10, the life check in Update compares against
            // elapsed time past 2, i.e. after 12.
            this.isLoaded = true;
            float num = Time.time;
            this.startTime = num;
            this.expireTime = 0f;
            return true;
        }

        /// <summary>
        /// Non-positive sizes are ignored, so 0 cannot be used to hide the effect. Otherwise every
        /// controller scales its instance by size.
        /// </summary>
        public void SetEffectSize(float size)
        {
            if (size <= 0f)
            {
                return;
            }

            for (int i = 0; i < this.controllers.Count; i++)
            {
                this.controllers[i].ScaleInstance(size);
            }
        }

        /// <summary>
        /// Same guard as SetEffectSize: a scale of 0 or less leaves all controllers unchanged.
        /// </summary>
        public void SetEffectScale(float scale)
        {
            if (scale <= 0f)
            {
                return;
            }

            for (int i = 0; i < this.controllers.Count; i++)
            {
                this.controllers[i].SetEffectScale(scale);
            }
        }

        /// <summary>
        /// Stores the flag on the runner as well as forwarding it, so the last requested visibility
        /// can be read from m_bVisable.
        /// </summary>
        public void SetVisible2(bool visible)
        {
            this.m_bVisable = visible;
            for (int i = 0; i < this.controllers.Count; i++)
            {
                this.controllers[i].SetVisible(visible);
            }
        }

        public void FixedUpdate()
        {
        }

        /// <summary>
        /// Does nothing until Load has succeeded once. If Data is missing the effect is finished at
        /// once; otherwise finish state is derived from the controllers, the expiry deadline and
        /// then a fresh update of each controller.
        /// </summary>
        public void Update()
        {
            if (!this.isLoaded)
            {
                return;
            }

            if (this.Data == null)
            {
                this.IsFinished = true;
                return;
            }

            // A Life of 0 skips the elapsed-time comparison. On either path, IsFinished is set to
            // true only when every controller already reports finished. With no controllers,
            // IsFinished stays true, so an effect whose instances all failed to load ends on its
            // first Update.
            if (this.Data.Life != 0f && UnityEngine.Time.time - this.startTime > this.Data.Life)
            {
                this.IsFinished = true;
                for (int i = 0; i < this.controllers.Count; i++)
                {
                    if (!this.controllers[i].IsFinished)
                    {
                        this.IsFinished = false;
                        break;
                    }
                }
            }
            else
            {
                this.IsFinished = true;
                for (int i = 0; i < this.controllers.Count; i++)
                {
                    if (!this.controllers[i].IsFinished)
                    {
                        this.IsFinished = false;
                        break;
                    }
                }
            }

            // The expiry deadline overrides the controller check. Once Time.time reaches
            // expireTime the effect is finished even if controllers are still running.
            if (this.expireTime != 0f && UnityEngine.Time.time >= this.expireTime)
            {
                this.IsFinished = true;
            }

            // Finished effects return before updating controllers, so their controllers are not
            // advanced any further.
            if (this.IsFinished)
            {
                return;
            }

            // Each controller is updated, then its state is read. The effect stays alive as long
            // as at least one controller is still unfinished after this update.
            bool flag = true;
            for (int i = 0; i < this.controllers.Count; i++)
            {
                this.controllers[i].Update();
                if (!this.controllers[i].IsFinished)
                {
                    flag = false;
                }
            }

            this.IsFinished = flag;
        }

        /// <summary>
        /// When set, GetPosition reports the zero vector instead of a controller position.
        /// </summary>
        public bool bDelayLoad = false;

        /// <summary>
        /// Load sets this back to true each time new data is applied.
        /// </summary>
        public bool bNeedUpdateLayer = true;
        public int nID;

        public int nScrID;

        /// <summary>
        /// Time.time at the last successful Load, used as the origin for the Life check.
        /// </summary>
        private float startTime;

        private Transform bindTransform;

        /// <summary>
        /// Set only by a successful Load, and gates all of Update.
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// The EffectData passed to the last successful Load. Update treats null as finished.
        /// </summary>
        public EffectData Data;

        private GameObject effectObject;

        public Action<Vector3, int> OnPosition;

        public bool bKeepAlive = false;

        public Vector3 Origin;

        public Vector3 Velocity;

        public Vector3 Offset;

        public float Distance;

        public float fElapsedOffset = 0f;

        public float fTraceCenter1;

        public float fTraceCenter2;

        public float fSimulateTime;

        /// <summary>
        /// Absolute Time.time deadline, where 0 means none. It is cleared by Load and set by
        /// SetExpireAfter.
        /// </summary>
        private float expireTime = 0f;

        /// <summary>
        /// One entry per instance that loaded successfully. Index 0 supplies GetPosition.
        /// </summary>
        private List<EffectController> controllers = new List<EffectController>();

        private uint casterId;

        private string colliderName;

        private string sound;

        private bool isFinished;

        private float playSpeed;

        private uint targetId;

        /// <summary>
        /// Last value passed to SetVisible2; starts visible.
        /// </summary>
        public bool m_bVisable = true;
    }

    /// <summary>
    /// A min/max pair used for settings that are randomised per use. Besides a text form of
    /// "min,max", it reads and writes itself as two floats in the order min then max.
    /// </summary>
    public class EffectDataRange : ISceneListener
    {
        public float min;
        public float max;

        public EffectDataRange()
        {
            this.min = 0;
            this.max = 0;
        }

        public EffectDataRange(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        public EffectDataRange(Vector2 v)
        {
            this.min = v.x;
            this.max = v.y;
        }

        /// <summary>
        /// Parses the pieces of a comma-split string. "0.5,2" gives min 0.5 and max 2, while "3"
        /// gives min and max both 3. An empty array leaves both at 0. float.Parse throws on a piece
        /// that is not a number.
        /// </summary>
        public EffectDataRange(string[] values)
        {
            if (values.Length <= 0)
            {
                return;
            }

            this.min = float.Parse(values[0]);
            if (values.Length <= 1)
            {
                this.max = this.min;
                return;
            }

            this.max = float.Parse(values[1]);
        }

        public override string ToString()
        {
            // Produces the same "min,max" form that the string[] constructor reads back after
            // splitting on commas, so Save output can be reloaded by Load.
            string text = this.min + "," + this.max;
            return text;
        }

        /// <summary>
        /// Reads min then max; this order must match OnExit.
        /// </summary>
        public void OnEnter(ByteBuffer buffer)
        {
            this.min = buffer.ReadFloat();
            this.max = buffer.ReadFloat();
        }

        public void OnExit(ByteBuffer buffer)
        {
            buffer.Write(this.min);
            buffer.Write(this.max);
        }

        /// <summary>
        /// Draws a new random number on each read, from EffectManager's shared Random, so two reads
        /// usually differ. Example: min 1, max 3 and NextDouble 0.25 give 1 + 0.25 × 2 = 1.5.
        /// Because NextDouble is below 1, the result reaches min but not max, and equal bounds
        /// always return that bound.
        /// </summary>
        public float Value
        {
            get
            {
                return (float)EffectManager.Instance.random.NextDouble() * (this.max - this.min) + this.min;
            }
        }
    }

    /// <summary>
    /// Settings for one part of an effect, as consumed by EffectController.Load. They can be read
    /// from and written to a SecurityElement tree or a binary buffer.
    /// </summary>
    public class EffectInstanceData : ISceneListener
    {
        /// <summary>
        /// Defaults apply to any setting a source leaves out. All ranges start at 0 to 0, so Value
        /// returns 0 for them. FollowPosition and CameraAnim get no explicit default here.
        /// </summary>
        public EffectInstanceData()
        {
            this.Type = EffectInstanceType.Stand;
            this.Life = 0f;
            this.FadeOutTime = 0f;
            this.StartDelay = 0f;
            this.BindType = EffectInstanceBindType.Body;
            this.Path = "";
            this.Sound = "";
            this.FollowDirection = true;
            this.InstanceTraceType = TraceType.Line;
            this.TraceTime = 0f;
            this.Scale = new EffectDataRange(0f, 0f);
            this.OffsetX = new EffectDataRange(0f, 0f);
            this.OffsetY = new EffectDataRange(0f, 0f);
            this.OffsetZ = new EffectDataRange(0f, 0f);
            this.RotateX = new EffectDataRange(0f, 0f);
            this.RotateY = new EffectDataRange(0f, 0f);
            this.RotateZ = new EffectDataRange(0f, 0f);
            this.ForceX = new EffectDataRange(0f, 0f);
            this.ForceY = new EffectDataRange(0f, 0f);
            this.ForceZ = new EffectDataRange(0f, 0f);
            this.TopEffect = true;
            this.UnTimeScale = false;
        }

        /// <summary>
        /// Reads fields in exactly the sequence OnExit writes them. Enums travel as shorts and
        /// ranges as nested objects; inserting or reordering a field on one side shifts every later
        /// field on the other.
        /// </summary>
        public void OnEnter(ByteBuffer buffer)
        {
            this.Type = (EffectInstanceType)buffer.ReadShort();
            this.Life = buffer.ReadFloat();
            this.FadeOutTime = buffer.ReadFloat();
            this.StartDelay = buffer.ReadFloat();
            this.Scale = buffer.ReadObject<EffectDataRange>();
            this.BindType = (EffectInstanceBindType)buffer.ReadShort();
            this.Path = buffer.ReadString();
            this.Sound = buffer.ReadString();
            this.FollowDirection = buffer.ReadBool();
            this.FollowPosition = buffer.ReadBool();
            this.InstanceTraceType = (TraceType)buffer.ReadShort();
            this.TraceTime = buffer.ReadFloat();
            this.OffsetX = buffer.ReadObject<EffectDataRange>();
            this.OffsetY = buffer.ReadObject<EffectDataRange>();
            this.OffsetZ = buffer.ReadObject<EffectDataRange>();
            this.RotateX = buffer.ReadObject<EffectDataRange>();
            this.RotateY = buffer.ReadObject<EffectDataRange>();
            this.RotateZ = buffer.ReadObject<EffectDataRange>();
            this.CameraAnim = buffer.ReadString();
            this.TopEffect = buffer.ReadBool();
            this.UnTimeScale = buffer.ReadBool();
            this.ForceX = buffer.ReadObject<EffectDataRange>();
            this.ForceY = buffer.ReadObject<EffectDataRange>();
            this.ForceZ = buffer.ReadObject<EffectDataRange>();
        }

        /// <summary>
        /// Must stay in the same order as OnEnter.
        /// </summary>
        public void OnExit(ByteBuffer buffer)
        {
            buffer.Write((short)this.Type);
            buffer.Write(this.Life);
            buffer.Write(this.FadeOutTime);
            buffer.Write(this.StartDelay);
            buffer.Write<EffectDataRange>(this.Scale);
            buffer.Write((short)this.BindType);
            buffer.Write(this.Path);
            buffer.Write(this.Sound);
            buffer.Write(this.FollowDirection);
            buffer.Write(this.FollowPosition);
            buffer.Write((short)this.InstanceTraceType);
            buffer.Write(this.TraceTime);
            buffer.Write<EffectDataRange>(this.OffsetX);
            buffer.Write<EffectDataRange>(this.OffsetY);
            buffer.Write<EffectDataRange>(this.OffsetZ);
            buffer.Write<EffectDataRange>(this.RotateX);
            buffer.Write<EffectDataRange>(this.RotateY);
            buffer.Write<EffectDataRange>(this.RotateZ);
            buffer.Write(this.CameraAnim);
            buffer.Write(this.TopEffect);
            buffer.Write(this.UnTimeScale);
            buffer.Write<EffectDataRange>(this.ForceX);
            buffer.Write<EffectDataRange>(this.ForceY);
            buffer.Write<EffectDataRange>(this.ForceZ);
        }

        /// <summary>
        /// Appends one "Instance" element under parent, with one child per setting. Enums are
        /// written by name, bools as "True"/"False" and ranges as "min,max", all of which Load
        /// accepts back. A null parent yields false and writes nothing.
        /// </summary>
        public bool Save(SecurityElement parent)
        {
            if (parent == null)
            {
                return false;
            }

            SecurityElement instance = new SecurityElement("Instance");
            SecurityElement typeNode =
                new SecurityElement("Type", ((EffectInstanceType)this.Type).ToString());
            instance.AddChild(typeNode);
            SecurityElement lifeNode = new SecurityElement("Life", this.Life.ToString());
            instance.AddChild(lifeNode);
            SecurityElement pathNode = new SecurityElement("Path", this.Path);
            instance.AddChild(pathNode);
            SecurityElement soundNode = new SecurityElement("Sound", this.Sound);
            instance.AddChild(soundNode);
            SecurityElement cameraAnimNode = new SecurityElement("CameraAnim", this.CameraAnim);
            instance.AddChild(cameraAnimNode);
            SecurityElement scaleNode = new SecurityElement("Scale", this.Scale.ToString());
            instance.AddChild(scaleNode);
            SecurityElement startDelayNode = new SecurityElement("StartDelay", this.StartDelay.ToString());
            instance.AddChild(startDelayNode);
            SecurityElement fadeOutTimeNode = new SecurityElement("FadeOutTime", this.FadeOutTime.ToString());
            instance.AddChild(fadeOutTimeNode);
            SecurityElement followDirectionNode =
                new SecurityElement("FollowDirection", this.FollowDirection.ToString());
            instance.AddChild(followDirectionNode);
            SecurityElement followPositionNode =
                new SecurityElement("FollowPosition", this.FollowPosition.ToString());
            instance.AddChild(followPositionNode);
            SecurityElement topEffectNode = new SecurityElement("TopEffect", this.TopEffect.ToString());
            instance.AddChild(topEffectNode);
            SecurityElement unTimeScaleNode = new SecurityElement("UnTimeScale", this.UnTimeScale.ToString());
            instance.AddChild(unTimeScaleNode);
            SecurityElement bindTypeNode =
                new SecurityElement("BindType", ((EffectInstanceBindType)this.BindType).ToString());
            instance.AddChild(bindTypeNode);
            SecurityElement traceTypeNode = new SecurityElement("TraceType",
                ((TraceType)this.InstanceTraceType).ToString());
            instance.AddChild(traceTypeNode);
            SecurityElement traceTimeNode = new SecurityElement("TraceTime", this.TraceTime.ToString());
            instance.AddChild(traceTimeNode);
            SecurityElement offsetXNode = new SecurityElement("OffsetX", this.OffsetX.ToString());
            instance.AddChild(offsetXNode);
            SecurityElement offsetYNode = new SecurityElement("OffsetY", this.OffsetY.ToString());
            instance.AddChild(offsetYNode);
            SecurityElement offsetZNode = new SecurityElement("OffsetZ", this.OffsetZ.ToString());
            instance.AddChild(offsetZNode);
            SecurityElement rotateXNode = new SecurityElement("RotateX", this.RotateX.ToString());
            instance.AddChild(rotateXNode);
            SecurityElement rotateYNode = new SecurityElement("RotateY", this.RotateY.ToString());
            instance.AddChild(rotateYNode);
            SecurityElement rotateZNode = new SecurityElement("RotateZ", this.RotateZ.ToString());
            instance.AddChild(rotateZNode);
            SecurityElement forceXNode = new SecurityElement("ForceX", this.ForceX.ToString());
            instance.AddChild(forceXNode);
            SecurityElement forceYNode = new SecurityElement("ForceY", this.ForceY.ToString());
            instance.AddChild(forceYNode);
            SecurityElement forceZNode = new SecurityElement("ForceZ", this.ForceZ.ToString());
            instance.AddChild(forceZNode);
            parent.AddChild(instance);
            return true;
        }

        public EffectInstanceBindType BindType
        {
            get => bindType;
            set => bindType = value;
        }

        public float FadeOutTime
        {
            get => fadeOutTime;
            set => fadeOutTime = value;
        }

        public bool FollowDirection
        {
            get => followDirection;
            set => followDirection = value;
        }

        public bool FollowPosition
        {
            get => followPosition;
            set => followPosition = value;
        }

        public TraceType InstanceTraceType
        {
            get => traceType;
            set => traceType = value;
        }

        public float Life
        {
            get => life;
            set => life = value;
        }

        public string File
        {
            get => file;
            set => file = value;
        }

        public string Path
        {
            get => path;
            set => path = value;
        }

        public string ObjectName
        {
            get => objectName;
            set => objectName = value;
        }

        public EffectDataRange Scale
        {
            get => scale;
            set => scale = value;
        }

        public string Sound
        {
            get => sound;
            set => sound = value;
        }

        public string CameraAnim
        {
            get => cameraAnim;
            set => cameraAnim = value;
        }

        public float StartDelay
        {
            get => startDelay;
            set => startDelay = value;
        }

        public float TraceTime
        {
            get => traceTime;
            set => traceTime = value;
        }

        public bool TopEffect
        {
            get => topEffect;
            set => topEffect = value;
        }

        public bool UnTimeScale
        {
            get => unTimeScale;
            set => unTimeScale = value;
        }

        public EffectDataRange OffsetX
        {
            get => offsetX;
            set => offsetX = value;
        }

        public EffectDataRange OffsetY
        {
            get => offsetY;
            set => offsetY = value;
        }

        public EffectDataRange OffsetZ
        {
            get => offsetZ;
            set => offsetZ = value;
        }

        public EffectDataRange RotateX
        {
            get => rotateX;
            set => rotateX = value;
        }

        public EffectDataRange RotateY
        {
            get => rotateY;
            set => rotateY = value;
        }

        public EffectDataRange RotateZ
        {
            get => rotateZ;
            set => rotateZ = value;
        }

        public EffectDataRange ForceX
        {
            get => forceX;
            set => forceX = value;
        }

        public EffectDataRange ForceY
        {
            get => forceY;
            set => forceY = value;
        }

        public EffectDataRange ForceZ
        {
            get => forceZ;
            set => forceZ = value;
        }

        public EffectInstanceType Type
        {
            get => type;
            set => type = value;
        }

        /// <summary>
        /// Applies each child element of SE whose tag is known, in document order, so a later tag
        /// overrides an earlier one. Unknown tags and unknown enum text leave the current value,
        /// i.e. the constructor default, in place. The method returns true whenever it finishes. A
        /// number or bool that does not parse throws from Convert instead.
        /// </summary>
        public bool Load(SecurityElement SE)
        {
            foreach (SecurityElement child in SE.Children)
            {
                string text2;
                char[] separator;
                string[] array;
                if ((text2 = child.Tag) != null)
                {
                    // The tag-to-case table is static and built on the first call only, then
                    // shared by all instances.
                    if (EffectInstanceData.tagIndex == null)
                    {
                        var dic = new Dictionary<string, int>(12);
                        dic.Add("Type", 0);
                        dic.Add("Life", 1);
                        dic.Add("Path", 2);
                        dic.Add("Sound", 3);
                        dic.Add("Scale", 4);
                        dic.Add("StartDelay", 5);
                        dic.Add("FadeOutTime", 6);
                        dic.Add("FollowDirection", 7);
                        dic.Add("TraceTime", 8);
                        dic.Add("TraceType", 9);
                        dic.Add("BindType", 10);
                        dic.Add("TargetBindType", 11);
                        dic.Add("OffsetX", 12);
                        dic.Add("OffsetY", 13);
                        dic.Add("OffsetZ", 14);
                        dic.Add("RotateX", 15);
                        dic.Add("RotateY", 16);
                        dic.Add("RotateZ", 17);
                        dic.Add("FollowPosition", 18);
                        dic.Add("CameraAnim", 19);
                        dic.Add("TopEffect", 20);
                        dic.Add("UnTimeScale", 21);
                        dic.Add("ForceX", 22);
                        dic.Add("ForceY", 23);
                        dic.Add("ForceZ", 24);
                        Dictionary<string, int> dictionary = dic;
                        EffectInstanceData.tagIndex = dictionary;
                    }

                    int num = 0;
                    if (EffectInstanceData.tagIndex.TryGetValue(text2, out num))
                    {
                        switch (num)
                        {
                            // Type names are matched in exactly two spellings, capitalised or all
                            // lower-case. Other casings fall through with no change.
                            case 0:
                                switch (child.Text)
                                {
                                    case "Stand":
                                    case "stand":
                                        this.Type = EffectInstanceType.Stand;
                                        break;
                                    case "Target":
                                    case "target":
                                        this.Type = EffectInstanceType.Target;
                                        break;
                                    // "Follow" is not its own type: it becomes Stand with
                                    // FollowPosition set. A later FollowPosition child can still
                                    // reset that flag, because children are applied in order.
                                    case "Follow":
                                    case "follow":
                                        this.Type = EffectInstanceType.Stand;
                                        this.FollowPosition = true;
                                        break;
                                    case "Trace":
                                    case "trace":
                                        this.Type = EffectInstanceType.Trace;
                                        break;
                                    case "SpaceLink":
                                    case "spacelink":
                                        this.Type = EffectInstanceType.SpaceLink;
                                        break;
                                    case "BindToCamera":
                                    case "bindtocamera":
                                        this.Type = EffectInstanceType.BindToCamera;
                                        break;
                                    case "UIStand":
                                    case "uistand":
                                        this.Type = EffectInstanceType.UIStand;
                                        break;
                                    case "UIStand_Top":
                                    case "uistand_top":
                                        this.Type = EffectInstanceType.UIStand_Top;
                                        break;
                                    case "PhysicBall":
                                    case "physicball":
                                        this.Type = EffectInstanceType.PhysicBall;
                                        break;
                                    case "SceneMask":
                                    case "scenemask":
                                        this.Type = EffectInstanceType.SceneMask;
                                        break;
                                }

                                break;
                            case 1:
                                // Convert.ToSingle reads the text with the current culture's
                                // number format.
                                this.Life = Convert.ToSingle(child.Text);
                                break;
                            case 2:
                                this.Path = child.Text;
                                break;
                            case 3:
                                this.Sound = child.Text;
                                break;
                            // Range settings are comma-split into the string[] constructor. "1,2"
                            // gives range 1 to 2, while a single number gives a fixed value.
                            case 4:
                                separator = new char[1];
                                separator[0] = ',';
                                array = child.Text.Split(separator);
                                this.Scale = new EffectDataRange(array);
                                break;
                            case 5:
                                this.StartDelay = Convert.ToSingle(child.Text);
                                break;
                            case 6:
                                this.FadeOutTime = Convert.ToSingle(child.Text);
                                break;
                            case 7:
                                // Convert.ToBoolean accepts "true"/"false" in any casing, which
                                // matches the "True"/"False" that Save writes.
                                this.FollowDirection = Convert.ToBoolean(child.Text);
                                break;
                            case 8:
                                this.TraceTime = Convert.ToSingle(child.Text);
                                break;
                            // Only Line and Bezier are recognised. Any other text keeps the
                            // current trace type, which defaults to Line.
                            case 9:
                                if ((text2 = child.Text) != null)
                                {
                                    if (text2 == "Line" || text2 == "line")
                                    {
                                        this.InstanceTraceType = TraceType.Line;
                                    }
                                    else if (text2 == "Bezier" || text2 == "bezier")
                                    {
                                        this.InstanceTraceType = TraceType.Bezier;
                                    }
                                }

                                break;
                            // Bind points use the same two-spelling rule as Type. Unmatched text
                            // keeps the default Body.
                            case 10:
                                switch (child.Text)
                                {
                                    case "Head":
                                    case "head":
                                        this.BindType = EffectInstanceBindType.Head;
                                        break;
                                    case "Body":
                                    case "body":
                                        this.BindType = EffectInstanceBindType.Body;
                                        break;
                                    case "Foot":
                                    case "foot":
                                        this.BindType = EffectInstanceBindType.Foot;
                                        break;
                                    case "LeftHand":
                                    case "lefthand":
                                        this.BindType = EffectInstanceBindType.LeftHand;
                                        break;
                                    case "RightHand":
                                    case "righthand":
                                        this.BindType = EffectInstanceBindType.RightHand;
                                        break;
                                    case "Weapon1":
                                    case "weapon1":
                                        this.BindType = EffectInstanceBindType.Weapon1;
                                        break;
                                    case "Weapon2":
                                    case "weapon2":
                                        this.BindType = EffectInstanceBindType.Weapon2;
                                        break;
                                    case "Floor":
                                    case "floor":
                                        this.BindType = EffectInstanceBindType.Floor;
                                        break;
                                    case "Center":
                                    case "center":
                                        this.BindType = EffectInstanceBindType.Center;
                                        break;
                                }

                                break;
                            case 12:
                                separator = new char[1];
                                separator[0] = ',';
                                array = child.Text.Split(separator);
                                this.OffsetX = new EffectDataRange(array);
                                break;
                            case 13:
                                separator = new char[1];
                                separator[0] = ',';
                                array = child.Text.Split(separator);
                                this.OffsetY = new EffectDataRange(array);
                                break;
                            case 14:
                                separator = new char[1];
                                separator[0] = ',';
                                array = child.Text.Split(separator);
                                this.OffsetZ = new EffectDataRange(array);
                                break;
                            case 15:
                                separator = new char[1];
                                separator[0] = ',';
                                array = child.Text.Split(separator);
                                this.RotateX = new EffectDataRange(array);
                                break;
                            case 16:
                                separator = new char[1];
                                separator[0] = ',';
                                array = child.Text.Split(separator);
                                this.RotateY = new EffectDataRange(array);
                                break;
                            case 17:
                                separator = new char[1];
                                separator[0] = ',';
                                array = child.Text.Split(separator);
                                this.RotateZ = new EffectDataRange(array);
                                break;
                            case 18:
                                this.FollowPosition = Convert.ToBoolean(child.Text);
                                break;
                            case 19:
                                this.CameraAnim = child.Text;
                                break;
                            case 20:
                                this.TopEffect = Convert.ToBoolean(child.Text);
                                break;
                            case 21:
                                this.UnTimeScale = Convert.ToBoolean(child.Text);
                                break;
                            case 22:
                                separator = new char[1];
                                separator[0] = ',';
                                array = child.Text.Split(separator);
                                this.ForceX = new EffectDataRange(array);
                                break;
                            case 23:
                                separator = new char[1];
                                separator[0] = ',';
                                array = child.Text.Split(separator);
                                this.ForceY = new EffectDataRange(array);
                                break;
                            case 24:
                                separator = new char[1];
                                separator[0] = ',';
                                array = child.Text.Split(separator);
                                this.ForceZ = new EffectDataRange(array);
                                break;
                        }
                    }
                }
            }

            return true;
        }

        private EffectInstanceBindType bindType;

        private float fadeOutTime;

        private bool followDirection;

        private bool followPosition;

        private TraceType traceType;

        private float life;

        private string file;

        private string path;

        private string objectName;

        private EffectDataRange scale;

        private string sound;

        private string cameraAnim;

        private float startDelay;

        private float traceTime;

        private bool topEffect;

        private bool unTimeScale;

        private EffectDataRange offsetX;

        private EffectDataRange offsetY;

        private EffectDataRange offsetZ;

        private EffectDataRange rotateX;

        private EffectDataRange rotateY;

        private EffectDataRange rotateZ;

        private EffectDataRange forceX;

        private EffectDataRange forceY;

        private EffectDataRange forceZ;

        private EffectInstanceType type;

        /// <summary>
        /// Maps each recognised XML tag to its case number in Load. Built once on first use.
        /// </summary>
        private static Dictionary<string, int> tagIndex;
    }
}

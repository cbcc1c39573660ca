/*
 * Drives one visual effect instance from data to screen. Load reads an EffectInstanceData, fills
 * missing caster and target points and asks AssetBundleManager for the prefab, either at once or,
 * with a start delay, later from Update. OnEffectLoaded instantiates the prefab, requests its
 * sound, rolls random scale, offset and rotation, then calls InitTransform to place the object by
 * effect type and set its layers. Each frame Update checks lifetime, starts delayed loads, fades
 * materials or steps particles, and UpdateTransform moves the object by following, tracing, flying
 * along a curve or watching a physics ball. Destroy cancels pending loads and destroys the object,
 * and IsFinished tells the owner the instance is done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Common;
using log4net;


namespace Game
{
    /// <summary>
    /// Context must be assigned before Load, because Load, OnEffectLoaded and the start of
    /// InitTransform read it without a null check.
    /// </summary>
    class EffectController
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EffectController));

        /// <summary>
        /// Shader color property whose alpha (the w component) FadeMaterials scales;
        /// TintColorProperty is handled the same way.
        /// </summary>
        const string ColorProperty = "_Color";

        //骨骼名
        const string RightHandBone = "Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand";
        const string TintColorProperty = "_TintColor";
        /// <summary>
        /// Transform path searched with Transform.Find from the character root for the LeftHand
        /// bind type; if any part of the path is missing, Find returns null and GetBindPosition
        /// reports failure.
        /// </summary>
        const string LeftHandBone = "Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Neck/Bip01 L Clavicle/Bip01 L UpperArm/Bip01 L Forearm/Bip01 L Hand";

        /// <summary>
        /// The head anchor is the root's y plus Height times this factor, so a character of Height
        /// 2 gets its head effect 2.6 units above its root.
        /// </summary>
        const float HeadHeightScale = 1.3f;//头节点

        /// <summary>
        /// Set by Load and read without null checks by OnEffectLoaded, InitTransform, Update and
        /// UpdateTransform, so none of these may run before Load has succeeded.
        /// </summary>
        EffectInstanceData effectData;

        /// <summary>
        /// The instantiated prefab; null until OnEffectLoaded runs and again after Destroy, and
        /// most methods return early while it is null.
        /// </summary>
        private GameObject effectObject = null;

        const float MinRectSize = 0.0001f;

        /// <summary>
        /// Added only for PhysicBall effects in InitTransform; UpdateTransform reads its velocity
        /// in that branch, and SetEffectFly makes it kinematic so physics no longer moves the
        /// object during a flight.
        /// </summary>
        Rigidbody rigidBody = null;

        /// <summary>
        /// Collision radius of each effect collider, copied from SkillColliderManager in Load; its
        /// count is the number of colliders a hit is split across in OnColliderTrigger.
        /// </summary>
        private List<float> listColRaduis = new List<float>();
        /// <summary>
        /// World x distance from each effect collider point to the target at Load time, at most one
        /// entry per radius; if there are more points than radii, a single 0 is appended and the
        /// loop stops.
        /// </summary>
        private List<float> listTargetDis = new List<float>();

        /// <summary>
        /// Handle of the pending prefab load; while it is nonzero, Destroy removes the
        /// OnEffectLoaded callback registered under it and resets it to 0.
        /// </summary>
        uint effectTaskId;

        /// <summary>
        /// Handle of the pending sound load, cleared by Destroy the same way with OnSoundLoaded.
        /// </summary>
        uint soundTaskId;

        /// <summary>
        /// Found in InitTransform only for SceneMask, UI and PhysicBall types; SetEffectFly,
        /// SetAnimatorBool and SetAnimatorTrigger skip the animator while it is null.
        /// </summary>
        Animator effectAnimator = null;

        /// <summary>
        /// Latch for PhysicBall: false until the rigid body is first seen moving, so the zero
        /// velocity right after spawning is not taken as the ball having come to rest.
        /// </summary>
        bool bPhysicMoving = false;

        //骨骼
        const string SpineBone = "Bip01/Bip01 Pelvis/Bip01 Spine";
        const float HalfHeight = (0.5f);

        /// <summary>
        /// Euler angles rolled in OnEffectLoaded within effectData's RotateX, RotateY and RotateZ
        /// ranges; applied as the local rotation only while CrashManager reports a fight.
        /// </summary>
        float rotateX, rotateY, rotateZ;

        //偏移系数
        float offsetX;
        /// <summary>
        /// Offsets are rolled once per load; x is subtracted for an unflipped anchor and added for
        /// one with negative x scale, so the offset mirrors with the character's facing.
        /// </summary>
        float offsetY;
        float offsetZ;

        //缩放调节
        float scaleFactor;

        /// <summary>
        /// Local rotation captured at the end of InitTransform, before the fight rotation replaces
        /// it.
        /// </summary>
        Vector3 initEulerAngles;

        private string m_strColliderName;

        /// <summary>
        /// Frame time read from FightManager when Load finds a numeric collider id; left as it was
        /// otherwise.
        /// </summary>
        public int ColliderStartFrame;
        /// <summary>
        /// Reset to 0 by each Load and passed to OnAttackHit as the hit number.
        /// </summary>
        public int HitNum;

        /// <summary>
        /// When set, Update's scaled-time branch finishes and destroys the effect as soon as its
        /// object exists, and InitTransform skips the top-effect render queue change.
        /// </summary>
        public bool m_PreLoad = false;

        /// <summary>
        /// Seconds of life counted after StartDelay; 0 or less means Update never ends the effect
        /// by time. InitTransform takes it from effectData.Life, or TraceDuration plus 0.1 for
        /// Trace effects.
        /// </summary>
        public float LifeTime = 0f;

        /// <summary>
        /// Seconds a Trace effect takes to reach its goal; 0 makes the Line trace snap to the goal
        /// each frame.
        /// </summary>
        public float TraceDuration = 0f;

        /// <summary>
        /// Maps a texture key (path with the bundle suffix and texture prefix stripped) to the
        /// renderer names waiting for it; only the first request for a key starts a load.
        /// </summary>
        Dictionary<string, List<RenderString>> pendingTextures = new Dictionary<string, List<RenderString>>();

        /// <summary>
        /// Textures that arrived before effectObject existed, keyed by renderer name;
        /// OnEffectLoaded applies and clears them. Adding the same renderer name twice throws, as
        /// Dictionary.Add does.
        /// </summary>
        Dictionary<string, RenderRectString> loadedTextures = new Dictionary<string, RenderRectString>();

        /// <summary>
        /// Anchor recorded when the effect is placed; the Line trace interpolates from it, so it
        /// has to hold the start point before tracing begins.
        /// </summary>
        public Vector3 CurrentPos { get; set; }

        /// <summary>
        /// Time.time at Load, or Time.realtimeSinceStartup for UnTimeScale effects; Update's
        /// lifetime and delay checks measure from it on the same clock.
        /// </summary>
        public float StartTime { get; set; }

        /// <summary>
        /// Set when the lifetime ends, a preload finishes or a flight lands; Update stops fading
        /// and moving once it is set.
        /// </summary>
        public bool IsFinished { get; set; }

        /// <summary>
        /// Owning runner that supplies caster, target, positions, sound and callbacks.
        /// </summary>
        public EffectRunner Context { get; set; }

        /// <summary>
        /// While true, UpdateTransform runs only the flight curve and skips all type-specific
        /// movement.
        /// </summary>
        bool m_bFly = false;

        /// <summary>
        /// Flight goal as given; the curve itself uses vEndPos, which holds the same point.
        /// </summary>
        Vector3 m_vFlyPos;
        /// <summary>
        /// Flight duration in seconds, distance divided by speed; for example 6 units at speed 3
        /// gives 2 seconds.
        /// </summary>
        float m_fFlyTime = 0f;
        float m_fStartFlyTime;

        /// <summary>
        /// Start, end and control point of the flight curve; SetEffectFly moves the control point 0
        /// to 2 units away from the start in x and y.
        /// </summary>
        Vector3 vStartPos;
        Vector3 vEndPos;
        Vector3 vControlPos;

        /// <summary>
        /// Called with Context.nID once the flight reaches its end.
        /// </summary>
        Action<int> m_funcEnd = null;

        public bool bNeedDestory = false;

        /// <summary>
        /// Components of the root object, looked up lazily by SetVisible and dropped by Destroy so
        /// that a later object is looked up again.
        /// </summary>
        private AudioSource audio = null;
        private Renderer render = null;
        private ParticleSystem particlesystem = null;

        /// <summary>
        /// World position of the instantiated object, or the world origin while none exists.
        /// </summary>
        public Vector3 Pos
        {
            get
            {
                if (effectObject != null)
                {
                    return effectObject.transform.position;
                }

                return Vector3.zero;
            }
        }

    /// <summary>
    /// Starts a flight from the current position to vPos at fSpeed units per second; does nothing
    /// before the object is loaded. The animator is sped up to 5 and the rigid body made kinematic
    /// so physics no longer moves it. Each call restarts the clock at Time.time and rolls a new
    /// control point.
    /// </summary>
    public void SetEffectFly(Vector3 vPos, float fSpeed, Action<int> funcEnd)
        {
            if (effectObject != null)
            {
                m_bFly = true;
                m_vFlyPos = vPos;
                m_fStartFlyTime = Time.time;
            vStartPos = effectObject.transform.position;
            vEndPos = vPos;
            m_fFlyTime = Vector3.Distance(vStartPos, vPos) / fSpeed;
            // Next() is never negative, so modulo 3 shifts the control point by 0, 1 or 2 whole
            // units in x and y; z stays in the start plane.
            vControlPos.x = vStartPos.x + EffectManager.Instance.random.Next() % 3;
            vControlPos.y = vStartPos.y + EffectManager.Instance.random.Next() % 3;
            vControlPos.z = vStartPos.z;

            if (effectAnimator != null)
            {
                effectAnimator.speed = 5;
            }

            if (rigidBody != null)
            {
                rigidBody.isKinematic = true;
            }
                m_funcEnd = funcEnd;
            }
        }

        /// <summary>
        /// Only effects whose animator was found in InitTransform respond; for others the call has
        /// no effect.
        /// </summary>
        public void SetAnimatorBool(string paramName, bool bParam)
        {
            if (effectObject != null)
            {
                if (effectAnimator != null)
                {
                    effectAnimator.SetBool(paramName, bParam);
                }
            }
        }

        /// <summary>
        /// Same condition as SetAnimatorBool: without an object and animator the trigger is
        /// dropped.
        /// </summary>
        public void SetAnimatorTrigger(string paramName)
        {
            if (effectObject != null)
            {
                if (effectAnimator != null)
                {
                    effectAnimator.SetTrigger(paramName);
                }
            }
        }

        public void SetEffectColliderName(string strColliderName)
        {
            m_strColliderName = strColliderName;
        }

        /// <summary>
        /// Requests a texture for the child renderers named strName. The key drops ".bundle" and
        /// the "t_" prefix after either slash style of the texture folder, because OnTextureLoaded
        /// finds entries by the loaded asset's name, while the load itself uses the unmodified
        /// path; for example "texture/t_foo.bundle" is keyed as "foo".
        /// </summary>
        public void AddTextureString(string strName, string _strTexurePath, Vector4 XPRect)
        {
            string strTexurePath = _strTexurePath.Replace(".bundle", "");
            strTexurePath = strTexurePath.Replace("texture\\" + "t_", "");
            strTexurePath = strTexurePath.Replace("texture/" + "t_", "");
        
            RenderString renderString;
            // A later request for the same key joins the existing list and is served by the
            // callback of the first load.
            if (pendingTextures.ContainsKey(strTexurePath))
            {
                renderString = new RenderString();
                renderString.strName = strName;
                renderString.XPRect = XPRect;
                pendingTextures[strTexurePath].Add(renderString);
            }
            else
            {
                List<RenderString> listRenderString = new List<RenderString>();
                renderString = new RenderString();
                renderString.strName = strName;
                renderString.XPRect = XPRect;
                listRenderString.Add(renderString);
                pendingTextures.Add(strTexurePath, listRenderString);
            
                AssetBundleManager.Instance.AddTask(_strTexurePath, OnTextureLoaded);
            }
        }

        /// <summary>
        /// Receives a loaded texture, removes its pending list and either applies it now to every
        /// matching MeshRenderer or, when the effect object is not loaded yet, parks it in
        /// loadedTextures for OnEffectLoaded. Assets that are null or whose name is not a pending
        /// key are ignored.
        /// </summary>
        private void OnTextureLoaded(UnityEngine.Object asset)
        {
            if (pendingTextures.Count <= 0)
            {
                return;
            }

            if (asset == null) return;

            if (!pendingTextures.ContainsKey(asset.name))
            {
                return;
            }

            List<RenderString> listRenderString = pendingTextures[asset.name];

            // Removed before applying, so a second callback for the same asset finds no entry and
            // returns.
            pendingTextures.Remove(asset.name);

            foreach(RenderString renderString in listRenderString)
            {
                if (effectObject == null)
                {
                    RenderRectString rectString = new RenderRectString();
                    rectString.TargetObject = asset;
                    rectString.XPRect = renderString.XPRect;
                    loadedTextures.Add(renderString.strName, rectString);
                }
                else
                {
                    Vector2 vOffset = new Vector2();
                    Vector2 vScale = new Vector2();

                    MeshRenderer[] meshRenderList = effectObject.GetComponentsInChildren<MeshRenderer>();
                    foreach (MeshRenderer meshRender in meshRenderList)
                    {
                        // Renderers are matched by GameObject name, so every child with that name
                        // gets the texture.
                        if (meshRender.gameObject.name == renderString.strName)
                        {
                            // Renderer.materials yields per-renderer material instances in Unity,
                            // so other objects sharing the material are not changed.
                            foreach (Material ma in meshRender.materials)
                            {
                                ma.SetTexture("_MainTex", asset as Texture);

                                // The rect holds x, y, width and height with y measured from the
                                // top, while Unity's texture offset counts from the bottom, hence
                                // offset y = 1 - h - y. For example rect (0.25, 0.1, 0.5, 0.4)
                                // gives offset (0.25, 0.5) and scale (0.5, 0.4); a rect whose
                                // squared length is 0.001 or less keeps the whole texture.
                                if (renderString.XPRect.sqrMagnitude > 0.001f)
                                {
                                    vOffset.x = renderString.XPRect.x;
                                        vOffset.y = 1 - renderString.XPRect.w - renderString.XPRect.y;
                                        vScale.x = renderString.XPRect.z;
                                        vScale.y = renderString.XPRect.w;

                                        ma.SetTextureOffset("_MainTex", vOffset);
                                        ma.SetTextureScale("_MainTex", vScale);
                                }
                            }
                        }
                    }

                }

            }

        }

        /// <summary>
        /// Cancels both pending loads, destroys the instantiated object and drops the cached
        /// components. Each step is skipped when already cleared, so repeated calls do nothing
        /// more.
        /// </summary>
        public void Destroy()
        {
            if (effectTaskId != 0) 
            {
                AssetBundleManager.Instance.RemoveTaskCallback(effectTaskId, OnEffectLoaded);
                effectTaskId = 0;
            }

            if (soundTaskId != 0)
            {
                AssetBundleManager.Instance.RemoveTaskCallback(soundTaskId, OnSoundLoaded);
                soundTaskId = 0;
            }

            if (effectObject != null)
            {
                UnityEngine.Object.Destroy(effectObject);
                effectObject = null;
            }

            audio = null;
            render = null;
            particlesystem = null;
        }

        /// <summary>
        /// Resolves the world point on character c for the given bind type. It returns false,
        /// leaving pos at (10000, 10000, 10000), for a null character, a missing object, a missing
        /// hand or weapon bone, or an unhandled type; callers then fall back to the character
        /// position raised by half its height.
        /// </summary>
        private bool GetBindPosition(CharacterBase c, EffectInstanceBindType type, out Vector3 pos)
        {
            pos = new Vector3(10000, 10000, 10000);

            if (c == null)
            {
                return false;
            }

            bool b = false;

            switch (type)
            {
                case EffectInstanceBindType.Body:
                    {
                        if (c.Object != null)
                        {
                            Transform transform = c.Object.transform.Find("Bip001");
                            if (transform != null)
                            {
                                pos = transform.position;
                                b = true;
                                // A dead hero or monster at ground height (y at most 0.01) uses
                                // the fighter's InitPos instead of the bone; the cast expects
                                // heroes and monsters to be Fighters.
                                if (c.IsDead() && c.Pos.y <= 0.01f && (c.IsHero() || c.IsMonster()))
                                {
                                    pos = ((Fighter)c).InitPos;
                                }
                            }
                            else
                            {
                                // A model without the Bip001 bone gets a point 1.5 units above its
                                // root, and this still counts as success.
                                pos = c.Object.transform.position + new Vector3(0, 1.5f, 0);
                                b = true;
                            }
                        }
                    }
                    break;
                case EffectInstanceBindType.Head:
                    {
                        if (c.Object != null)
                        {
                            pos.x = c.Object.transform.position.x;
                            // The head point is computed from the character's Height, not from a
                            // bone.
                            pos.y = c.Object.transform.position.y + c.Height * HeadHeightScale;
                            pos.z = c.Object.transform.position.z;
                            b = true;
                        }
                    }
                    break;
                case EffectInstanceBindType.Foot:
                    {
                        if (c.Object != null)
                        {
                            pos = c.Object.transform.position;

                            // Unlike Body, Foot swaps to InitPos for any dead hero or monster,
                            // whatever its height.
                            if (c.IsDead() && (c.IsHero() || c.IsMonster()))
                            {
                                pos = ((Fighter)c).InitPos;
                            }

                            b = true;
                        }
                    }
                    break;
                case EffectInstanceBindType.LeftHand:
                    {
                        if (c.Object != null)
                        {
                            Transform transform = c.Object.transform.Find(LeftHandBone);
                            if (transform != null)
                            {
                                pos = transform.position;
                                b = true;
                            }
                        }
                    }
                    break;
                case EffectInstanceBindType.RightHand:
                    {
                        if (c.Object != null)
                        {
                            Transform transform = c.Object.transform.Find(RightHandBone);
                            if (transform != null)
                            {
                                pos = transform.position;
                                b = true;
                            }
                        }
                    }
                    break;
                case EffectInstanceBindType.Weapon1:
                    {
                        if (c.Object != null)
                        {
                            Transform transform = c.Object.transform.Find("Bip001/Bip001 Prop1");
                            if (transform != null)
                            {
                                pos = transform.position;
                                b = true;
                            }
                        }
                    }
                    break;
                case EffectInstanceBindType.Weapon2:
                    {
                        if (c.Object != null)
                        {
                            Transform transform = c.Object.transform.Find("Bip001/Bip001 Prop2");
                            if (transform != null)
                            {
                                pos = transform.position;
                                b = true;
                            }
                        }
                    }
                    break;
                case EffectInstanceBindType.Floor:
                    {
                        if (c.Object != null)
                        {
                            pos = c.Object.transform.position;
                            // Floor keeps the character's x and z but takes y from the scene's
                            // default height.
                            pos.y = GamePortal.Instance.DefaultHeight;
                            b = true;
                        }
                    }
                    break;
                // Heroes use the BipRoot bone; other characters use their BoxCollider centre if
                // present, else BipRoot, else the root. In the bone and collider cases z is reset
                // to the root's z so the effect stays in the character's depth plane.
                case EffectInstanceBindType.Center:
                    {
                        if (c.Object != null)
                        {
                            if (c.IsHero())
                            {
                                Fighter s = c as Fighter;
                                pos = s.BipRoot.position;
                                pos.z = c.Object.transform.position.z;
                            }
                            else
                            {
                                BoxCollider collider = c.Object.GetComponent<BoxCollider>();
                                if (collider == null)
                                {
                                    Fighter s = c as Fighter;
                                    if (s.BipRoot != null)
                                    {
                                        pos = s.BipRoot.position;
                                        pos.z = c.Object.transform.position.z;
                                    }
                                    else
                                    {
                                        // Without a bip root the character's root position is
                                        // used.
                                        pos = c.Object.transform.position;
                                    }
                                }
                                else
                                {
                                    pos = c.Object.transform.TransformPoint(collider.center);
                                    //修正使特效在怪物身上的相同位置
                                    pos.z = c.Object.transform.position.z;
                                }
                            }

                            b = true;
                        }
                    }
                    break;
                default:
                    {
                        return false;
                    }
            }

            return b;
        }

        /// <summary>
        /// Places and configures the loaded object by effect type. Stand and Trace anchor on the
        /// caster, Target on the target, PhysicBall on the caster before launching it, UI types get
        /// UI layers and render queues. BindToCamera and SceneMask return early, as does an
        /// unhandled type, so they skip the common tail of random Distance, EffectScale and fight
        /// rotation. Called from OnEffectLoaded and from Update when a delayed effect becomes due.
        /// </summary>
        private void InitTransform()
        {
            if (effectObject == null)
            {
                return;
            }

            fSimulateTime = Context.fSimulateTime;

            if (Context.bKeepAlive)
            {
                // Kept-alive effects move to a fixed layer; the caster or target layer copying in
                // OnEffectLoaded and UpdateTransform skips them, though the fight-time Monster
                // layer still applies.
                CharacterBase.SetLayerRecursive(effectObject.transform, 20);
            }

            LifeTime = effectData.Life;

            Vector3 pos;

            switch (effectData.Type)
            {
                case EffectInstanceType.Stand:
                case EffectInstanceType.Trace:
                    {
                        if (Context != null)
                        {
                            if(effectData.Type == EffectInstanceType.Trace)
                            {
                                // Duration grows with distance: seconds = TraceTime / 10 ×
                                // distance, so TraceTime 2 over 15 units gives 3 seconds. A
                                // nonzero fElapsedOffset from the runner replaces it, and the
                                // lifetime becomes the duration plus 0.1.
                                float f1 = Vector3.Distance(Context.Origin, Context.Offset);

                                if (Context.fElapsedOffset == 0)
                                {
                                    TraceDuration = effectData.TraceTime / 10.0f * f1;
                                }
                                else
                                {
                                    TraceDuration = Context.fElapsedOffset;
                                }

                                LifeTime = TraceDuration + 0.1f;
                            }

                            // Without a caster the effect sits at Origin and returns, skipping
                            // offsets, mirroring and the common tail after the switch.
                            if (Context.Caster == null)
                            {
                                effectObject.transform.position = Context.Origin;
                                CurrentPos = Context.Origin;

                                return;
                            }

                            if (false == GetBindPosition(Context.Caster, effectData.BindType, out pos))
                            {
                                effectObject.transform.position = Context.Caster.Pos + new Vector3(0, Context.Caster.Height * 0.5f, 0);
                            }
                            else
                            {
                                effectObject.transform.position = pos;
                            }

                            CurrentPos = effectObject.transform.position;

                            if (effectData.FollowDirection && Context.Caster.Object != null)
                            {
                                effectObject.transform.forward = Context.Caster.Object.transform.forward;
                            }

                            // A caster with negative x scale faces the other way; the effect
                            // mirrors its x scale to match, and the else branch forces a positive
                            // x scale.
                            if (Context.Caster.Object != null && Context.Caster.Object.transform.localScale.x < 0)
                            {
                                Vector3 s2 = effectObject.transform.localScale;
                                s2.x = 0 - s2.x;
                                effectObject.transform.localScale = s2;
                            }
                            else
                            {
                                Vector3 s2 = effectObject.transform.localScale;
                                s2.x = Mathf.Abs(s2.x);
                                effectObject.transform.localScale = s2;
                            }

                            // Offsets are applied at raw size here, while UpdateTransform
                            // multiplies them by GamePortal's EffectScale when following.
                            pos = effectObject.transform.position;
                            if (Context.Caster != null && Context.Caster.Object != null && Context.Caster.Object.transform.localScale.x < 0)
                            {
                                pos.x += offsetX;
                            }
                            else
                            {
                                pos.x -= offsetX;
                            }
                            pos.y += offsetY;
                            pos.z += offsetZ;
                            effectObject.transform.position = pos;
                        }
                    }
                    break;
                case EffectInstanceType.Target:
                    {
                        if (Context != null)
                        {
                            // With no target the effect uses Context.Offset as a world point; if
                            // the target's bind point cannot be found it also falls back to Offset
                            // rather than the target's mid-height.
                            if (Context.Target == null)
                            {
                                CurrentPos = Context.Offset;
                                effectObject.transform.position = CurrentPos;
                            }
                            else
                            {
                                if (false == GetBindPosition(Context.Target, effectData.BindType, out pos))
                                {
                                    effectObject.transform.position = Context.Offset;
                                }
                                else
                                {
                                    effectObject.transform.position = pos;
                                }
                            }

                            CurrentPos = effectObject.transform.position;
                            // Facing and mirroring follow the caster even though the position
                            // follows the target; the offset mirror below follows the target's
                            // facing.
                            if (Context.Caster != null)
                            {
                                if (effectData.FollowDirection && Context.Caster.Object != null)
                                {
                                    effectObject.transform.forward = Context.Caster.Object.transform.forward;
                                }

                                //左右看
                                if (Context.Caster.Object != null && Context.Caster.Object.transform.localScale.x < 0)
                                {
                                    Vector3 s2 = effectObject.transform.localScale;
                                    s2.x = 0 - s2.x;
                                    effectObject.transform.localScale = s2;
                                }
                                else
                                {
                                    Vector3 s2 = effectObject.transform.localScale;
                                    s2.x = Mathf.Abs(s2.x);
                                    effectObject.transform.localScale = s2;
                                }
                            }

                            pos = effectObject.transform.position;
                            // A target with no object is treated as not flipped.
                            if (Context.Target != null && Context.Target.Object != null && Context.Target.Object.transform.localScale.x < 0)
                            {
                                pos.x += offsetX;
                            }
                            else
                            {
                                pos.x -= offsetX;
                            }
                            pos.y += offsetY;
                            pos.z += offsetZ;
                            effectObject.transform.position = pos;
                        }
                    }
                    break;
                // SpaceLink is not positioned here but still gets the common tail after the
                // switch.
                case EffectInstanceType.SpaceLink:
                    break;
                case EffectInstanceType.BindToCamera:
                    {
                        // Camera-bound effects return straight away, so they are never scaled,
                        // rotated or given a Distance here.
                        effectObject.transform.position = Camera.main.transform.position;
                    }
                    return;

                case EffectInstanceType.SceneMask:
                    {
                        effectAnimator = effectObject.GetComponentInChildren<Animator>();
                    }
                    return;

                // UI effects move to the plain or top UI layer, and every mesh gets a render
                // queue, with TopEffect picking the larger value, which Unity draws later.
                case EffectInstanceType.UIStand:
                case EffectInstanceType.UIStand_Top:
                    {
                        effectAnimator = effectObject.GetComponentInChildren<Animator>();
                        if (EffectInstanceType.UIStand == effectData.Type)
                            CharacterBase.SetLayerRecursive(effectObject.transform, LayerMask.NameToLayer("UI"));
                        else
                            CharacterBase.SetLayerRecursive(effectObject.transform, LayerMask.NameToLayer("UI_Effect"));

                        MeshRenderer[] meshRenders = effectObject.GetComponentsInChildren<MeshRenderer>();
                        foreach (MeshRenderer meshRender in meshRenders)
                        {
                            if (effectData.TopEffect)
                            {
                                meshRender.material.renderQueue = 3500;
                            }
                            else
                            {
                                meshRender.material.renderQueue = 3095;
                            }
                        }
                    }
                    break;
                // Builds a physics body at runtime: a 0.5-unit box collider with the game's
                // default physic material, frozen rotation, continuous collision detection so a
                // fast body does not pass through thin colliders, then one AddForce call with the
                // data's force values, which must all be set. bPhysicMoving is reset so
                // UpdateTransform waits for motion before watching for rest.
                case EffectInstanceType.PhysicBall:
                    {
                        effectAnimator = effectObject.GetComponentInChildren<Animator>();
                     
                        CharacterBase.SetLayerRecursive(effectObject.transform, LayerMask.NameToLayer("Physic"));

                        if (Context.Caster != null)
                        {
                            if (false == GetBindPosition(Context.Caster, effectData.BindType, out pos))
                            {
                                effectObject.transform.position = Context.Caster.Pos + new Vector3(0, Context.Caster.Height * 0.5f, 0);
                            }
                            else
                            {
                                effectObject.transform.position = pos;
                            }
                        }
                        else
                        {
                            effectObject.transform.position = Context.Origin;
                        }

                        CurrentPos = effectObject.transform.position;

                        rigidBody = effectObject.AddComponent<Rigidbody>();

                        BoxCollider collider = effectObject.AddComponent<BoxCollider>();
                        collider.center = Vector3.zero;
                        collider.size = new Vector3(0.5f, 0.5f, 0.5f);
                        collider.material = GamePortal.Instance.m_DefPhyMaterial;
                        rigidBody.isKinematic = false;
                        rigidBody.freezeRotation = true;
                        rigidBody.collisionDetectionMode = CollisionDetectionMode.Continuous;
                        rigidBody.AddForce(effectData.ForceX.Value, effectData.ForceY.Value, effectData.ForceZ.Value);
                        bPhysicMoving = false;
                    }
                    break;
                default:
                    return;
            }

            // Each placement gives the runner a random Distance in [0.5, 1.5).
            Context.Distance = (float)(Client.Instance.randomSource.NextDouble() + 0.5);

            initEulerAngles = effectObject.transform.localEulerAngles;

            // Top, time-independent effects outside preload get the highest queue value here,
            // which overrides the UI values set above for UI types.
            if (effectData.UnTimeScale && !m_PreLoad)
            {
                MeshRenderer[] meshRenders = effectObject.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer meshRender in meshRenders)
                {
                    if (effectData.TopEffect)
                    {
                        meshRender.material.renderQueue = 4000;
                    }
                }
            }

            // First scale pass with the global effect scale; OnEffectLoaded then multiplies by
            // scaleFactor times play speed, so the two compound. For example EffectScale 2 and
            // factor 0.5 at speed 1 give a net 1.
            ScaleInstance(GamePortal.Instance.EffectScale);

            // During a fight the rolled rotation replaces the object's rotation and the layer is
            // forced to Monster, overriding the layer choices above; UpdateTransform repeats this
            // every frame.
            if (CrashManager.Instance.IsFighting())
            {
                effectObject.transform.localEulerAngles = new Vector3(rotateX, rotateY, rotateZ);

                CharacterBase.SetLayerRecursive(effectObject.transform, LayerMask.NameToLayer("Monster"));
            }
        }

        /// <summary>
        /// Prepares the instance from data and requests the prefab; returns false only for null
        /// data. The order matters: collider lists are filled first, then effectData and StartTime,
        /// then a missing Origin or Offset is filled from bind points during a fight, and only then
        /// is the prefab requested when there is no start delay. A delayed effect is requested
        /// later by Update.
        /// </summary>
        public bool Load(EffectInstanceData data)
        {
            if (data == null)
            {
                return false;
            }

            int colliderID = 0;
            // A ColliderName that is not a whole number leaves colliderID at 0 and skips collider
            // setup; this path expects caster and target to be Fighters with objects.
            int.TryParse(Context.ColliderName, out colliderID);

            if(colliderID != 0)
            {
                Fighter collidedSourceObject = Context.Caster as Fighter;
                Fighter collidedTargetObject = Context.Target as Fighter;

                ColliderStartFrame = FightManager.Instance.m_nCurrFrameTime;

                //碰撞半径
                listColRaduis.Clear();
                listTargetDis.Clear();
                List<float> EffectColSize = SkillColliderManager.Instance.GetEffectColSize(data.ObjectName);
                if (EffectColSize != null)
                {
                    listColRaduis = new List<float>(EffectColSize.ToArray());

                    //新数据处理
                    List<Vector3> EffectColPos = SkillColliderManager.Instance.GetEffectColPos(data.ObjectName, 1);
                    if (EffectColPos != null)
                    {
                        int nColIndex = 0;
                        foreach (Vector3 colV in EffectColPos)
                        {
                            if (nColIndex >= listColRaduis.Count) { listTargetDis.Add(0); break; }
                            // Each local collider point is moved into world space by the caster's
                            // transform and only its x distance to the target is kept; for example
                            // a point at world x 4 with the target at x 1 stores 3.
                            Vector3 colVW = collidedSourceObject.Object.transform.TransformPoint(colV);
                            listTargetDis.Add(colVW.x - collidedTargetObject.Pos.x);

                            nColIndex++;
                        }
                    }
                }
            }

            HitNum = 0;
            effectData = data;
            // Time-independent effects measure from real time, so time scale and pauses do not
            // change their lifetime checks.
            StartTime = Time.time;
            if (effectData.UnTimeScale)
            {
                StartTime = Time.realtimeSinceStartup;
            }

            Vector3 p;
            if (CrashManager.Instance.IsFighting() && Context.Caster != null)
            {
                if (!GetBindPosition(Context.Caster, effectData.BindType, out p))
                {
                    p = Context.Caster.Pos + new Vector3(0, Context.Caster.Height * 0.5f, 0);
                }
                CurrentPos = p;
                // Vector3.zero marks Origin as not yet given, so the caster's bind point fills it;
                // a nonzero value from the runner is kept. Offset is filled from the target the
                // same way below.
                if (Context.Origin == Vector3.zero)
                {
                    Context.Origin = p;
                }
            }

            if (CrashManager.Instance.IsFighting() && Context.Target != null)
            {
                if (Context.Offset == Vector3.zero)
                {
                    if (!GetBindPosition(Context.Target, effectData.BindType, out p))
                    {
                        p = Context.Target.Pos + new Vector3(0, Context.Target.Height * 0.5f, 0);
                    }
                    Context.Offset = p;
                }
            }

            // Without a delay the instance is visible at once and its prefab is requested now;
            // self-cast effects use the immediate request, others the queued one.
            if (data.StartDelay <= 0)
            {
                IsVisible = true;

                if (Context.IsSelfCaster)
                {
                    effectTaskId = AssetBundleManager.Instance.AddTaskCachedImmediate(effectData.Path, OnEffectLoaded);
                }
                else
                {
                    effectTaskId = AssetBundleManager.Instance.AddTaskCachedQueued(effectData.Path, OnEffectLoaded);
                }
            }

            return true;
        }

        /// <summary>
        /// Load callback that replaces any previous object with a fresh instance kept across scene
        /// loads, then runs setup in a fixed order: sound, camera animation, visibility, hit-point
        /// counting, random rolls, InitTransform, layers, play-speed scale, unscaled animators,
        /// particle hiding, and last the textures that arrived early. The rolls must come before
        /// InitTransform because it reads the offsets and rotations.
        /// </summary>
        private void OnEffectLoaded(UnityEngine.Object asset)
        {
            if (null != effectObject)
            {
                UnityEngine.Object.Destroy(effectObject);
                effectObject = null;
            }

            if (asset != null)
            {
                effectObject = UnityEngine.Object.Instantiate(asset) as GameObject;
                UnityEngine.Object.DontDestroyOnLoad(effectObject);
            }

            if (effectObject != null)
            {
                // Sound is skipped while muted or while the loading dialog shows; a sound set on
                // the runner takes precedence over the data's sound.
                if (!UserSettings.Instance.MuteSound && !SceneManager.Instance.IsLoadingDialogVisible())
                {
                    if (Context.Sound != null && Context.Sound.Length > 0)
                    {
                        if (Context.IsSelfCaster)
                        {
                            soundTaskId = AssetBundleManager.Instance.AddTaskCachedImmediate(Context.Sound, OnSoundLoaded);
                        }
                        else
                        {
                            soundTaskId = AssetBundleManager.Instance.AddTaskCachedQueued(Context.Sound, OnSoundLoaded);
                        }
                    }
                    else if (effectData.Sound != null && effectData.Sound.Length > 0)
                    {
                        if (Context.IsSelfCaster)
                        {
                            soundTaskId = AssetBundleManager.Instance.AddTaskCachedImmediate(effectData.Sound, OnSoundLoaded);
                        }
                        else
                        {
                            soundTaskId = AssetBundleManager.Instance.AddTaskCachedQueued(effectData.Sound, OnSoundLoaded);
                        }
                    }
                }
            }

            // The camera animation plays even when no object could be created.
            if (effectData.CameraAnim != null && effectData.CameraAnim.Length > 0)
            {
                CameraManager.Instance.PlayAnim(effectData.CameraAnim);
            }

            // For a delayed effect, visibility depends on whether the delay has passed on
            // Time.time when the asset arrives.
            if (effectData.StartDelay > 0)
            {
                if(Time.time - StartTime >= effectData.StartDelay)
                {
                    IsVisible = true;
                    SetVisible(IsVisible);
                }
                else
                {
                    IsVisible = false;
                    SetVisible(IsVisible);
                }
            }
            else
            {
                IsVisible = true;
                SetVisible(IsVisible);
            }

            //如果物体webplayer中有sphere碰撞，则计入碰撞检查
            if (effectObject != null && effectData.Type != EffectInstanceType.PhysicBall)
            {
                UnityEngine.SphereCollider[] SphereColliderList = effectObject.GetComponentsInChildren<UnityEngine.SphereCollider>();

                if (SphereColliderList.Length > 0)
                {
                    if (Context.ColliderName != null && Context.ColliderName != "")
                    {
                        if (Context.Caster != null && Context.Caster.IsHero())
                        {
                            int nSkillID = int.Parse(Context.ColliderName);
                            
                            if (FightManager.Instance.m_dicSkillHitPoint.ContainsKey(nSkillID))
                            {
                                FightManager.Instance.m_dicSkillHitPoint[nSkillID] += (uint)SphereColliderList.Length;
                            }
                            else
                            {
                                FightManager.Instance.m_dicSkillHitPoint.Add(nSkillID, (uint)SphereColliderList.Length);
                            }

                            Fighter colSourceObject = Context.Caster as Fighter;
                            // For skills other than the manual one, if the skill's collider data
                            // lists no targets at all, the spheres are recorded as missed attack
                            // hits for the current team.
                            if (nSkillID != colSourceObject.ManualSkillId)
                            {
                                DataSkill dataSkill = DataSkillManager.GetInstance().GetDataBySkillID(nSkillID);
                                if (dataSkill != null)
                                {
                                    SkillColliderData skillColliderData = SkillColliderManager.Instance.GetSkillColliderData(dataSkill.ColliderID);
                                    if (skillColliderData != null)
                                    {
                                        //目标不存在，计算碰撞丢失点
                                        int tTargetCount = 0;
                                        for (int i = 0; i < skillColliderData.data.Count; i++)
                                        {
                                            tTargetCount += skillColliderData.data[i].lCollider.Count;
                                        }

                                        if (tTargetCount <= 0)
                                        {
                                            FightManager.Instance.CurrTeam.AddAttackHitNum(SphereColliderList.Length, false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            System.Random random = new System.Random();
            // Each roll is min + r × (max - min) with r in [0, 1); for example Scale 0.8 to 1.2
            // with r = 0.5 gives 1.0. Equal min and max give exactly that value.
            scaleFactor = (float)(random.NextDouble() * (effectData.Scale.max - effectData.Scale.min)) + effectData.Scale.min;
            offsetX = (float)(random.NextDouble() * (effectData.OffsetX.max - effectData.OffsetX.min)) + effectData.OffsetX.min;
            offsetY = (float)(random.NextDouble() * (effectData.OffsetY.max - effectData.OffsetY.min)) + effectData.OffsetY.min;
            offsetZ = (float)(random.NextDouble() * (effectData.OffsetZ.max - effectData.OffsetZ.min)) + effectData.OffsetZ.min;

            rotateX = (float)(random.NextDouble() * (effectData.RotateX.max - effectData.RotateX.min)) + effectData.RotateX.min;
            rotateY = (float)(random.NextDouble() * (effectData.RotateY.max - effectData.RotateY.min)) + effectData.RotateY.min;
            rotateZ = (float)(random.NextDouble() * (effectData.RotateZ.max - effectData.RotateZ.min)) + effectData.RotateZ.min;

            InitTransform();

            if (effectObject != null)
            {
                // In fight-break mode every animator runs at the configured BreakModeSpeed.
                if (FightManager.Instance.IsFightBreak())
                {
                    Animator[] componentList = effectObject.GetComponentsInChildren<Animator>();

                    foreach(Animator animator in componentList)
                    {
                        animator.speed = GameConfig.Instance.GetFloat("BreakModeSpeed");
                    }
                }

                //设置特效池的层次
                if (effectData.Type == EffectInstanceType.SceneMask)
                {
                    CharacterBase.SetLayerRecursive(effectObject.transform, LayerMask.NameToLayer("SceneMask"));
                }
                else if (effectData.Type == EffectInstanceType.UIStand || effectData.Type == EffectInstanceType.UIStand_Top || effectData.Type == EffectInstanceType.PhysicBall)
                {
                    
                }
                else if (!Context.bKeepAlive)
                {
                    // Top effects go to the Skill layer, except children already on the Collider
                    // layer, which keep their layer.
                    if (effectData.TopEffect)
                    {
                        effectObject.layer = LayerMask.NameToLayer("Skill");
                        Transform[] trans = effectObject.GetComponentsInChildren<Transform>();
                        foreach (Transform t in trans)
                        {
                            if (t.gameObject.layer != LayerMask.NameToLayer("Collider"))
                            {
                                t.gameObject.layer = LayerMask.NameToLayer("Skill");
                            }
                        }
                    }
                    else if (Context != null)
                    {
                        // Stand and all other types take the caster's layer first, Target types
                        // the target's first, each falling back to the other.
                        switch (effectData.Type)
                        {
                            case EffectInstanceType.Stand:
                            default:
                                {
                                    if (Context.Caster != null && Context.Caster.Object != null)
                                    {
                                        CharacterBase.SetLayerRecursive(effectObject.transform, Context.Caster.Object.layer);
                                    }
                                    else if (Context.Target != null && Context.Target.Object != null)
                                    {
                                        CharacterBase.SetLayerRecursive(effectObject.transform, Context.Target.Object.layer);
                                    }
                                }
                                break;
                            case EffectInstanceType.Target:
                                {
                                    if (Context.Target != null && Context.Target.Object != null)
                                    {
                                        CharacterBase.SetLayerRecursive(effectObject.transform, Context.Target.Object.layer);
                                    }
                                    else if (Context.Caster != null && Context.Caster.Object != null)
                                    {
                                        CharacterBase.SetLayerRecursive(effectObject.transform, Context.Caster.Object.layer);
                                    }
                                }
                                break;
                        }
                    }
                }

                // Second scale pass; a non-positive product, such as a play speed of 0, leaves the
                // scale unchanged.
                float f = scaleFactor * Context.PlaySpeed;
                if (f > 0) { ScaleInstance(f); }

                // Animators then ignore Time.timeScale, matching the real-time clock used for the
                // lifetime.
                if (effectData.UnTimeScale)
                {
                    Animator[] componentList = effectObject.GetComponentsInChildren<Animator>();
                    foreach(Animator animator in componentList)
                    {
                        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
                    }
                }

                // Deactivating the particle GameObjects also hides everything below them.
                if(UserSettings.Instance.m_HideEffectParticle)
                {
                    ParticleSystem[] ParticleSystemList = effectObject.GetComponentsInChildren<ParticleSystem>();
                    foreach(ParticleSystem pcSys in ParticleSystemList)
                    {
                        pcSys.gameObject.SetActive(false);
                    }

                }
            }

            // Textures that finished loading before the object existed are applied here. They
            // are skipped when no object was created.
            if (effectObject != null)
            foreach (var a in loadedTextures)
            {
                MeshRenderer[] meshRenderList = effectObject.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer meshRender in meshRenderList)
                {
                    if (meshRender.gameObject.name == a.Key)
                    {
                        foreach (Material ma in meshRender.materials)
                        {
                            ma.SetTexture("_MainTex", a.Value.TargetObject as Texture);

                            Vector4 XPRect = a.Value.XPRect;

                            if (XPRect.sqrMagnitude > 0.001f)
                            {
                                Vector2 vOffset = new Vector2(XPRect.x, 1 - XPRect.w - XPRect.y);
                                Vector2 vScale = new Vector2(XPRect.z, XPRect.w);
                                ma.SetTextureOffset("_MainTex", vOffset);
                                ma.SetTextureScale("_MainTex", vScale);
                            }
                        }
                    }
                }
            }

            // Cleared even when no object exists, so textures parked before a failed load are
            // dropped.
            loadedTextures.Clear();
        }

        /// <summary>
        /// Adds a new AudioSource to the effect root and plays the clip. Nothing happens when
        /// muted, when the asset is not an AudioClip or when the object is gone; SetVisible later
        /// finds a source with GetComponent.
        /// </summary>
        private void OnSoundLoaded(UnityEngine.Object asset)
        {
            if (UserSettings.Instance.MuteSound)
            {
                return;
            }

            if (asset != null)
            {
                AudioClip clip = asset as AudioClip;
                if (clip != null && effectObject != null)
                {
                    audio = effectObject.AddComponent<AudioSource>();
                    if (audio != null)
                    {
                        audio.minDistance = 100;
                        audio.clip = clip;

                        audio.Play();
                    }
                }
            }
        }
        /// <summary>
        /// Recursively multiplies start size, start speed and local scale for each object in the
        /// subtree that has a particle system; objects without one keep their scale, but their
        /// children are still visited. Since child transforms inherit parent scale, a nested
        /// particle object ends up scaled by its own factor times its ancestors'.
        /// </summary>
        private void ScaleParticles(GameObject gameObject, float scale)
        {
            if (gameObject == null)
            {
                return;
            }

            if(scale <= 0)
            {
                return;
            }

            ParticleSystem particle = gameObject.particleSystem;
            if (particle != null)
            {
                particle.startSize *= scale;
                particle.startSpeed *= scale;
                gameObject.transform.localScale *= scale;
            }

            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                Transform t = gameObject.transform.GetChild(i);
                if (t != null && t.gameObject != null)
                {
                    ScaleParticles(t.gameObject, scale);
                }
            }
        }

        /// <summary>
        /// Recursively enables or disables each renderer and plays or stops each particle system in
        /// a subtree; unlike SetVisible it caches nothing.
        /// </summary>
        private void SetObjectVisible(GameObject gameObject, bool visible)
        {
            if (gameObject == null)
            {
                return;
            }

            if (gameObject.renderer != null)
            {
                gameObject.renderer.enabled = visible;
            }

            if (gameObject.particleSystem != null)
            {
                if (visible)
                {
                    gameObject.particleSystem.Play();
                }
                else
                {
                    gameObject.particleSystem.Stop();
                }
            }

            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                Transform t = gameObject.transform.GetChild(i);
                if (t != null && t.gameObject != null)
                {
                    SetObjectVisible(t.gameObject, visible);
                }
            }
        }

        /// <summary>
        /// Sets an absolute uniform scale while keeping the mirror sign of x; for example current x
        /// -0.5 with scale 2 gives (-2, 2, 2). Particles and trails are not rescaled, unlike
        /// ScaleInstance.
        /// </summary>
        public void SetEffectScale(float scale)
        {
            if (effectObject != null)
            {
                Vector3 localScale = effectObject.transform.localScale;
                localScale.Set(localScale.x > 0 ? scale : -scale, scale, scale);
                effectObject.transform.localScale = localScale;
            }
        }

        /// <summary>
        /// Multiplies the root scale, every trail width including trails on inactive objects, and
        /// through ScaleParticles each particle system below the root. Repeated calls compound. The
        /// root's own particle settings are not changed, only those of its children.
        /// </summary>
        public void ScaleInstance(float scale)
        {
            if (effectObject == null)
            {
                return;
            }

            if(scale <= 0)
            {
                return;
            }
            effectObject.transform.localScale *= scale;

            TrailRenderer[] listTrailRenderer = effectObject.GetComponentsInChildren<TrailRenderer>(true);
            foreach (TrailRenderer tr in listTrailRenderer)
            {
                if(tr != null)
                {
                    tr.startWidth *= scale;
                    tr.endWidth *= scale;
                }
            }
        

            for (int i = 0; i < effectObject.transform.childCount; i++)
            {
                Transform t = effectObject.transform.GetChild(i);
                if (t != null && t.gameObject != null)
                {
                    ScaleParticles(t.gameObject, scale);
                }
            }

        }

        /// <summary>
        /// Multiplies the alpha of _Color and _TintColor on every material of every renderer,
        /// inactive ones included; values outside 0 to 1 are ignored. The change is relative, so
        /// alpha 0.5 applied twice leaves a quarter, and callers pass a ratio to reach a target
        /// level.
        /// </summary>
        public void FadeMaterials(float alpha)
        {
            if(alpha < 0 || alpha > 1.0f)
            {
                return;
            }

            if (effectObject == null)
            {
                return;
            }

            //透明所有Renderer及其子Material
            Renderer[] rendererList = effectObject.GetComponentsInChildren<Renderer>(true);
            if (rendererList == null)
            {
                return;
            }

            foreach (Renderer r in rendererList)
            {
                if (r == null) { continue; }
                // Renderer.materials gives per-renderer instances, so the fade does not reach
                // other objects sharing a material.
                Material[] ml = r.materials;
                foreach (Material m in ml)
                {
                    if (m.HasProperty(ColorProperty))
                    {
                        Vector4 v = m.GetVector(ColorProperty);
                        v.w *= alpha;
                        m.SetVector(ColorProperty, v);
                    }

                    if (m.HasProperty(TintColorProperty))
                    {
                        Vector4 v = m.GetVector(TintColorProperty);
                        v.w *= alpha;
                        m.SetVector(TintColorProperty, v);
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the whole effect: audio plays or stops, the root renderer and particle
        /// system toggle, and children are handled by SetObjectVisible. It also resets
        /// fRealStartTime so time-independent particle stepping measures from this moment.
        /// </summary>
        public void SetVisible(bool visible)
        {
            if (effectObject == null)
            {
                return;
            }

            if (audio == null)
            {
                audio = effectObject.GetComponent<AudioSource>();
            }

            if (audio != null)
            {
                if (visible)
                {
                    audio.Play();
                }
                else
                {
                    audio.Stop();
                }
            }

            if (render == null)
            {
                render = effectObject.renderer;
            }

            if (render != null)
            {
                render.enabled = visible;
            }

            if (particlesystem == null)
            {
                particlesystem = effectObject.particleSystem;
            }

            if (particlesystem != null)
            {
                if (visible)
                {
                    particlesystem.Play();
                }
                else
                {
                    particlesystem.Stop();
                }
			}

            for (int i = 0; i < effectObject.transform.childCount; i++)
            {
                Transform t = effectObject.transform.GetChild(i);
                if (t != null && t.gameObject != null)
                {
                    SetObjectVisible(t.gameObject, visible);
                }
            }

            fRealStartTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Handles a hit of this effect's collider on the target, and returns at once unless the
        /// ShowPlayerName setting is on. In skill-aiming state it spawns spheres for the target's
        /// colliders (red), the effect's colliders (green) and the trigger point (blue), registers
        /// them in the attack action's DebugColliderObjects and stops time. Then, when caster,
        /// target and skill data are found, it counts hero hits per skill and passes the hit to the
        /// caster's AttackAction.
        /// </summary>
        private void OnColliderTrigger(Vector3 vPos, float fRaduis, float fTargetDis, Vector3 vCollider)
        {
            if (!UserSettings.Instance.ShowPlayerName) 
            { 
                return; 
            }

            // Convert.ToInt32 throws for a ColliderName that is not a number, unlike the TryParse
            // in Load.
            int nHitTaskID = System.Convert.ToInt32(this.Context.ColliderName);

            Fighter attacker = Context.Caster as Fighter;
            Fighter defender = Context.Target as Fighter;

            //记录日志
            if (FightManager.Instance.IsEnableFightLog()) 
            {
                FightManager.Instance.AddFightLog(attacker, defender, FightManager.Instance.IsManualSkillState(), nHitTaskID, colliderIndex, null);
            }

            //碰撞半径
            Int32 len = listColRaduis.Count;

            if (FightManager.Instance.IsSkillAimingState)
            {
                AttackAction tXPNetwork = attacker.Actions[ActionState.Attack] as AttackAction;

                SphereCollider[] SphereColliderList = defender.Object.GetComponentsInChildren<SphereCollider>();
                List<Vector3> lColPoint = defender.GetCol();
                int tTargetColliderLen = 0;
                foreach (Vector3 vV in lColPoint)
                {
                    GameObject ColGo = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    ColGo.layer = LayerMask.NameToLayer("Collider");
                    ColGo.transform.parent = defender.Object.transform;
                    ColGo.transform.localPosition = vV;
                    // Target spheres use lColScale directly as their diameter, while effect
                    // spheres below double each radius from listColRaduis, which needs at least
                    // one radius per collider position.
                    ColGo.transform.localScale = new Vector3(defender.lColScale[tTargetColliderLen], defender.lColScale[tTargetColliderLen], defender.lColScale[tTargetColliderLen]);
                    ColGo.GetComponent<Renderer>().material.color = new Color(1, 0, 0);
                    ColGo.name = "TargetCol" + tTargetColliderLen;

                    tXPNetwork.DebugColliderObjects.Add(ColGo);
                    tTargetColliderLen++;
                }

                int tColliderLen = 0;
                List<Vector3> ecolV = SkillColliderManager.Instance.GetEffectColPos(this.effectObject.name, colliderIndex);
                foreach (Vector3 vV in ecolV)
                {
                    GameObject ColGo = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    ColGo.layer = LayerMask.NameToLayer("Collider");
                    ColGo.transform.parent = this.effectObject.transform;
                    ColGo.transform.localPosition = vV;
                    ColGo.transform.localScale = new Vector3(listColRaduis[tColliderLen] * 2.0f, listColRaduis[tColliderLen] * 2.0f, listColRaduis[tColliderLen] * 2.0f);
                    ColGo.GetComponent<Renderer>().material.color = new Color(0, 1, 0);

                    tXPNetwork.DebugColliderObjects.Add(ColGo);
                    ColGo.name = "EffectColDat" + tColliderLen + " " + colliderIndex;
                    tColliderLen ++;
                }

                //触发球
                tColliderLen = 0;
                GameObject TriggerColGo1 = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                TriggerColGo1.layer = LayerMask.NameToLayer("Collider");
                TriggerColGo1.transform.parent = defender.Object.transform;
                TriggerColGo1.transform.position = vPos;
                TriggerColGo1.transform.localScale = new Vector3(fRaduis * 2.0f, fRaduis * 2.0f, fRaduis * 2.0f);
                TriggerColGo1.renderer.material.color = new Color(0, 0, 1);
                TriggerColGo1.name = "TriggerCol";

                tXPNetwork.DebugColliderObjects.Add(TriggerColGo1);

                TimeSystem.StopTime();
            }

            DataSkill dataSkill = null;


            dataSkill = DataSkillManager.GetInstance().GetDataBySkillID(nHitTaskID);

            ColliderData collier = null;
            if (Context.Caster != null && Context.Target != null)
            {
                if (dataSkill != null)
                {
                    SkillColliderData skillColliderData = SkillColliderManager.Instance.GetSkillColliderData(dataSkill.ColliderID);
                    if (skillColliderData == null)
                    {
                        return;
                    }

                    AttackAction attackAction = Context.Caster.Actions[ActionState.Attack] as AttackAction;
                    if (attackAction == null) return;

                    collier = skillColliderData.GetColliderData(0);

                    if (Context.Caster.IsHero())
                    {
                        if (FightManager.Instance.m_dicSkillHit.ContainsKey(dataSkill.SkillID))
                        {
                            FightManager.Instance.m_dicSkillHit[dataSkill.SkillID] += 1;
                        }
                        else
                        {
                            FightManager.Instance.m_dicSkillHit.Add(dataSkill.SkillID, (UInt32)1);
                        }
                    }

                    // The last two arguments are the collider count and each collider's share; for
                    // example 4 radii give 4 and 0.25.
                    attackAction.OnAttackHit(attacker, defender, dataSkill, skillColliderData, HitNum, len, (float)1.0f / len);
                }
            }
        }

        /// <summary>
        /// Planar distance from x and y only, ignoring z; for example (0, 0, 5) to (3, 4, 0) gives
        /// 5.
        /// </summary>
        float Distance(Vector3 v1, Vector3 v2)
        {
            return (float)Math.Sqrt((v1.x - v2.x) * (v1.x - v2.x) + (v1.y - v2.y) * (v1.y - v2.y));
        }

        /// <summary>
        /// Collider set index passed to GetEffectColPos and to the fight log.
        /// </summary>
        Int32 colliderIndex = 0;

        /// <summary>
        /// True once the effect is due to show; with a start delay, false in Update means the
        /// prefab has not been requested yet.
        /// </summary>
        public bool IsVisible { get; set; }

        public void FixedUpdate()
        {
        }

        /// <summary>
        /// Per-frame driver with two branches over the same steps. Time-independent effects, unless
        /// the DlgActHelp dialog is open, run on real time and step particles by hand; the rest run
        /// on Time.time, may finish as preloads and may fade. Both end the effect once LifeTime has
        /// passed after StartDelay, request the delayed prefab when due, and then move the object
        /// through UpdateTransform.
        /// </summary>
        public void Update()
        {
            if (effectData.UnTimeScale && !Singleton<UIManager>.singleton.IsVisible("DlgActHelp"))
            {
                if (Context == null)
                {
                    return;
                }

                // For example StartTime 10, StartDelay 0.5 and LifeTime 2 end the effect at real
                // time 12.5.
                if (LifeTime > 0 && Time.realtimeSinceStartup - StartTime - effectData.StartDelay >= LifeTime)
                {
                    IsFinished = true;
                    Destroy();
                    return;
                }

                if (effectData.StartDelay > 0 && IsVisible == false)
                {
                    if (Time.realtimeSinceStartup - StartTime >= effectData.StartDelay)
                    {
                        if (Context.IsSelfCaster)
                        {
                            effectTaskId = AssetBundleManager.Instance.AddTaskCachedImmediate(effectData.Path, OnEffectLoaded);
                        }
                        else
                        {
                            effectTaskId = AssetBundleManager.Instance.AddTaskCachedQueued(effectData.Path, OnEffectLoaded);
                        }

                        IsVisible = true;

                        InitTransform();

                        SetVisible(IsVisible);
                    }
                }

                if (effectObject == null)
                {
                    return;
                }

                // Particles are stepped by the real time since the last frame or since SetVisible,
                // without restarting, so they advance whatever Time.timeScale is. The root system
                // is stepped first and skipped in the child loop, which would otherwise include it
                // and step it twice.
                if (effectObject.particleSystem != null)
                {
                    effectObject.particleSystem.Simulate(Time.realtimeSinceStartup - fRealStartTime, false, false);
                }
                foreach (var item in effectObject.GetComponentsInChildren<ParticleSystem>())
                {
                    if (item != effectObject.particleSystem)
                    {
                        item.Simulate(Time.realtimeSinceStartup - fRealStartTime, false, false);
                    }
                }

                fRealStartTime = Time.realtimeSinceStartup;

                UpdateTransform();
            }
            else
            {
                if (Context == null)
                {
                    return;
                }

                if (LifeTime > 0 && Time.time - StartTime - effectData.StartDelay >= LifeTime)
                {
                    IsFinished = true;
                    Destroy();
                    return;
                }

                if (effectData.StartDelay > 0 && IsVisible == false)
                {
                    if (Time.time - StartTime >= effectData.StartDelay)
                    {
                        if (Context.IsSelfCaster)
                        {
                            effectTaskId = AssetBundleManager.Instance.AddTaskCachedImmediate(effectData.Path, OnEffectLoaded);
                        }
                        else
                        {
                            effectTaskId = AssetBundleManager.Instance.AddTaskCachedQueued(effectData.Path, OnEffectLoaded);
                        }

                        IsVisible = true;

                        InitTransform();

                        SetVisible(IsVisible);
                    }
                }

                // A preload instance finishes and is destroyed as soon as its object exists,
                // before any movement or fade.
                if (m_PreLoad && effectObject != null)
                {
                    IsFinished = true;
                    Destroy();
                    return;
                }

                if (IsVisible == false || IsFinished)
                {
                    return;
                }

                // The fade starts FadeOutTime before Life ends, with t counted from the end of
                // StartDelay. For example, with Life 3 and FadeOutTime 1, at t = 2.5 alpha is
                // (3 - 2.5) / 1 = 0.5. FadeMaterials multiplies the current alpha, so only the
                // change since the last applied alpha is passed.
                if (effectData.FadeOutTime > 0 && Time.time - StartTime - effectData.StartDelay >= effectData.Life - effectData.FadeOutTime && effectData.Life > 0)
                {
                    float f = effectData.Life - (Time.time - StartTime - effectData.StartDelay);
                    float f2 = Mathf.Clamp01(f / effectData.FadeOutTime);

                    // fFadeApplied starts at 1; once the level reaches 0 it stays 0 and no further
                    // fade calls happen, leaving the materials fully transparent.
                    if (fFadeApplied > 0)
                    {
                        FadeMaterials(f2 / fFadeApplied);
                        fFadeApplied = f2;
                    }
                }

                UpdateTransform();
            }
        }

        /// <summary>
        /// Moves the object each frame. A flying effect follows only its curve. Otherwise the type
        /// decides: Stand follows the caster and Target the target when FollowPosition is set,
        /// Trace travels a line or curve, BindToCamera sticks to the camera, UI types sit at
        /// Context.Offset, and PhysicBall reports where it came to rest. After that the fight-time
        /// rotation and Monster layer, or outside a fight the layer refresh the runner asks for,
        /// are applied.
        /// </summary>
        private void UpdateTransform()
        {
            if (effectObject == null)
            {
                return;
            }

            if (m_bFly)
            {
                // The flight is a quadratic Bézier built from nested lerps: start to control and
                // control to end are each lerped by f, then lerped between by f, with f the
                // elapsed share of the flight time capped at 1. For example f 0.5 with start
                // (0,0), control (2,2) and end (4,0) gives (2,1).
                float f = ((float)Time.time - m_fStartFlyTime) / m_fFlyTime;

                if (f > 0)
                {
                    if (f > 1) { f = 1; }

                    float f_vStartPos_x = vStartPos.x + (vControlPos.x - vStartPos.x) * (f * 1);
                    float f_vStartPos_y = vStartPos.y + (vControlPos.y - vStartPos.y) * (f * 1);
                    float f_vStartPos_z = vStartPos.z + (vControlPos.z - vStartPos.z) * (f * 1);
                    float f_vEndPos_x = vControlPos.x + (vEndPos.x - vControlPos.x) * (f * 1);
                    float f_vEndPos_y = vControlPos.y + (vEndPos.y - vControlPos.y) * (f * 1);
                    float f_vEndPos_z = vControlPos.z + (vEndPos.z - vControlPos.z) * (f * 1);

                    Vector3 vPos = effectObject.transform.position;
                    vPos.x = f_vStartPos_x + (f_vEndPos_x - f_vStartPos_x) * (f * 1);
                    vPos.y = f_vStartPos_y + (f_vEndPos_y - f_vStartPos_y) * (f * 1);
                    vPos.z = f_vStartPos_z + (f_vEndPos_z - f_vStartPos_z) * (f * 1);

                    effectObject.transform.position = vPos;
                    if (f >= 1)
                    {
                        IsFinished = true;

                        // On arrival the effect is marked finished and destroyed before the end
                        // callback runs with Context.nID.
                        Destroy();

                        effectObject = null;
                        if (m_funcEnd != null)
                        {
                            m_funcEnd(Context.nID);
                        }
                    }
                }
                return;
            }
            else
            {
                switch (effectData.Type)
                {
                    case EffectInstanceType.Stand:
                        {
                            if (Context != null && effectData.FollowPosition)
                            {
                                if (Context.Caster != null)
                                {
                                    Vector3 p;
                                    if (!GetBindPosition(Context.Caster, effectData.BindType, out p))
                                    {
                                        effectObject.transform.position = Context.Caster.Pos + new Vector3(0, Context.Caster.Height * 0.5f, 0);
                                    }
                                    else
                                    {
                                        effectObject.transform.position = p;
                                    }

                                    Vector3 pos = effectObject.transform.position;
                                    if (Context.Caster != null && Context.Caster.Object != null && Context.Caster.Object.transform.localScale.x < 0)
                                    {
                                        // Following applies offsets scaled by EffectScale,
                                        // mirrored by the caster's facing as in InitTransform.
                                        pos.x += offsetX * GamePortal.Instance.EffectScale;
                                    }
                                    else
                                    {
                                        pos.x -= offsetX * GamePortal.Instance.EffectScale;
                                    }
                                    pos.y += offsetY * GamePortal.Instance.EffectScale;
                                    pos.z += offsetZ * GamePortal.Instance.EffectScale;
                                    effectObject.transform.position = pos;

                                    if (effectData.FollowDirection && Context.Caster != null && Context.Caster.Object != null)
                                    {
                                        effectObject.transform.forward = Context.Caster.Object.transform.forward;
                                    }
                                }
                            }
                        }
                        break;
                    case EffectInstanceType.Target:
                        {
                            if (Context != null && Context.Target != null && effectData.FollowPosition)
                            {
                                Vector3 p;
                                if (false == GetBindPosition(Context.Target, effectData.BindType, out p))
                                {
                                    effectObject.transform.position = Context.Target.Pos + new Vector3(0, Context.Target.Height * 0.5f, 0);
                                }
                                else
                                {
                                    effectObject.transform.position = p;
                                }

                                Vector3 pos = effectObject.transform.position;
                                if (Context.Target != null && Context.Target.Object != null && Context.Target.Object.transform.localScale.x < 0)
                                {
                                    pos.x += offsetX * GamePortal.Instance.EffectScale;
                                }
                                else
                                {
                                    pos.x -= offsetX * GamePortal.Instance.EffectScale;
                                }
                                pos.y += offsetY * GamePortal.Instance.EffectScale;
                                pos.z += offsetZ * GamePortal.Instance.EffectScale;
                                effectObject.transform.position = pos;
                            }

                            // Facing follows the caster even when FollowPosition is off.
                            if (effectData.FollowDirection && Context.Caster != null && Context.Caster.Object != null)
                            {
                                effectObject.transform.forward = Context.Caster.Object.transform.forward;
                            }
                        }
                        break;
                    case EffectInstanceType.Trace:
                        {
                            if (Context != null)
                            {
                                switch (effectData.InstanceTraceType)
                                {
                                    // Line moves from CurrentPos to the target's body point, or to
                                    // Offset without a target, re-read every frame so a moving
                                    // target is chased. For example with TraceDuration 2, half a
                                    // second after the delay the object is a quarter of the way.
                                    // Offsets are then added without mirroring.
                                    case TraceType.Line:
                                        {
                                            Vector3 p;
                                            if (Context.Target != null)
                                            {
                                                if (!GetBindPosition(Context.Target, EffectInstanceBindType.Body, out p))
                                                {
                                                    p = Context.Target.Pos + new Vector3(0, Context.Target.Height * 0.5f, 0);
                                                }
                                            }
                                            else
                                            {
                                                p = Context.Offset;
                                            }

                                            
                                            // A zero duration snaps straight to the goal without
                                            // any offset.
                                            if (TraceDuration == 0)
                                            {
                                                effectObject.transform.position = p;
                                                return;
                                            }
                                            else
                                            {
                                                Vector3 d = p - CurrentPos;
                                                float f = Time.time - StartTime - effectData.StartDelay;
                                                if (f > 0)
                                                {
                                                    effectObject.transform.position = CurrentPos + d * (f >= TraceDuration ? 1 : f / TraceDuration);
                                                
                                                    Vector3 pos = effectObject.transform.position;
                                                    pos.x += offsetX * GamePortal.Instance.EffectScale;
                                                    pos.y += offsetY * GamePortal.Instance.EffectScale;
                                                    pos.z += offsetZ * GamePortal.Instance.EffectScale;
                                                    effectObject.transform.position = pos;
                                                }
                                            }
                                        }
                                        break;
                                    // Bezier uses Origin as start, Context.Velocity as control
                                    // point and Offset as end, with the elapsed share f squared as
                                    // the curve parameter, so motion starts slow and speeds up;
                                    // halfway in time the parameter is 0.25. While the target
                                    // exists and is not clashing, Offset is refreshed to its bind
                                    // point so the curve bends toward it. OnPosition fires once
                                    // when f reaches 1 and is then cleared.
                                    case TraceType.Bezier:
                                        {
                                            float f = ((float)Time.time - StartTime - effectData.StartDelay) / TraceDuration;
                                            
                                            Vector3 p = Context.Offset;

                                            if (Context.Target != null && Context.Target.IsClash() == false)
                                            {
                                                if (false == GetBindPosition(Context.Target, effectData.BindType, out p))
                                                {
                                                    p = Context.Target.Pos + new Vector3(0, Context.Target.Height * 0.5f, 0);
                                                }
                                                Context.Offset = p;
                                            }

                                            if (f > 0)
                                            {
                                                if (f >= 1)
                                                {
                                                    f = 1;

                                                    if (Context.OnPosition != null)
                                                    {
                                                        Context.OnPosition(effectObject.transform.position, Context.nID);
                                                        Context.OnPosition = null;
                                                    }
                                                }

                                                float _vStart_Pos_x = Context.Origin.x + (Context.Velocity.x - Context.Origin.x) * (f * f);
                                                float _vStart_Pos_y = Context.Origin.y + (Context.Velocity.y - Context.Origin.y) * (f * f);
                                                float _vStart_Pos_z = Context.Origin.z + (Context.Velocity.z - Context.Origin.z) * (f * f);

                                                float _vEnd_Pos_x = Context.Velocity.x + (Context.Offset.x - Context.Velocity.x) * (f * f);
                                                float _vEnd_Pos_y = Context.Velocity.y + (Context.Offset.y - Context.Velocity.y) * (f * f);
                                                float _vEnd_Pos_z = Context.Velocity.z + (Context.Offset.z - Context.Velocity.z) * (f * f);

                                                Vector3 pos = effectObject.transform.position;
                                                pos.x = _vStart_Pos_x + (_vEnd_Pos_x - _vStart_Pos_x) * (f * f);
                                                pos.y = _vStart_Pos_y + (_vEnd_Pos_y - _vStart_Pos_y) * (f * f);
                                                pos.z = _vStart_Pos_z + (_vEnd_Pos_z - _vStart_Pos_z) * (f * f);
                                                effectObject.transform.position = pos;
                                            }
                                        }
                                        break;
                                    default:
                                        return;
                                }
                            }
                        }
                        break;
                    case EffectInstanceType.SpaceLink:
                        break;
                    case EffectInstanceType.BindToCamera:
                        {
                            effectObject.transform.position = Camera.main.transform.position;
                        }
                        break;

                    case EffectInstanceType.UIStand:
                    case EffectInstanceType.UIStand_Top:
                        {
                            // UI effects are pinned to Context.Offset plus scaled offsets every
                            // frame, ignoring caster and target.
                            Vector3 pos = Context.Offset;
                            pos.x += offsetX * GamePortal.Instance.EffectScale;
                            pos.y += offsetY * GamePortal.Instance.EffectScale;
                            pos.z += offsetZ * GamePortal.Instance.EffectScale;
                            effectObject.transform.position = pos;
                        }
                        break;
                    case EffectInstanceType.PhysicBall:
                        {
                            // After the ball has first moved, the first frame with exactly zero
                            // velocity reports its position through OnPosition, and the callback
                            // is cleared so it fires only once.
                            if (bPhysicMoving == false)
                            {
                                if (rigidBody.velocity != Vector3.zero)
                                {
                                    bPhysicMoving = true;
                                }
                            }
                            else
                            {
                                if (rigidBody.velocity == Vector3.zero)
                                {
                                    if (Context.OnPosition != null)
                                    {
                                        Context.OnPosition(effectObject.transform.position, Context.nID);
                                        Context.OnPosition = null;
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        return;
                }

                // Outside a fight, UI and physics types return here, and only effects that are
                // neither kept alive nor top effects copy the caster's or target's layer each
                // frame, and only when the runner sets bNeedUpdateLayer.
                if (CrashManager.Instance.IsFighting())
                {
                    effectObject.transform.localEulerAngles = new Vector3(rotateX, rotateY, rotateZ);
                    CharacterBase.SetLayerRecursive(effectObject.transform, LayerMask.NameToLayer("Monster"));
                }
                else
                {
                if (effectData.Type == EffectInstanceType.UIStand || effectData.Type == EffectInstanceType.UIStand_Top || effectData.Type == EffectInstanceType.PhysicBall)
                    return;

                if (!Context.bKeepAlive && !effectData.TopEffect)
                {
                    if (Context != null && Context.bNeedUpdateLayer)
                    {
                        switch (effectData.Type)
                        {
                            case EffectInstanceType.Stand:
                            default:
                                {
                                    if (Context.Caster != null && Context.Caster.Object != null)
                                    {
                                        CharacterBase.SetLayerRecursive(effectObject.transform, Context.Caster.Object.layer);
                                    }
                                    else if (Context.Target != null && Context.Target.Object != null)
                                    {
                                        CharacterBase.SetLayerRecursive(effectObject.transform, Context.Target.Object.layer);
                                    }
                                }
                                break;
                            case EffectInstanceType.Target:
                                {
                                    if (Context.Target != null && Context.Target.Object != null)
                                    {
                                        CharacterBase.SetLayerRecursive(effectObject.transform, Context.Target.Object.layer);
                                    }
                                    else if (Context.Caster != null && Context.Caster.Object != null)
                                    {
                                        CharacterBase.SetLayerRecursive(effectObject.transform, Context.Caster.Object.layer);
                                    }
                                }
                                break;
                        }
                    }
                }
                    
                }
            }
        }

        /// <summary>
        /// Real time of the last particle step or SetVisible call; Update steps particles by the
        /// gap from this to now.
        /// </summary>
        private float fRealStartTime = 0;
        /// <summary>
        /// Copied from the runner in InitTransform.
        /// </summary>
        private float fSimulateTime = 0;
        /// <summary>
        /// Last fade level applied, from 1 (no fade) down to 0; FadeMaterials receives the ratio of
        /// the new level to this one.
        /// </summary>
        private float fFadeApplied = 1f;
    }
}

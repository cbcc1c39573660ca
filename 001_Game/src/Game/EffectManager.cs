/*
 * Keeps every running visual effect in one shared instance. Each Play method checks the cast mode
 * and that effect data exists for the requested id, then takes a free handle from a ring of
 * MaxEffectNum slots. It builds an EffectRunner with positions, entity ids and speed, loads it,
 * and stores it under that handle. Callers then steer the effect only through the handle, using
 * the Set/Get methods, which do nothing or return a default once the handle is gone. Each frame
 * Update advances the running effects and loads at most one deferred effect, then TimeTick
 * destroys finished runners so their handles can be reused. Skill colliders are kept apart in
 * m_EffectColliders and advanced by FixedUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class EffectManager : EffectDataPool
	{
		private const int AllColliderID = -1;

		public const int DefaultEffectId = 19015;
		/// <summary>
		/// Subtracted from random.Next() % 200 in PlayEffectInArena so the jitter is centred on
		/// zero: 0..199 becomes -100..99 before it is divided by 100.
		/// </summary>
		public const int RandomOffsetCenter = 100;
		public const int SecondaryLimit = 101;
		/// <summary>
		/// Created once in the static constructor and shared by every caller, including the test
		/// path in Update, which calls through Instance rather than this.
		/// </summary>
		private static readonly EffectManager s_Instance;
		private static readonly log4net.ILog s_Logger;
		/// <summary>
		/// Handle handed out last; GetID starts searching at the slot after it. It starts at 0, so
		/// the first handle issued is 1 when MaxEffectNum is above 1.
		/// </summary>
		private int m_nLastKey;

		/// <summary>
		/// Effect data id queued by SetTestEffect; 0 means nothing is queued, and Update resets it
		/// to 0 after one attempt.
		/// </summary>
		private int m_TestIDNeedPlay = 0;

		private int m_TestEffectID = 0;

		private float m_TestFlyTime = 0f;

		private bool m_bTestFly = false;

		/// <summary>
		/// Live runners keyed by handle. TimeTick swaps in a new dictionary every frame, so hold
		/// handles rather than a reference to this dictionary.
		/// </summary>
		private Dictionary<int, EffectRunner> m_EffectObjects = new Dictionary<int, EffectRunner>();

		public List<EffectCollider> m_EffectColliders = new List<EffectCollider>();

		/// <summary>
		/// Seeded from the current tick count by combining its low and high 32 bits with a bitwise
		/// OR.
		/// </summary>
		public System.Random random = new System.Random((int)(DateTime.Now.Ticks & 4294967295L) | (int)(DateTime.Now.Ticks >> 32));

		/// <summary>
		/// Runners started by PrePlayEffect, keyed by handle, so ReleasePreEffect can destroy them
		/// together later.
		/// </summary>
		public Dictionary<int, EffectRunner> m_PrePlayID = new Dictionary<int, EffectRunner>();
		/// <summary>
		/// Same value that every Play method returns on failure.
		/// </summary>
		public static int NoneId
		{
			get
			{
				return -1;
			}
		}
		public static EffectManager Instance
		{
			get
			{
				return s_Instance;
			}
		}
		/// <summary>
		/// Auto-property of an enum type, so it starts as Normal (0). Every Play method refuses to
		/// start an effect while it is None; AddEffectCollider does not check it.
		/// </summary>
		public EffectManager.CastMode State
		{
			get;
			set;
		}
		static EffectManager()
		{
			s_Logger = log4net.LogManager.GetLogger(typeof(EffectManager));
			s_Instance = new EffectManager();
		}
		public EffectManager()
		{
		}
		/// <summary>
		/// Returns null for an unknown or already released handle.
		/// </summary>
		public EffectRunner GetEffect(int id)
		{
			if (this.m_EffectObjects.ContainsKey(id))
			{
				return this.m_EffectObjects[id];
			}
			return null;
		}
		/// <summary>
		/// Counts the instance entries in the effect's loaded data; returns 0 when the handle is
		/// unknown or maps to null.
		/// </summary>
		public int GetEffectInstanceCount(int id)
		{
			if (this.m_EffectObjects.ContainsKey(id) && this.m_EffectObjects[id] != null)
			{
				return this.m_EffectObjects[id].Data.InstanceDatas.Count;
			}
			return 0;
		}
		/// <summary>
		/// Ring search for a free handle in [0, MaxEffectNum): it starts one past m_nLastKey, wraps
		/// to 0 at the top, and stops on reaching m_nLastKey, so that slot is never probed in the
		/// same call. Example with MaxEffectNum 4 and m_nLastKey 2: it tries 3, then 4 wraps to 0,
		/// then 1, and quits at 2. A hit becomes the new m_nLastKey, which spreads reuse of freed
		/// slots around the ring. With no free slot it logs, may add a fight-log entry, and returns
		/// -1.
		/// </summary>
		private int GetID()
		{
			for (int i = (this.m_nLastKey + 1) % UserSettings.Instance.MaxEffectNum; i != this.m_nLastKey; i++)
			{
				// The for header compares the unwrapped value, so after wrapping, the stop test
				// has to be repeated here.
				if (i >= UserSettings.Instance.MaxEffectNum)
				{
					i %= UserSettings.Instance.MaxEffectNum;
					if (i == this.m_nLastKey)
					{
						break;
					}
				}
				if (!this.m_EffectObjects.ContainsKey(i))
				{
					this.m_nLastKey = i;
					return i;
				}
			}
			EffectManager.s_Logger.InfoFormat("EffectManager GetID() ERROR!", new object[0]);
			if (FightManager.Instance.IsEnableFightLog())
			{
				FightManager.Instance.AddFightLog(null, null, FightManager.Instance.IsManualSkillState(), 33333333, 111111, null);
			}
			return -1;
		}
		/// <summary>
		/// Starts a free-standing effect from casterPos to targetPos with no caster or target
		/// entity. Velocity is seeded with casterPos; random.Next() % 1 is 0 for any value, so the
		/// y term adds nothing. Returns the new handle, which is not the effect data id, or -1.
		/// </summary>
		public int PlayEffect(int id, Vector3 casterPos, Vector3 targetPos, Action<Vector3, int> callback)
		{
			if (this.State == EffectManager.CastMode.None)
			{
				return -1;
			}
			if (!this.EffectDatas.ContainsKey(id))
			{
				return -1;
			}
			EffectData effectData = this.EffectDatas[id];
			if (effectData == null)
			{
				return -1;
			}
			int iD = this.GetID();
			if (iD == -1)
			{
				return iD;
			}
			EffectRunner effectObject = new EffectRunner();
			effectObject.nID = iD;
			effectObject.CasterId = 0u;
			effectObject.TargetId = 0u;
			effectObject.PlaySpeed = 1f;
			effectObject.Origin = casterPos;
			effectObject.Offset = targetPos;
			effectObject.OnPosition = callback;
			effectObject.Velocity.x = casterPos.x;
			effectObject.Velocity.y = casterPos.y + (float)(this.random.Next() % 1);
			effectObject.Velocity.z = casterPos.z;
			// Only this Play method sets bKeepAlive.
			effectObject.bKeepAlive = true;
			// Load runs before the runner is stored, so lookups by this handle always see a loaded
			// runner.
			effectObject.Load(effectData);
			this.m_EffectObjects.Add(iD, effectObject);
			return iD;
		}
		/// <summary>
		/// Like PlayEffect, but Load can be deferred: with bDelayLoad true the runner is stored
		/// unloaded, and Update loads it later from nScrID, one deferred runner per frame. Velocity
		/// gets casterPos lifted by 2, 3 or 4 on y (Next() % 3 gives 0..2, plus 2), and
		/// fTraceCenter2 gets a random value from 3 to 5.
		/// </summary>
		public int PlayEffectDelayable(int id, Vector3 casterPos, Vector3 targetPos, Action<Vector3, int> callback, bool bDelayLoad)
		{
			if (this.State == EffectManager.CastMode.None)
			{
				return -1;
			}
			if (!this.EffectDatas.ContainsKey(id))
			{
				return -1;
			}
			EffectData effectData = this.EffectDatas[id];
			if (effectData == null)
			{
				return -1;
			}
			int iD = this.GetID();
			if (iD == -1)
			{
				return iD;
			}
			EffectRunner effectObject = new EffectRunner();
			effectObject.nID = iD;
			// Only this method records the effect data id in nScrID, and Update's deferred load
			// depends on it.
			effectObject.nScrID = id;
			effectObject.CasterId = 0u;
			effectObject.TargetId = 0u;
			effectObject.PlaySpeed = 1f;
			effectObject.Origin = casterPos;
			effectObject.Offset = targetPos;
			effectObject.OnPosition = callback;
			float num = Mathf.Abs(targetPos.x - casterPos.x);
			float num2 = Mathf.Abs(targetPos.y - casterPos.y);
			float num3 = Mathf.Abs(targetPos.z - casterPos.z);
			effectObject.Velocity.x = casterPos.x;
			effectObject.Velocity.y = casterPos.y + (float)(this.random.Next() % 3 + 2);
			effectObject.Velocity.z = casterPos.z;
			effectObject.fTraceCenter1 = 0f;
			effectObject.fTraceCenter2 = UnityEngine.Random.Range(3f, 5f);
			effectObject.bDelayLoad = bDelayLoad;
			if (!bDelayLoad)
				effectObject.Load(effectData);
			this.m_EffectObjects.Add(iD, effectObject);
			return iD;
		}
		/// <summary>
		/// Loads the runner from effect data ID and clears its deferred flag; if ID has no data,
		/// nothing changes and the runner stays deferred.
		/// </summary>
		public void LoadEffect(EffectRunner effect, int ID)
		{
			if (this.EffectDatas.ContainsKey(ID))
			{
				EffectData effectData = this.EffectDatas[ID];
				effect.Load(effectData);
				effect.bDelayLoad = false;
			}
		}
		/// <summary>
		/// Aims at a target entity: if the runner's Target resolves from TargetId, Offset becomes
		/// the target's position. Velocity is a point on the straight caster-to-Offset line at a
		/// random fraction of 0.25..0.74 (Next() % 50 / 100 + 0.25). Example: caster (0,0,0),
		/// Offset (10,4,0) and fraction 0.5 give (5,2,0).
		/// </summary>
		public int PlayEffectOnTarget(int id, Vector3 casterPos, uint targetid, Action<Vector3, int> callback)
		{
			if (this.State == EffectManager.CastMode.None)
			{
				return -1;
			}
			if (!this.EffectDatas.ContainsKey(id))
			{
				return -1;
			}
			EffectData effectData = this.EffectDatas[id];
			if (effectData == null)
			{
				return -1;
			}
			int iD = this.GetID();
			if (iD == -1)
			{
				return iD;
			}
			EffectRunner effectObject = new EffectRunner();
			effectObject.nID = iD;
			effectObject.CasterId = 0u;
			effectObject.TargetId = targetid;
			effectObject.PlaySpeed = 1f;
			effectObject.Origin = casterPos;
			// When the target cannot be found, Offset keeps the runner's own initial value.
			if (effectObject.Target != null)
			{
				effectObject.Offset = effectObject.Target.Pos;
			}
			effectObject.OnPosition = callback;
			float num = Mathf.Abs(effectObject.Offset.x - casterPos.x);
			float num2 = Mathf.Abs(effectObject.Offset.y - casterPos.y);
			float num3 = Mathf.Abs(effectObject.Offset.z - casterPos.z);
			float num4 = (float)(this.random.Next() % 50) / 100f + 0.25f;
			float num5 = casterPos.x + (effectObject.Offset.x - casterPos.x) * num4;
			float num6 = casterPos.y + (effectObject.Offset.y - casterPos.y) * num4;
			float num7 = casterPos.z + (effectObject.Offset.z - casterPos.z) * num4;
			float num8 = 4f;
			if (this.random.Next() % 2 == 0)
			{
				num8 = num * -1.6f;
			}
			else
			{
				num8 = num * 1.6f;
			}
			effectObject.Velocity.x = num5;
			effectObject.Velocity.y = num6;
			effectObject.Velocity.z = num7;
			effectObject.Load(effectData);
			this.m_EffectObjects.Add(iD, effectObject);
			return iD;
		}
		/// <summary>
		/// Starts an effect with no position data and marks it as preloaded. The handle is also
		/// recorded in m_PrePlayID so that ReleasePreEffect can destroy it in bulk.
		/// </summary>
		public int PrePlayEffect(int id)
		{
			if (this.State == EffectManager.CastMode.None)
			{
				return -1;
			}
			if (!this.EffectDatas.ContainsKey(id))
			{
				return -1;
			}
			EffectData effectData = this.EffectDatas[id];
			if (effectData == null)
			{
				return -1;
			}
			int iD = this.GetID();
			if (iD == -1)
			{
				return iD;
			}
			EffectRunner effectObject = new EffectRunner();
			effectObject.CasterId = 0u;
			effectObject.TargetId = 0u;
			effectObject.PlaySpeed = 1f;
			effectObject.Load(effectData);
			effectObject.SetEffectPreLoad();
			this.m_EffectObjects.Add(iD, effectObject);
			m_PrePlayID[iD] = effectObject;

			return iD;
		}

		/// <summary>
		/// Each entry whose id still maps to the same runner is destroyed through DestroyEffect, which
		/// only removes it from m_EffectObjects. m_PrePlayID itself is cleared after the loop, so the loop never changes
		/// the dictionary it walks.
		/// </summary>
		public void ReleasePreEffect()
        {
			foreach(var pair in m_PrePlayID)
            {
				// GetID recycles handles after TimeTick drops a finished runner, so a matching
				// handle may now belong to another effect; comparing the runner itself guards
				// against that.
				if (GetEffect(pair.Key) == pair.Value)
					DestroyEffect(pair.Key);
            }
			m_PrePlayID.Clear();
        }
		/// <summary>
		/// Stores a as Origin, b as Offset, controlPos in Velocity and r in fElapsedOffset, with no
		/// caster or target entity.
		/// </summary>
		public int PlayBezierEffect(int id, Vector3 a, Vector3 b, Vector3 controlPos, float r)
		{
			if (this.State == EffectManager.CastMode.None)
			{
				return -1;
			}
			if (!this.EffectDatas.ContainsKey(id))
			{
				return -1;
			}
			EffectData effectData = this.EffectDatas[id];
			if (effectData == null)
			{
				return -1;
			}
			int iD = this.GetID();
			if (iD == -1)
			{
				return iD;
			}
			EffectRunner effectObject = new EffectRunner();
			effectObject.CasterId = 0u;
			effectObject.TargetId = 0u;
			effectObject.PlaySpeed = 1f;
			effectObject.Origin = a;
			effectObject.Offset = b;
			effectObject.Velocity = controlPos;
			effectObject.fElapsedOffset = r;
			effectObject.Load(effectData);
			this.m_EffectObjects.Add(iD, effectObject);
			return iD;
		}
		/// <summary>
		/// Same layout as PlayBezierEffect, but sets caster and target ids instead of Origin and
		/// Offset.
		/// </summary>
		public int PlayTraceEffect(int id, uint casterid, uint targetid, Vector3 controlPos, float r)
		{
			if (this.State == EffectManager.CastMode.None)
			{
				return -1;
			}
			if (!this.EffectDatas.ContainsKey(id))
			{
				return -1;
			}
			EffectData effectData = this.EffectDatas[id];
			if (effectData == null)
			{
				return -1;
			}
			int iD = this.GetID();
			if (iD == -1)
			{
				return iD;
			}
			EffectRunner effectObject = new EffectRunner();
			effectObject.CasterId = casterid;
			effectObject.TargetId = targetid;
			effectObject.PlaySpeed = 1f;
			effectObject.Velocity = controlPos;
			effectObject.fElapsedOffset = r;
			effectObject.Load(effectData);
			this.m_EffectObjects.Add(iD, effectObject);
			return iD;
		}
		/// <summary>
		/// Both end points are raised 0.75 on z before use; a and b are Vector3 value copies, so
		/// the caller's vectors stay unchanged. A random fraction of 0.25..0.74 picks a point
		/// between them, and the branch below decides how that point is placed in Velocity.
		/// </summary>
		public int PlayEffectInArena(int id, Vector3 a, Vector3 b)
		{
			if (this.State == EffectManager.CastMode.None)
			{
				return -1;
			}
			if (!this.EffectDatas.ContainsKey(id))
			{
				return -1;
			}
			EffectData effectData = this.EffectDatas[id];
			if (effectData == null)
			{
				return -1;
			}
			int iD = this.GetID();
			if (iD == -1)
			{
				return iD;
			}
			EffectRunner effectObject = new EffectRunner();
			effectObject.CasterId = 0u;
			effectObject.TargetId = 0u;
			effectObject.PlaySpeed = 1f;
			a.z = a.z + 0.75f;
			effectObject.Origin = a;
			b.z = b.z + 0.75f;
			effectObject.Offset = b;
			float num = Mathf.Abs(b.x - a.x);
			float num2 = Mathf.Abs(b.y - a.y);
			float num3 = (float)(this.random.Next() % 50) / 100f + 0.25f;
			float num4 = a.x + (b.x - a.x) * num3;
			float num5 = a.y + (b.y - a.y) * num3;
			float num6 = 0f;
			// Outside a fight, x is pushed sideways by 1.6 times the x distance, with the sign
			// chosen by a coin flip, and the interpolated y is written into Velocity.z. Example:
			// a.x 0, b.x 10, fraction 0.5 and a positive sign give x = 5 + 16 = 21.
			if (!CrashManager.Instance.IsFighting())
			{
				if (this.random.Next() % 2 == 0)
				{
					num6 = num * -1.6f;
				}
				else
				{
					num6 = num * 1.6f;
				}
				effectObject.Velocity.x = num4 + num6;
				effectObject.Velocity.z = num5;
			}
			else
			{
				// In a fight, x stays on the line, and z is interpolated then jittered by (0..199
				// - 100) / 100, which is -1.00 to 0.99.
				num6 = (float)(this.random.Next() % 200 - RandomOffsetCenter) / 100f;
				num5 = a.z + (b.z - a.z) * num3;
				effectObject.Velocity.x = num4;
				effectObject.Velocity.z = num5 + num6;
			}
			effectObject.Load(effectData);
			this.m_EffectObjects.Add(iD, effectObject);
			return iD;
		}
		/// <summary>
		/// Forwards to PlayEffectColliderAt with play speed 1.
		/// </summary>
		public int PlayEffectNamedCollider(int id, uint casterid, uint targetid, Vector3 control, string strColliderName)
		{
			return this.PlayEffectColliderAt(id, casterid, targetid, 1f, strColliderName, control);
		}
		/// <summary>
		/// Forwards to PlayEffectTimedAt with the arguments reordered.
		/// </summary>
		public int PlayEffectTimed(int id, uint casterid, uint targetid, Vector3 control, float scale, float fTime)
		{
			return this.PlayEffectTimedAt(id, casterid, targetid, scale, control, fTime);
		}
		/// <summary>
		/// Binds the effect to trans after loading; no entity ids, speed or positions are set here.
		/// </summary>
		public int PlayEffectAttached(int id, Transform trans)
		{
			if (this.State == EffectManager.CastMode.None)
			{
				return -1;
			}
			if (!this.EffectDatas.ContainsKey(id))
			{
				return -1;
			}
			EffectData effectData = this.EffectDatas[id];
			if (effectData == null)
			{
				return -1;
			}
			int iD = this.GetID();
			if (iD == -1)
			{
				return iD;
			}
			EffectRunner effectObject = new EffectRunner();
			effectObject.Load(effectData);
			effectObject.BindTransform = trans;
			this.m_EffectObjects.Add(iD, effectObject);
			return iD;
		}
		/// <summary>
		/// Plays at control with no target and no collider name; returns the handle, or -1,
		/// unchanged.
		/// </summary>
		public int PlayEffectAtPosition(int id, uint casterid, Vector3 control)
		{
			int num = this.PlayEffectColliderAt(id, casterid, 0u, 1f, "", control);
			if (-1 == num)
			{
				return -1;
			}
			return num;
		}
		/// <summary>
		/// Queues one test effect for the next Update. Nothing plays until then, and a second call
		/// before it overwrites the first.
		/// </summary>
		public void SetTestEffect(int nID, bool bTestFly)
		{
			this.m_TestIDNeedPlay = nID;
			this.m_bTestFly = bTestFly;
		}
		/// <summary>
		/// Plays through PlayEffectOnCollider, then sets Offset to control after Load has already
		/// run, unlike PlayEffectColliderAt, which sets it before Load.
		/// </summary>
		public int PlayEffectAtPoint(int id, uint casterid, uint targetid, Vector3 control, float scale)
		{
			int num = this.PlayEffectOnCollider(id, casterid, targetid, scale, "");
			if (num == -1)
			{
				return -1;
			}
			this.m_EffectObjects[num].Offset = control;
			return num;
		}
		/// <summary>
		/// Caster-to-target effect at play speed 1 with no collider name.
		/// </summary>
		public int PlayEffectBetween(int id, uint casterid, uint targetid)
		{
			return this.PlayEffectOnCollider(id, casterid, targetid, 1f, "");
		}
		public int PlayEffectWithCallback(int id, uint casterid, uint targetid, Action<Vector3, int> callback)
		{
			return this.PlayEffectWithScaleCallback(id, casterid, targetid, 1f, callback);
		}
		/// <summary>
		/// scale becomes PlaySpeed, callback is stored as OnPosition, and nID is set to the handle.
		/// </summary>
		public int PlayEffectWithScaleCallback(int id, uint casterid, uint targetid, float scale, Action<Vector3, int> callback)
		{
			if (this.State == EffectManager.CastMode.None)
			{
				return -1;
			}
			if (!this.EffectDatas.ContainsKey(id))
			{
				return -1;
			}
			EffectData effectData = this.EffectDatas[id];
			if (effectData == null)
			{
				return -1;
			}
			int iD = this.GetID();
			if (iD == -1)
			{
				return iD;
			}
			EffectRunner effectObject = new EffectRunner();
			effectObject.nID = iD;
			effectObject.CasterId = casterid;
			effectObject.TargetId = targetid;
			effectObject.PlaySpeed = scale;
			effectObject.OnPosition = callback;
			effectObject.Load(effectData);
			this.m_EffectObjects.Add(iD, effectObject);
			return iD;
		}
		/// <summary>
		/// Stores strSound on the runner before Load; scale again becomes PlaySpeed.
		/// </summary>
		public int PlayEffectWithSound(int id, uint casterid, uint targetid, float scale, string strSound)
		{
			if (this.State == EffectManager.CastMode.None)
			{
				return -1;
			}
			if (!this.EffectDatas.ContainsKey(id))
			{
				return -1;
			}
			EffectData effectData = this.EffectDatas[id];
			if (effectData == null)
			{
				return -1;
			}
			int iD = this.GetID();
			if (iD == -1)
			{
				return iD;
			}
			EffectRunner effectObject = new EffectRunner();
			effectObject.CasterId = casterid;
			effectObject.TargetId = targetid;
			effectObject.Sound = strSound;
			effectObject.PlaySpeed = scale;
			effectObject.Load(effectData);
			this.m_EffectObjects.Add(iD, effectObject);
			return iD;
		}
		/// <summary>
		/// Base form used by PlayEffectAtPoint and PlayEffectBetween: sets entity ids, collider
		/// name and play speed, but no positions.
		/// </summary>
		public int PlayEffectOnCollider(int id, uint casterid, uint targetid, float scale, string strColliderName)
		{
			if (this.State == EffectManager.CastMode.None)
			{
				return -1;
			}
			if (!this.EffectDatas.ContainsKey(id))
			{
				return -1;
			}
			EffectData effectData = this.EffectDatas[id];
			if (effectData == null)
			{
				return -1;
			}
			int iD = this.GetID();
			if (iD == -1)
			{
				return iD;
			}
			EffectRunner effectObject = new EffectRunner();
			effectObject.CasterId = casterid;
			effectObject.TargetId = targetid;
			effectObject.ColliderName = strColliderName;
			effectObject.PlaySpeed = scale;
			effectObject.Load(effectData);
			this.m_EffectObjects.Add(iD, effectObject);
			return iD;
		}
		/// <summary>
		/// Like PlayEffectOnCollider, but also sets Offset to control before Load;
		/// PlayEffectNamedCollider and PlayEffectAtPosition route here.
		/// </summary>
		public int PlayEffectColliderAt(int id, uint casterid, uint targetid, float scale, string strColliderName, Vector3 control)
		{
			if (this.State == EffectManager.CastMode.None)
			{
				return -1;
			}
			if (!this.EffectDatas.ContainsKey(id))
			{
				return -1;
			}
			EffectData effectData = this.EffectDatas[id];
			if (effectData == null)
			{
				return -1;
			}
			int iD = this.GetID();
			if (iD == -1)
			{
				return iD;
			}
			EffectRunner effectObject = new EffectRunner();
			effectObject.CasterId = casterid;
			effectObject.TargetId = targetid;
			effectObject.ColliderName = strColliderName;
			effectObject.PlaySpeed = scale;
			effectObject.Offset = control;
			effectObject.Load(effectData);
			this.m_EffectObjects.Add(iD, effectObject);
			return iD;
		}
		/// <summary>
		/// Sets fSimulateTime from fTime and clears the collider name before Load; PlayEffectTimed
		/// routes here.
		/// </summary>
		public int PlayEffectTimedAt(int id, uint casterid, uint targetid, float scale, Vector3 control, float fTime)
		{
			if (this.State == EffectManager.CastMode.None)
			{
				return -1;
			}
			if (!this.EffectDatas.ContainsKey(id))
			{
				return -1;
			}
			EffectData effectData = this.EffectDatas[id];
			if (effectData == null)
			{
				return -1;
			}
			int iD = this.GetID();
			if (iD == -1)
			{
				return iD;
			}
			EffectRunner effectObject = new EffectRunner();
			effectObject.CasterId = casterid;
			effectObject.TargetId = targetid;
			effectObject.ColliderName = "";
			effectObject.PlaySpeed = scale;
			effectObject.Offset = control;
			effectObject.fSimulateTime = fTime;
			effectObject.Load(effectData);
			this.m_EffectObjects.Add(iD, effectObject);
			return iD;
		}
		/// <summary>
		/// Adds one EffectCollider for each instance of the effect data whose object name has a
		/// size list in SkillColliderManager; instances without one are skipped. Both ids must
		/// resolve to Fighter entities, or nothing is added. State is not checked, and the
		/// colliders stay in m_EffectColliders until FixedUpdate drops them.
		/// </summary>
		public void AddEffectCollider(int id, uint casterid, uint targetid, int nSkillID)
		{
			Fighter soldierObject = EntityManager.Instance.FindEntity(casterid) as Fighter;
			Fighter soldierObject2 = EntityManager.Instance.FindEntity(targetid) as Fighter;
			if (soldierObject == null || soldierObject2 == null)
			{
				return;
			}
			if (!this.EffectDatas.ContainsKey(id))
			{
				return;
			}
			EffectData effectData = this.EffectDatas[id];
			if (effectData == null)
			{
				return;
			}
			foreach (EffectInstanceData current in effectData.InstanceDatas)
			{
				string objectName = current.ObjectName;
				List<float> effectColSize = SkillColliderManager.Instance.GetEffectColSize(objectName);
				if (effectColSize != null)
				{
					EffectCollider effectCollider = new EffectCollider();
					effectCollider.Init(soldierObject, soldierObject2, nSkillID, objectName, effectColSize);
					this.m_EffectColliders.Add(effectCollider);
				}
			}
		}
		/// <summary>
		/// Destroys every runner and empties both collections. Collider game objects are not
		/// destroyed here as DestoryEffectCollider does; that list is only cleared.
		/// </summary>
		public void Release()
		{
			foreach (KeyValuePair<int, EffectRunner> current in this.m_EffectObjects)
			{
				if (current.Value != null)
				{
					current.Value.Destroy();
				}
			}
			this.m_EffectObjects.Clear();
			this.m_EffectColliders.Clear();
		}
		/// <summary>
		/// Matches effects where the id is either the caster or the target.
		/// </summary>
		public void SetVisibleByCaster(uint casterID, bool visible)
		{
			foreach (KeyValuePair<int, EffectRunner> current in this.m_EffectObjects)
			{
				if (current.Value != null && (current.Value.CasterId == casterID || current.Value.TargetId == casterID))
				{
					current.Value.SetVisible2(visible);
				}
			}
		}
		/// <summary>
		/// Destroys the runner before removing its handle, which frees the slot for GetID; unknown
		/// handles are ignored.
		/// </summary>
		public void DestroyEffect(int id)
		{
			if (this.m_EffectObjects.ContainsKey(id))
			{
				this.m_EffectObjects[id].Destroy();
				this.m_EffectObjects.Remove(id);
			}
		}
		public void SetEffectFlag(int id, string eventName, bool bParam)
		{
			if (this.m_EffectObjects.ContainsKey(id))
			{
				this.m_EffectObjects[id].SetEffectFlag(eventName, bParam);
			}
		}
		/// <summary>
		/// After the ids are passed to the runner, visibility follows the caster id: 0 hides the
		/// effect and any other value shows it. SetVisible2 is called only when m_bVisable differs
		/// from that.
		/// </summary>
		public void SetEffectCaster(int id, uint uCasterID, uint target)
		{
			if (this.m_EffectObjects.ContainsKey(id))
			{
				this.m_EffectObjects[id].SetEffectCaster(uCasterID, target);
				if (!(this.m_EffectObjects[id].m_bVisable == !(uCasterID == 0u)))
				{
					this.m_EffectObjects[id].SetVisible2(!(uCasterID == 0u));
				}
			}
		}
		public void SetEffectString(int id, string locked)
		{
			if (this.m_EffectObjects.ContainsKey(id))
			{
				this.m_EffectObjects[id].SetEffectText(locked);
			}
		}
		public void SetEffectTime(int id, float fTime)
		{
			if (this.m_EffectObjects.ContainsKey(id))
			{
				this.m_EffectObjects[id].SetExpireAfter(fTime);
			}
		}
		public void SetEffectFly(int id, Vector3 vFlyPos, float fSpeed, Action<int> funcEnd)
		{
			if (this.m_EffectObjects.ContainsKey(id))
			{
				this.m_EffectObjects[id].SetEffectFly(vFlyPos, fSpeed, funcEnd);
			}
		}
		public void SetEffectTexture(int id, string objectUrl, string strTexurePath, Vector4 XPRect)
		{
			if (this.m_EffectObjects.ContainsKey(id))
			{
				this.m_EffectObjects[id].SetEffectTexture(objectUrl, strTexurePath, XPRect);
			}
		}
		public void SetEffectScale(int id, float scale)
		{
			if (this.m_EffectObjects.ContainsKey(id))
			{
				this.m_EffectObjects[id].SetEffectScale(scale);
			}
		}
		public void SetEffectUpdateLayer(int id, bool bNeedUpdateLayer)
		{
			if (this.m_EffectObjects.ContainsKey(id))
			{
				this.m_EffectObjects[id].bNeedUpdateLayer = bNeedUpdateLayer;
			}
		}
		public void SetEffectPosition(int id, Vector3 vPos)
		{
			if (this.m_EffectObjects.ContainsKey(id))
			{
				this.m_EffectObjects[id].Offset = vPos;
			}
		}
		/// <summary>
		/// Returns Offset, not the runner's current position; returns Vector3.zero for a missing
		/// handle, which callers cannot tell apart from a real zero.
		/// </summary>
		public Vector3 GetEffectPosition(int id)
		{
			if (this.m_EffectObjects.ContainsKey(id))
			{
				return this.m_EffectObjects[id].Offset;
			}
			return Vector3.zero;
		}
		/// <summary>
		/// Returns the runner's m_Life, or 0 for an unknown handle.
		/// </summary>
		public float GetEffectLife(int id)
		{
			if (this.m_EffectObjects.ContainsKey(id))
			{
				return this.m_EffectObjects[id].m_Life;
			}
			return 0f;
		}
		public void SetEffectColliderName(int id, string strColliderName)
		{
			if (this.m_EffectObjects.ContainsKey(id))
			{
				this.m_EffectObjects[id].SetEffectColliderName(strColliderName);
			}
		}
		/// <summary>
		/// Returns the runner's GetPosition() result, or Vector3.zero for a missing handle.
		/// </summary>
		public Vector3 GetEffectDirection(int id)
		{
			if (this.m_EffectObjects.ContainsKey(id))
			{
				return this.m_EffectObjects[id].GetPosition();
			}
			return Vector3.zero;
		}
		/// <summary>
		/// Keys are gathered first and destroyed afterward, because DestroyEffect removes entries
		/// from m_EffectObjects, and changing a Dictionary while enumerating it throws
		/// InvalidOperationException.
		/// </summary>
		public void DestroyEffectsByCaster(uint casterID)
		{
			List<int> list = new List<int>();
			foreach (KeyValuePair<int, EffectRunner> current in this.m_EffectObjects)
			{
				if (current.Value != null && (current.Value.CasterId == casterID || current.Value.TargetId == casterID))
				{
					list.Add(current.Key);
				}
			}
			foreach (int current2 in list)
			{
				this.DestroyEffect(current2);
			}
		}
		/// <summary>
		/// Coin flip between an HP drop and an AP drop at vPos; Update uses it as the hit callback
		/// for test effects.
		/// </summary>
		public void PlayHitFeedback(Vector3 vPos, int nHurtNum)
		{
			if (this.random.Next() % 2 == 0)
			{
				FightManager.Instance.AddHPDrop(vPos, nHurtNum, 1f);
				return;
			}
			FightManager.Instance.AddAPDrop(vPos, nHurtNum);
		}
		/// <summary>
		/// Rebuilds m_EffectObjects from the unfinished runners and destroys the finished ones, so
		/// no entry is removed during enumeration. Removed handles are free for GetID on the next
		/// Play call.
		/// </summary>
		public void TimeTick()
		{
			Dictionary<int, EffectRunner> dictionary = new Dictionary<int, EffectRunner>();
			using (Dictionary<int, EffectRunner>.Enumerator enumerator = this.m_EffectObjects.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current.Value.IsFinished)
					{
						enumerator.Current.Value.Destroy();
					}
					else
					{
						dictionary.Add(enumerator.Current.Key, enumerator.Current.Value);
					}
				}
			}
			this.m_EffectObjects.Clear();
			this.m_EffectObjects = dictionary;
		}
		/// <summary>
		/// Destroys each collider's game object, then forgets all colliders.
		/// </summary>
		public void DestoryEffectCollider()
		{
			foreach (EffectCollider current in this.m_EffectColliders)
			{
				if (current.colliderObject != null)
				{
					UnityEngine.Object.Destroy(current.colliderObject);
				}
			}
			this.m_EffectColliders.Clear();
		}
		/// <summary>
		/// Keeps colliders whose UpdateCollision returns true and destroys the game object of the
		/// rest. A new list replaces the old one, so nothing is removed while the loop walks it.
		/// </summary>
		public void FixedUpdate()
		{
			List<EffectCollider> list = new List<EffectCollider>();
			foreach (EffectCollider current in this.m_EffectColliders)
			{
				if (current.UpdateCollision())
				{
					list.Add(current);
				}
				else if (current.colliderObject != null)
				{
					UnityEngine.Object.Destroy(current.colliderObject);
				}
			}
			this.m_EffectColliders.Clear();
			this.m_EffectColliders = list;
		}
		/// <summary>
		/// First plays any queued test effect. Then it walks all effects, loading at most one
		/// delayed effect per frame to spread the load cost, and updating the loaded ones that have
		/// not finished. Last, the finished ones are destroyed and dropped (TimeTick).
		/// </summary>
		public void Update()
		{
			// Test path, taken only when SetTestEffect has queued an id.
			if (this.m_TestIDNeedPlay != 0)
			{
				// In a fight, the test effect runs between the two towers, both points lifted 1 on
				// y, with a fixed control point and an r of 2.
				if (CrashManager.Instance.IsFighting())
				{
					EffectManager.Instance.PlayBezierEffect(this.m_TestIDNeedPlay, CrashManager.Instance.mainTower.transformPos + new Vector3(0f, 1f, 0f), CrashManager.Instance.enemyTower.transformPos + new Vector3(0f, 1f, 0f), new Vector3(16f, 0f, 9f), 2f);
				}
				else
				{
					Fighter soldierObject = EntityManager.Instance.FindEntity(FightManager.Instance.GetRandomRoleFighterId()) as Fighter;
					if (soldierObject != null)
					{
						EffectData effectData = EffectManager.Instance.GetEffectData(this.m_TestIDNeedPlay);
						if (effectData != null)
						{
							// Chooses how to play from the first instance's type, so the effect
							// data needs at least one instance: UI-stand types play at the
							// fighter, PhysicBall uses the fighter as its own target, Trace aims
							// at a random enemy, and anything else goes through a named collider
							// with an empty name.
							if (effectData.InstanceDatas[0].Type == EffectInstanceType.UIStand || effectData.InstanceDatas[0].Type == EffectInstanceType.UIStand_Top)
							{
								this.m_TestEffectID = EffectManager.Instance.PlayEffectAtPosition(this.m_TestIDNeedPlay, soldierObject.Id, Vector3.zero);
							}
							else if (effectData.InstanceDatas[0].Type == EffectInstanceType.PhysicBall)
							{
								this.m_TestEffectID = EffectManager.Instance.PlayEffectWithScaleCallback(this.m_TestIDNeedPlay, soldierObject.Id, soldierObject.Id, 1f, new Action<Vector3, int>(this.PlayHitFeedback));
							}
							else if (effectData.InstanceDatas[0].Type == EffectInstanceType.Trace)
							{
								this.m_TestEffectID = EffectManager.Instance.PlayEffectWithScaleCallback(this.m_TestIDNeedPlay, soldierObject.Id, FightManager.Instance.GetRandomEnemy().Id, 1f, new Action<Vector3, int>(this.PlayHitFeedback));
							}
							else
							{
								this.m_TestEffectID = EffectManager.Instance.PlayEffectNamedCollider(this.m_TestIDNeedPlay, soldierObject.Id, FightManager.Instance.GetRandomEnemyId(), soldierObject.Pos, "");
							}
						}
					}
				}
				// Cleared whether or not an effect started, so each request is tried once.
				this.m_TestIDNeedPlay = 0;
				if (this.m_bTestFly)
				{
					// Records a time three seconds ahead and consumes the fly request.
					this.m_TestFlyTime = Time.time + 3f;
					this.m_bTestFly = false;
				}
			}
			
			bool isLoadOneThisFrame = false;
			if (this.m_EffectObjects.Count > 0)
			{
				foreach (KeyValuePair<int, EffectRunner> current in this.m_EffectObjects)
				{
					// A deferred runner is never updated here, and at most one is loaded per
					// frame. The flag is set at the first deferred runner met, so the others wait
					// for later frames even if that load found no data.
					if(current.Value.bDelayLoad)
                    {
						if (!isLoadOneThisFrame)
							LoadEffect(current.Value, current.Value.nScrID);
						isLoadOneThisFrame = true;
                    }
					else
                    {
						// Loaded runners that report IsFinished are skipped here and destroyed by
						// TimeTick below.
						if (!current.Value.IsFinished)
							current.Value.Update();
					}
					
				}
			}
			// Finished effects are released here, so their ids go back to the ring; no other C#
			// code calls TimeTick, and without it the ring fills and every Play returns -1.
			this.TimeTick();
		}
		/// <summary>
		/// None blocks every Play method; Normal and NotSkill are treated the same throughout this
		/// class.
		/// </summary>
		public enum CastMode
		{
			Normal = 0,
			NotSkill = 1,
			None = 2
		}
	}
}

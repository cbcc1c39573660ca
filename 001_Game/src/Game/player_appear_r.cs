/*
 * Runs two kinds of moving characters plus a small timing singleton. WanderingCharacter walks to a
 * random city entry point whenever it has been idle longer than a randomly chosen interval.
 * PlayerMover is a singleton that sends target positions to GridPathfinder. OnPathFound stores the
 * returned path in PathPoints, and UpdateMove walks it one waypoint at a time, using m_StepPending
 * to decide when to issue the next move. When FollowTargetId is set, UpdateFollowCharacter
 * requests a new path each time the target's approach point changes, and waypoints become move
 * events instead of direct moves.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;
using Game.UI;
using Game.Logic;
namespace Game
{
	public class WanderingCharacter : CharacterBase
	{
		public void StartRandomMove()
		{
			// The interval is measured in realtimeSinceStartup seconds. Next() plus the static
			// counter is taken modulo the configured value, so for example Next()=25, m_RandomID=2
			// and a config of 10 give a 7 second wait. Bumping the shared counter offsets the next
			// character that starts.
			m_MoveInterval = (m_MoveRandom.Next() + m_RandomID) % GameConfig.Instance.GetInt("CityShowMoveRDTimer");
			m_RandomID++;
			m_MoveStartTime = UnityEngine.Time.realtimeSinceStartup;
			IsRandomMoving = true;
		}
		/// <summary>
		/// Strict comparison, so the wait must exceed m_MoveInterval seconds of real time.
		/// </summary>
		private bool IsMoveTimeElapsed()
		{
			return (UnityEngine.Time.realtimeSinceStartup - m_MoveStartTime) > m_MoveInterval;
		}

		protected uint refreshCount;

		private float m_MoveInterval; //random moving time
		private float m_MoveStartTime; //last move time
		private uint m_DisplayOrder;
		private bool m_IsHighlighted;

		public uint DisplayOrder
		{
			get { return m_DisplayOrder; }
			set { m_DisplayOrder = value; }
		}

		/// <summary>
		/// The literal text "null" is stored as an empty string, and every assignment refreshes the
		/// head-info dialog for this character.
		/// </summary>
		public string SetTitleName
		{
			get { return m_strTitleName; }
			set
			{
				m_strTitleName = value;
				if (m_strTitleName == "null")
				{
					m_strTitleName = string.Empty;
				}
				DlgBase<HeadInfoDialog, CharacterInfo>.singleton.Refresh(this);
			}
		}

		public string SetTitleBack
		{
			get { return m_strTitleBack; }
			set
			{
				m_strTitleBack = value;
				if (m_strTitleBack == "null")
				{
					m_strTitleBack = string.Empty;
				}
				DlgBase<HeadInfoDialog, CharacterInfo>.singleton.Refresh(this);
			}
		}

		public bool IsHighlighted
		{
			get { return m_IsHighlighted; }
			set
			{
				m_IsHighlighted = value;
				OnHighlightChanged();
			}
		}

		public override string SubTitle
		{
			get { return m_strTitleName; }
		}

		public override string TitleBack
		{
			get { return m_strTitleBack; }
		}

		public bool IsRandomMoving = false;
		private string m_strTitleName = "";
		private string m_strTitleBack = "";

		/// <summary>
		/// Characters built here start in camp 1 with the guild name shown.
		/// </summary>
		public WanderingCharacter()
		{
			Camp = 1;
			showGuildName = true;
		}

		/// <summary>
		/// The AudioSource is added only once the base model is ready and a model object exists.
		/// </summary>
		protected override void OnModelReady()
		{
			base.OnModelReady();
			if (modelObject != null)
			{
				modelObject.AddComponent<AudioSource>();
			}
		}

		private void OnHighlightChanged()
		{
		}

		/// <summary>
		/// Does not call the base setup. It only asks the script layer to refresh this character's
		/// logic card, passing its Id and whether it is in a UI scene.
		/// </summary>
		public override void OnSetup()
		{
			ScriptInstanceState.Instance.CallFunction2("ScriptMain", "Player_RefreshLogicCard", typeof(uint), (object)Id, typeof(bool), (object)IsUIScene);
		}

		public override void Release()
		{
			base.Release();
		}

		public override void Reset()
		{
			base.Reset();
			// Reapplies the constructor's guild-name setting after the base reset.
			showGuildName = true;
		}

		/// <summary>
		/// Restarts the wait timer only if random moving was already switched on.
		/// </summary>
		public override void OnEnter()
		{
			if (IsRandomMoving)
			{
				StartRandomMove();
			}
		}

		/// <summary>
		/// A new random walk starts only when the character has stopped and the interval has
		/// passed. m_MoveInterval is not recomputed here, so later waits reuse the same length.
		/// </summary>
		public override void Update()
		{
			base.Update();
			if (IsRandomMoving && !IsMoving())
			{
				if (IsMoveTimeElapsed())
				{
					m_MoveStartTime = UnityEngine.Time.realtimeSinceStartup;
					Vector2 randomPoint = Game.Logic.Login.Instance.RandomCityEnterPosition();
					// Pathing is on the ground plane, so the 2D point's y becomes z and the height
					// is 0.
					Vector3 target = new Vector3(randomPoint.x, 0f, randomPoint.y);
					MoveToNormal(target);
				}
			}
			// randomOffset is cleared on every frame, whether or not a move was issued.
			randomOffset = 0;
		}

		/// <summary>
		/// Shared by every wandering character.
		/// </summary>
		public static System.Random m_MoveRandom = new System.Random();
		public static int m_RandomID = 0;
	}
	public class PlayerMover : WanderingCharacter
	{
		private static readonly PlayerMover s_Instance = new PlayerMover();
		private int m_TrackMapId; //auto tracking map id
		private PlayerMover.MoveMode m_TrackType; //auto tracking type
		private int m_TrackTargetId; //auto tracking target id
		private float m_TargetX; //target x
		public bool IsForcedMove;
		private float m_TargetZ; //target z
		/// <summary>
		/// Set when a new path is requested or a waypoint is reached. UpdateMove then issues a move
		/// to PathPoints[0] and clears the flag.
		/// </summary>
		private bool m_StepPending; //next waypoint pending

		private int m_PathStep;
		public int PathStep { get { return m_PathStep; } private set { m_PathStep = value; } }

		//current waypoint
		private Vector3 m_CurrentPoint = new Vector3();
		public List<Vector3> PathPoints = new List<UnityEngine.Vector3>();
		public Vector3 vBackupFindPos = new Vector3();

		private float m_LastRetryTime; //last retry time

		public ulong Exp { get; set; }

		public uint TargetId { get; set; }
		
		public uint FollowTargetId { get; private set; }
		
		public bool IsOnNavMesh { get; set; }

		public int PendingStepCount { get; set; }
		public ulong ItemUid { get; set; }


		public static PlayerMover Instance
		{
			get
			{
				return s_Instance;
			}
		}

		private  PlayerMover()
		{
			Exp = 0;
			ItemUid = 0;
			nameColor = Color.green;
			showBlood = false;
		}

		/// <summary>
		/// The target's height is flattened to the current height, and targets closer than 0.2
		/// units are dropped. The flag is set before the asynchronous result arrives, so the first
		/// waypoint of the new path is issued as soon as OnPathFound stores it.
		/// </summary>
		private void RequestPath(UnityEngine.Vector3 position)
		{
			position.y = Pos.y;
			if (Vector3.Distance(Pos, position) < 0.2f)
				return;

			m_StepPending = true;
			

			GridPathfinder.Instance.EnqueueRequest(Pos, position, OnPathFound);
		}

		/// <summary>
		/// Map id 0 does nothing. The coordinates are stored even when the map differs so RetryMove
		/// can reuse them, but a path is requested only on the current map.
		/// </summary>
		private void MoveToMapPosition(int mapId, float x, float z)
		{
			if (mapId == 0)
				return;

			m_TargetX = x;
			m_TargetZ = z;
			if (mapId == (int)SceneManager.Instance.CurrentMapId)
			{
				this.RequestPath(new UnityEngine.Vector3(x, 0f, z));
			}
		}

		public void StartMove(UnityEngine.Vector3 position)
		{
			m_TrackTargetId = 0;
			m_TrackType = PlayerMover.MoveMode.None;
			m_TrackMapId = 0;
			FollowTargetId = 0;
			PathStep = 0;
			PathPoints.Clear();
			this.RequestPath(position);
			IsForcedMove = false;
		}

		public void StartMove(int mapId, float x, float z)
		{
			IsForcedMove = false;
			m_TrackTargetId = 0;
			m_TrackType = PlayerMover.MoveMode.None;
			m_TrackMapId = mapId;
			FollowTargetId = 0;
			PathStep = 0;
			PathPoints.Clear();
			MoveToMapPosition(mapId, x, z);
		}

		/// <summary>
		/// Only records what to track; no path is requested here.
		/// </summary>
		public void StartMove(int targetId, MoveMode type)
		{
			IsForcedMove = false;
			m_TrackTargetId = targetId;
			m_TrackType = type;
			m_TrackMapId = 0;
			FollowTargetId = 0;
			PathStep = 0;
			PathPoints.Clear();
		}

		public void StartForcedMove(UnityEngine.Vector3 position)
		{
			// IsForcedMove is set after StartMove, because StartMove clears it at its end.
			StartMove(position);			
			IsForcedMove = true;
		}

		public int GetPathCount()
		{
			return PathPoints.Count;
		}

		/// <summary>
		/// A nonzero follow id tells the script layer that movement started, and zero tells it
		/// movement ended. vBackupFindPos is zeroed so the next follow check compares against a
		/// fresh value.
		/// </summary>
		public void SetMoveState(uint followId, int step)
		{
			FollowTargetId = followId;
			PathStep = step;
			PathPoints.Clear();
			vBackupFindPos = Vector3.zero;
			IsForcedMove = false;
			if (followId != 0)
			{
				ScriptInstanceState.Instance.CallFunction("DlgMe_Script", "OnStartMove");
			}
			else
			{
				ScriptInstanceState.Instance.CallFunction("DlgMe_Script", "OnEndMove");
			}
		}		

		/// <summary>
		/// Fails for a null target or a negative distance. For an NPC with a model, it returns a
		/// point ahead of the NPC along its flattened facing, and a positive NpcDistance replaces
		/// the distance. For example, an NPC at (10,0,5) facing +z with NpcDistance 2 gives
		/// (10,0,7). Otherwise it asks the pathfinder for a walkable spot near the target and fails
		/// if none exists.
		/// </summary>
		private bool TryGetApproachPosition(out UnityEngine.Vector3 position, CharacterBase target, float distance)
		{
			position = Vector3.zero;
			if (target == null || distance < 0) return false;

			Vector3 direction = Vector3.zero;
			if (target.IsNpc() && target.Object != null)
			{
				// direction toward which the npc is facing
				direction = target.Object.transform.forward;
				direction.y = 0;
				direction.Normalize();
				if (target.NpcDistance > 0)
					distance = target.NpcDistance;
				// calculate the point where we should stop to speak the NPC
				position = target.Pos + direction * distance;
				return true;
			}
			else
			{
				Vector2 walkable;
				if (GridPathfinder.Instance.TryGetWalkablePosition(target.Pos.x, target.Pos.z, out walkable))
				{
					position.Set(walkable.x, target.Pos.y, walkable.y);
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		public override void Deactivate()
		{
			base.Deactivate();
		}

		/// <summary>
		/// Snaps the target to a free grid cell when one exists and records whether that worked. It
		/// then moves straight there without a path and clears every follow and track setting.
		/// </summary>
		public void MoveToPosition(Vector3 position)
		{
			Vector2 freePosition;
			if (GridPathfinder.Instance.TryFindFreePosition(position.x, position.z, out freePosition))
			{
				position.x = freePosition.x;
				position.z = freePosition.y;
				IsOnNavMesh = true;
			}
			else
			{
				IsOnNavMesh = false;
			}

			MoveToNormal(position);
			SetMoveState(0, 0);
			m_TrackTargetId = 0;
			m_TrackType = PlayerMover.MoveMode.None;
			m_TrackMapId = 0;
			// Makes UpdateFollowCharacter's inequality check pass for any position other than
			// (-1000,-1000,-1000), so the next follow triggers a request.
			vBackupFindPos.Set(-1000f, -1000f, -1000f);
		}
		
		public void StopMove()
		{
			SetMoveState(0, 0);
			m_TrackTargetId = 0;
			m_TrackType = PlayerMover.MoveMode.None;
			m_TrackMapId = 0;
			vBackupFindPos.Set(-1000f, -1000f, -1000f);
		}

		/// <summary>
		/// On the tracked map, the stored target is requested directly and the map id is cleared.
		/// Otherwise MoveToMapPosition only re-stores the coordinates unless the map matches. The
		/// retry time is recorded either way.
		/// </summary>
		public void RetryMove()
		{
			IsForcedMove = false;
			FollowTargetId = 0;
			PathStep = 0;
			if (m_TrackMapId == (int)(SceneManager.Instance.CurrentMapId))
			{
				m_TrackMapId = 0;
				RequestPath(new UnityEngine.Vector3(m_TargetX, 0f, m_TargetZ));
			}
			else
			{
				MoveToMapPosition(m_TrackMapId, m_TargetX, m_TargetZ);
			}

			m_LastRetryTime = UnityEngine.Time.realtimeSinceStartup;
		}
		
		public void ClearFindPath()
		{

		}

		/// <summary>
		/// Also resets the base Actions. m_StepPending and the tracked target id and type are left
		/// unchanged.
		/// </summary>
		public void ResetPathing()
		{
			Actions.Reset();
			IsForcedMove = false;
			FollowTargetId = 0;
			PathStep = 0;
			m_TrackMapId = 0;
			vBackupFindPos.Set(-1000f, -1000f, -1000f);
			PathPoints.Clear();
		}

		//start moving toward a target to use a skill or talk to an NPC
		private void RequestTargetMove(UnityEngine.Vector3 position, uint targetId, int castSkillId)
		{
			MoveEvent moveEvent = new MoveEvent();
			moveEvent.Target = position;
			moveEvent.Actor = EntityManager.Instance.FindEntity(targetId);
			if (moveEvent.Actor == null)
			{
				moveEvent.Actor = EntityManager.Instance.FindLocalEntity(targetId);
			}
			moveEvent.Type = MoveType.CastSkill;
			if (moveEvent.Actor != null && moveEvent.Actor.IsNpc())
			{
				moveEvent.Type = MoveType.ReqNpc;
			}
			Instance.EnqueueEvent(moveEvent);
		}

		/// <summary>
		/// A null result leaves the current path in place. Otherwise the old list is cleared and
		/// PathPoints takes the delivered list itself, so later RemoveAt calls shrink that list.
		/// </summary>
		private void OnPathFound(List<UnityEngine.Vector3> path)
		{			
			if (null == path) return;
			PathPoints.Clear();
			PathPoints = path;
		}

		/// <summary>
		/// Follow runs first, so a path requested this frame sets m_StepPending before UpdateMove
		/// runs.
		/// </summary>
		public override void Update()
		{
			base.Update();

			UpdateFollowCharacter();
			UpdateMove(); 
		}

		private void UpdateFollowCharacter()
		{
			var follownpc = EntityManager.Instance.FindEntity((uint)FollowTargetId);
			if (follownpc == null)
			{
				follownpc = EntityManager.Instance.FindLocalEntity((uint)FollowTargetId);
			}
			// Distance is horizontal only. A target at (3,0,0) with the player at (2,0,0) is 1.0
			// away, which is over 0.9, so an approach point is computed.
			if (follownpc != null && Vector3.Distance(follownpc.Pos, new Vector3(Pos.x, follownpc.Pos.y, Pos.z)) > 0.9f)
			{				
				float distance = 1f;
				Vector3 position = follownpc.Pos;
				if (!TryGetApproachPosition(out position, follownpc, distance))
				{
					position = follownpc.Pos;
				}
				// Re-queues only when the approach point moved, so a stationary target does not
				// flood the pathfinder.
				if (vBackupFindPos != position)
				{
					RequestPath(position);
					vBackupFindPos = position;
				}
			}
		}

		/// <summary>
		/// Does nothing on an empty path. While pending, it issues a move to the head waypoint,
		/// either directly or as an event when following. Otherwise, a head waypoint within 0.4
		/// units horizontally is dropped and the next one is marked pending. If the character
		/// stopped short, the same waypoint is reissued.
		/// </summary>
		private void UpdateMove()
		{
			if (PathPoints.Count > 0)
			{
				if (m_StepPending)
				{
					m_CurrentPoint = PathPoints[0];
					if (FollowTargetId == 0)
					{
						this.vBackupFindPos.Set(-1000f, -1000f, -1000f);
						MoveToNormal(m_CurrentPoint);
					}
					else
					{
						RequestTargetMove(m_CurrentPoint, FollowTargetId, PathStep);
					}
					m_StepPending = false;
				}
				else
				{
					m_CurrentPoint = PathPoints[0];
					m_CurrentPoint.y = Pos.y;					
					if ((Vector3.Distance(Pos, m_CurrentPoint) < 0.4f))
					{
						PathPoints.RemoveAt(0);
						m_StepPending = true;
					}					
					else if(!PlayerMover.Instance.IsMoving())
					{
						m_StepPending = true;						
					}
				}
			}
		}

		public enum MoveMode : int
		{
			None = 0,
			NPC = 1,
			Building = 2,
			Item = 3,
		}
	}
	/// <summary>
	/// A singleton holding a 0.5 heartbeat constant, Progress and a pause flag. Its Update does
	/// nothing, so Progress stays at 0 unless a subclass sets it.
	/// </summary>
	internal class TimeKeeper
	{		
		private const float HeartbeatSecond = 0.5f;		

		public static TimeKeeper Instance
		{
			get
			{
				return s_Instance;
			}
		}

		public float Progress { get; protected set; }

		public bool IsPaused { get; set; }

		private TimeKeeper()
		{
			IsPaused = false;
			Progress = 0.0f;
			
		}

		private static readonly TimeKeeper s_Instance = new TimeKeeper();

		

		public void Update()
		{
		}
	}
}

/*
 * A single shared instance turns keyboard, mouse, touch gestures and controller string events into
 * player steps, camera zoom, target picking, collider edits and calls into the "ScriptMain"
 * script. Update runs once per frame in a fixed order: gesture recognizers, then keyboard
 * handling, then HandlePan. HandlePan turns the stick and direction-key vectors left by
 * UpdateJoyStick into movement. The touch list is shared with the recognizers built by Init, and
 * both UpdateGestures and CameraLockControl drop it and reset the recognizers. Screen picks cast
 * rays from the main camera (or the UI camera) at the current pointer, and their results feed
 * FightManager, EntityManager and PlayerMover.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using log4net;
using Game.Common;
using Game.Data;
using Game.UI;
using Object = UnityEngine.Object;

namespace Game
{
	public sealed class InputManager {
		/// <summary>
		/// Created by the static constructor before the instance, so it is already set when any
		/// method logs.
		/// </summary>
		private static readonly ILog Log;
		private static readonly InputManager sm_Instance;

		private const float c_fCtmreQuickMoveDistance = 4f;
		private const int c_fCtmreQuickMoveSpeed = 10;
		/// <summary>
		/// Used both as the pinch scale factor and as the per-frame collider nudge without Shift.
		/// </summary>
		private const float c_fFineStep = 0.01f;

		/// <summary>
		/// Set when UpdateMouse picks a collider. While it is non-null, the arrow keys in
		/// UpdateMove edit this object instead of triggering attacks.
		/// </summary>
		public GameObject SelectedObject;
		private float m_fLastMouseX;
		private float m_fLastMouseY;
		private float m_fStartMouseX;
		private float m_fStartMouseY;
		/// <summary>
		/// While a drag is held, this holds the pointer position from the previous frame, so each
		/// frame's world offset covers only that frame's motion.
		/// </summary>
		private Vector3 fingerStartPosition;
		/// <summary>
		/// Zero means no ground hit has been recorded for the current press. The release path
		/// resets it, so the pick ray in ProcessJoyStickClick runs once per press.
		/// </summary>
		private float m_fGroundPressTime;

		public static InputManager Instance
		{
			get
			{
				return sm_Instance;
			}
		}

		/// <summary>
		/// The stick and direction-key vectors keep their last value until UpdateJoyStick
		/// overwrites them. HandlePan reads them every frame, so a non-zero value keeps the player
		/// stepping.
		/// </summary>
		private Vector2 m_LeftStick = Vector2.zero;
		private Vector2 m_RightStick = Vector2.zero;
		private TouchInfoList m_Touches = new TouchInfoList();
		private List<GestureRecognizer> m_Gestures = new List<GestureRecognizer>();
		private Vector2 m_DirKey = Vector2.zero;

		/// <summary>
		/// True after a mouse press hit a pickable collider. The next release clears it.
		/// </summary>
		private bool m_bColliderPicked = false;
		/// <summary>
		/// Marks that the current press began through ProcessJoyStickClick, which gates drag
		/// handling while the button is held.
		/// </summary>
		private bool m_bTouchDown = false;
		/// <summary>
		/// Set once a held drag moves more than the threshold in a frame. It is reported to the
		/// script on release.
		/// </summary>
		private bool m_bDragged = false;
		/// <summary>
		/// While true, a swipe cancels recording instead of showing the joystick.
		/// </summary>
		public bool m_bRecord = false;
		private TapGesture m_TapGesture = null;
		private DragGesture m_DragGesture = null;

		/// <summary>
		/// World point of the last hit from the two GetHitObject methods that set it. A miss leaves
		/// it at Vector3.zero.
		/// </summary>
		public Vector3 PickPos = Vector3.zero;
		private bool bClickOnePoint = false;
		/// <summary>
		/// Dialog name checked on release; if it is visible, its own script also receives a6962.
		/// </summary>
		public string cacthDlgMoney = "DlgMoney";

		/// <summary>
		/// Private, so the static field is the only instance.
		/// </summary>
		private InputManager()
		{
		}

		static InputManager()
		{
			Log = LogManager.GetLogger(typeof(InputManager));
			sm_Instance = new InputManager();
		}

		/// <summary>
		/// Drops the first "RStick:".Length characters (7), which also fits an "LStick:" prefix of
		/// the same length. For "RStick:0.5,0.25" it returns (0.5, -0.25), with Y negated.
		/// </summary>
		private Vector2 GetPoint(string a4386)
		{
			Vector2 a = Vector2.zero;
			var b = a4386.Substring("RStick:".Length);
			if (string.IsNullOrEmpty(b))
			{
				return a;
			}
			else
			{
				int c = b.IndexOf(',');
				// A missing comma, or a comma at index 0, gives Vector2.zero.
				if (!(c > 0))
				{
					return a;
				}
				else
				{
					var d = b.Substring(0, c);
					var e = b.Substring(c + 1);
					try
					{
						// If either part fails to parse, the exception is logged and the zero
						// vector is returned, because a is only assigned when both conversions
						// succeed.
						a = new Vector2(Convert.ToSingle(d), -Convert.ToSingle(e));
					}
					catch (Exception f)
					{
						Log.ErrorFormat("InputManager GetPoint Exception: {0}", f.ToString());
					}
					return a;
				}
			}
		}
		
		/// <summary>
		/// Each call appends new recognizers, so it belongs once before the first Update. The order
		/// tap, drag, pinch is the order in which they receive touches.
		/// </summary>
		public void Init()
		{
			m_TapGesture = new TapGesture();
			m_Gestures.Add(m_TapGesture);
			m_DragGesture = new DragGesture();
			m_Gestures.Add(m_DragGesture);
			PinchGesture lPinchGesture = new PinchGesture();
			m_Gestures.Add(lPinchGesture);
		}

        /// <summary>
        /// Moves the player one world unit on the XZ plane in the direction given in screen terms,
        /// relative to where the camera faces. A zero vector returns early.
        /// </summary>
        public void MoveInDirection(Vector2 dir)
        {
            if (dir.sqrMagnitude == 0f)
                return;
			Vector2 lDir = dir.normalized;
			lDir.Normalize();
            // Vector2.Angle gives 0..180 degrees with no sign, so a rightward input is mapped to
            // 360 minus that angle, giving a clockwise angle in 0..360.
            float a = Vector2.Angle(Vector2.up, lDir);
            if (lDir.x > 0)
                a = 360 - a;
            // The camera's forward vector flattened onto XZ is the reference that "up" on the
            // input maps to.
            Vector2 backward = new Vector2(Camera.main.transform.forward.x, Camera.main.transform.forward.z);
            backward.Normalize();
            // The degree angle is converted to radians and used to rotate the flattened forward
            // vector. For input (1,0), a = 360 - 90 = 270, cos = 0 and sin = -1, so forward (fx,
            // fz) becomes (fz, -fx). Forward (0,1) thus becomes (1,0), which is camera-right.
            float num3 = (float) Math.Cos(a * 0.01745329251994329);
            float num4 = (float) Math.Sin(a * 0.01745329251994329);
            Vector2 vector2 = new Vector2(backward.x * num3 - backward.y * num4, (backward.x * num4) + (backward.y * num3));
            vector2.Normalize();
            vector2 = vector2 * 1f;
            // The target is the current position plus the unit step. Y is kept, so height is left
            // to PlayerMover.
            Vector3 pos = PlayerMover.Instance.Pos;
            pos.x += vector2.x;
            pos.z += vector2.y;
            PlayerMover.Instance.MoveToPosition(pos);
        }
		
		/// <summary>
		/// Only deltas above 10 in size count. A positive delta shortens the camera distance. With
		/// delta 50 and a configured speed of 2, Distance drops by 50 * 0.01 * 2 = 1, and Height by
		/// 50 * 0.0075 * 2 = 0.75 when that branch runs.
		/// </summary>
		public void OnPinch(float scaleDelta)
		{
			if (Math.Abs(scaleDelta) > 10f)
			{
				if (CameraManager.Instance.CanRoam)
				{
					if (SceneManager.Instance.IsBuildScene())
					{
						// In the build scene the zoom is left to the script, which gets the raw
						// delta.
						ScriptInstanceState.Instance.CallFunction("ScriptMain", "a1855", typeof(float), scaleDelta);
					}
					else
					{
						float a = GameConfig.Instance.GetFloat("Input_OnPinchCameraSpeed");
						CameraManager.Instance.Distance -= scaleDelta * c_fFineStep * a;
						// SavedDistance is kept equal to Distance so the zoom level persists.
						CameraManager.Instance.SavedDistance = CameraManager.Instance.Distance;
						if (CameraManager.Instance.RotationDirty && SceneManager.Instance.IsMainCityInteractive())
						{
							CameraManager.Instance.Height -= scaleDelta * 0.0075f * a;
						}
						SceneManager.Instance.UpdateFogDistance();
					}
				}
				// Any pinch past the threshold disables the joystick, even when the camera cannot
				// roam.
				SingletonDialogBase<JoyStickProxy, IUIPressable>.singleton.SetEnabled(false);
			}
		}
		
		public void OnSwipe(string swipe)
		{
            if (m_bRecord)
            {
                ScriptInstanceState.Instance.CallFunction("ScriptMain", "OnCancelRecord");
                return;
            }
			// Outside recording, a swipe in the interactive main city shows the joystick, unless
			// it is already visible or a touch is over the UI.
			if (SceneManager.Instance.IsMainCityInteractive())
			{
				if (!SingletonDialogBase<JoyStickProxy, IUIPressable>.singleton.IsVisible() && !Singleton<UIManager>.singleton.IsTouchingUI())
				{
					SingletonDialogBase<JoyStickProxy, IUIPressable>.singleton.SetVisible(true, "");
				}
			}
		}
		
		public void OnTap(Vector2 v2_StartPos)
		{
			XDebug.Log("OnTap");
            ProcessScreenClick(v2_StartPos);
		}

		/// <summary>
		/// The input must be at least "nibiru_".Length (7) characters long, or Substring throws.
		/// Button keys return without changing any state.
		/// </summary>
		public void UpdateJoyStick(string a4386)
		{
			string lKey = a4386.Substring("nibiru_".Length);
			switch (lKey)
			{
				case null:
				case "":
					return;
				case "A":
					return;
				case "B":
					return;
				case "X":
					return;
				case "Y":
					return;
				case "AX":
					return;
				case "R1":
					return;
				case "L1":
					return;
				case "L1R1":
					return;
				case "U":
					// Diagonals such as (-1, 1) are not unit length here; MoveInDirection
					// normalizes them, so every direction steps the same distance.
					m_DirKey = Vector2.up;
					break;
				case "D":
					m_DirKey = -Vector2.up;
					break;
				case "L":
					m_DirKey = -Vector2.right;
					break;
				case "R":
					m_DirKey = Vector2.right;
					break;
				case "LU":
					m_DirKey = new Vector2(-1f, 1f);
					break;
				case "RU":
					m_DirKey = new Vector2(1f, 1f);
					break;
				case "LD":
					m_DirKey = new Vector2(-1f, -1f);
					break;
				case "RD":
					m_DirKey = new Vector2(1f, -1f);
					break;
				// "DirUp" clears the direction key, which stops the steps HandlePan makes each
				// frame.
				case "DirUp":
					m_DirKey = Vector2.zero;
					break;
				default:
					// Stick strings carry their coordinates after the prefix; other unknown keys
					// are ignored.
					if (lKey.IndexOf("LStick:") == 0)
					{
						m_LeftStick = GetPoint(lKey);
					}
					else if (lKey.IndexOf("RStick:") == 0)
					{
						m_RightStick = GetPoint(lKey);
					}
					break;
			}
		}

		/// <summary>
		/// This method and OnRecoverEffectPlayed do the same thing: they hand the effect's world
		/// position to FightManager for that drop index.
		/// </summary>
		public void OnDropEffectPlayed(Vector3 vPos, int dropIndex)
		{
			FightManager.Instance.UpdateDropPosition(dropIndex, vPos);
		}

		public void OnRecoverEffectPlayed(Vector3 vPos, int dropIndex)
		{
			FightManager.Instance.UpdateDropPosition(dropIndex, vPos);
		}

		/// <summary>
		/// Resolves a screen click into a fight, NPC or character action. OnRtbMenu runs last with
		/// the selected player id, or 0, except in the build scene and when an NPC talk request
		/// returns early.
		/// </summary>
		public void ProcessScreenClick(Vector2 point)
		{
			// A click also ends a miss pause and restores normal time scale.
			if (FightManager.Instance.bMISSPause)
			{
				FightManager.Instance.bMISSPause = false;
				Time.timeScale = 1f;
			}
			if (SceneManager.Instance.IsBuildScene())
			{
				XDebug.Log("ProcessSrceenClick2");
				ScriptInstanceState.Instance.CallFunction("ScriptMain", "a2040", typeof(Vector2), point);
				return;
			}

			uint lSelectedId = 0u;
			Ray lRay_Pick = Camera.main.ScreenPointToRay(new Vector3(point.x, point.y, 0f));
			RaycastHit lRayHit_Pick;
			if (Physics.Raycast(lRay_Pick, out lRayHit_Pick, 1000f, GameUtils.DefaultMaskA))
			{
				// In target selection, a click at least one second after that state began advances
				// the fight state, but only on the local side's turn and outside replay.
				if (FightManager.Instance.GetState() == FightState.Round_SelectTarget && Time.time >= FightManager.Instance.GetStateTime() + 1f)
				{
					if (!FightManager.Instance.m_bReplay && FightManager.Instance.IsYouRound())
					{
						FightManager.Instance.SetFightState(9);
					}
				}
				// The character is looked up by the root of the hit collider's hierarchy, so a hit
				// on any child of the model counts.
				CharacterBase character = EntityManager.Instance.FindEntityByObject(lRayHit_Pick.collider.transform.root.gameObject);
				if (character != null && character.Id != PlayerMover.Instance.Id)
				{
					// The selection steps run only when the clicked character is not already the
					// local entity. Enemy fighters (not on the role side) are also passed to
					// a2217.
					if (character.Id != EntityManager.Instance.LocalEntityId)
					{
						if (character.IsMonster() || character.IsHero())
						{
							Fighter fighter = character as Fighter;
							if (!fighter.IsRoleSide())
							{
								FightManager.Instance.a2217(fighter.Id);
							}
						}
						EntityManager.Instance.SetLocalEntityId(character.Id);
					}
					if (character.IsNpc())
					{
						// Talk range is 2 plus the NPC's own distance, measured flat because the
						// player's height is replaced by the NPC's. With NpcDistance 1 the range
						// is 3, so a player 4 units away is sent walking and a player 2.5 away
						// sends ReqNpc.
						float lfTalkDistance = 2f + character.NpcDistance;
						if (Vector3.Distance(character.Pos, new Vector3(PlayerMover.Instance.Pos.x, character.Pos.y, PlayerMover.Instance.Pos.z)) > lfTalkDistance)
						{
							PlayerMover.Instance.SetMoveState(character.Id, 0);
						}
						else
						{
							ScriptInstanceState.Instance.CallFunction("ScriptMain", "ReqNpc", typeof(uint), character.Id);
							return;
						}
					}
					// Only named players become the selection id sent to OnRtbMenu; NPCs and
					// monsters leave it at 0.
					if (character.IsPlayer() && character.Name.Length != 0)
					{
						lSelectedId = character.Id;
					}
					ScriptInstanceState.Instance.CallFunction("ScriptMain", "OnSelectCharacterEd");
				}
			}
			else
			{
				// After a miss the error is logged and OnRtbMenu still runs, with id 0.
				Log.ErrorFormat("ProcessSrceenClick: Camera Raycast Failed! Ray: {0}", lRay_Pick.ToString());
			}
			ScriptInstanceState.Instance.CallFunction("ScriptMain", "OnRtbMenu", typeof(uint), lSelectedId);
		}

		/// <summary>
		/// The UI camera gets the raw mouse position, while the main camera gets it with z set to
		/// 0. The layer is an index turned into a single-bit mask. This overload reaches 500 units
		/// and does not touch PickPos.
		/// </summary>
		public GameObject GetHitObjectByLayer(bool useUICamera, int layer, out RaycastHit hit)
		{
			Vector3 lMousePos = Input.mousePosition;
			Ray lRay;
			if (useUICamera)
			{
				lRay = Singleton<UIManager>.singleton.UICamera.ScreenPointToRay(lMousePos);
			}
			else
			{
				lRay = Camera.main.ScreenPointToRay(new Vector3(lMousePos.x, lMousePos.y, 0f));
			}
			LayerMask lMask = 1 << layer;
			if (Physics.Raycast(lRay, out hit, 500f, lMask))
			{
				return hit.collider.gameObject;
			}
			return null;
		}

		/// <summary>
		/// Of every hit on the layer within 2500 units, the one whose collider bounds are narrowest
		/// on X wins. Ties keep the earlier array entry, and RaycastAll does not guarantee hit
		/// order.
		/// </summary>
		public GameObject GetHitObjectSmallByLayer(bool useUICamera, int layer)
		{
			// Reset first, so a miss leaves PickPos at zero.
			PickPos = Vector3.zero;
			Vector3 lMousePos = Input.mousePosition;
			Ray lRay;
			if (useUICamera)
			{
				lRay = Singleton<UIManager>.singleton.UICamera.ScreenPointToRay(lMousePos);
			}
			else
			{
				lRay = Camera.main.ScreenPointToRay(new Vector3(lMousePos.x, lMousePos.y, 0f));
			}
			LayerMask lMask = 1 << layer;
			RaycastHit[] lHits = Physics.RaycastAll(lRay, 2500f, lMask);
			if (lHits.Length > 0)
			{
				RaycastHit lSmallest = lHits[0];
				for (int i = 1; i < lHits.Length; i++)
				{
					if (lHits[i].collider.bounds.size.x < lSmallest.collider.bounds.size.x)
					{
						lSmallest = lHits[i];
					}
				}
				PickPos = lSmallest.point;
				return lSmallest.collider.gameObject;
			}
			return null;
		}

		public GameObject GetHitObjectByLayer(bool useUICamera, int layer)
		{
			PickPos = Vector3.zero;
			Vector3 lMousePos = Input.mousePosition;
			Ray lRay;
			if (useUICamera)
			{
				lRay = Singleton<UIManager>.singleton.UICamera.ScreenPointToRay(lMousePos);
			}
			else
			{
				lRay = Camera.main.ScreenPointToRay(new Vector3(lMousePos.x, lMousePos.y, 0f));
			}
			LayerMask lMask = 1 << layer;
			RaycastHit lHit;
			if (Physics.Raycast(lRay, out lHit, 2500f, lMask))
			{
				PickPos = lHit.point;
				return lHit.collider.gameObject;
			}
			return null;
		}

		/// <summary>
		/// The raycast's bool result is not returned. On a miss the returned hit is a default
		/// struct, so callers must test its collider for null.
		/// </summary>
		public RaycastHit GetRaycastHitByLayer(bool useUICamera, int layer)
		{
			Vector3 lMousePos = Input.mousePosition;
			Ray lRay;
			if (useUICamera)
			{
				lRay = Singleton<UIManager>.singleton.UICamera.ScreenPointToRay(lMousePos);
			}
			else
			{
				lRay = Camera.main.ScreenPointToRay(new Vector3(lMousePos.x, lMousePos.y, 0f));
			}
			LayerMask lMask = 1 << layer;
			RaycastHit lHit;
			Physics.Raycast(lRay, out lHit, 2500f, lMask);
			return lHit;
		}

		/// <summary>
		/// Gestures come first so this frame's touches are seen before keyboard and stick movement.
		/// Any exception is logged and the frame's remaining steps are skipped.
		/// </summary>
		public void Update()
		{
			try
			{
				UpdateGestures();
				UpdateMove();
				HandlePan();
			}
			catch (Exception lException)
			{
				Log.ErrorFormat("InputManager Update Exception: {0}", lException.ToString());
			}
		}

		/// <summary>
		/// The left stick and the direction key are handled separately, so if both are non-zero the
		/// player takes two steps in one frame.
		/// </summary>
		private void HandlePan()
		{
			if (m_LeftStick != Vector2.zero)
			{
				MoveInDirection(m_LeftStick);
			}
			if (m_DirKey != Vector2.zero)
			{
				MoveInDirection(m_DirKey);
			}
			if (m_RightStick != Vector2.zero)
			{
			}
		}

        /// <summary>
        /// The first matching key in the outer chain wins. Insert held takes a screenshot on every
        /// frame it is down, and Return held clears the GM command text only while the "textCmd"
        /// control has focus.
        /// </summary>
        void UpdateMove()
        {
			bool bMove = false;
            Vector2 backward = Vector2.zero;

            if (Input.GetKeyUp(KeyCode.Alpha1))
            {
            }
            else if (Input.GetKey(KeyCode.Insert))
            {
                GamePortal.Instance.Screenshot();
            }
            else if (Input.GetKey(KeyCode.Return))
            {
                if (GUI.GetNameOfFocusedControl() == "textCmd" && GamePortal.Instance.strGMCmd != "")
                {
                    GamePortal.Instance.strGMCmd = "";
                }
            }
            else
            {
                // With nothing selected, an arrow press requests an attack with indices 1, 2, 0
                // and 3 for up, down, left and right. A failed range check returns from the whole
                // method, which also skips WASD movement for that frame.
                if (SelectedObject == null)
                {
                    if (Input.GetKeyDown(KeyCode.UpArrow))
                    {
                        if (!FightManager.Instance.CheckHeroAttackRange(1))
                            return;

                        FightManager.Instance.TryRoleAttack(1, -1, false);
                    }
                    else if (Input.GetKeyDown(KeyCode.DownArrow))
                    {
                        if (!FightManager.Instance.CheckHeroAttackRange(2))
                            return;

                        FightManager.Instance.TryRoleAttack(2, -1, false);
                    }
                    else if (Input.GetKeyDown(KeyCode.LeftArrow))
                    {
                        if (!FightManager.Instance.CheckHeroAttackRange(0))
                            return;

                        FightManager.Instance.TryRoleAttack(0, -1, false);
                    }
                    else if (Input.GetKeyDown(KeyCode.RightArrow))
                    {
                        if (!FightManager.Instance.CheckHeroAttackRange(3))
                            return;

                        FightManager.Instance.TryRoleAttack(3, -1, false);
                    }
                }
                else
				{
                    // With an object selected, the held arrows nudge its collider centre each
                    // frame, by 0.1 with Shift and 0.01 without. Left raises X and right lowers
                    // it, and a2539 follows every change.
                    ColliderBase cb = GamePortal.Instance.a884(SelectedObject);
                    if (Input.GetKey(KeyCode.UpArrow))
                    {
                        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                        {
                            cb.center.y += 0.1f;
                            GamePortal.Instance.a2539();
                        }
                        else
                        {
                            cb.center.y += c_fFineStep;
                            GamePortal.Instance.a2539();
                        }
                    }
                    else if (Input.GetKey(KeyCode.DownArrow))
                    {
                        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                        {
                            cb.center.y -= 0.1f;
                            GamePortal.Instance.a2539();
                        }
                        else
                        {
                            cb.center.y -= c_fFineStep;
                            GamePortal.Instance.a2539();
                        }
                    }
                    else if (Input.GetKey(KeyCode.LeftArrow))
                    {
                        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                        {
                            cb.center.x += 0.1f;
                            GamePortal.Instance.a2539();
                        }
                        else
                        {
                            cb.center.x += c_fFineStep;
                            GamePortal.Instance.a2539();
                        }
                    }
                    else if (Input.GetKey(KeyCode.RightArrow))
                    {
                        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                        {
                            cb.center.x -= 0.1f;
                            GamePortal.Instance.a2539();
                        }
                        else
                        {
                            cb.center.x -= c_fFineStep;
                            GamePortal.Instance.a2539();
                        }
                    }
				}
                // Checked separately from the chain below, so F2 can fire in the same frame as
                // movement.
                if (Input.GetKeyUp(KeyCode.F2))
                {
                    GamePortal.Instance.TestSkill(127, true);
                }

                if (Input.GetKeyUp(KeyCode.Alpha2))
                {
                }
                else if (Input.GetKeyUp(KeyCode.Alpha3))
                {
                }
                else if (Input.GetKeyUp(KeyCode.Alpha4))
                {
                }
                else if (Input.GetKeyUp(KeyCode.Alpha5))
                {
                }
                else if (Input.GetKey(KeyCode.W))
                {
                    // Only one movement key is taken per frame, in the order W, A, S, D, so
                    // holding W and D moves straight up. The direction is applied after the chain
                    // through MoveInDirection.
                    bMove = true;
                    backward = new Vector2(0, 1f);
                }
                else if (Input.GetKey(KeyCode.A))
                {
                    bMove = true;
                    backward = new Vector2(-1f, 0f);
                }
                else if (Input.GetKey(KeyCode.S))
                {
                    bMove = true;
                    backward = new Vector2(0f, -1f);
                }
                else if (Input.GetKey(KeyCode.D))
                {
                    bMove = true;
                    backward = new Vector2(1f, 0f);
                }
                else if (Input.GetKeyUp(KeyCode.L) || Input.GetKeyUp(KeyCode.P) ||
                    Input.GetKeyUp(KeyCode.K) || Input.GetKeyUp(KeyCode.F) || Input.GetKeyUp(KeyCode.T))
                {
                }
                else if (Input.GetKeyUp(KeyCode.Space))
                {
                    // Space plays effect 10001 between the player and target 0.
                    EffectManager.Instance.PlayEffectBetween(10001, PlayerMover.Instance.Id, 0u);
                }
                else if (Input.GetKeyUp(KeyCode.F1))
                {
                }
                else if (Input.GetKeyUp(KeyCode.F3))
                {
                    SceneManager.Instance.FinishCutScene();
                }
                else if (Input.GetKeyUp(KeyCode.H))
                {
                }
                else if (Input.GetKeyUp(KeyCode.Escape))
                {
                }
                else if (Input.GetKeyUp(KeyCode.D))
                {
                }
                else if (Input.GetKeyUp(KeyCode.Return))
                {
                }
				else
				{
					// Reached only when none of the keys above matched. A selected object's
					// transform also moves 0.02 per held frame: up lowers Y, down raises it, and a
					// vertical and a horizontal key can combine.
					Vector3 vector3;
					if (SelectedObject != null)
					{
						vector3 = SelectedObject.transform.position;
						if (Input.GetKey(KeyCode.UpArrow))
							vector3.y -= 0.02f;
						else if (Input.GetKey(KeyCode.DownArrow))
							vector3.y += 0.02f;

						if (Input.GetKey(KeyCode.LeftArrow))
							vector3.x -= 0.02f;
						else if (Input.GetKey(KeyCode.RightArrow))
							vector3.x += 0.02f;

						SelectedObject.transform.position = vector3;
					}
					float a;
					// PageUp and PageDown zoom by 0.1 * speed in distance and 0.075 * speed in
					// height. The build scene passes -speed for PageUp and +speed for PageDown to
					// a1855. PageDown is only considered when the camera can roam.
					if (Input.GetKey(KeyCode.PageUp))
					{
						a = GameConfig.Instance.GetFloat("Input_OnPinchCameraSpeed");
						if (CameraManager.Instance.CanRoam)
						{
							if (SceneManager.Instance.IsBuildScene())
							{
								ScriptInstanceState.Instance.CallFunction("ScriptMain", "a1855", typeof(float), -1f * a);
							}
							else
							{
								CameraManager.Instance.Distance -= 0.1f * a;
								CameraManager.Instance.SavedDistance = CameraManager.Instance.Distance;
								if (CameraManager.Instance.RotationDirty && SceneManager.Instance.IsMainCityInteractive())
								{
									CameraManager.Instance.Height -= 0.075f * a;
								}
								SceneManager.Instance.UpdateFogDistance();
							}
						}
					}
					else if (CameraManager.Instance.CanRoam && Input.GetKey(KeyCode.PageDown))
					{
						a = GameConfig.Instance.GetFloat("Input_OnPinchCameraSpeed");
						if (SceneManager.Instance.IsBuildScene())
						{
							ScriptInstanceState.Instance.CallFunction("ScriptMain", "a1855", typeof(float), a);
						}
						else
						{
							CameraManager.Instance.Distance += 0.1f * a;
							CameraManager.Instance.SavedDistance = CameraManager.Instance.Distance;
							if (CameraManager.Instance.RotationDirty && SceneManager.Instance.IsMainCityInteractive())
							{
								CameraManager.Instance.Height += 0.075f * a;
							}
							SceneManager.Instance.UpdateFogDistance();
						}
					}
				}
            }

            // Runs after every branch above, unless an earlier return skipped it.
            if (bMove)
                MoveInDirection(backward);
        }

		/// <summary>
		/// Button-up is checked first, so a release clears the pick flag and processes the click
		/// before any new press in the same frame is seen.
		/// </summary>
		private void UpdateMouse()
		{
			if (Input.GetMouseButtonUp(0))
			{
				m_bColliderPicked = false;
				ProcessScreenClick(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
			}
			if (Input.GetMouseButtonDown(0))
			{
				if (m_bColliderPicked == false)
				{
					m_fStartMouseX = Input.mousePosition.x;
					m_fStartMouseY = Input.mousePosition.y;
					Ray lRay_Pick = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f));
					RaycastHit lRayHit_Pick;
					// On a hit, the collider's object becomes SelectedObject and the last pointer
					// position starts the drag.
					if (Physics.Raycast(lRay_Pick, out lRayHit_Pick, 1000f, 524288))
					{
						m_bColliderPicked = true;
						SelectedObject = lRayHit_Pick.collider.gameObject;
						m_fLastMouseX = Input.mousePosition.x;
						m_fLastMouseY = Input.mousePosition.y;
					}
				}
				else
				{
					// This branch moves the centre by the raw pixel difference, with no division
					// by 100.
					ColliderBase lColliderBase = GamePortal.Instance.a884(SelectedObject);
					if (lColliderBase != null)
					{
						if (GamePortal.Instance.m_bEditHero)
						{
							lColliderBase.center.x = lColliderBase.center.x + (m_fLastMouseX - Input.mousePosition.x);
							lColliderBase.center.y = lColliderBase.center.y + (m_fLastMouseY - Input.mousePosition.y);
						}
						else
						{
							lColliderBase.center.x = lColliderBase.center.x - (m_fLastMouseX - Input.mousePosition.x);
							lColliderBase.center.y = lColliderBase.center.y + (m_fLastMouseY - Input.mousePosition.y);
						}
						GamePortal.Instance.a2539();
					}
					m_fLastMouseX = Input.mousePosition.x;
					m_fLastMouseY = Input.mousePosition.y;
				}
			}
			// A held drag moves the centre by the pixel delta divided by 100. A 50-pixel move to
			// the right gives (last - current) / 100 = -0.5, so X changes by -0.5 in hero edit
			// mode and by +0.5 otherwise. Y follows the mouse in both modes. On the frame the
			// press picks, the delta is zero because the last position was just set.
			if (Input.GetMouseButton(0))
			{
				if (m_bColliderPicked)
				{
					ColliderBase lColliderBase = GamePortal.Instance.a884(SelectedObject);
					if (lColliderBase != null)
					{
						if (GamePortal.Instance.m_bEditHero)
						{
							lColliderBase.center.x = lColliderBase.center.x + (m_fLastMouseX - Input.mousePosition.x) / 100f;
							lColliderBase.center.y = lColliderBase.center.y + (Input.mousePosition.y - m_fLastMouseY) / 100f;
						}
						else
						{
							lColliderBase.center.x = lColliderBase.center.x - (m_fLastMouseX - Input.mousePosition.x) / 100f;
							lColliderBase.center.y = lColliderBase.center.y + (Input.mousePosition.y - m_fLastMouseY) / 100f;
						}
						GamePortal.Instance.a2539();
					}
					m_fLastMouseX = Input.mousePosition.x;
					m_fLastMouseY = Input.mousePosition.y;
				}
			}
			// A right-button press clears the selection, which hands the arrow keys back to
			// attacks.
			if (Input.GetMouseButtonDown(1))
			{
				if (SelectedObject != null)
				{
					SelectedObject = null;
				}
			}
		}

		private void UpdateGestures()
		{
			// While the joystick is enabled, touches do not reach the recognizers. The reset runs
			// only when touches are pending, not on every frame.
			if (SingletonDialogBase<JoyStickProxy, IUIPressable>.singleton.Enable)
			{
				if (m_Touches.Count > 0)
				{
					m_Touches.Clear();
					foreach (GestureRecognizer lGestureRecognizer in m_Gestures)
					{
						lGestureRecognizer.Reset();
					}
				}
			}
			else
			{
				// Touches are added, fed to every recognizer, and then handed to RemoveUseless, in that
				// order each frame.
				m_Touches.Add(Input.touches);
				foreach (GestureRecognizer lGestureRecognizer in m_Gestures)
				{
					lGestureRecognizer.Update(m_Touches);
				}
				m_Touches.RemoveUseless();
			}
		}

		/// <summary>
		/// Called each frame by UIManager: true while a touch is on the UI or an input has the
		/// focus. The touches collected so far are then dropped and every recognizer is reset, so a
		/// drag that began on a widget never pans or zooms the camera.
		/// </summary>
		public void CameraLockControl(bool bLock)
		{
			// With no collected touches, nothing is reset and the recognizers keep their state.
			if (bLock && m_Touches.Count > 0)
			{
				m_Touches.Clear();
				foreach (GestureRecognizer lGestureRecognizer in m_Gestures)
				{
					lGestureRecognizer.Reset();
				}
			}
		}

		/// <summary>
		/// The on-screen joystick's offset from its centre (screen pixels, at most 140 long) moves
		/// the player one step that way each frame.
		/// </summary>
		public void OnJoyStickMove(Vector2 offset)
		{
			MoveInDirection(offset);
		}

		/// <summary>
		/// Up, down and held are exclusive, in that order, so iType is 1, 0 or 2, or -1 when the
		/// left button did nothing this frame.
		/// </summary>
		public void ProcessJoyStickClick(bool bIsInUI)
		{
			bool bIsMouseEvent = false;
			int iType = -1;

			if (Input.GetMouseButtonUp(0))
			{
				// The script is told whether this press was a drag, so the flag is read before it
				// is cleared for the next press.
				bool bDragged = m_bDragged;
				m_bDragged = false;
				m_bTouchDown = false;
				// Zeroing the ground press time lets the next press cast its pick ray again.
				m_fGroundPressTime = 0f;

				SingletonDialogBase<JoyStickProxy, IUIPressable>.singleton.SetEnabled(false);
				SingletonDialogBase<JoyStickProxy, IUIPressable>.singleton.SetVisible(false, "");
				bIsMouseEvent = true;
				iType = 1;
				if (Singleton<UIManager>.singleton.IsVisible(cacthDlgMoney))
				{
					// The money dialog hears of the release before the main script does.
					ScriptInstanceState.Instance.CallFunction("DlgMoney_Script", "a6962");
				}
				ScriptInstanceState.Instance.CallFunction("ScriptMain", "a6962", typeof(bool), bDragged);
			}
			else if (Input.GetMouseButtonDown(0))
			{
				// Only the first down of a press resets the drag state and the start position.
				if (m_bTouchDown == false)
				{
					m_bTouchDown = true;
					m_bDragged = false;
					fingerStartPosition = Input.mousePosition;
				}

				// On Windows, a mouse press shows the joystick in the interactive main city, in
				// the same way a swipe does on touch.
				if ((Application.platform == RuntimePlatform.WindowsEditor) || (Application.platform == RuntimePlatform.WindowsPlayer))
				{
					if (SceneManager.Instance.IsMainCityInteractive())
					{
						if (!SingletonDialogBase<JoyStickProxy, IUIPressable>.singleton.IsVisible() && !Singleton<UIManager>.singleton.IsTouchingUI())
							SingletonDialogBase<JoyStickProxy, IUIPressable>.singleton.SetVisible(true, "");
					}
				}

				ScriptInstanceState.Instance.CallFunction("ScriptMain", "a2036");

				if (!SceneManager.Instance.IsBuildScene())
				{
					// The pick ray runs only outside the UI and once per press. A hit stores the
					// real time of the press; a miss is logged and leaves the time at zero.
					if (!bIsInUI && m_fGroundPressTime == 0f)
					{
						Ray lRay_Pick = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f));
						RaycastHit lRayHit_Pick;
						if (Physics.Raycast(lRay_Pick, out lRayHit_Pick, 1000f, GameUtils.DefaultMaskA))
						{
							m_fGroundPressTime = Time.realtimeSinceStartup;
						}
						else
						{
							Log.ErrorFormat("ProcessJoyStickClick: Camera Raycast Failed! Ray: {0}", lRay_Pick.ToString());
						}
					}
				}
				bIsMouseEvent = true;
				iType = 0;
			}
			else if (Input.GetMouseButton(0))
			{
				// Drag handling runs only for a press that began here, and it sends offsets only
				// in the build scene or on map 777.
				if (m_bTouchDown == true)
				{
					bool bNeedMove = false;

					if (SceneManager.Instance.IsBuildScene() == true)
					{
						bNeedMove = true;
					}

					if (SceneManager.Instance.CurrentMapId == 777u)
					{
						bNeedMove = true;
					}

					if (bNeedMove)
					{
						float offsetX = m_fLastMouseX - Input.mousePosition.x;
						float offsetY = m_fLastMouseY - Input.mousePosition.y;

						Vector2 currentPosition = (Vector2)Input.mousePosition;
						// Both points go through the UI camera, and the start point is last
						// frame's position, so a2037 receives one frame's world-space movement.
						Vector3 worldPosition1 = Singleton<UIManager>.singleton.UICamera.ScreenToWorldPoint(fingerStartPosition);
						Vector3 worldPosition2 = Singleton<UIManager>.singleton.UICamera.ScreenToWorldPoint(currentPosition);
						Vector3 offsetInWorld = worldPosition2 - worldPosition1;
						ScriptInstanceState.Instance.CallFunction("ScriptMain", "a2037", typeof(Vector3), offsetInWorld);
						// A squared length above 0.001 (about 0.032 units) in a single frame marks
						// the press as a drag.
						if (offsetInWorld.sqrMagnitude > 0.001f)
						{
							m_bDragged = true;
						}
					}
					// Updated even when no offset was sent, so a later frame's offset never spans
					// several frames.
					fingerStartPosition = Input.mousePosition;

					m_fLastMouseX = Input.mousePosition.x;
					m_fLastMouseY = Input.mousePosition.y;
				}
				bIsMouseEvent = true;
				iType = 2;
			}

			// While that dialog is visible, its script gets the event type every frame, including
			// -1 when the button did nothing.
			if (Singleton<UIManager>.singleton.IsVisible("DlgCityBuildStation"))
			{
				ScriptInstanceState.Instance.CallFunction("DlgCityBuildStation_Script", "a5183", typeof(int), iType);
			}
		}
	}
}

/*
 * Drives one shared game camera. A controller object is the parent of the main camera and of any
 * extra cameras. The controller follows a target and carries the yaw and pitch, while the child
 * cameras sit at a local offset. Init must run first, because it finds Camera.main and reads the
 * defaults. After that, ApplySettings or the Apply*Camera methods change the state and set
 * LayoutDirty or RotationDirty. LateUpdate then moves the controller each frame, adds shake, ends
 * slow motion, and calls RebuildCameras or UpdateRotation for whichever dirty flag is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.UI.UICommon;

namespace Game
{
    public class CameraManager
    {
		/// <summary>
		/// The static constructor creates the instance, so it is never null.
		/// </summary>
		public static CameraManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// The controller's X rotation. Reset sets it to 0, while TargetAngleX keeps the default.
        /// The Distance setter copies TargetAngleX into AngleX only when the distance range is
        /// empty.
        /// </summary>
        public float AngleX 
        {
			get;
			private set;
		}
		
		public float TargetAngleX 
        {
			get;
			private set;
		}
		
		public float AngleY 
        {
			get;
			set;
		}
		
		public uint BackgroundColor 
        {
			get;
			private set;
		}

        /// <summary>
        /// The pitch of the main camera relative to the controller. It is applied only outside the
        /// fixed-camera layout, where RebuildCameras and UpdateRotation write it to the main
        /// camera's local X rotation.
        /// </summary>
        private float CameraAngleX
        {
            get;
            set;
        }

        /// <summary>
        /// Passes the main camera plus every extra camera to the movement component, with the main
        /// camera first. It does nothing until Init has found both the main camera and that
        /// component.
        /// </summary>
        public void PlayAnim(string name)
        {
            if (MainCamera == null || CameraMovement == null)
                return;

            List<GameObject> lsAllCamera = new List<GameObject>();

            GameObject mainCamera = MainCamera.gameObject;
            lsAllCamera.Add(mainCamera);

            for(int i=0;i<ExtraCameras.Count;++i)
            {
                lsAllCamera.Add(ExtraCameras[i]);
            }

            CameraMovement.Play(lsAllCamera, name, false);
        }

        public void StopAnim()
        {
            if (CameraMovement != null)
                CameraMovement.Stop();
        }
		
		/// <summary>
		/// The setter ignores any value outside [MinDistance, MaxDistance]. For example, with the
		/// defaults 2.5 and 6, setting 8 leaves the distance unchanged. If MinDistance is greater
		/// than MaxDistance, no value is accepted at all. The new distance only marks
		/// RotationDirty, so the camera moves at the next LateUpdate.
		/// </summary>
		public float Distance
        {
			get
            {
				return currentDistance;
			}
			
			set
            {
				if (value >= MinDistance && value <= MaxDistance)
                {
					currentDistance = value;
					// When MinDistance equals MaxDistance, for example both 5 with a value of 5,
					// AngleX snaps to TargetAngleX and CameraAngleX to 360.
					if (!(MaxDistance > MinDistance))
					{
						AngleX = TargetAngleX;
						CameraAngleX = FullAngle;
					}

					RotationDirty = true;
				}				
			}
		}
		
		public float MaxDistance 
        {
			get;
			private set;
		}
		
		public float MinDistance 
        {
			get;
			private set;
		}
		
		public float FarClipPlane 
        {
			get;
			private set;
		}
		
		public float FieldOfView 
        {
			get;
			private set;
		}
		
		public float Height 
        {
			get;
			set;
		}
		
		public int Mode 
        {
			get;
			private set;
		}
		
		public float HorizontalOffset 
        {
			get;
			set;
		}
		
		public bool IsFrozen 
        {
			get;
			set;
		}
		
		/// <summary>
		/// ApplySettings uses this value instead of the distance from the settings whenever it lies
		/// inside the new distance range.
		/// </summary>
		public float SavedDistance 
        {
			get;
			set;
		}
		
		public bool CanRoam 
        {
			get;
			private set;
		}
		
		private static readonly log4net.ILog Log;
		
		private float currentDistance;
		
		private uint defaultBackgroundColor;
		
		/// <summary>
		/// Reset copies these defaults in. Init does not change them, so the default range is [2.5,
		/// 6].
		/// </summary>
		private float defaultOrthographicSize = 3.8f;
		private float defaultMaxDistance = 6f;
		private float defaultMinDistance = 2.5f;
		private float orthographicSizeSetting = 3f;
		private bool m_IsDymaicOrthographic = false;
		
		/// <summary>
		/// When set, LateUpdate calls RebuildCameras, which clears the flag.
		/// </summary>
		public bool LayoutDirty;
		
		/// <summary>
		/// When set, LateUpdate calls UpdateRotation, which clears the flag.
		/// </summary>
		public bool RotationDirty;
		
		/// <summary>
		/// A deadline on the real-time clock. 0 means no slow motion is pending.
		/// </summary>
		private float slowMotionEndTime;
		
		private bool isOrthographic;
		
		/// <summary>
		/// The parent transform of all managed cameras. Its position follows the current target and
		/// its rotation holds AngleX, AngleY and AngleZ.
		/// </summary>
		private GameObject cameraController;
		
		public Camera MainCamera;
		
		/// <summary>
		/// Used as the controller position in Mode 1 and by RebuildCameras. Reset zeroes it.
		/// </summary>
		public Vector3 CameraPosition;
		
		/// <summary>
		/// Reset copies this value into Mode.
		/// </summary>
		public int DefaultMode;
		
		private float defaultAngleX;
		
		private float defaultAngleY;
		
		private float defaultDistance;
		
		private float defaultOffset;
		
		public float MoveSpeed;
		
		private float defaultHeight;
		
		private float defaultFieldOfView = 45f;
		
		private float defaultFarClipPlane = 50f;

		/// <summary>
		/// Creates the controller object at construction time, before Init, so the field is never
		/// null until Release.
		/// </summary>
		private CameraManager()
		{
			cameraController = new GameObject("CameraController");
			CameraPosition = UnityEngine.Vector3.zero;
			MoveSpeed = 1.0f;
            IsFrozen = false;
        }

        /// <summary>
        /// Runs once, on first use of the type. The logger is assigned before the instance is
        /// created.
        /// </summary>
        static CameraManager()
		{
			Log = log4net.LogManager.GetLogger(typeof(CameraManager));
			instance = new CameraManager();
		}

		/// <summary>
		/// Sets time back to normal speed. With a scale of 1 the physics step is 0.033 seconds.
		/// </summary>
		public void RestoreTimeScale()
		{
			slowMotionEndTime = 0f;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = FixedTimeStep * Time.timeScale;
		}
		
		/// <summary>
		/// Finds the key anywhere in the text and parses everything after it as hexadecimal. For
		/// example, "background=336699" gives 0x336699. If the key is missing, value is left
		/// unchanged and false is returned.
		/// </summary>
		private bool TryParseHex(string text, string key, ref uint value)
		{
			bool result;
			if (text != null && key != null)
			{
				int num = text.IndexOf(key);
				if (num >= 0)
				{
					// Text after the key that is not valid hex makes Convert.ToUInt32 throw.
					// ApplySettings catches this per item.
					value = Convert.ToUInt32(text.Substring(num + key.Length), 16);
					result = true;
					return result;
				}
			}
			result = false;
			return result;
		}
		
		/// <summary>
		/// Works the same way as TryParseHex but parses a float with the invariant culture. For
		/// example, "height=0.3" gives 0.3 whatever the device locale. Text that is not a number
		/// throws.
		/// </summary>
		private bool TryParseFloat(string text, string key, ref float value)
		{
			bool result;
			if (text != null && key != null)
			{
				int num = text.IndexOf(key);
				if (num >= 0)
				{
					value = float.Parse(text.Substring(num + key.Length), System.Globalization.CultureInfo.InvariantCulture);
					result = true;
					return result;
				}
			}
			result = false;
			return result;
		}

		/// <summary>
		/// Requires a camera tagged as main in the loaded scene. The defaults come from GamePortal.
		/// A non-positive angle or a zero distance replaces the angle, height and distance with 45,
		/// 0.3 and 6.
		/// </summary>
		public void Init()
		{
			MainCamera = Camera.main;
			CameraMovement = MainCamera.GetComponent("XCameraMovement") as Game.UI.UICommon.IXCameraMovement;
			defaultAngleX = GamePortal.Instance.cameraAngle;
			defaultHeight = GamePortal.Instance.cameraHeight;
			defaultDistance = GamePortal.Instance.cameraDistance;
			defaultFieldOfView = MainCamera.fieldOfView;
			defaultFarClipPlane = MainCamera.farClipPlane;
            if (defaultAngleX <= 0f || 0.0f == defaultDistance)
            {
                defaultAngleX = 45f;
                defaultHeight = 0.3f;
                defaultDistance = 6f;
            }
            GameObject gameObject = cameraController.transform.gameObject;
            // Keeps the controller, and so the cameras parented to it, alive across scene loads.
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
			// Reset must come after the defaults are read, because it copies them into the live
			// properties.
			Reset();
			Log.InfoFormat("Init Camera", new object[0]);
		}
		/// <summary>
		/// cullingMask here is a layer index and not a mask. Index 5, for example, becomes bit 32.
		/// This acts on Camera.main directly.
		/// </summary>
		public void CullingMask(int cullingMask,bool bOpen)
        {
            int layer = 1 << cullingMask;
            if (bOpen)
            {
                Camera.main.cullingMask |= layer;
            }
            else
            {
                // Clears the bit, so closing a layer that is already off keeps it off.
                Camera.main.cullingMask &= ~layer;
            }
        }
		/// <summary>
		/// The steps run in priority order. A frozen camera does nothing. A camera waypoint in
		/// non-main-city mode takes over. Playing camera test data takes over next. Otherwise the
		/// controller is placed according to Mode.
		/// </summary>
		public void LateUpdate()
		{
            if (IsFrozen)
            {
                return;
            }

            UnityEngine.Transform cameraWayPointTransform = CameraWayPoint.Instance.GetTransform();
            if (cameraWayPointTransform != null && SceneManager.Instance.m_bNonMainCityMode)
            {
                this.MainCamera.transform.localPosition = cameraWayPointTransform.localPosition;
                this.MainCamera.transform.localEulerAngles = cameraWayPointTransform.localEulerAngles;
                // After copying the waypoint's pose, the camera turns 180 degrees about Y, so it
                // looks opposite to the waypoint's forward axis.
                this.MainCamera.transform.Rotate(0f, 180f, 0f);
                this.cameraController.transform.localEulerAngles = Vector3.zero;
                return;
            }

            // The test-data path sets the camera pose directly and zeroes the controller. It adds
            // a fixed X offset of 10000 and applies shake to the camera itself instead of the
            // controller.
            if (CameraTestDataMgr.Instance.IsPlay())
            {
                this.MainCamera.transform.localPosition = CameraTestDataMgr.Instance.GetPos() + new Vector3(10000.0f, 0, 0);
                this.MainCamera.transform.eulerAngles = CameraTestDataMgr.Instance.GetRot();
                this.cameraController.transform.localEulerAngles = Vector3.zero;
                this.cameraController.transform.position = Vector3.zero;
                Vector3 pos = this.MainCamera.transform.localPosition;
                Vector3 offset = Game.CameraShaker.Instance.GetShakeOffset();
                pos += UnityEngine.Vector3.Normalize(this.MainCamera.transform.right) * offset.x;
                pos.y += offset.y;
                this.MainCamera.transform.localPosition = pos;
                return;
            }
			// Mode 0 follows the player's object, or the player's stored position when there is no
			// object. Mode 1 stays at CameraPosition. Mode 2 returns here, so shake, the
			// slow-motion timeout and the dirty flags all wait. Any other value leaves the
			// controller where it is and carries on.
			switch (Mode)
			{
			case 0:
				if (PlayerMover.Instance.Object != null)
				{
					this.cameraController.transform.position = PlayerMover.Instance.Object.transform.position;
				}
				else
				{
					this.cameraController.transform.position = PlayerMover.Instance.Pos;
				}
				break;
			case 1:
				this.cameraController.transform.position = this.CameraPosition;
				break;
			case 2:
				return;
			}
            // Shake moves the controller sideways along its own right axis and vertically in world
            // Y. Modes 0 and 1 reassign the position first each frame.
            Game.CameraShaker.Instance.Update();
            Vector3 pos1 = this.cameraController.transform.position;
            Vector3 offset1 = Game.CameraShaker.Instance.GetShakeOffset();
            pos1 += UnityEngine.Vector3.Normalize(this.cameraController.transform.right) * offset1.x;
            pos1.y += offset1.y;
            this.cameraController.transform.position = pos1;
            // The deadline uses realtimeSinceStartup, which time scale does not slow. A two-second
            // slow motion therefore ends about two real seconds later.
            if (0f != slowMotionEndTime && Time.realtimeSinceStartup > slowMotionEndTime)
			{
				this.RestoreTimeScale();
			}
			if (this.LayoutDirty)
			{
                this.RebuildCameras();
			}
			if (this.RotationDirty)
			{
				this.UpdateRotation();
			}
		}
		
		/// <summary>
		/// Only the constructor creates the controller, so every method that uses it depends on
		/// Release not having been called.
		/// </summary>
		public void Release()
		{
			GameObject.Destroy(this.cameraController);
			this.cameraController = null;
		}
		
		/// <summary>
		/// Puts every setting back to its default and marks the layout dirty, so the cameras are
		/// rebuilt on the next LateUpdate. The fixed-camera and guild flags are cleared, and time
		/// speed is restored.
		/// </summary>
		public void Reset()
		{
            ShiftX = 0f;
            ShiftY = 0f;
            this.Mode = this.DefaultMode;
			this.MinDistance = this.defaultMinDistance;
			this.MaxDistance = this.defaultMaxDistance;
			this.TargetAngleX = this.defaultAngleX;
			this.AngleX = 0f;
			this.AngleY = this.defaultAngleY;
			AngleZ = 0;
			this.HorizontalOffset = this.defaultOffset;
			this.Height = this.defaultHeight;
			// Distance must be assigned after MinDistance and MaxDistance, because its setter
			// checks the new range. A default distance outside [2.5, 6] is ignored, and the
			// previous distance stays.
			this.Distance = this.defaultDistance;
			this.FieldOfView = this.defaultFieldOfView;
			this.FarClipPlane = this.defaultFarClipPlane;
			this.BackgroundColor = this.defaultBackgroundColor;
            CameraPosition.x = 0;
            CameraPosition.y = 0;
            CameraPosition.z = 0;
            this.MoveSpeed = 1f;
			this.isOrthographic = false;
			this.orthographicSizeSetting = this.defaultOrthographicSize;
			this.LayoutDirty = true;
            useFixedCamera = false;
            bGuildScene = false;
            this.CanRoam = false;
			this.RestoreTimeScale();
		}

        /// <summary>
        /// Resets the camera and then reads a lowercase, semicolon-separated list of key=value
        /// items, such as "mode=1;anglex=30;distance=5;background=336699". RebuildCameras runs
        /// afterwards even when the string is null or empty, or the outer handler swallows an
        /// exception.
        /// </summary>
        public void ApplySettings(string settings)
        {
            this.Reset();

            try
            {

                if (settings != null && settings.Length > 0)
                {
                    string szSettingsLower = settings.ToLower();
                    string[] items = szSettingsLower.Split(new char[]
                    {
                ';'
                    });
                    float settingsDistance = 0f;
                    // Only a non-empty settings string clears this flag. Reset leaves it
                    // unchanged.
                    this.m_IsDymaicOrthographic = false;

                    foreach (string current in items)
                    {
                        string current2 = current.Trim();
                        float num = 0f;
                        uint num2 = 0u;
                        // Every key is tested against every item with IndexOf, so "cameraanglex="
                        // would also match "anglex=" (excluded below). A malformed value throws
                        // and the catch below skips only that item.
                        try
                        {
                        if (this.TryParseFloat(current2, "mode=", ref num))
                        {
                            // Rounds to the nearest whole number for positive values. For example,
                            // 1.6 becomes 2 and 1.4 becomes 1.
                            this.Mode = (int)(num + 0.5f);
                        }
                        if (!current2.StartsWith("cameraanglex=") && this.TryParseFloat(current2, "anglex=", ref num))
                        {
                            this.TargetAngleX = num;
                        }
                        if (this.TryParseFloat(current2, "angley=", ref num))
                        {
                            this.AngleY = num;
                        }
                        if (this.TryParseFloat(current2, "offset=", ref num))
                        {
                            this.HorizontalOffset = num;
                        }
                        if (this.TryParseFloat(current2, "height=", ref num))
                        {
                            this.Height = num;
                        }
                        if (this.TryParseFloat(current2, "distance=", ref num))
                        {
                            settingsDistance = num;
                        }
                        if (this.TryParseFloat(current2, "distancemin=", ref num))
                        {
                            this.MinDistance = num;
                        }
                        if (this.TryParseFloat(current2, "distancemax=", ref num))
                        {
                            this.MaxDistance = num;
                        }
                        if (this.TryParseFloat(current2, "fov=", ref num))
                        {
                            this.FieldOfView = num;
                        }
                        if (this.TryParseFloat(current2, "far=", ref num))
                        {
                            this.FarClipPlane = num;
                        }
                        if (this.TryParseHex(current2, "background=", ref num2))
                        {
                            this.BackgroundColor = num2;
                        }
                        if (this.TryParseFloat(current2, "posx=", ref num))
                        {
                            this.CameraPosition.x = num;
                        }
                        if (this.TryParseFloat(current2, "posy=", ref num))
                        {
                            this.CameraPosition.y = num;
                        }
                        if (this.TryParseFloat(current2, "cameraanglex=", ref num))
                        {
                            this.CameraAngleX = num;
                        }
                        if (this.TryParseFloat(current2, "posz=", ref num))
                        {
                            this.CameraPosition.z = num;
                        }
                        if (this.TryParseFloat(current2, "orthographic=", ref num) && num > 0f)
                        {
                            this.isOrthographic = true;
                        }
                        if (this.TryParseFloat(current2, "orthographicsize=", ref num))
                        {
                            this.orthographicSizeSetting = num;
                        }
                        if (this.TryParseFloat(current2, "dynamicorthograhic=", ref num) && num > 0f)
                        {
                            this.m_IsDymaicOrthographic = true;
                        }
						if (this.TryParseFloat(current2, "canroam=", ref num) && num > 0f)
                        {
                            this.CanRoam = true;
                        }
                        }
                        catch (System.Exception e)
                        {
                            Log.WarnFormat("Camera setting '{0}' ignored: {1}", current2, e.Message);
                        }
                    }

                    // The distance is applied after the loop, so the range from distancemin and
                    // distancemax is already known. With no distance key, settingsDistance stays
                    // 0, which the setter rejects when the minimum is positive. In that case the
                    // distance from Reset remains.
                    if (this.SavedDistance < this.MinDistance || this.SavedDistance > this.MaxDistance)
                    {
                        this.Distance = settingsDistance;
                    }
                    else
                    {
                        this.Distance = this.SavedDistance;
                    }
                }
            }
            catch (System.Exception)
            {

            }
            

            this.RebuildCameras();
        }

        /// <summary>
        /// Hides the given scene camera and copies its local rotation and field of view. Mode and
        /// the fixed-camera flag are left unchanged. Without a Camera component, only the dirty
        /// flags are set.
        /// </summary>
        public void ApplyStaticCamera(GameObject pCamera)
        {
            Camera camera = pCamera.GetComponent<Camera>();
            if (null != camera)
            {
                pCamera.SetActive(false);

                this.AngleX = pCamera.transform.localEulerAngles.x;
                this.AngleY = pCamera.transform.localEulerAngles.y;
                this.AngleZ = pCamera.transform.localEulerAngles.z;
                this.FieldOfView = camera.fieldOfView;
                this.CameraAngleX = 0.0f;
            }
            this.LayoutDirty = true;
            this.RotationDirty = true;
        }
        /// <summary>
        /// The next rebuild creates or re-activates the guild camera, unless the fixed-camera
        /// layout takes precedence.
        /// </summary>
        public void SetMapParamsFormGuildCamera()
        {
            bGuildScene = true;
            LayoutDirty = true;
            RotationDirty = true;
        }
        /// <summary>
        /// The fixed-camera flag is set in both branches. Only a real camera outside VR mode also
        /// switches to Mode 1 and copies that camera's world position, local rotation and lens
        /// settings.
        /// </summary>
        public void ApplyFixedCamera(GameObject pCamera)
        {
            Camera pCameraScript = pCamera.GetComponent<Camera>();

            if (null != pCameraScript && !GamePortal.Instance.VRMode)
            {
                Mode = 1;

                // change a pos setting
                pCamera.SetActive(false);
                CameraPosition = pCamera.transform.position;

                // borrow data to instead
                AngleX = pCamera.transform.localEulerAngles.x;
                AngleY = pCamera.transform.localEulerAngles.y;
                AngleZ = pCamera.transform.localEulerAngles.z;
                FieldOfView = pCameraScript.fieldOfView;
                FarClipPlane = pCameraScript.farClipPlane;

                // camera control
                CameraAngleX = pCameraScript.transform.localEulerAngles.x;

                useFixedCamera = true;
            }
            else
                useFixedCamera = true;
            LayoutDirty = true;
            RotationDirty = true;
        }

        /// <summary>
        /// In the fixed layout, copies the main camera's local position and clip and field-of-view
        /// settings to each extra camera that has a Camera component.
        /// </summary>
        public void TransCamera(Vector3 vTrans)
        {
            if (useFixedCamera)
            {
                if (ExtraCameras.Count > 0)
                {
                    for (int i = 0; i < ExtraCameras.Count; ++i)
                    {
                        GameObject obj = ExtraCameras[i];
                        Camera camera = obj.GetComponent<Camera>();
                        if (camera != null)
                        {
							camera.transform.localPosition = Camera.main.transform.localPosition;
							camera.fieldOfView = Camera.main.fieldOfView;
							camera.farClipPlane = Camera.main.farClipPlane;
							camera.nearClipPlane = Camera.main.nearClipPlane;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parents the main camera to the controller and lays out one of three setups. The
        /// fixed-camera layout takes priority, then the guild scene, then the default orbit, in
        /// which the camera sits at (HorizontalOffset, Height, -Distance) behind the controller.
        /// Projection and background are applied to the main camera in every setup.
        /// </summary>
        public void RebuildCameras()
		{
			this.LayoutDirty = false;
			this.cameraController.transform.position = this.CameraPosition;
			this.cameraController.transform.localEulerAngles = new UnityEngine.Vector3(this.AngleX, this.AngleY, this.AngleZ);
			this.MainCamera.transform.parent = this.cameraController.transform;

            if (this.useFixedCamera)
            {
                // In the fixed layout the camera sits at +Distance on the local Z axis, instead of
                // -Distance as in the orbit layout.
                this.MainCamera.transform.localPosition = new UnityEngine.Vector3(ShiftX, ShiftY, Distance);
                UnityEngine.Camera mainCamera = this.MainCamera;
                // The main camera stops drawing the Skill layer, because the separate skill camera
                // draws it.
                mainCamera.cullingMask &= ~(1 << UnityEngine.LayerMask.NameToLayer("Skill"));
				// Extra cameras are built only once. Order in the list: skill, player0..player5,
				// scene mask, player6. On reuse the loop below re-enables and refreshes all of them.
				if (ExtraCameras.Count <= 0)
                {
					for (int i = 0; i < 7; ++i )
					{
						if (i == 0)
						{
							GameObject skillCamera = new GameObject("skill_camera");
							Camera skillCameraScript = skillCamera.AddComponent<Camera>();
							skillCameraScript.transform.parent = this.cameraController.transform;
							skillCameraScript.transform.localPosition = new UnityEngine.Vector3(ShiftX, ShiftY, Distance);
							skillCameraScript.cullingMask = 1 << UnityEngine.LayerMask.NameToLayer("Skill");
							skillCameraScript.transform.localEulerAngles = UnityEngine.Vector3.zero;
							skillCameraScript.fieldOfView = this.FieldOfView;
							skillCameraScript.farClipPlane = this.FarClipPlane;
							skillCameraScript.clearFlags = CameraClearFlags.Depth;
							// depth = (i+1)*-0.1, except that the skill camera adds 0.05. This
							// gives skill -0.05, player0 -0.1, up to player5 -0.6, and both the
							// scene-mask camera and player6 -0.7. Cameras with a higher depth draw
							// later.
							skillCameraScript.depth = (float)((i + 1) * -0.1 + 0.05);
							if (this.isOrthographic)
							{
								skillCameraScript.orthographic = true;
								skillCameraScript.orthographicSize = this.orthographicSizeSetting;
							}
							else
							{
								skillCameraScript.orthographic = false;
							}
							// Unpacks BackgroundColor as 0xRRGGBB. For example, 0x336699 gives
							// (0.2, 0.4, 0.6) with alpha 1.
							skillCameraScript.backgroundColor = new UnityEngine.Color((float)(this.BackgroundColor >> 16 & 255u) / 255f, (float)(this.BackgroundColor >> 8 & 255u) / 255f, (float)(this.BackgroundColor & 255u) / 255f, 1f);
							skillCameraScript.transform.localEulerAngles = UnityEngine.Vector3.zero;
							ExtraCameras.Add(skillCamera);
						}
						// Add SceneMaskCamera
						if (i == 6)
						{
							GameObject sceneMaskCamera = new GameObject("SceneMask_Camera");
							Camera pScripts = sceneMaskCamera.AddComponent<Camera>();
							pScripts.transform.parent = this.cameraController.transform;
							pScripts.transform.localPosition = new UnityEngine.Vector3(ShiftX, ShiftY, Distance);
							pScripts.cullingMask = 1 << UnityEngine.LayerMask.NameToLayer("SceneMask");
							pScripts.transform.localEulerAngles = UnityEngine.Vector3.zero;
							pScripts.fieldOfView = this.FieldOfView;
							pScripts.farClipPlane = this.FarClipPlane;
							pScripts.clearFlags = CameraClearFlags.Depth;
							pScripts.depth = (float)((i + 1) * -0.1);
							if (this.isOrthographic)
							{
								pScripts.orthographic = true;
								pScripts.orthographicSize = this.orthographicSizeSetting;
							}
							else
							{
								pScripts.orthographic = false;
							}
							pScripts.backgroundColor = new UnityEngine.Color((float)(this.BackgroundColor >> 16 & 255u) / 255f, (float)(this.BackgroundColor >> 8 & 255u) / 255f, (float)(this.BackgroundColor & 255u) / 255f, 1f);
							pScripts.transform.localEulerAngles = UnityEngine.Vector3.zero;
							ExtraCameras.Add(sceneMaskCamera);
						}

						GameObject entityCamera = new GameObject("player_camera" + i);
						Camera entityCameraScript = entityCamera.AddComponent<Camera>();
						entityCameraScript.transform.parent = this.cameraController.transform;
						entityCameraScript.transform.localPosition = new UnityEngine.Vector3(ShiftX, ShiftY, Distance);
						entityCameraScript.cullingMask = 1 << UnityEngine.LayerMask.NameToLayer("Player" + i.ToString());
						entityCameraScript.transform.localEulerAngles = UnityEngine.Vector3.zero;
						entityCameraScript.fieldOfView = this.FieldOfView;
						entityCameraScript.farClipPlane = this.FarClipPlane;
						entityCameraScript.clearFlags = CameraClearFlags.Depth;
						entityCameraScript.depth = (float)((i + 1) * -0.1);
						if (this.isOrthographic)
						{
							entityCameraScript.orthographic = true;
							entityCameraScript.orthographicSize = this.orthographicSizeSetting;
						}
						else
						{
							entityCameraScript.orthographic = false;
						}
						entityCameraScript.backgroundColor = new UnityEngine.Color((float)(this.BackgroundColor >> 16 & 255u) / 255f, (float)(this.BackgroundColor >> 8 & 255u) / 255f, (float)(this.BackgroundColor & 255u) / 255f, 1f);
						entityCameraScript.transform.localEulerAngles = UnityEngine.Vector3.zero;
						ExtraCameras.Add(entityCamera);
					}
                }
                else
                {
					// Reused cameras keep the culling mask and depth they were created with.
					// Position, lens, projection and background are refreshed.
					for (int i = 0; i < ExtraCameras.Count; ++i)
					{
						GameObject entityCamera = this.ExtraCameras[i];
						entityCamera.SetActive(true);
						Camera entityCameraScript = entityCamera.GetComponent<Camera>();
						entityCameraScript.transform.parent = this.cameraController.transform;
						entityCameraScript.transform.localPosition = new UnityEngine.Vector3(ShiftX, ShiftY, Distance);
						entityCameraScript.transform.localEulerAngles = UnityEngine.Vector3.zero;
						entityCameraScript.fieldOfView = this.FieldOfView;
						entityCameraScript.farClipPlane = this.FarClipPlane;
						entityCameraScript.clearFlags = CameraClearFlags.Depth;
						if (this.isOrthographic)
						{
							entityCameraScript.orthographic = true;
							entityCameraScript.orthographicSize = this.orthographicSizeSetting;
						}
						else
						{
							entityCameraScript.orthographic = false;
						}
						entityCameraScript.backgroundColor = new UnityEngine.Color((float)(this.BackgroundColor >> 16 & 255u) / 255f, (float)(this.BackgroundColor >> 8 & 255u) / 255f, (float)(this.BackgroundColor & 255u) / 255f, 1f);
						entityCameraScript.transform.localEulerAngles = UnityEngine.Vector3.zero;
					}
                }
            }
            else if( bGuildScene )
            {
                // Created once. It copies the main camera's current local pose, draws only the
                // Player0 layer at depth -0.1, and is later kept in step by UpdateRotation.
                if (m_GuildCamera == null)
                {
                    GameObject guildCamera = new GameObject("guild_camera");
                    Camera guildCameraScript = guildCamera.AddComponent<Camera>();
                    guildCameraScript.transform.parent = this.cameraController.transform;
                    guildCameraScript.transform.localPosition = MainCamera.gameObject.transform.localPosition;
                    guildCameraScript.transform.localEulerAngles = MainCamera.gameObject.transform.localEulerAngles;
                    guildCameraScript.transform.localScale = MainCamera.gameObject.transform.localScale;
                    guildCameraScript.cullingMask = 1 << UnityEngine.LayerMask.NameToLayer("Player0");
                    guildCameraScript.fieldOfView = this.FieldOfView;
                    guildCameraScript.farClipPlane = this.FarClipPlane;
                    guildCameraScript.clearFlags = CameraClearFlags.Depth;
                    guildCameraScript.depth = -0.1f;
                    if (this.isOrthographic)
                    {
                        guildCameraScript.orthographic = true;
                        guildCameraScript.orthographicSize = this.orthographicSizeSetting;
                    }
                    else
                    {
                        guildCameraScript.orthographic = false;
                    }
                    guildCameraScript.backgroundColor = new UnityEngine.Color((float)(this.BackgroundColor >> 16 & 255u) / 255f, (float)(this.BackgroundColor >> 8 & 255u) / 255f, (float)(this.BackgroundColor & 255u) / 255f, 1f);

                    m_GuildCamera = guildCamera;
                }
                else
                {
                    m_GuildCamera.SetActive(true);
                }
            }
            else
            {
                // Returning to the orbit layout gives the Skill layer back to the main camera and
                // hides all extra cameras.
                this.MainCamera.cullingMask |= 1 << UnityEngine.LayerMask.NameToLayer("Skill");
                this.MainCamera.transform.localPosition = new UnityEngine.Vector3(HorizontalOffset, Height, -Distance);
				for (int i = 0; i < ExtraCameras.Count; ++i)
				{
					GameObject entityCamera = this.ExtraCameras[i];
					entityCamera.SetActive(false);
				}
            }
			this.MainCamera.transform.localEulerAngles = UnityEngine.Vector3.zero;
            this.MainCamera.fieldOfView = this.FieldOfView;
            this.MainCamera.farClipPlane = this.FarClipPlane;
            if (this.isOrthographic)
            {
                this.MainCamera.orthographic = true;
                // The size scales with the active UI height. With a setting of 3, a height of 1136
                // gives 3 / 0.5625 * 1 ≈ 5.33, and a height of 568 gives ≈ 2.67.
                if (m_IsDymaicOrthographic)
                {
                    float designBaseHeight = 1136;
                    float designScale = 0.5625f;
                    float scale = Game.Common.Singleton<UIManager>.singleton.GetActiveHeight() / designBaseHeight;
                    this.MainCamera.orthographicSize = (this.orthographicSizeSetting / designScale) * scale;
                }
                else
                {
                    this.MainCamera.orthographicSize = this.orthographicSizeSetting;
                }

            }
            else
            {
                this.MainCamera.orthographic = false;
            }
            this.MainCamera.backgroundColor = new UnityEngine.Color((float)(this.BackgroundColor >> 16 & 255u) / 255f, (float)(this.BackgroundColor >> 8 & 255u) / 255f, (float)(this.BackgroundColor & 255u) / 255f, 1f);
            // The pitch applies only outside the fixed layout. In the fixed layout, rotation comes
            // entirely from the controller.
            if( ! useFixedCamera )
			    this.MainCamera.transform.localEulerAngles = new UnityEngine.Vector3(this.CameraAngleX, 0f, 0f);
            else
                this.MainCamera.transform.localEulerAngles = UnityEngine.Vector3.zero;

            // The guild camera is hidden whenever the guild flag is off, whichever layout was
            // built.
            if (!bGuildScene)
            {
                if (m_GuildCamera != null)
                {
                    m_GuildCamera.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The main camera's local X and Y in the fixed layout. Reset zeroes them.
        /// </summary>
        public float ShiftX = 0f;
        public float ShiftY = 0f;

        /// <summary>
        /// In the fixed layout, moves the main camera at once. Extra cameras keep their old
        /// position until the next rebuild.
        /// </summary>
        public void SetShiftX(float shiftX)
        {
            this.RotationDirty = true;
            this.ShiftX = shiftX;

            if(this.useFixedCamera)
            {
                this.MainCamera.transform.localPosition = new UnityEngine.Vector3(ShiftX, ShiftY, Distance);
                this.MainCamera.transform.localEulerAngles = UnityEngine.Vector3.zero;
            }
        }

        public void SetShiftY(float shiftY)
        {
            this.RotationDirty = true;
            this.ShiftY = shiftY;

            if(this.useFixedCamera)
            {
                this.MainCamera.transform.localPosition = new UnityEngine.Vector3(ShiftX, ShiftY, Distance);
                this.MainCamera.transform.localEulerAngles = UnityEngine.Vector3.zero;
            }
        }

        /// <summary>
        /// Reapplies the controller rotation and the main camera's local pose for the current
        /// layout. Extra cameras are not moved, apart from the guild camera.
        /// </summary>
        private void UpdateRotation()
		{
			RotationDirty = false;
			this.cameraController.transform.localEulerAngles = new UnityEngine.Vector3(this.AngleX, this.AngleY, this.AngleZ);
			if (this.useFixedCamera)
			{
                this.MainCamera.transform.localPosition = new UnityEngine.Vector3(ShiftX, ShiftY, Distance);
                this.MainCamera.transform.localEulerAngles = UnityEngine.Vector3.zero;
			}
			else
			{
                this.MainCamera.transform.localPosition = new UnityEngine.Vector3(HorizontalOffset, Height, -Distance);
				this.MainCamera.transform.localEulerAngles = new UnityEngine.Vector3(CameraAngleX, 0, 0);
                if (bGuildScene && m_GuildCamera != null)
                {
                    m_GuildCamera.transform.localPosition = MainCamera.gameObject.transform.localPosition;
                    m_GuildCamera.transform.localEulerAngles = MainCamera.gameObject.transform.localEulerAngles;
                    m_GuildCamera.transform.localScale = MainCamera.gameObject.transform.localScale;
                }
            }
			
			// Fog is refreshed after the camera moves, but only in the interactive main city.
			if (SceneManager.Instance.IsMainCityInteractive())
			{
				SceneManager.Instance.UpdateFogDistance();
			}
        }
		
		/// <summary>
		/// Halves time speed and scales the physics step by the same amount, 0.033 × 0.5 = 0.0165.
		/// Physics therefore still steps about every 0.033 real seconds. No end time is set, so
		/// this lasts until RestoreTimeScale runs.
		/// </summary>
		public void ApplySlowMotion()
		{
            Time.timeScale = 0.5f;
            Time.fixedDeltaTime = FixedTimeStep * Time.timeScale;			
		}
		
		/// <summary>
		/// For example, a duration of 2 started at real time 10 ends at the first LateUpdate after
		/// 12.
		/// </summary>
		public void StartSlowMotion(float duration)
		{
            this.slowMotionEndTime = Time.realtimeSinceStartup + duration;
            this.ApplySlowMotion();
		}
		
		private static readonly CameraManager instance;

        private bool useFixedCamera = false;
        private bool bGuildScene = false;
        public UnityEngine.GameObject m_GuildCamera = null;
        public float AngleZ = 0;

        public Game.UI.UICommon.IXCameraMovement CameraMovement = null;

        /// <summary>
        /// The physics step in seconds at normal speed.
        /// </summary>
        public const float FixedTimeStep = 0.033f;
        private const float FullAngle = 360.0f;
        private const float AngleLowerLimit = 25;
        private const float AngleUpperLimit = 350.0f;
        /// <summary>
        /// Filled only by RebuildCameras in the fixed layout, in creation order. PlayAnim and
        /// TransCamera walk the whole list.
        /// </summary>
        public List<GameObject> ExtraCameras = new List<GameObject>();
    }
}

/*
 * Runs map changes and sets up each loaded scene. ChangeMap tears down the current map's entities,
 * effects, bundles and generated objects and marks a change as pending. Update then waits two
 * frames, and for the loading dialog when one is shown, before calling Load, which resolves the
 * map's scene and starts the LoadAsync coroutine. LoadAsync advances displayProgress and the async
 * scene load; Update sees completion through sceneLoadOperation or bFastMode, applies camera
 * settings, tiles the fight backdrop, loads fighter positions and finally runs a transition that
 * ends in LoadOver. ChangeMapCnt, changeMapFrames and postLoadFrames order these steps across
 * frames.
 */
namespace Game
{
    using Game.Common;
    using Game.Data;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class SceneManager
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SceneManager));
        /// <summary>
        /// Map id treated as the main city by IsMainCityScene and IsMainCityInteractive, and loaded
        /// when ChangeMap receives 0 and no local override applies.
        /// </summary>
        public ushort DefaultMapId = 1;
        public bool bBuildScene = false;
        public bool bCustumColScene = false;
        /// <summary>
        /// When positive, the next Update calls ChangeMap with this id and sets it to -1, so a
        /// request made here runs once on the following frame.
        /// </summary>
        public int WaitLoadMap = 0;
        public string CurrentSceneName = string.Empty;
        /// <summary>
        /// Scene name recorded by LoadAsync when it starts a load. When it equals CurrentSceneName,
        /// ChangeMap skips Release and LoadAsync takes the fast path that reuses the open scene.
        /// </summary>
        public string m_BackupSceneName = "";
        private string sceneBundlePath = string.Empty;
        private GameObject backgroundObject = null;
        public float repeatSpacing = 1f;
        /// <summary>
        /// Measured in SetupFightScene as the x distance between the background's dist_begin and
        /// dist_end markers, then divided by repeatCount when the middle/dist marker exists;
        /// MoveBackground uses it against repeatSpacing.
        /// </summary>
        public float backgroundLength = 0f;
        /// <summary>
        /// Number of backdrop tiles: SetupFightScene clones the loop tile for indices 1 to
        /// repeatCount-2, so the default 5 yields three clones.
        /// </summary>
        public int repeatCount = 5;
        public bool hasFightCamera = false;
        public bool pendingSceneFlag = false;
        public bool m_bNonMainCityMode = false;
        /// <summary>
        /// Every object SetupFightScene instantiates is added here so ClearDynamicObject or the
        /// next SetupFightScene can destroy it.
        /// </summary>
        public List<GameObject> m_GenObject = new List<GameObject>();
        /// <summary>
        /// Index of the victory position group chosen by LoadFighterPos, held as a float; -1 means
        /// no group was found.
        /// </summary>
        public float m_nSelectVictory = -1f;
        /// <summary>
        /// Set when a load completes with no newer map change started; Update then waits for
        /// players to load, or for the interactive main city, before running the transition and
        /// LoadOver.
        /// </summary>
        public bool m_bDelayProcessLoadUI = false;
        private float m_fBeginLoadTime = 0f;
        private float m_fBeginLoadTime2 = 0f;
        /// <summary>
        /// Number of loads in flight: Load adds one and Update subtracts one when the scene
        /// finishes. Update only starts a new Load while this is 0, so a pending change waits until
        /// the previous load ends.
        /// </summary>
        public ushort ChangeMapCnt = 0;
        public bool bNextFrameGC = true;
        public const int LobbyMapId = 998;
        public const int LoginMapId = 999;
        public const int CreateRoleMapId = 1000;
        /// <summary>
        /// Progress shown during loading, from 0 to 100. LoadAsync raises it in eased steps and
        /// LoadOver resets it to 0.
        /// </summary>
        public int displayProgress = 0;
        /// <summary>
        /// Set by the LoadAsync fast path in place of an AsyncOperation; Update treats it as a
        /// completed load and clears it.
        /// </summary>
        public bool bFastMode = false;
        private uint m_uPositionLoadID = 0;
        /// <summary>
        /// Created once by the static constructor and exposed through Instance; the constructor is
        /// private, so no other instance can be made.
        /// </summary>
        private static readonly SceneManager instance;
        private bool isSceneChanging;
        private uint bgMusicTaskId;
        private bool waitLoadingDialog;
        /// <summary>
        /// Countdown set to 2 when a load completes; Update counts it down, calling
        /// PlayerMover.RetryMove at 1, and handles the post-load UI only after it reaches 0.
        /// </summary>
        private int postLoadFrames;
        /// <summary>
        /// Frames counted since ChangeMap; Update calls Load on the frame it equals 2 and resets it
        /// to 0.
        /// </summary>
        private int changeMapFrames;
        private bool cutScenePlaying;
        private GameObject cutSceneObject;
        private GameObject sceneRootObject;
        private Color ambientColor;
        private uint currentMapId;
        private GameObject FightCameraObject;
        public bool bNextCloseUI;
        public AsyncOperation sceneLoadOperation;

        private SceneManager()
        {
            this.FightCameraObject = null;
        }

        static SceneManager()
        {
            instance = new SceneManager();
        }

        public static SceneManager Instance
        {
            get
            {
                return instance;
            }
        }

        public Color AmbientColor
        {
            get
            {
                return this.ambientColor;
            }
            private set
            {
                this.ambientColor = value;
            }
        }

        public uint CurrentMapId
        {
            get
            {
                return this.currentMapId;
            }
            private set
            {
                this.currentMapId = value;
            }
        }

        /// <summary>
        /// True from ChangeMap until Update calls Load; ChangeMap reads it to avoid saving camera
        /// settings again while a change is already pending.
        /// </summary>
        public bool IsSceneChanging
        {
            get
            {
                return this.isSceneChanging;
            }
        }

        /// <summary>
        /// Returns early when there is no main camera, because the music plays from the main
        /// camera's AudioSource.
        /// </summary>
        private void PlayBgMusic()
        {
            if (null == Camera.main)
            {
                return;
            }
            AudioSource component = Camera.main.GetComponent<AudioSource>();
            if (null != component)
            {
                // The old clip is stopped and cleared before the request, so a muted setting or a
                // map without music leaves silence rather than the previous track.
                component.Stop();
                component.clip = null;
                MapInfo entry = MapInfoManager.GetInstance().GetMapInfo(this.CurrentMapId);
                if (((entry != null) && !string.IsNullOrEmpty(entry.Music)) && !UserSettings.Instance.MuteMusic)
                {
                    // Music is loaded asynchronously; the task id is kept so Release can detach
                    // OnPlayBackGoundMusic if the map changes before the asset arrives.
                    this.bgMusicTaskId = AssetBundleManager.Instance.AddTask(entry.Music, new Action<UnityEngine.Object>(this.OnPlayBackGoundMusic));
                }
            }
        }

        /// <summary>
        /// Begins a map change without loading anything; the actual load is started later by
        /// Update, once two frames have passed and any loading dialog reports Prepared.
        /// </summary>
        public void ChangeMap(ushort mapId)
        {
            // Camera distance and height are saved only from a scene that is live, not while a
            // change is pending, so that the next main city or fight scene can restore them.
            if (this.IsMainCityInteractive() && !this.isSceneChanging)
            {
                UserSettings.Instance.CityCameraDistance = CameraManager.Instance.Distance;
                UserSettings.Instance.CityCameraHeight = CameraManager.Instance.Height;
            }
            if (this.HasFightCamera() && !this.isSceneChanging)
            {
                UserSettings.Instance.FightCameraDistance = CameraManager.Instance.Distance;
            }
            // An id of 0 selects DefaultMapId, replaced by LocalConfig's MapId when local config
            // is enabled and that id is non-zero.
            if (mapId != 0)
            {
                this.CurrentMapId = mapId;
            }
            else
            {
                this.CurrentMapId = this.DefaultMapId;
                if (Singleton<LocalConfig>.singleton.LocalEnabled && (Singleton<LocalConfig>.singleton.MapId != 0))
                {
                    this.CurrentMapId = Singleton<LocalConfig>.singleton.MapId;
                }
            }
            // The lobby (998) and login (999) maps open without the map loading dialog, so Update
            // does not wait for it; every other map shows the dialog and waits until it is
            // Prepared.
            if ((Instance.CurrentMapId == 998) || (Instance.CurrentMapId == 999))
            {
                this.waitLoadingDialog = false;
            }
            else
            {
                this.waitLoadingDialog = true;
                Debug.Log("ChangeMap true");
                Game.UI.DlgBase<Game.UI.MapLoadingDialog, LoadingPanel>.singleton.SetVisible(true, "");
            }
            // Teardown runs in this order: caches, effects, non-persistent entities, pathfinding
            // and bundles are released before GC.Collect and UnloadUnusedAssets, so what they
            // dropped can be freed in this same pass.
            CameraManager.Instance.IsFrozen = true;
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "a270");
            Singleton<UIManager>.singleton.ClearUICache();
            EffectManager.Instance.ReleasePreEffect();
            EntityManager.Instance.ReleaseNonPersistentEntities();
            GridPathfinder.Instance.Reset();
            AssetBundleManager.Instance.ReleaseLoadedBundles();
            this.ClearDynamicObject();
            // CurrentSceneName still holds the scene being left, since Load has not run yet;
            // Release runs unless the name recorded by the last LoadAsync matches it.
            if ((this.m_BackupSceneName == "") || (this.m_BackupSceneName != this.CurrentSceneName))
            {
                this.Release();
            }
            GC.Collect();
            UnityEngine.Resources.UnloadUnusedAssets();
            AssetBundleManager.Instance.ResetCleanupTimer();
            // Set last, after the teardown, so Update starts counting frames toward Load from 0.
            this.isSceneChanging = true;
            this.changeMapFrames = 0;
        }

        public void EnterCreateRoleScene()
        {
            // 0x3e8 is CreateRoleMapId (1000); the network is disconnected and the login and
            // create dialogs hidden after the change is queued.
            this.ChangeMap(0x3e8);
            Client.Instance.Network.Disconnect();
            Singleton<UIManager>.singleton.SetVisible("DlgLogin", false, "");
            Singleton<UIManager>.singleton.SetVisible("DlgPlayerCreate", false, "");
            AssetBundleManager.Instance.CheckReady();
        }

        public void EnterLobbyScene()
        {
            // 0x3e6 is LobbyMapId (998), which opens without the loading dialog.
            this.ChangeMap(0x3e6);
            AssetBundleManager.Instance.CheckReady();
        }

        /// <summary>
        /// Login entry stops bundle throttling and auto-reconnect and disconnects before queuing
        /// LoginMapId (0x3e7, 999).
        /// </summary>
        public void EnterLoginScene(bool bReLogin)
        {
            AssetBundleManager.Instance.IsThrottling = false;
            Client.Instance.Network.SetAutoReconnect(false);
            Client.Instance.Network.Disconnect();
            Singleton<UIManager>.singleton.ChangeUIState(UIState.Login, bReLogin);
            this.ChangeMap(0x3e7);
            Game.Logic.Login.Instance.ResetLoginState();
            // ChangeMap skipped the loading dialog for the login map, so on re-login it is shown
            // here; Update still does not wait for it because waitLoadingDialog was cleared.
            if (bReLogin)
            {
                Debug.Log("EnterLoginScene true");
                Game.UI.DlgBase<Game.UI.MapLoadingDialog, LoadingPanel>.singleton.SetVisible(true, "");
            }
        }

        public void Init()
        {
        }

        /// <summary>
        /// Called by Update once a pending change is ready; resolves the scene for CurrentMapId and
        /// starts the async load coroutine.
        /// </summary>
        public void Load()
        {
            this.m_fBeginLoadTime = Time.realtimeSinceStartup;
            // Paired with the decrement in Update when the scene finishes loading; until then
            // Update will not start another Load.
            this.ChangeMapCnt = (ushort) (this.ChangeMapCnt + 1);
            this.bBuildScene = false;
            this.bCustumColScene = false;
            CameraManager.Instance.StopAnim();
            MapInfo entry = MapInfoManager.GetInstance().GetMapInfo(this.CurrentMapId);
            if (entry != null)
            {
                // Map type 2 marks a build scene, which ApplyBuildSceneCamera handles, and type 3
                // sets bCustumColScene.
                this.sceneBundlePath = string.Format("scenes/{0}.unity3d", entry.Scene);
                this.CurrentSceneName = entry.Scene;
                if (entry.Type == 2)
                {
                    this.bBuildScene = true;
                }
                if (entry.Type == 3)
                {
                    this.bCustumColScene = true;
                }
            }
            else
            {
                // With no map entry the scene name falls back to city_01 and sceneBundlePath keeps
                // its previous value.
                log.ErrorFormat("Can't find MapId {0}, use default map!", this.CurrentMapId);
                this.CurrentSceneName = "city_01";
            }
            this.PlayBgMusic();
            // The frame-rate cap is raised for the duration of loading; Update sets it back to 30
            // once the post-load UI runs.
            Application.targetFrameRate = 300;
            Instance.loadtotranstion();
        }

        /// <summary>
        /// The coroutine runs on GamePortal's MonoBehaviour, since this class is not a component
        /// and cannot start coroutines itself.
        /// </summary>
        public void loadtotranstion()
        {
            CoroutineFactory factory = new CoroutineFactory(this.LoadAsync);
            GamePortal.Instance.StartCoroutine(factory());
        }

        private void OnPlayBackGoundMusic(UnityEngine.Object asset)
        {
            // Mute is checked again because the asset arrives asynchronously and the setting may
            // have changed since the request.
            if (!UserSettings.Instance.MuteMusic)
            {
                if (null == asset)
                {
                    log.Error("Load BgMusic failed!");
                }
                else
                {
                    AudioSource component = Camera.main.GetComponent<AudioSource>();
                    AudioClip clip = asset as AudioClip;
                    if ((null != component) && (null != clip))
                    {
                        component.clip = clip;
                        // The clip loops at 0.8 volume until PlayBgMusic, StopBgMusic or a new map
                        // replaces it.
                        component.volume = 0.8f;
                        component.loop = true;
                        component.Play();
                    }
                }
            }
        }

        private void PlayCutScene()
        {
            // cutScenePlaying is set even when no cut scene is found, so FinishCutScene can still
            // run its lobby step.
            this.cutSceneObject = null;
            this.cutScenePlaying = true;
            GameObject[] cutScenes = GameObject.FindGameObjectsWithTag("CutScene");
            if (cutScenes.Length > 0)
            {
                this.cutSceneObject = cutScenes[0];
                if ((null != this.cutSceneObject) && (null != this.cutSceneObject.GetComponent<Animation>()))
                {
                    // Prefers the cut_scene_short clip and falls back to cut_scene; either plays
                    // once after stopping any running animation.
                    AnimationState state = this.cutSceneObject.GetComponent<Animation>()["cut_scene_short"];
                    if (null != state)
                    {
                        this.cutSceneObject.GetComponent<Animation>().Stop();
                        state.wrapMode = WrapMode.Once;
                        this.cutSceneObject.GetComponent<Animation>().Play("cut_scene_short");
                    }
                    else
                    {
                        AnimationState fullState = this.cutSceneObject.GetComponent<Animation>()["cut_scene"];
                        if (null != fullState)
                        {
                            this.cutSceneObject.GetComponent<Animation>().Stop();
                            fullState.wrapMode = WrapMode.Once;
                            this.cutSceneObject.GetComponent<Animation>().Play("cut_scene");
                        }
                        else
                        {
                            log.Error("PlayCutScene: cannot find correct animation to play");
                        }
                    }
                }
            }
            else
            {
                log.Error("PlayCutScene: cannot find CutScene Object!");
            }
            // The logo dialog is hidden whether or not a cut scene started.
            if (Game.UI.DlgBase<Game.UI.LogoDialog, LogoPanel>.singleton.IsVisible())
            {
                Game.UI.DlgBase<Game.UI.LogoDialog, LogoPanel>.singleton.SetVisible(false, "");
            }
        }

        public void PlayMovie(string fileName)
        {
            // Plays the movie full screen with aspect-fill scaling; input cancels it.
            if (Handheld.PlayFullScreenMovie(fileName, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill))
            {
                XDebug.Log("Sucess");
            }
        }

        public bool IsBuildScene()
        {
            return this.bBuildScene;
        }

        /// <summary>
        /// True on the default map only when the non-main-city mode flag is off; the plain map
        /// check is IsMainCityScene.
        /// </summary>
        public bool IsMainCityInteractive()
        {
            return ((this.CurrentMapId == this.DefaultMapId) && !this.m_bNonMainCityMode);
        }

        public bool IsMainCityScene()
        {
            return (this.CurrentMapId == this.DefaultMapId);
        }

        public bool HasFightCamera()
        {
            return this.hasFightCamera;
        }

        public void ApplyAmbientLight()
        {
            // While a scene load is in flight the saved color would belong to the previous scene,
            // so it is applied only when no load operation is pending.
            if (this.sceneLoadOperation == null)
            {
                RenderSettings.ambientLight = this.AmbientColor;
            }
        }

        public void ClearDynamicObject()
        {
            for (int i = 0; i < m_GenObject.Count; i++)
            {
                UnityEngine.Object.Destroy(m_GenObject[i]);
                // Each slot is nulled before the list is cleared; Unity's Destroy takes effect at
                // the end of the frame.
                m_GenObject[i] = null;
            }
            m_GenObject.Clear();
        }

        /// <summary>
        /// Drops the fight camera reference so SetupFightScene looks it up again, destroys the
        /// scene root and detaches any pending music callback so a late asset does not play into
        /// the next map.
        /// </summary>
        public void Release()
        {
            this.FightCameraObject = null;
            if (null != this.sceneRootObject)
            {
                UnityEngine.Object.Destroy(this.sceneRootObject);
                this.sceneRootObject = null;
            }
            if (this.bgMusicTaskId != 0)
            {
                AssetBundleManager.Instance.RemoveTaskCallback(this.bgMusicTaskId, new Action<UnityEngine.Object>(this.OnPlayBackGoundMusic));
                this.bgMusicTaskId = 0;
            }
        }

        public void Reset()
        {
        }

        public void RefreshBgMusic()
        {
            this.PlayBgMusic();
        }

        public void StopBgMusic()
        {
            if (null == Camera.main)
            {
                return;
            }
            AudioSource component = Camera.main.GetComponent<AudioSource>();
            if (null != component)
            {
                component.Stop();
            }
        }

        public void MuteBgMusic(bool mute)
        {
            if (null == Camera.main)
            {
                return;
            }
            AudioSource component = Camera.main.GetComponent<AudioSource>();
            if (null != component)
            {
                component.mute = mute;
            }
        }

        public void FinishCutScene()
        {
            // Entering the game is tied to the lobby map (998) with a cut scene marked as playing;
            // on any other map only the logo dialog is hidden.
            if (this.cutScenePlaying && (Instance.CurrentMapId == 998))
            {
                this.cutSceneObject = null;
                this.cutScenePlaying = false;
                Client.Instance.EnterGame(false);
            }
            if (Game.UI.DlgBase<Game.UI.LogoDialog, LogoPanel>.singleton.IsVisible())
            {
                Game.UI.DlgBase<Game.UI.LogoDialog, LogoPanel>.singleton.SetVisible(false, "");
            }
        }

        /// <summary>
        /// Scrolls the fight background each frame at a speed of half the fight move speed times (1
        /// - backgroundLength / repeatSpacing). Example: FightMoveSpeed 4, length 2 and spacing 4
        /// give 2 × (1 - 0.5) = 1 unit per second, scaled by smoothDeltaTime. When length equals
        /// spacing the background stays put.
        /// </summary>
        public void MoveBackground()
        {
            if (this.backgroundObject != null)
            {
                float halfSpeed = FightManager.Instance.FightMoveSpeed / 2f;
                float ratio = Instance.backgroundLength / Instance.repeatSpacing;
                float speed = halfSpeed - (halfSpeed * ratio);
                float step = Time.smoothDeltaTime * speed;
                Vector3 localPosition = this.backgroundObject.transform.localPosition;
                float x = step;
                this.backgroundObject.transform.localPosition = new Vector3(localPosition.x + x, localPosition.y, localPosition.z);
            }
        }

        /// <summary>
        /// Builds the fight backdrop after a scene loads: it destroys earlier generated objects,
        /// finds the cameras, clones the loop tile and its random decorations along x, shuffles
        /// foreground pieces and queues the fighter position bundle. Without a FightCamera object
        /// it stops after the camera setup.
        /// </summary>
        public void SetupFightScene()
        {
            int index = 0;
            while (index < this.m_GenObject.Count)
            {
                UnityEngine.Object.Destroy(this.m_GenObject[index]);
                this.m_GenObject[index] = null;
                index++;
            }
            this.m_GenObject.Clear();
            GameObject cityCamera = GameObject.Find("CityCamera");
            if (cityCamera != null)
            {
                CameraManager.Instance.ApplyStaticCamera(cityCamera);
            }
            // Reset before the lookup so a scene without a fight camera leaves hasFightCamera
            // false and no background to scroll.
            this.hasFightCamera = false;
            this.backgroundObject = null;
            if (this.FightCameraObject == null)
            {
                this.FightCameraObject = GameObject.Find("FightCamera");
            }
            if (this.FightCameraObject != null)
            {
                CameraManager.Instance.ApplyFixedCamera(this.FightCameraObject);
                this.backgroundObject = GameObject.Find("background");
                if (this.backgroundObject != null)
                {
                    GameObject distBegin = GameObject.Find("background/dist_begin");
                    GameObject distEnd = GameObject.Find("background/dist_end");
                    if ((distBegin != null) && (distEnd != null))
                    {
                        // The width between the two markers becomes backgroundLength; if either
                        // marker is missing the previous value is kept.
                        this.backgroundLength = distEnd.transform.localPosition.x - distBegin.transform.localPosition.x;
                    }
                }
                this.hasFightCamera = true;
                // A saved fight distance of 0 means none was stored, so the camera keeps the
                // distance from its own setup.
                if (UserSettings.Instance.FightCameraDistance != 0f)
                {
                    CameraManager.Instance.Distance = UserSettings.Instance.FightCameraDistance;
                }
            }
            else
            {
                return;
            }
            System.Random random = new System.Random();
            float offset = 0f;
            GameObject copy = null;
            GameObject loopTemplate = GameObject.Find("middle/mdloop_0");
            GameObject middleEnd = GameObject.Find("middle/md");
            GameObject distMarker = GameObject.Find("middle/dist");
            // Tile spacing is the x distance from mdloop_0 to middle/dist; backgroundLength is
            // divided by repeatCount only in this case, so MoveBackground compares one tile's
            // worth of background with one spacing.
            if (distMarker)
            {
                this.repeatSpacing = distMarker.transform.localPosition.x - loopTemplate.transform.localPosition.x;
                this.backgroundLength /= repeatCount;
            }
            offset = repeatSpacing;
            if ((loopTemplate != null) && (middleEnd != null))
            {
                copy = loopTemplate;
                // Each clone sits index × spacing to the right of the template. With repeatCount 5
                // and spacing 10, clones are placed at +10, +20 and +30.
                for (index = 1; index < (repeatCount - 1); index++)
                {
                    copy = UnityEngine.Object.Instantiate(loopTemplate) as GameObject;
                    this.m_GenObject.Add(copy);
                    copy.transform.position = new Vector3(loopTemplate.transform.position.x + (index * offset), loopTemplate.transform.position.y, loopTemplate.transform.position.z);
                    copy.transform.rotation = loopTemplate.transform.rotation;
                    copy.transform.parent = loopTemplate.transform.parent;
                    copy.SetActive(true);
                    // Slots 1 to 10: each randomfix group always adds one child picked at random,
                    // and each random group adds one only when a coin flip comes up 0, so
                    // decoration varies per tile.
                    for (int slot = 1; slot < 11; slot++)
                    {
                        string name = string.Format("middle/mdrandom/randomfix_{0}", slot);
                        GameObject fixedGroup = GameObject.Find(name);
                        int childIndex;
                        if ((fixedGroup != null) && (fixedGroup.transform.childCount > 0))
                        {
                            childIndex = random.Next() % fixedGroup.transform.childCount;
                            Transform child = fixedGroup.transform.GetChild(childIndex);
                            if (child != null)
                            {
                                GameObject fixedCopy = UnityEngine.Object.Instantiate(child.gameObject) as GameObject;
                                this.m_GenObject.Add(fixedCopy);
                                fixedCopy.transform.position = new Vector3(child.position.x + (index * offset), child.position.y, child.position.z);
                                fixedCopy.transform.rotation = child.rotation;
                                // Decoration copies are parented to the current tile clone, so
                                // they share its transform.
                                fixedCopy.transform.parent = copy.transform;
                                fixedCopy.SetActive(true);
                                fixedCopy = null;
                            }
                        }
                        name = string.Format("middle/mdrandom/random_{0}", slot);
                        GameObject randomGroup = GameObject.Find(name);
                        if (randomGroup != null)
                        {
                            int chance = random.Next() % 2;
                            if ((chance == 0) && (randomGroup.transform.childCount > 0))
                            {
                                childIndex = random.Next() % randomGroup.transform.childCount;
                                if (childIndex < randomGroup.transform.childCount)
                                {
                                    Transform randomChild = randomGroup.transform.GetChild(childIndex);
                                    if (randomChild != null)
                                    {
                                        GameObject randomCopy = UnityEngine.Object.Instantiate(randomChild.gameObject) as GameObject;
                                        this.m_GenObject.Add(randomCopy);
                                        randomCopy.transform.position = new Vector3(randomChild.position.x + (index * offset), randomChild.position.y, randomChild.position.z);
                                        randomCopy.transform.rotation = randomChild.rotation;
                                        randomCopy.transform.parent = copy.transform;
                                        randomCopy.SetActive(true);
                                        randomCopy = null;
                                    }
                                }
                            }
                        }
                    }
                }
                // The end piece md goes one spacing past the last clone; when repeatCount leaves
                // no clones, copy is still the template and md lands one spacing past it.
                if ((copy != null) && (loopTemplate != null))
                {
                    middleEnd.transform.position = new Vector3(copy.transform.position.x + offset, copy.transform.position.y, copy.transform.position.z);
                    middleEnd.transform.rotation = loopTemplate.transform.rotation;
                }
                copy = null;
            }
            else
            {
                copy = null;
            }
            // Each of the five slots draws a source index independently, so duplicates are
            // allowed. For example order {3,3,0,4,1} puts fgrandom_3 at the positions of slots 0
            // and 1.
            int foregroundCount = 5;
            GameObject[] foregrounds = new GameObject[foregroundCount];
            int[] order = new int[foregroundCount];
            for (index = 0; index < foregroundCount; index++)
            {
                int pick = random.Next() % foregroundCount;
                order[index] = pick;
            }
            for (index = 0; index < foregroundCount; index++)
            {
                string fgName = string.Format("foreground/fgrandom_{0}", index);
                loopTemplate = GameObject.Find(fgName);
                foregrounds[index] = loopTemplate;
            }
            for (index = 1; index < (repeatCount - 1); index++)
            {
                for (int slot = 0; slot < foregroundCount; slot++)
                {
                    int source = order[slot];
                    // A copy is made only when both the source piece and the slot's position piece
                    // exist; it takes the slot's position shifted by index × spacing and the
                    // source's parent.
                    if ((foregrounds[source] != null) && (foregrounds[slot] != null))
                    {
                        copy = UnityEngine.Object.Instantiate(foregrounds[source]) as GameObject;
                        this.m_GenObject.Add(copy);
                        copy.transform.position = new Vector3(foregrounds[slot].transform.position.x + (index * offset), foregrounds[slot].transform.position.y, foregrounds[slot].transform.position.z);
                        copy.transform.rotation = foregrounds[slot].transform.rotation;
                        copy.transform.parent = foregrounds[source].transform.parent;
                        copy.SetActive(true);
                    }
                }
            }
            // VR mode loads a separate position bundle and re-activates the FightCamera object;
            // both paths deliver the asset to LoadFighterPos asynchronously.
            if (GamePortal.Instance.VRMode)
            {
                this.m_uPositionLoadID = AssetBundleManager.Instance.AddTaskCachedMainAsset("character\\c_location_vr.bundle", new Action<UnityEngine.Object>(this.LoadFighterPos));
                GameObject gameObject = GameObject.Find("FightCamera");
                if (gameObject != null)
                {
                    gameObject.SetActive(true);
                }
            }
            else
            {
                this.m_uPositionLoadID = AssetBundleManager.Instance.AddTaskCachedMainAsset("character\\c_location.bundle", new Action<UnityEngine.Object>(this.LoadFighterPos));
            }
            PlayerMover.Instance.SnapToGround();
        }

        public void ApplyBuildSceneCamera()
        {
            if (this.IsBuildScene())
            {
                CameraManager.Instance.SetMapParamsFormGuildCamera();
            }
        }

        /// <summary>
        /// Replaces any object named location with the loaded position prefab, named
        /// CharacterPosition so its markers can be found by path, then pushes the marker positions
        /// into FightManager.
        /// </summary>
        public void LoadFighterPos(UnityEngine.Object asset)
        {
            GameObject location = GameObject.Find("location");
            if (location != null)
            {
                UnityEngine.Object.Destroy(location);
            }
            GameObject positions = UnityEngine.Object.Instantiate(asset) as GameObject;
            positions.name = "CharacterPosition";
            System.Random random = new System.Random();
            for (int i = 0; i < 4; i++)
            {
                GameObject marker = GameObject.Find("CharacterPosition/hero" + i);
                if (marker != null)
                {
                    // hero0 to hero3 fill spawn slots 0 to 3 and PVP0 to PVP3 fill slots 4 to 7;
                    // missing markers leave their slots unset.
                    FightManager.Instance.SetSpawnPosition(i, marker.transform.position);
                }
            }
            for (int i = 0; i < 4; i++)
            {
                GameObject marker = GameObject.Find("CharacterPosition/PVP" + i);
                if (marker != null)
                {
                    FightManager.Instance.SetSpawnPosition(i + 4, marker.transform.position);
                }
            }
            // The centre is computed after all spawn slots are set and before monster positions
            // are read.
            FightManager.Instance.CalcCenterPos();
            for (int i = 0; i < 9; i++)
            {
                GameObject marker = GameObject.Find("CharacterPosition/monster" + i);
                if (marker != null)
                {
                    FightManager.Instance.SetFighterPos(i, marker.transform.position);
                }
            }
            int victoryGroups = 6;
            int victoryCount = 0;
            // Counts the groups among victory_0 to victory_5 whose first marker victory_N_0
            // exists.
            for (int i = 0; i < victoryGroups; i++)
            {
                string name = string.Format("CharacterPosition/victory_{0}_0", i);
                GameObject marker = GameObject.Find(name);
                if (marker != null)
                {
                    victoryCount++;
                }
            }
            this.m_nSelectVictory = -1f;
            if (victoryCount > 0)
            {
                // The pick is taken from 0 to count-1, so it chooses among the first victoryCount
                // group numbers. For example, 3 groups found means groups 0, 1 or 2; markers 0 to
                // 3 of that group become the round positions.
                this.m_nSelectVictory = random.Next() % victoryCount;
                for (int i = 0; i < 4; i++)
                {
                    string victoryName = string.Format("CharacterPosition/victory_{0}_{1}", this.m_nSelectVictory, i);
                    GameObject victoryMarker = GameObject.Find(victoryName);
                    if (victoryMarker != null)
                    {
                        FightManager.Instance.SetRoundPosition(i, victoryMarker.transform.position);
                    }
                }
            }
            FightManager.Instance.UpdateFighterPos();
        }

        public void ToggleObject(string objectName)
        {
            GameObject target = GameObject.Find(objectName);
            if (target != null)
            {
                target.SetActive(!target.activeSelf);
            }
        }

        public void NotifySceneStart()
        {
            // Calls the ScriptMain script function by the name given here; LoadAsync calls this
            // when a load starts, including the fast path.
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "a5090");
        }

        /// <summary>
        /// Only linear fog is adjusted. The fog end grows by 10 for each unit the camera sits below
        /// CityCameraBaseZ on z, plus CityFogEndMin, and never drops below that minimum. Example:
        /// base -10, camera z -14, minimum 50 give (4 × 10) + 50 = 90.
        /// </summary>
        public void UpdateFogDistance()
        {
            float baseZ;
            float fogEndMin;
            float fogEnd;
            if (RenderSettings.fog)
            {
                if (RenderSettings.fogMode == FogMode.Linear)
                {
                    baseZ = GameConfig.Instance.GetFloat("CityCameraBaseZ");
                    fogEndMin = GameConfig.Instance.GetFloat("CityFogEndMin");
                    fogEnd = ((baseZ - Camera.main.transform.localPosition.z) * 10f) + fogEndMin;
                    if (fogEnd < fogEndMin)
                    {
                        fogEnd = fogEndMin;
                    }
                    RenderSettings.fogEndDistance = fogEnd;
                }
            }
        }

        public bool IsLoadingDialogVisible()
        {
            return Game.UI.DlgBase<Game.UI.MapLoadingDialog, LoadingPanel>.singleton.IsVisible();
        }

        /// <summary>
        /// Final step of a map change, run as the completion callback of the transitions chosen in
        /// Update or called directly; it resets progress, hides the loading dialog and calls the
        /// script's LoadMapOver.
        /// </summary>
        public void LoadOver()
        {
            this.displayProgress = 0;
            if (Game.UI.DlgBase<Game.UI.MapLoadingDialog, LoadingPanel>.singleton.IsVisible())
            {
                Game.UI.DlgBase<Game.UI.MapLoadingDialog, LoadingPanel>.singleton.SetVisible(false, "");
            }
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "LoadMapOver");
            // On the login map (999) the install dialog is also hidden.
            if (Instance.CurrentMapId == 999)
            {
                if (Game.UI.DlgBase<Game.UI.DlgInstall, StartupPanel>.singleton.IsVisible())
                {
                    Game.UI.DlgBase<Game.UI.DlgInstall, StartupPanel>.singleton.SetVisible(false, "");
                }
            }
        }

        public void Update()
        {
            if (this.bNextFrameGC)
            {
                this.bNextFrameGC = false;
            }
            if (this.WaitLoadMap > 0)
            {
                Instance.ChangeMap((ushort) this.WaitLoadMap);
                this.WaitLoadMap = -1;
            }
            // A pending change advances only when no loading dialog is needed or the dialog
            // reports Prepared; the frame counter stops at 2 until ChangeMapCnt is 0.
            if (this.isSceneChanging && (!this.waitLoadingDialog || (this.waitLoadingDialog && Game.UI.DlgBase<Game.UI.MapLoadingDialog, LoadingPanel>.singleton.Prepared)))
            {
                if (2 == this.changeMapFrames)
                {
                    if (this.ChangeMapCnt == 0)
                    {
                        this.isSceneChanging = false;
                        this.changeMapFrames = 0;
                        CameraManager.Instance.IsFrozen = false;
                        this.Load();
                    }
                }
                else
                {
                    this.changeMapFrames++;
                }
            }
            // postLoadFrames runs 2, 1, 0 after a completed load: the first frame counts down, the
            // next calls RetryMove, and from 0 the delayed UI waits for all players to load or the
            // interactive main city.
            if (this.postLoadFrames <= 0)
            {
                if (this.m_bDelayProcessLoadUI && (EntityManager.Instance.IsAllLoaded(FighterType.ePlayer) || this.IsMainCityInteractive()))
                {
                    Application.targetFrameRate = 30;
                    this.m_bDelayProcessLoadUI = false;
                    Game.UI.DlgBase<Game.UI.HeadInfoDialog, CharacterInfo>.singleton.ForceUpdate();
                    // Reused to hold the elapsed load time in seconds, measured from Load.
                    this.m_fBeginLoadTime = Time.realtimeSinceStartup - this.m_fBeginLoadTime;
                    Debug.Log("m_fBeginLoadTime " + this.m_fBeginLoadTime);
                    // Frame count modulo 4 picks the ending: 0 is a fade to black, 1 a straight
                    // wind transition, 2 a curved wind transition, 3 a direct LoadOver. The login
                    // map (999) always fades.
                    int transitionChoice = Time.frameCount % 4;
                    if ((transitionChoice == 0) || (Instance.CurrentMapId == 999))
                    {
                        Prime31.TransitionKit.FadeTransition transition = new Prime31.TransitionKit.FadeTransition();
                        transition.nextScene = this.CurrentSceneName;
                        transition.fadedDelay = 0.2f;
                        transition.fadeToColor = Color.black;
                        Prime31.TransitionKit.TransitionKit.Instance.transitionWithDelegate(transition, new Action(this.LoadOver), new Action(this.LoadOver));
                    }
                    else if (transitionChoice == 1)
                    {
                        Prime31.TransitionKit.WindTransition transition2 = new Prime31.TransitionKit.WindTransition();
                        transition2.useCurvedWind = false;
                        transition2.nextScene = this.CurrentSceneName;
                        transition2.maxStrength = 0.8f;
                        transition2.size = 0.5f;
                        Prime31.TransitionKit.TransitionKit.Instance.transitionWithDelegate(transition2, new Action(this.LoadOver), new Action(this.LoadOver));
                    }
                    else if (transitionChoice == 2)
                    {
                        Prime31.TransitionKit.WindTransition transition3 = new Prime31.TransitionKit.WindTransition();
                        transition3.useCurvedWind = true;
                        transition3.nextScene = this.CurrentSceneName;
                        transition3.maxStrength = 0.8f;
                        transition3.size = 0.5f;
                        Prime31.TransitionKit.TransitionKit.Instance.transitionWithDelegate(transition3, new Action(this.LoadOver), new Action(this.LoadOver));
                    }
                    else
                    {
                        this.LoadOver();
                    }
                }
            }
            else if (1 == this.postLoadFrames)
            {
                PlayerMover.Instance.RetryMove();
                this.postLoadFrames--;
            }
            else
            {
                this.postLoadFrames--;
            }
            // Runs once per completed load: a finished AsyncOperation or the fast-path flag. It
            // starts the post-load countdown, frees memory and sets up the new scene.
            if (((this.sceneLoadOperation != null) && this.sceneLoadOperation.isDone) || this.bFastMode)
            {
                this.postLoadFrames = 2;
                this.sceneLoadOperation = null;
                this.bFastMode = false;
                GC.Collect();
                UnityEngine.Resources.UnloadUnusedAssets();
                AssetBundleManager.Instance.ResetCleanupTimer();
                ScriptInstanceState.Instance.CallFunction("ScriptMain", "ChangeMapEd");
                this.ChangeMapCnt = (ushort) (this.ChangeMapCnt - 1);
                // changeMapFrames is non-zero only when another ChangeMap started while this load
                // ran, in which case the delayed UI for this map is skipped.
                if (this.changeMapFrames == 0)
                {
                    this.m_bDelayProcessLoadUI = true;
                }
                MapInfo entry = MapInfoManager.GetInstance().GetMapInfo(this.CurrentMapId);
                if (entry != null)
                {
                    CameraManager.Instance.ApplySettings(entry.Description);
                    // Camera settings from the map description are applied before SetupFightScene,
                    // which may switch to the city or fight camera.
                    this.SetupFightScene();
                    this.ApplyBuildSceneCamera();
                    if (CrashManager.Instance.IsFighting())
                    {
                        CrashManager.Instance.OnSceneLoaded();
                    }
                    GridPathfinder.Instance.LoadMask(entry.Scene);
                    // In the interactive main city the saved city camera distance and height are
                    // restored when one was stored, and fog is fitted to the camera.
                    if (this.IsMainCityInteractive())
                    {
                        ScriptInstanceState.Instance.CallFunction("ScriptMain", "a6415");
                        if (UserSettings.Instance.CityCameraDistance != 0f)
                        {
                            CameraManager.Instance.Distance = UserSettings.Instance.CityCameraDistance;
                            CameraManager.Instance.Height = UserSettings.Instance.CityCameraHeight;
                        }
                        this.UpdateFogDistance();
                    }
                }
                // Captures the new scene's ambient light so ApplyAmbientLight can restore it
                // later.
                this.AmbientColor = RenderSettings.ambientLight;
            }
            GridPathfinder.Instance.Update();
        }

        /// <summary>
        /// Loads CurrentSceneName with one of three paths: the login map loads directly, the scene
        /// recorded as already open skips loading with eased progress, and any other scene loads
        /// with activation held back while progress eases.
        /// </summary>
        private IEnumerator LoadAsync()
        {
            m_fBeginLoadTime2 = Time.realtimeSinceStartup;
            // The login scene loads straight away with progress set to 100; Update sees completion
            // through sceneLoadOperation.isDone.
            if (Instance.CurrentMapId == 999)
            {
                m_BackupSceneName = CurrentSceneName;
                sceneLoadOperation = Application.LoadLevelAsync(CurrentSceneName);
                displayProgress = 100;
                yield return sceneLoadOperation;
                yield break;
            }

            // Same scene as the last load: no load is issued; progress eases to 100 one step per
            // frame and bFastMode tells Update the scene is ready.
            if (m_BackupSceneName != "" && m_BackupSceneName == CurrentSceneName)
            {
                NotifySceneStart();
                yield return new WaitForEndOfFrame();
                while (displayProgress < 100)
                {
                    // Steps are 10, then 5, then 1 near the end. From 0: 10, 20 … 90, 95, 96, 97,
                    // 98, 99, 100.
                    if (displayProgress + 10 < 100)
                        displayProgress += 10;
                    else if (displayProgress + 5 < 100)
                        displayProgress += 5;
                    else
                        ++displayProgress;
                    yield return new WaitForEndOfFrame();
                }
                bFastMode = true;
                yield break;
            }

            bFastMode = false;
            sceneLoadOperation = Application.LoadLevelAsync(CurrentSceneName);
            // With activation held back, Unity stops reported progress at 0.9, which is why the
            // loop below waits for 0.9 instead of 1.
            sceneLoadOperation.allowSceneActivation = false;
            m_BackupSceneName = CurrentSceneName;
            NotifySceneStart();
            var ps = 0;
            while (sceneLoadOperation.progress < 0.9f)
            {
                ps = (int) (sceneLoadOperation.progress * 100);
                // displayProgress chases the real percentage in steps of 20, 10, then 1. From 0
                // toward 45: 20, 40, 41, 42, 43, 44, 45, one step per frame.
                while (displayProgress < ps)
                {
                    if (displayProgress + 20 < ps)
                        displayProgress = displayProgress + 20;
                    else if (displayProgress + 10 < ps)
                        displayProgress = displayProgress + 10;
                    else
                        ++displayProgress;

                    yield return new WaitForEndOfFrame();
                }

                yield return new WaitForEndOfFrame();
            }

            ps = 100;
            // Once the real load reaches 0.9, progress eases the rest of the way to 100 before
            // activation is allowed.
            while (displayProgress < ps)
            {
                if (displayProgress + 10 < ps)
                    displayProgress = displayProgress + 10;
                else if (displayProgress + 5 < ps)
                    displayProgress = displayProgress + 5;
                else
                    ++displayProgress;
                yield return new WaitForEndOfFrame();
            }

            // Activation is released only after displayProgress reaches 100, so the dialog shows a
            // full bar before the scene switches.
            sceneLoadOperation.allowSceneActivation = true;
            yield return sceneLoadOperation;
        }
    }
}

/*
 * Runs the game client's startup sequence and its per-frame loop, with one shared instance reached
 * through Instance. Update steps through GameState: it starts the SDK, waits for it, and starts
 * the version check. It then polls AutoPath's download state into the install dialog until
 * OnStartClient starts EnumInitRes. EnumInitRes loads scripts, settings, asset bundles and the nav
 * mesh, then hands off through the atlas-load callback to OnInitResources. OnInitResources loads
 * the remaining config on a worker thread, waits for it, switches to State_Game and enters the
 * game. From then on, UpdateGame drains network messages before entities, scene and UI update,
 * while FixedUpdate, LateUpdate and OnMessage drive fights, effects, networking and SDK callbacks.
 */
using UnityEngine;
using System;
using System.IO;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

using Game.UI;
using Game.Common;
using Game.Data;
using Game.Logic;
using Game.Network;
using Game.Platform;
using Game.Startup;
using log4net;

namespace Game
{

public class Client
{
    public string TDGA_APPID = "YOUR_TDGA_APP_ID";
    public string TDGA_CHANNEL = "MY";
    /// <summary>
    /// Six entries, so only quality indexes 0 to 5 are valid here.
    /// </summary>
    public string[] qualityName = {"白", "绿", "蓝", "紫", "橙", "红"};

    /// <summary>
    /// Update's switch moves through these in declared order. ResetState can send the client back
    /// to State_InitSDK, and State_Game is the only state in which UpdateGame and the fight part of
    /// FixedUpdate run.
    /// </summary>
    enum GameState
    {
        State_Init,
        State_InitSDK,
        State_Update,
        State_Start,
        State_Game,
    }

    /// <summary>
    /// These values match the integer that AutoPath.GetCurrentState returns, and
    /// RefreshLauncherInfo and Update cast that integer to this enum. Numbering starts at 1, so a
    /// state of 0 matches no member and RefreshLauncherInfo leaves the dialog alone.
    /// </summary>
    public enum DownloadState
    {
        UNZIPPING = 1,
        UNZIP_FINISH = 2,
        DOWNLOAD_FirstPack_Wait = 3,
        DOWNLOAD_FirstPack = 4,
        DOWNLOAD_FirstPack_FINISH = 5,
        DOWNLOAD_FirstPack_FAILED = 6,
        DOWNLOAD_FirstPackUpdate_Wait = 7,
        DOWNLOAD_FirstPackUpdate = 8,
        DOWNLOAD_FirstPackUpdate_FINISH = 9,
        DOWNLOAD_FirstPackUpdate_FAILED = 10,
        DOWNLOAD_UPDATEINFO = 11,
        DOWNLOAD_UPDATEINFO_FINISH = 12,
        DOWNLOAD_UPDATEINFO_FAILED = 13,
        DOWNLOAD_SERVERLIST = 14,
        DOWNLOAD_SERVERLIST_FINISH = 15,
        DOWNLOAD_SERVERLIST_FAILED = 16,
        DOWNLOAD_PATCH_WAIT = 17,
        DOWNLOAD_PATCH = 18,
        DOWNLOAD_PATCH_FINISH = 19,
        DOWNLOAD_PATCH_FAILED = 20,
        DOWNLOAD_UPDATE = 21,
        DOWNLOAD_UPDATE_FINISH = 22,
        DOWNLOAD_UPDATE_FAILED = 23,
        STARTGAME = 24,
        DOWNLOAD_FAILED_RESET = 25,
        DOWNLOAD_FAILED_RESET_Wait = 26,
    }


    private static readonly ILog logger = LogManager.GetLogger(typeof(Client));

    /// <summary>
    /// Built eagerly during Client's static initialization. The constructor is private, so this is
    /// the only instance and Instance always returns it.
    /// </summary>
    private static readonly Client _singleton = new Client();

    /// <summary>
    /// Read by Update, FixedUpdate and IsInGameState. It is written by Update, EnumInitRes,
    /// OnInitResources and ResetState.
    /// </summary>
    private GameState m_eState = GameState.State_Init;

    /// <summary>
    /// ShowLoginMessageBox acts only while this is true and clears it afterwards. Update and
    /// ResetState set it to false.
    /// </summary>
    private bool m_bStartUpdate;

    /// <summary>
    /// Stays null until Awake seeds it, so any use before Awake throws.
    /// </summary>
    public System.Random randomSource;


    public static Client Instance
    {
        get
        {
            return _singleton;
        }
    }

    public NetworkManager Network
    {
        get
        {
            return NetworkManager.Instance;
        }
    }


    /// <summary>
    /// Each of these fields stores the manager's Instance at the moment the Client singleton is
    /// constructed. The Client's methods then use these stored references instead of looking the
    /// managers up again.
    /// </summary>
    private NetMessageDispatcher msgProc = NetMessageDispatcher.Instance;
   
    private InputManager inputMgr = InputManager.Instance;

    private EntityManager actMgr = EntityManager.Instance;

    private CameraManager cameraMgr = CameraManager.Instance;

    private SceneManager sceneMgr = SceneManager.Instance;
    
    /// <summary>
    /// When false, UpdateGame skips the UIManager update for that frame. Message handling is not
    /// affected.
    /// </summary>
    private bool m_bStartUpdateMsg = true;


    /// <summary>
    /// When false, UpdateGame skips actMgr.Update. Network messages are still dispatched.
    /// </summary>
    private bool m_bStartUpdateAct = true;
    public bool bEnableUILog = false;
    public TDGAAccount m_tdgaAccount = null;

    /// <summary>
    /// UpdateGame sets this to Time.time on its first call and again at the end of each call.
    /// Between frames it therefore holds the time of the last game update.
    /// </summary>
    public float fLastUpdateTime = 0;
    public Dictionary<int, int> m_dicNewHelperID = new Dictionary<int, int>();
    public Dictionary<uint, int> m_dicActID = new Dictionary<uint, int>();

    public List<SEditorData> editorDataPrimary = new List<SEditorData>();
    public List<SEditorData> editorDataSecondary = new List<SEditorData>();


    /// <summary>
    /// These stay null until OnStartClient fills them with Shader.Find. Shader.Find returns null
    /// when a shader is not included in the build.
    /// </summary>
    public Material AlphaBlendedMat = null;
    public Shader DefSpecularShader = null;

    public Shader DefTransitionsFade = null;            // 淡入淡出
    public Shader DefTransitionsAlpha = null;           // 贴图
    public Shader DefTransitionsCurvedWind = null;      // 左右贴图左右帆布(左右翻)
    public Shader DefTransitionsWind = null;            // 左右贴图(遮上半部)

    /// <summary>
    /// Set once, on the first launch recorded by UserHistory, to the Time.time value reached in
    /// OnInitResources.
    /// </summary>
    public float fFirstStartupTime = 0;
    public float fFirstLoginTime = 0;

    /// <summary>
    /// Written by the worker thread at the end of Thread_LoadOtherXML. It becomes true only if
    /// every load before it returns without throwing.
    /// </summary>
    public bool bLoadedAllRes = false;


    private Client()
    {
    }


    /// <summary>
    /// The order matters here. Interface.Create runs before CleanNotification, which uses
    /// Interface.Instance, and logging is configured before InitModuleManagers and InitPlatform
    /// write to the logger. An exception skips every later step and is only logged.
    /// </summary>
    public void Awake()
    {
       
        try
        {
            long unixTimeStamp = DateTime.Now.Ticks;
            // Ticks is a 64-bit count of 100-nanosecond intervals. The low and high 32-bit halves
            // are each cast to int and ORed. For example, ticks 0x0000000100000002 gives 2 | 1 =
            // 3. A low half of 2^31 or more wraps to a negative int.
            randomSource = new System.Random((int)(unixTimeStamp & 0xffffffff) | (int)(unixTimeStamp >> 32));

            Interface.Create();

            UnityEngine.Debug.Log("Awake");
            // Despite the name, this configures log4net and registers the platform notification
            // service.
            CleanNotification();

            InitModuleManagers();
           
            InitPlatform();    
            
        }
        catch (Exception e)
        {
			string errorMsg = string.Format("Client Awake Exception: {0}", e.ToString());
            UnityEngine.Debug.LogError(errorMsg);
            logger.Error(errorMsg);
        }
    }

    /// <summary>
    /// Configures logging first, so the registration call and everything after it log under the
    /// loaded configuration.
    /// </summary>
    public void CleanNotification()
    {
        Instance.ConfigureLogging();
        Interface.Instance.RegisterNotificationService();
    }

    /// <summary>
    /// True only after OnInitResources has joined its loader thread and switched state. ResetState
    /// makes it false again.
    /// </summary>
    public bool IsInGameState()
    {
        return m_eState == GameState.State_Game;
    }

    /// <summary>
    /// Keeps only the upper 16 bits. For example, 0x00030005 gives server 3, and any ID below 65536
    /// gives 0.
    /// </summary>
    public UInt32 GuildID2ServerID(UInt32 uGuildID)
    {
        return uGuildID >> 16;
    }

    /// <summary>
    /// Runs on the worker thread that OnInitResources starts. OnInitResources joins that thread
    /// before setting State_Game, so the game-state branches of FixedUpdate and Update see fully
    /// loaded effect, camera and collider data. ParseEffectObjectName is called after LoadDat and
    /// LoadBinary.
    /// </summary>
    public void Thread_LoadOtherXML()
    {
        EffectManager.Instance.LoadDat(AssetBundleManager.GetLocalPath("config/effect.dat"));
        CameraMovement.Instance.LoadBinary(AssetBundleManager.GetLocalPath("config/camera.dat"));
        EffectManager.Instance.ParseEffectObjectName();
        CameraTestDataMgr.Instance.LoadXml(AssetBundleManager.GetLocalPath("config/cameratest.xml"));
        SkillColliderManager.Instance.LoadData(AssetBundleManager.GetLocalPath("config/collider.xml"));
        SkillColliderManager.Instance.LoadColliderDat(AssetBundleManager.GetLocalPath("config/AnimCollider.dat"));
        SkillColliderManager.Instance.LoadEffectColliderDat(AssetBundleManager.GetLocalPath("config/EffectCollider.dat"));
        bLoadedAllRes = true;
    }

    /// <summary>
    /// Called back by UIManager.StartAtlasLoad from EnumInitRes once the atlas load completes. It
    /// prepares data, UI and input while the config thread loads, then waits for that thread and
    /// enters the game.
    /// </summary>
    void OnInitResources()
    {
        DlgBase<DlgInstall, StartupPanel>.singleton.OnLogin(true);

        InitData();

        Common.Singleton<UIManager>.singleton.PrepareAllDlgs();

        //初始化XML
        Thread thread = new Thread(new ThreadStart(Thread_LoadOtherXML));
        // From this point the main thread runs the first-launch bookkeeping, FightManager and
        // input setup, and dialog loading while the worker fills the config managers.
        thread.Start();
        // The flag is cleared and written back immediately, so later launches skip this block for
        // as long as the saved history persists.
        if (UserHistory.Instance.bFirstLaunch)
        {
            UserHistory.Instance.bFirstLaunch = false;
			UserHistory.Instance.Write();
            fFirstStartupTime = Time.time;
        }

        FightManager.Instance.OnInit();

        inputMgr.Init();

        DlgBase<MapLoadingDialog, LoadingPanel>.singleton.Load();
        // The fly-text dialog is made visible here, before the game starts.
        DlgBase<FlyTextDialog, FlyTextPanel>.singleton.SetVisible(true, "");

        // The config thread must finish before the game loop uses the managers it fills.
        thread.Join();
        // State_Game is set only after the join, which keeps the game branches of Update and
        // FixedUpdate from running against half-loaded managers.
        m_eState = GameState.State_Game;
        DlgBase<DlgInstall, StartupPanel>.singleton.SetUpdateState(1.0f, "DlgInstall_StartGame");
        bool bEnterCG = true;
        if (bEnterCG)
        {// 暂时不进创角界面了...
            UserSettings.Instance.FirstStartRecommendLevel = -1;//-1->未录入
            // The cutscene counter is raised to 1 and saved only if it is 0 or negative. Higher
            // values are left as they are.
            if (UserHistory.Instance.Cutscene <= 0)
            {
                UserHistory.Instance.Cutscene = 1;
                UserHistory.Instance.Write();
            }
            // With false, EnterGame builds the local scene only when LocalConfig.LocalEnabled is
            // set. Otherwise it starts the Login flow.
            EnterGame(false);
        }
        else
            SceneManager.Instance.EnterLobbyScene();
    }


    public void FixedUpdate()
    {
        // Combat, effects, entities and crash checks run only in State_Game. The guide managers
        // and the script's FixedUpdate run in every state, and an exception anywhere skips the
        // rest of this step.
        try
        {
            if (m_eState == GameState.State_Game)
            {
                CameraTestDataMgr.Instance.FixedUpdate();
                FightManager.Instance.PerFixedUpdate();
                EffectManager.Instance.FixedUpdate();

                if (actMgr != null)
                {
                    actMgr.FixedUpdate();
                }

                // CrashManager.Update runs on every game fixed step. FightManager.FixedUpdate runs
                // only on steps where it returns false, while PerFixedUpdate above runs
                // regardless.
                if (!CrashManager.Instance.Update())
                {
                    FightManager.Instance.FixedUpdate();
                }
            }

            // The guides step in every state (a start dialog can carry one); each returns at once
            // while it has no current step.
            NewHandMgr.GetInstance().FixedUpdate();
            ActHelperMgr.GetInstance().FixedUpdate();

            // The script hook is skipped until ScriptBridge reports itself loaded, which in the
            // shown code happens after EnumInitRes has loaded the script config and sources.
            if (global::ScriptBridge.Instance.IsLoaded)
                ScriptInstanceState.Instance.CallFunction("ScriptMain", "FixedUpdate");
        }
        catch (Exception e)
        {
			string errorMsg = string.Format("Client FixedUpdate Exception: {0}", e.ToString());
            UnityEngine.Debug.LogError(errorMsg);
            logger.Error(errorMsg);
        }
    }

    /// <summary>
    /// Falls back to the key itself when no entry exists. For example, an unknown key "Foo" comes
    /// back as "Foo", so missing texts show their keys instead of failing.
    /// </summary>
    public string GetString(string eTextKey)
    {
        LocalStringEntry info = LocalStringManager.GetInstance().GetDataByIndex(eTextKey);
        if (info != null)
        {
            return info.GetLocalString();
        }
        else
        {
            return eTextKey;
        }
    }

    /// <summary>
    /// Called from Awake. Of the cached managers, only the camera manager is initialized here.
    /// </summary>
    void InitModuleManagers()
    {
        cameraMgr.Init();
    }

    /// <summary>
    /// Catches and logs its own failure, so OnInitResources carries on to UI preparation and
    /// entering the game even if shared data fails to initialize. The end message is logged in both
    /// cases.
    /// </summary>
    void InitData()
    {
        logger.InfoFormat("Init Data Start");
        try
        {
            Common.Singleton<InitSharedData>.singleton.Init();
        }
        catch (Exception e)
        {
			string errorMsg = string.Format("InitData Exception: {0}", e.ToString());
            UnityEngine.Debug.LogError(errorMsg);
            logger.Error(errorMsg);
        }
        logger.InfoFormat("Init Data End!");
    }

    /// <summary>
    /// Loads a log4net XML config from Resources, a mobile one on iOS and Android and a UDP one
    /// elsewhere. It logs system details only on platforms that are neither iOS nor Android, and
    /// only when configuration succeeded.
    /// </summary>
    public void ConfigureLogging()
    {
        bool bConfigLog4Net = false;

        try
        {
            string log4netCfg = "log/logudp";
            if (RuntimePlatform.IPhonePlayer == Application.platform ||
                RuntimePlatform.Android == Application.platform)
            {
                log4netCfg = "log/logmobile";
            }
            // Resources.Load returns null when the asset is missing. In that case log4net is left
            // unconfigured and the system details are not logged.
            TextAsset xmlAsset = (TextAsset)Resources.Load(log4netCfg, typeof(TextAsset));
            if (null != xmlAsset)
            {
                MemoryStream stream = new MemoryStream(xmlAsset.bytes);
                log4net.Config.XmlConfigurator.Configure(stream);
                bConfigLog4Net = true;
            }
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogError("Failed to config log4net:" + ex.Message);
        }

        if (bConfigLog4Net)
        {
			if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
			{
				// log some system info
				logger.Info("====================New Client Log Begins====================");
				logger.InfoFormat("Device Model: {0}, Name: {1}", SystemInfo.deviceModel, SystemInfo.deviceName);
				logger.InfoFormat("Operating System: {0}", SystemInfo.operatingSystem);
				logger.InfoFormat("Processor: {0} #{1}. Memory: {2}", SystemInfo.processorType, SystemInfo.processorCount, SystemInfo.systemMemorySize);
				logger.InfoFormat("Graphics Device: {0}, ID:{1}, Memory: {2}", SystemInfo.graphicsDeviceName, SystemInfo.graphicsDeviceID, SystemInfo.graphicsMemorySize);
				logger.InfoFormat("Unity Version: {0}", Application.unityVersion);
			}
        }
    }

    /// <summary>
    /// Ad tracking is initialized before Interface.Instance.Init. Awake calls this after logging is
    /// configured, so the platform name reaches the configured logger.
    /// </summary>
    void InitPlatform()
    {
        logger.InfoFormat("Init Platform: {0}", Application.platform.ToString());
        DataTalkingAdTrackingManager.Init("YOUR_TALKINGDATA_AD_APP_ID", "GooglePlay");
        Interface.Instance.Init();
    }
    /// <summary>
    /// Called from EnumInitRes after TextManager.Init. The four loads run in order, and an
    /// exception stops the remaining ones, leaving them at whatever defaults they had, though the
    /// end message is still logged.
    /// </summary>
    void InitSettings()
    {
        logger.InfoFormat("Init Settings Start");
        try
        {
            Common.Singleton<LocalConfig>.singleton.Load();
            UserHistory.Instance.Read();
            UserSettings.Instance.LoadUserConfig();
            GameConfig2.Instance.Init();
        }
        catch (Exception e)
        {
			string errorMsg = string.Format("InitSettings Exception: {0}", e.ToString());
            UnityEngine.Debug.LogError(errorMsg);
            logger.Error(errorMsg);
        }

        logger.InfoFormat("Init Settings End.");
    }
	
	//
	// 渲染之后调用的函数
	//
    public void LateUpdate()
    {
        // Runs in every state, not only State_Game. The order is entities, camera, UI, effects,
        // network, then packet statistics, and a throw skips everything after it for this frame.
        try
        {
            actMgr.LateUpdate();
            cameraMgr.LateUpdate();
            Common.Singleton<UIManager>.singleton.LateUpdate();
            EffectManager.Instance.Update();

            // UpdateMsg reads messages through Network.GetMessage during Update, but only while in
            // State_Game.
            this.Network.Update();

            PacketStats.Instance.Update();
        }
        catch (Exception e)
        {

			string errorMsg = string.Format("Client LateUpdate Exception: {0}", e.ToString());
            UnityEngine.Debug.LogError(errorMsg);
            logger.Error(errorMsg);
        }
    }

    public void OnApplicationFocus(bool focus)
    {
    }

    public void OnApplicationPause(bool pause)
    {
        
    }

    /// <summary>
    /// Switches to the "empty" scene and frees unused assets before the script and SDK shutdown.
    /// Settings are saved before the managers are released, and log4net shuts down last so the
    /// earlier steps can still log. Nothing here is wrapped in try, so a throw skips the remaining
    /// steps.
    /// </summary>
    public void OnApplicationQuit()
    {
        Application.LoadLevel("empty");
        Resources.UnloadUnusedAssets();

        ScriptInstanceState.Instance.CallFunction("ScriptMain", "OnApplicationQuit");   //应用结束
        Interface.Instance.onDestroy();

        TalkingDataGA.OnAppExit();
        // Client.Instance is this same object, so this is the same network manager as
        // this.Network.
        Client.Instance.Network.uninit();
        UserSettings.Instance.SaveUserConfig();
        EntityManager.Instance.Release();
        SceneManager.Instance.Release();
        AssetBundleManager.Instance.Release();
        LogManager.Shutdown();
    }

    public void OnGUI()
    {
    }

    /// <summary>
    /// Handles string messages from the platform SDK. Null and empty messages are ignored. Messages
    /// starting with "nibiru_" go to the joystick, and known names go to their native handler.
    /// Every other non-empty message, including unknown ones, is also passed on to the script
    /// function a464 afterwards.
    /// </summary>
    public void OnMessage(string message)
    {
        try
        {
            if (!String.IsNullOrEmpty(message) && message != "")
            {
                // An index of 0 means the message starts with the prefix. For example, a message
                // like "nibiru_x" goes to UpdateJoyStick, while "xnibiru_" falls through to the
                // switch.
                if (message.IndexOf("nibiru_") == 0)
                {
                    InputManager.Instance.UpdateJoyStick(message);
                }
                else
                {
                    switch(message)
                    {
                    case "onLowMemory":
                        {
                            AssetBundleManager.Instance.OnSdkLowMemory();
                        }
                        break;
                    case "onTrimMemory":
                        {
                            AssetBundleManager.Instance.OnSdkTrimMemory();
                        }
                        break;
                    case "initFail":
                        {
                            OnInitFail();
                        }
                        break;
                    // There is no native handling for this name, so only the script call below
                    // sees it.
                    case "loginSuccess":
                        break;
                    case "loginCancel":
                        {
                            Login.Instance.OnSdkLoginFail();
                        }
                        break;
                    case "loginFail":
                        {
                            Login.Instance.OnSdkLoginPlatformFailed();
                        }
                        break;
                    case "logout":
                        {
                            Login.Instance.OnSdkLogout();
                        }
                        break;
                    case "logoutRestart":
                        {
                            Login.Instance.OnSdkLogoutRestart();
                        }
                        break;
                    case "onTokenInvalid":
                        {
                            Login.Instance.OnSdkSessionInvalid();
                        }
                        break;
                    case "paySuccess":
                        {
                            PaymentManager.Instance.HandleSdkPaySuccess();
                        }
                        break;
                    case "payCancel":
                        {
                            PaymentManager.Instance.HandleSdkPayCancel();
                        }
                        break;
                    case "payFail":
                        {
                            PaymentManager.Instance.HandleSdkPayFail();
                        }
                        break;
                    case "payInvalidOrder":
                        {
                            PaymentManager.Instance.HandleSdkPayInvalidOrder();
                        }
                        break;
                    case "paySubmit":
                        {
							PaymentManager.Instance.HandleSdkPaySubmit();
                        }
                        break;
                    default:
                        break;
                    }
                }
                // This runs after the native handler. If that handler throws, the catch below is
                // reached first and the script never receives the message.
                ScriptInstanceState.Instance.CallFunction("ScriptMain", "a464", typeof(string), message);
            }
        }
        catch (Exception e)
        {
			string errorMsg = string.Format("Client OnMessage Exception: {0}", e.ToString());
            UnityEngine.Debug.LogError(errorMsg);
            logger.Error(errorMsg);
        }
    }

	/// <summary>
	/// Only logs the failure with the SDK platform and runtime. It does not change the state.
	/// </summary>
	private void OnInitFail()
	{
		logger.ErrorFormat("SDK Init Failed!!! Platform: {0}, Rumtime: {1}", Interface.Instance.GetSDKPlatform(), Interface.Instance.GetRuntime());
	}

    /// <summary>
    /// Maps AutoPath's current download state onto the install dialog's flags, progress and text,
    /// and re-invokes AutoPath's processing for the update-info and server-list states. Progress is
    /// written as 10000 in completed states. For example, a state of 18 is DOWNLOAD_PATCH: IsPatch
    /// becomes true and the progress comes from AutoPath.GetProgress. States without a case, such
    /// as DOWNLOAD_FAILED_RESET, leave the dialog unchanged.
    /// </summary>
    void RefreshLauncherInfo()
    {
        // The raw integer state is appended for display on every call, even when it has no case
        // below.
        GamePortal.Instance.ShowInfo = "RefreshLauncherInfo" + AutoPath.Instance.GetCurrentState().ToString();

        switch ((DownloadState)AutoPath.Instance.GetCurrentState())
        {
            case DownloadState.DOWNLOAD_UPDATEINFO:
                {
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsConnectServer = true;
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsPatch		= false;
					DlgBase<DlgInstall, StartupPanel>.singleton.Progress	= 0;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Text	= LauncherText.Instance.GetString("DlgInstall_DownloadUpdateInfo");

                    // This is called each time Update refreshes in this state, so AutoPath is
                    // driven forward one call per frame.
                    AutoPath.Instance.ProcessDownLoadUpdateInfo();
                }
                break;
            case DownloadState.DOWNLOAD_UPDATEINFO_FINISH:
                {
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsConnectServer = true;
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsPatch = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Progress = 10000;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Text = LauncherText.Instance.GetString("DlgInstall_DownloadUpdateInfoFinish");

                    AutoPath.Instance.ProcessDownLoadUpdateInfo();
                }
                break;
            case DownloadState.DOWNLOAD_UPDATEINFO_FAILED:
                {
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsConnectServer = true;
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsPatch = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Progress = 0;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Text = LauncherText.Instance.GetString("DlgInstall_DownloadUpdateInfoFailed");

                    AutoPath.Instance.ProcessDownLoadUpdateInfo();
                }
                break;
            case DownloadState.UNZIPPING:
                {
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsConnectServer = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsPatch = false;
					// Unzip progress comes from AutoPath's zip counter, not from the download
					// progress.
					DlgBase<DlgInstall, StartupPanel>.singleton.Progress = AutoPath.Instance.GetZipProgress();
					DlgBase<DlgInstall, StartupPanel>.singleton.Text	= LauncherText.Instance.GetString("DlgInstall_Unzip");
                    
                }
                break;
            case DownloadState.UNZIP_FINISH:
                {
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsConnectServer = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsPatch = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Progress = 10000;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Text = LauncherText.Instance.GetString("DlgInstall_UnzipFinish");
                }
                break;
            case DownloadState.DOWNLOAD_UPDATE:
                {
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsConnectServer = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsPatch = false;
                    // The app update's progress comes from the platform Interface, unlike patch
                    // progress, which comes from AutoPath.
                    DlgBase<DlgInstall, StartupPanel>.singleton.Progress = Interface.Instance.GetProgress();
                    DlgBase<DlgInstall, StartupPanel>.singleton.Text = LauncherText.Instance.GetString("DlgInstall_DownloadUpdate");
                }
                break;
            case DownloadState.DOWNLOAD_UPDATE_FINISH:
                {
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsConnectServer = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsPatch = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Progress = 10000;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Text = LauncherText.Instance.GetString("DlgInstall_DownloadUpdateFinish");
                }
                break;
            case DownloadState.DOWNLOAD_UPDATE_FAILED:
                {
                    // IsConnectServer and Progress are not touched here, so they keep the values
                    // from the previous state.
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsPatch = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Text = LauncherText.Instance.GetString("DlgInstall_DownloadUpdateFailed");
                }
                break;
            case DownloadState.DOWNLOAD_PATCH_WAIT:
                {
                    // Only the connect flag changes. The text and progress shown for the previous
                    // state remain.
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsConnectServer = false;
                }
                break;
            case DownloadState.DOWNLOAD_PATCH:
                {
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsConnectServer = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsPatch = true;
					DlgBase<DlgInstall, StartupPanel>.singleton.Progress = AutoPath.Instance.GetProgress();
					DlgBase<DlgInstall, StartupPanel>.singleton.Text	= LauncherText.Instance.GetString("DlgInstall_DownloadPatch");
                }
                break;
            // The first pack reuses the patch text and IsPatch flag, so it looks the same as a
            // patch download in the dialog.
            case DownloadState.DOWNLOAD_FirstPack:
                {
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsConnectServer = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsPatch = true;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Progress = AutoPath.Instance.GetProgress();
                    DlgBase<DlgInstall, StartupPanel>.singleton.Text = LauncherText.Instance.GetString("DlgInstall_DownloadPatch");
                }
                break;
            case DownloadState.DOWNLOAD_PATCH_FINISH:
                {
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsConnectServer = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsPatch = true;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Progress = 10000;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Text = LauncherText.Instance.GetString("DlgInstall_DownloadPatchFinish");
                }
                break;
            case DownloadState.DOWNLOAD_PATCH_FAILED:
                {
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsConnectServer = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsPatch = true;
					DlgBase<DlgInstall, StartupPanel>.singleton.Progress = AutoPath.Instance.GetProgress();
					DlgBase<DlgInstall, StartupPanel>.singleton.Text	= LauncherText.Instance.GetString("DlgInstall_DownloadPatchFailed");
                }
                break;
            case DownloadState.DOWNLOAD_SERVERLIST:
                {
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsConnectServer = true;
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsPatch = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Progress = 10000;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Text = LauncherText.Instance.GetString("DlgInstall_DownloadServerList");

                    // Server-list downloading is advanced by calling ProcessDownLoadServerList on
                    // each refresh in this state.
                    AutoPath.Instance.ProcessDownLoadServerList();
                }
                break;
            case DownloadState.DOWNLOAD_SERVERLIST_FINISH:
                {
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsConnectServer = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsPatch = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Progress = 10000;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Text = LauncherText.Instance.GetString("DlgInstall_DownloadServerListFinish");
                }
                break;
            case DownloadState.DOWNLOAD_SERVERLIST_FAILED:
                {
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsConnectServer = true;
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsPatch = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Progress = 10000;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Text = LauncherText.Instance.GetString("DlgInstall_DownloadServerListFailed");

                }
                break;
            case DownloadState.STARTGAME:
                {
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsConnectServer = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.IsPatch = false;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Progress = 10000;
                    DlgBase<DlgInstall, StartupPanel>.singleton.Text = LauncherText.Instance.GetString("DlgInstall_PatchStartGame");
                }
                break;
        }

        
    }

    /// <summary>
    /// Called every frame in State_Update. It shows the logo dialog at most once each time
    /// m_bStartUpdate is raised, then lowers the flag.
    /// </summary>
    void ShowLoginMessageBox()
    {
        if (m_bStartUpdate)
        {
            if (!DlgBase<LogoDialog, LogoPanel>.singleton.IsVisible())
            {
                DlgBase<LogoDialog, LogoPanel>.singleton.SetVisible(true, "");
            }
            m_bStartUpdate = false;
        }
    }

    /// <summary>
    /// Initializes LauncherText, which RefreshLauncherInfo uses for every install-dialog string. An
    /// exception is only logged.
    /// </summary>
    public void Start()
    {
        logger.DebugFormat("{0}", "Client Start!");
        try {
            UnityEngine.Debug.Log("Start");

            LauncherText.Instance.Init();
        }
        catch (Exception e)
        {
			string errorMsg = string.Format("Client Start Exception: {0}", e.ToString());
            UnityEngine.Debug.LogError(errorMsg);
            logger.Error(errorMsg);
        }
    }

    /// <summary>
    /// Has no yield before its final yield break. Unity's StartCoroutine runs a coroutine up to its
    /// first yield at once, so the whole body runs inside OnStartClient's call.
    /// </summary>
    private IEnumerator EnumInitRes()
    {
        // The script bridge is reset and configured first, because ScriptInstanceState.Init and
        // both OnInit calls below work through it.
        global::ScriptBridge.Instance.Reset(null);
        global::ScriptBridge.Instance.LoadConfigFile("config.dat");
        // Without a script package, the script sources under the streaming assets are compiled.
        if (Directory.Exists(Application.streamingAssetsPath)) global::ScriptBridge.Instance.LoadScriptSources();

        ScriptInstanceState.Instance.Init();
        ScriptInstanceState.Instance.OnInit("ScriptMain");
        // The texts load first: the settings take their defaults from them.
        TextManager.Instance.Init();
        // TextManager.Init runs before InitSettings, and ScriptMain is initialized before both of
        // them.
        InitSettings();
        ScriptInstanceState.Instance.OnInit("YunvaManger");
        AssetBundleManager.Instance.Init();
		
        // The nav mesh is read from the local path when that file exists. Otherwise the write path
        // is passed to LoadMesh without first checking that the file exists.
        string mapPath = AssetBundleManager.GetLocalPath("config/nav.txt");
        if (System.IO.File.Exists(mapPath))
        {
            CrashManager.Instance.LoadMesh(mapPath);
        }
        else
        {
            mapPath = AssetBundleManager.GetWritePath("config/nav.txt");
            CrashManager.Instance.LoadMesh(mapPath);
        }

        //合同
        if (Interface.Instance.GetChannelLabel() == "KOREAN" || Interface.Instance.GetChannelLabel() == "KOREAN1" || Interface.Instance.GetChannelLabel() == "KOREAN2" || Interface.Instance.GetChannelLabel() == "KOREAN3")
        {
            // The two contract files are loaded only for the four channel labels listed.
            Login.Instance.LoadContract(AssetBundleManager.GetLocalPath("config/contract1.txt"), AssetBundleManager.GetLocalPath("config/contract2.txt"));
        }

        DlgBase<DlgInstall, StartupPanel>.singleton.SetUpdateState(0.8f, "InitRes_Progress1");

        // OnInitResources continues the startup once the UI atlas load calls back. Until then,
        // Update in State_Start only updates the UI.
        Common.Singleton<UIManager>.singleton.StartAtlasLoad(new Action(OnInitResources));
        
        // Because this is set within OnStartClient's call, Update leaves State_Update and does not
        // call OnStartClient again.
        m_eState = GameState.State_Start;
        Interface.Instance.ShowToolBar();
        yield break;
    }

    /// <summary>
    /// Builds a local session without a server when LocalEnabled is set or a role is being created.
    /// It creates the player with the fixed ID shown, map 0, session 1 and a random city position,
    /// plus a second hero entity placed at the same spot. Otherwise it hands over to Login.Start.
    /// </summary>
    public void EnterGame(bool bCreateRole)
    {
        if (Common.Singleton<LocalConfig>.singleton.LocalEnabled || bCreateRole)
        {
            actMgr.GetPlayer(12345u);
            sceneMgr.ChangeMap(0);
            PlayerMover.Instance.SessionId = 1;

            Vector2 vBornPos = Login.Instance.RandomCityEnterPosition();
            // The Vector2's y component is used as the world z coordinate.
            PlayerMover.Instance.MoveToXZ(vBornPos.x, vBornPos.y);
            PlayerMover.Instance.OnSetup();

            // Fighting is paused only for role creation. The local path with LocalEnabled runs
            // unpaused.
            FightManager.Instance.IsFightPaused = bCreateRole;
            uint unBeID = 100001;
            EntityManager.Instance.CreatePooledEntity(unBeID, FighterType.eHero);
            // The "as" cast gives null when the entity is missing or is not a Fighter, and then
            // the setup below is skipped.
            Fighter be = EntityManager.Instance.FindEntity(unBeID) as Fighter;
            if (be != null)
            {
                be.SessionId = 1;
                be.OnSetup();
                be.MoveToXZ(PlayerMover.Instance.Pos.x, PlayerMover.Instance.Pos.z);
                be.Name = "LocalPlayer2";
            }

            Common.Singleton<UIManager>.singleton.ChangeUIState(UIState.Main, false);
        }
        else
        {
            Login.Instance.Start();
        }
    }

    /// <summary>
    /// Returns to State_InitSDK, so the next Update polls IsSDKFinished again and repeats the
    /// version check. The UI is updated once right away.
    /// </summary>
    public void ResetState()
    {
        m_eState = GameState.State_InitSDK;
        m_bStartUpdate = false;
        Common.Singleton<UIManager>.singleton.Update();
    }

    public void Update()
    {
        try
        {
            // Only State_Game reaches the gameplay update. The earlier states drive the SDK, the
            // patching and the UI, each advancing at most one state per frame.
            switch (m_eState)
            {
                case GameState.State_Init:
                    {
                        // InitSDK is called once, because the state moves on in the same frame.
                        Interface.Instance.InitSDK();
                        if(bEnableUILog)DlgBase<DlgLog, DlgLogBehaviour>.singleton.SetVisible(true, "");
                        m_eState = GameState.State_InitSDK;
                        m_bStartUpdate = false;
                        if (!DlgBase<DlgInstall, StartupPanel>.singleton.IsVisible())
                        {
                            DlgBase<DlgInstall, StartupPanel>.singleton.SetVisible(true, "");

                        }
                        Common.Singleton<UIManager>.singleton.Update();
                    }
                    break;
                case GameState.State_InitSDK:
                    {
                        // Polled every frame. The version check starts and the state moves to
                        // State_Update only once the SDK reports finished.
                        if (Interface.Instance.IsSDKFinished())
                        {
                            // For this channel, CheckVersion is called only when
                            // TWIosFirstCheckVersion returns false. The state moves to
                            // State_Update either way.
                            if (Interface.Instance.GetChannelLabel() == "taiwan2")
                            {
                                if(!AutoPath.Instance.TWIosFirstCheckVersion())
                                {
                                    AutoPath.Instance.CheckVersion();
                                }
                            }
                            else
                            {
                                AutoPath.Instance.CheckVersion();
                            }
                            m_eState = GameState.State_Update;
                        }
                    }
                    break;
                case GameState.State_Update:
                    {
                        // In fast start without setup, reaching STARTGAME starts the client
                        // directly, and any other state just refreshes the dialog. On the other
                        // path, the shown code only refreshes the dialog, and only while AutoPath
                        // reports an update state.
                        if (AutoPath.Instance.m_bFastStart && !AutoPath.Instance.m_bSetup)
                        {
                            if ((DownloadState)AutoPath.Instance.GetCurrentState() == DownloadState.STARTGAME)
                            {
                                OnStartClient();      //防止发布平台在没有修改H_config 的isFastStart时，直接进入游戏
                            }
                            else
                            {
                                RefreshLauncherInfo();
                            }
                        }
                        else
                        {
                            if (AutoPath.Instance.IsUpdateState())
                            {
                                m_bStartUpdate = false;

                                if (!DlgBase<DlgInstall, StartupPanel>.singleton.IsVisible())
                                {
                                    DlgBase<DlgInstall, StartupPanel>.singleton.SetVisible(true, "");
                                }
                                RefreshLauncherInfo();
                            }
                        }

                        ShowLoginMessageBox();
                        Common.Singleton<UIManager>.singleton.Update();
                    }
                    break;
                case GameState.State_Start:
                    {
                        Common.Singleton<UIManager>.singleton.Update();
                    }
                    break;
                case GameState.State_Game:
                    {
                        UpdateGame();
                    }
                    break;
                default:
                    break;
            }

            // Timers (SetTimer, SetTimerAction) run on unscaled time in every state.
            CustomTimerMgr.GetInstance().Update();
        }
        catch (Exception e)
        {
			string errorMsg = string.Format("Client Update Exception: {0}", e.ToString());
            UnityEngine.Debug.LogError(errorMsg);
            logger.Error(errorMsg);
        }
    }

    /// <summary>
    /// Marks the install dialog as starting, looks up the shared material and transition shaders,
    /// and runs EnumInitRes as a coroutine on GamePortal. A new Material is created on each call.
    /// </summary>
    public void OnStartClient()
    {
        DlgBase<DlgInstall, StartupPanel>.singleton.IsStartGame = true;

        AlphaBlendedMat = new Material(Shader.Find("Particles/Alpha Blended"));
        DefSpecularShader = Shader.Find("Self-Illumin/Specular");

        DefTransitionsFade = Shader.Find("prime[31]/Transitions/Fader");
        DefTransitionsAlpha = Shader.Find("prime[31]/Transitions/Texture With Alpha");
        DefTransitionsCurvedWind = Shader.Find("prime[31]/Transitions/CurvedWind");
        DefTransitionsWind = Shader.Find("prime[31]/Transitions/Wind");
		
        GamePortal.Instance.StartCoroutine(EnumInitRes());
    }

    /// <summary>
    /// Dispatches all queued network messages first, so the entity, scene and UI updates see this
    /// frame's data. Fights and the script's per-frame function run last.
    /// </summary>
    void UpdateGame()
    {
        // Set only on the first game frame, when the value is still 0. After that, the line at the
        // end of this method keeps it current.
        if(fLastUpdateTime == 0)
        {
            fLastUpdateTime = Time.time;
        }
        UpdateMsg();

        if (m_bStartUpdateAct)
            actMgr.Update();    //在数据处理完后再活动。
        sceneMgr.Update();
        AssetBundleManager.Instance.Update();
        if (m_bStartUpdateMsg)
            Common.Singleton<UIManager>.singleton.Update();  //ui更新要放在数据处理完后。

        FightManager.Instance.Update();

        if (global::ScriptBridge.Instance.IsLoaded)
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "a6367");

        fLastUpdateTime = Time.time;
    }

    /// <summary>
    /// Drains the network queue until GetMessage returns null, disposing each message through
    /// using. An exception from one dispatch is reported to the script's MsgErrorProcess along with
    /// its message type and logged, and the loop moves on to the next message.
    /// </summary>
    void UpdateMsg()
    {
        while (true)
        {
            using(MessageSource msg = Client.Instance.Network.GetMessage())
            {
                if (msg == null)
                {
                    break;
                }
	            // A wait ID of 0 means no send is awaiting a reply. When a message whose packet
	            // type equals the awaited ID arrives, the wait is cleared before dispatch.
	            if(Client.Instance.Network.SendWaitMsgId != 0)
	            {
	                if(Client.Instance.Network.SendWaitMsgId == msg.GetPacketType())
	                {
                        Client.Instance.Network.ResetSendWait();            
	                }
	            }
                // Called once for every message taken from the queue, before it is dispatched.
                Instance.Network.QueueUpdateFinished();

                try
                {
                    msgProc.Dispatch(msg);
                }
                catch (Exception e)
                {
                    // ProcessMsgType is narrowed to a 16-bit value before being handed to the
                    // script's error hook.
                    ScriptInstanceState.Instance.CallFunction("ScriptMain", "MsgErrorProcess", typeof(ushort), (UInt16)msgProc.ProcessMsgType);

					string errorMsg = string.Format("Client UpdateMsg Exception: {0} MsgID = {1}", e.ToString(), msgProc.ProcessMsgType);
                    UnityEngine.Debug.LogError(errorMsg);
                    logger.Error(errorMsg);
                }
            }
        }
    }
}

}

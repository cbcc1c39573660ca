/*
 * Drives the startup screen shown while the launcher checks versions, downloads the server list
 * and patches, and then starts the client. Update calls OnRefresh every frame. OnRefresh polls the
 * AutoPath singleton's current state and maps it onto tip text, two progress bars and a single
 * message box, and the OK button handler then acts on whichever message type is showing.
 * DlgInstall_ScriptData is a shared singleton that holds the tip bar's target value and a login
 * flag; SetUpdateState, OnLogin and OnRefresh write it. IsConnectServer selects the connect-phase
 * or update-phase branch, and IsStartGame with m_EnterGameCountdown delays
 * Client.Instance.OnStartClient by a few refreshes.
 */
using System;
using System.Text;
using Game.UI.UICommon;

namespace Game.UI
{
    /// <summary>
    /// 脚本数据
    /// </summary>
    public class DlgInstall_ScriptData
    {        
        /// <summary>
        /// Written only through OnLogin. While it is true, OnRefresh stops right after the tip-bar
        /// creep and keeps the wait sprite and message box hidden, so no state handling or version
        /// label update happens.
        /// </summary>
        public bool m_bLogin = false;                    //登录界面前的进度条不再更新
        /// <summary>
        /// Target fraction from 0 to 1 for the tip bar. SetUpdateState and the state branches of
        /// OnRefresh snap the bar to this value, and OnRefresh then lets the bar creep past it.
        /// </summary>
        public float m_ProgressTip = 0.0f;               //进度条

        /// <summary>
        /// 得到单例
        /// </summary>
        public static DlgInstall_ScriptData GetScriptData()
        {
            // Returns the one static instance, created when the type is first used, so every
            // caller reads and writes the same progress and login state.
            return s_Instance;
        }

        /// <summary>
        /// 单例
        /// </summary>
        private static DlgInstall_ScriptData s_Instance = new DlgInstall_ScriptData();
    }

    /// <summary>
    /// Startup and patch dialog whose whole behaviour is polled from OnRefresh each frame rather
    /// than driven by events from AutoPath.
    /// </summary>
    public class DlgInstall : DlgBase<DlgInstall, StartupPanel>
    {
        public override bool KeepAlive
        {
            get { return true; }
        }

        public override bool bImmediatelyUnload
        {
            get { return true; }
        }

        public override string fileName
        {
            get { return "DlgInstall/DlgInstall"; }
        }

        public override bool UseAsyncLoad
        {
            get { return false; }
        }

        /// <summary>
        /// While true, OnRefresh follows the connect and version-check states. Once it is false,
        /// OnRefresh hides the tip group and follows the update, download and prompt flow instead.
        /// </summary>
        public bool IsConnectServer { get; set; }

        /// <summary>
        /// Once set, every OnRefresh call counts m_EnterGameCountdown down and returns early,
        /// skipping all state handling.
        /// </summary>
        public bool IsStartGame { get; set; }

        public bool IsPatch { get; set; }

        /// <summary>
        /// Download progress in hundredths of a percent. OnRefresh divides it by 10000 for the bar
        /// and by 100 for the label, so 5000 shows a half-full bar and 50%.
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// When non-empty, replaces the default updating label. It is also a precondition for the
        /// AllReady state to start the game countdown.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Type of the message box now showing. ShowMessageBox ignores calls with the same type,
        /// and the OK button handler branches on it.
        /// </summary>
        public enumMessageType MessageType { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init()
        {
            // Puts the dialog back into the connect phase. The NetError retry calls this too;
            // resetting MessageType to Default lets the same box be shown again later.
            IsConnectServer = true;
            IsStartGame = false;
            IsPatch = false;
            Progress = 0;
            Text = string.Empty;
            MessageType = enumMessageType.MessageType_Default;

            // -1 keeps the countdown from reaching 0 until a start path sets it to 5.
            m_EnterGameCountdown = -1;

            //初始化界面
            Panel.m_Label_Tip.SetText(LauncherText.Instance.GetString("DlgInstall_ConnectServer"));
            if (Game.Platform.Interface.Instance.GetChannelLabel() == "KOREAN" ||
                Game.Platform.Interface.Instance.GetChannelLabel() == "KOREAN1" ||
                Game.Platform.Interface.Instance.GetChannelLabel() == "KOREAN2" ||
                Game.Platform.Interface.Instance.GetChannelLabel() == "KOREAN3" ||
                Game.Platform.Interface.Instance.GetChannelLabel() == "Ini3" ||
                Game.Platform.Interface.Instance.GetChannelLabel() == "taiwan"     ||
                Game.Platform.Interface.Instance.GetChannelLabel() == "taiwan1"    ||
                Game.Platform.Interface.Instance.GetChannelLabel() == "taiwan11"   ||
                Game.Platform.Interface.Instance.GetChannelLabel() == "taiwan21"   ||
                Game.Platform.Interface.Instance.GetChannelLabel() == "taiwan2"    ||
                Game.Platform.Interface.Instance.GetChannelLabel() == "taiwan3")                
            {
                Panel.m_Label_ELVEVIO.SetVisible(false);
                Panel.m_Label_Copyright.SetVisible(false);
                Panel.m_Sprite_Logo.SetVisible(false);
            }
            else
            {
                Panel.m_Label_ELVEVIO.SetVisible(true);
                Panel.m_Label_Copyright.SetVisible(true);
                Panel.m_Sprite_Logo.SetVisible(true);
            }
        }

        /// <summary>
        /// 设置界面状态
        /// </summary>
        public void SetUpdateState(float progress,string key)
        {
            // Stores the target, sets the tip text from the localized key, and snaps the bar
            // straight to the target; OnRefresh may then creep it further.
            DlgInstall_ScriptData.GetScriptData().m_ProgressTip = progress;

            Panel.m_Label_Tip.SetText(LauncherText.Instance.GetString(key));
            Panel.m_ProgressBar_Tip.value = DlgInstall_ScriptData.GetScriptData().m_ProgressTip / 1.00f;
        }

        /// <summary>
        /// tick
        /// </summary>
        protected override void OnRefresh()
        {
            // The bar grows 0.01 per refresh while it is below target plus 0.2. With a target of
            // 0.4 and the bar at 0.4, it stops after about 20 refreshes, near 0.6.
            if (Panel.m_Group_Tip.IsVisible())
            {
                if (DlgInstall_ScriptData.GetScriptData().m_ProgressTip + 0.2f > Panel.m_ProgressBar_Tip.value)
                {
                    Panel.m_ProgressBar_Tip.value += 0.01f;
                }
            }

            //登录界面前的进度条不再更新
            if (DlgInstall_ScriptData.GetScriptData().m_bLogin)
            {
                Panel.m_Sprite_Wait.SetVisible(false);
                Panel.m_Group_MessageBox.SetVisible(false);
                // Nothing below runs after login, including the countdown and state polling.
                return;
            }

            int nMBCnt = 1048576;   //1M = 1048576B

            Panel.m_Label_Vesion.SetText("Vesion:1.3." + Platform.AutoPath.Instance.mClientVer);

            // A countdown set to 5 reaches 0 on the fifth refresh. OnStartClient then runs once,
            // because the counter keeps falling below zero and never hits 0 again.
            if (IsStartGame)
            {
                m_EnterGameCountdown--;

                if (m_EnterGameCountdown == 0)
                {
                    //设置UI
                    DlgInstall_ScriptData.GetScriptData().m_ProgressTip = 0.6f;
                    Panel.m_Label_Tip.SetText(LauncherText.Instance.GetString("InitRes_Progress0"));
                    Panel.m_ProgressBar_Tip.value = DlgInstall_ScriptData.GetScriptData().m_ProgressTip / 1.00f;

                    //初始进入游戏状态
                    Client.Instance.OnStartClient();
                }
                return;
            }

            //还才链接服务器
            if (IsConnectServer)
            {
                // Connect phase: check-version and server-list states set the bar target to 0.2
                // and 0.4. The two failure states only change the tip text.
                if (Game.Platform.AutoPath.Instance.GetCurrentState() == Platform.AutoPath.PathState.PathState_CheckVersion)            //1-2.下载机构文件
                {
                    Panel.m_Group_MessageBox.SetVisible(false);
                    
                    //设置UI
                    DlgInstall_ScriptData.GetScriptData().m_ProgressTip = 0.2f;
                    Panel.m_Label_Tip.SetText(LauncherText.Instance.GetString("DlgInstall_DownloadUpdateInfo"));
                    Panel.m_ProgressBar_Tip.value = DlgInstall_ScriptData.GetScriptData().m_ProgressTip / 1.00f;
                }
                else if (Game.Platform.AutoPath.Instance.GetCurrentState() == Platform.AutoPath.PathState.PathState_DownloadCheckFileFailed)     //才下载机构文件失败
                {
                    //设置UI
                    Panel.m_Label_Tip.SetText(LauncherText.Instance.GetString("DlgInstall_DownloadPatchFailed"));
                }
                else if (Game.Platform.AutoPath.Instance.GetCurrentState() == Platform.AutoPath.PathState.PathState_DownloadServerList)        //2.下载服务器列表
                {
                    //设置UI
                    DlgInstall_ScriptData.GetScriptData().m_ProgressTip = 0.4f;
                    Panel.m_Label_Tip.SetText(LauncherText.Instance.GetString("DlgInstall_DownloadServerList"));
                    Panel.m_ProgressBar_Tip.value = DlgInstall_ScriptData.GetScriptData().m_ProgressTip / 1.00f;
                }
                else if (Game.Platform.AutoPath.Instance.GetCurrentState() == Platform.AutoPath.PathState.PathState_DownloadFailed)      //下载服务器列表失败
                {
                    //设置UI
                    Panel.m_Label_Tip.SetText(LauncherText.Instance.GetString("DlgInstall_DownloadServerListFailed"));
                }
                else if (Game.Platform.AutoPath.Instance.GetCurrentState() == Platform.AutoPath.PathState.PathState_Error)                 //连接服务器失败后，提示消息框提示网络不给力
                {
                    // Called on every refresh while the state persists; ShowMessageBox's type
                    // check keeps this from redrawing the box each frame.
                    ShowMessageBox(enumMessageType.MessageType_NetError, LauncherText.Instance.GetString("DlgInstall_NetError"), LauncherText.Instance.GetString("DlgInstall_NetError_Reset"));
                }
                //下载完整游戏                
                else if (Game.Platform.AutoPath.Instance.GetCurrentState() == Platform.AutoPath.PathState.PathState_FirstPackConfim) //1.主包加载
                {
                    // The size placeholder is filled with the fixed text "210" here, not with a
                    // measured value.
                    string text = string.Format(LauncherText.Instance.GetString("DlgInstall_PathLargeSize"), "210");

                    ShowMessageBox(enumMessageType.MessageType_FisrtPack, text, LauncherText.Instance.GetString("DlgInstall_PathSizeCaption"));
                }
            }

            //已经连接服务器，开始下载更新信息
            else
            {
                // Update phase: the tip group is hidden, so the tip-bar creep at the top stops.
                Panel.m_Group_Tip.SetVisible(false);              

                // With no network at all, only the no-internet box is shown, whatever the AutoPath
                // state.
                if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
                {
                    ShowMessageBox(enumMessageType.MessageType_NoInternet, LauncherText.Instance.GetString("DlgInstall_InternetNotReachable"), LauncherText.Instance.GetString("DlgInstall_InternetCaption"));
                }
                else
                {
                    //下载完整游戏                    
                    if (Game.Platform.AutoPath.Instance.GetCurrentState() == Platform.AutoPath.PathState.PathState_Error)                //连接服务器失败后，提示消息框提示网络不给力
                    {                        
                        ShowMessageBox(enumMessageType.MessageType_NetError, LauncherText.Instance.GetString("DlgInstall_NetError"), LauncherText.Instance.GetString("DlgInstall_NetError_Reset"));                        
                    }
                    else if (Game.Platform.AutoPath.Instance.GetCurrentState() == Platform.AutoPath.PathState.PathState_FirstPackConfim) //1.主包加载
                    {
                        string text = string.Format(LauncherText.Instance.GetString("DlgInstall_PathLargeSize"), "210");

                        ShowMessageBox(enumMessageType.MessageType_FisrtPack, text, LauncherText.Instance.GetString("DlgInstall_PathSizeCaption"));
                    }
                    else if (Game.Platform.AutoPath.Instance.GetCurrentState() == Platform.AutoPath.PathState.PathState_Finish)                //下载更新完成
                    {
                        // Stays true only when neither prompt below is shown. In that case the
                        // patch download starts without asking.
                        bool bFlag = true;

                        //存在最新版本的提示
                        if (Game.Platform.AutoPath.Instance.mPathDownloadUrl != null)
                        {
                            // A non-empty download URL means a newer app exists. The box's OK
                            // handler opens that URL and quits.
                            if (Game.Platform.AutoPath.Instance.mPathDownloadUrl.Length > 0)
                            {
                                bFlag = false;

                                string text = LauncherText.Instance.GetString("DlgInstall_DownloadNewApp");

                                ShowMessageBox(enumMessageType.MessageType_Download, text, LauncherText.Instance.GetString("DlgInstall_DownloadCaption"));
                            }
                        }

                        //存在大流量更新的提示
                        if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.ReachableViaCarrierDataNetwork)
                        {
                            // The size prompt appears only on a carrier data network and only for
                            // patches of at least 5 MB, which is 5242880 bytes.
                            if (Game.Platform.AutoPath.Instance.mPathSize >= 5 * nMBCnt)
                            {
                                bFlag = false;

                                string sizeText = string.Empty;

                                // Whole megabytes print without decimals; 10485760 bytes gives
                                // "10". Anything else gets two decimals; 5767168 bytes gives
                                // "5.50".
                                if (Platform.AutoPath.Instance.mPathSize % nMBCnt == 0)
                                {
                                    sizeText = (Platform.AutoPath.Instance.mPathSize / nMBCnt).ToString();
                                }
                                else
                                {
                                    float fSize = (float)Platform.AutoPath.Instance.mPathSize / (float)nMBCnt;
                                    sizeText = fSize.ToString("0.00");
                                }                                

                                string text = string.Format(LauncherText.Instance.GetString("DlgInstall_PathLargeSize"), sizeText);

                                ShowMessageBox(enumMessageType.MessageType_PathLargeSize, text, LauncherText.Instance.GetString("DlgInstall_PathSizeCaption"));
                            }
                        }

                        if (bFlag)
                        {
                            Game.Platform.AutoPath.Instance.OnDowloadPath();
                        }                        
                    }
                    else
                    {
                        // Any other update state shows the progress view and hides the message
                        // box.
                        Panel.m_Group_MessageBox.SetVisible(false);
                        Panel.m_Group_UpdateInfo.SetVisible(true);

                        // For patches, the label shows the downloaded and total megabytes. With
                        // mPathSize at 10485760 and Progress at 2500, that gives
                        // 2.50M/10.00M(25%).
                        if (IsPatch)
                        {
                            float fMBSize = (float)Game.Platform.AutoPath.Instance.mPathSize / (float)nMBCnt;
                            float progress = Progress / 10000f;
                            Panel.m_ProgressBar_Pro.value = progress;
                            float fCurrSize = (float)(fMBSize* progress);
                            Panel.m_Label_Exp.SetText(string.Format("{0:F2}M/{1:F2}M({2}%)", fCurrSize, fMBSize, Progress / 100f));
                        }
                        else
                        {                            
                            // Without a patch, only the percentage is shown; 7500 gives a
                            // three-quarter bar and 75%.
                            Panel.m_ProgressBar_Pro.value = Progress/10000f;
                            Panel.m_Label_Exp.SetText(string.Format("{0}%", Progress / 100f));                            
                        }

                        if (string.IsNullOrEmpty(Text))
                        {
                           Panel.m_Label_Install.SetText(LauncherText.Instance.GetString("AutoUpdatingNow"));
                        }
                        else
                        {
                            Panel.m_Label_Install.SetText(Text);
                            //进入游戏
                            if (Platform.AutoPath.Instance.GetCurrentState() == Platform.AutoPath.PathState.PathState_AllReady)
                            {
                                // Starts the same five-refresh countdown as the Enter button, but
                                // only when Text is set and AutoPath reports AllReady.
                                IsStartGame = true;
                                m_EnterGameCountdown = 5;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override void Update()
        {
            OnRefresh();
        }

        /// <summary>
        /// 显示消息框
        /// </summary>
        public void ShowMessageBox(enumMessageType type, string text, string caption)
        {
            // Because of the type check, repeated calls with the same type leave the box as it is.
            // A different type replaces the text and caption and swaps the update view for the
            // box.
            if (MessageType != type)
            {
                MessageType = type;

                Panel.m_Label_Caption.SetText(LauncherText.Instance.GetString("DlgInstall_Caption"));
                Panel.m_Label_Info.SetText(text);
                // An empty caption hides the OK button, so the box cannot be dismissed through it.
                if (caption.Length > 0)
                {
                    Panel.m_Button_OK.SetVisible(true);
                    Panel.m_Button_OK.SetCaption(caption);
                }
                else
                {
                    Panel.m_Button_OK.SetVisible(false);
                }

                Panel.m_Group_MessageBox.SetVisible(true);
                Panel.m_Group_UpdateInfo.SetVisible(false);
            }
        }

        /// <summary>
        /// 登录界面前的进度条不再更新
        /// </summary>
        /// <param name="bLogin"></param>
        public void OnLogin(bool bLogin)
        {
            // Passing true freezes the startup flow in OnRefresh; passing false resumes it.
            DlgInstall_ScriptData.GetScriptData().m_bLogin = bLogin;            
        }

        /// <summary>
        /// Message box kinds stored in MessageType. Only Download, NetError, PathLargeSize and
        /// FisrtPack have OK actions in __OnButton_OKClick.
        /// </summary>
        public enum enumMessageType
        {
            MessageType_Default,
            MessageType_ConnectServer,
            MessageType_StartGame,
            MessageType_NoInternet,
            MessageType_Download,
            MessageType_PathLargeSize,
            MessageType_NetError,
            MessageType_ResetUpdate,
            MessageType_FisrtPack,
        }

        public int m_EnterGameCountdown = -1;

        /// <summary>
        /// Logo clicks left before the key input box opens: 5 for the first time, then 20 for each
        /// later opening, since the count is reset on reaching 0.
        /// </summary>
        public int KeyCnt = 5;
        public bool __OnHtml_InfoClick(IXUIHtml html)
        {
            return true;
        }

        public bool __OnHtml_DescClick(IXUIHtml html)
        {
            return true;
        }

        public bool __OnButton_KeyClick(IXUIButton button)
        {
            // Every branch hides the input box and returns true. Only the text decides whether QA
            // mode is entered or user info is set.
            string text = Panel.m_Input_Key.GetText();
            // Comparison uses the lowercased input, so letter case does not matter.
            if (text.ToLower() == "qa_key_placeholder")
            {
                Platform.AutoPath.Instance.EnterQAMode();
                Panel.m_Group_InputBox.SetVisible(false);
                return true;
            }
            else if(text.ToLower() == "update")
            {
                Game.Platform.Interface.Instance.SetUserInfo("update","");
                Panel.m_Group_InputBox.SetVisible(false);
                return true;
            }
            else
            {
                // Any other non-empty text is passed to SetUserInfo as typed, with its original
                // case. Empty input just closes the box.
                if(text.ToLower().Length > 0)
                {
                    Game.Platform.Interface.Instance.SetUserInfo(text,"");
                    Panel.m_Group_InputBox.SetVisible(false);
                    return true;
                }
                else
                {       
                    Panel.m_Group_InputBox.SetVisible(false);
                    return true;
                }
            }
        }
        public bool __OnSpriteCapLogo_Click(IXUISprite sprite)
        {
            UnityEngine.Debug.Log("__OnSpriteCapLogo_Click");
            KeyCnt --;
            if (KeyCnt == 0)
            {
                Panel.m_Group_InputBox.SetVisible(true);
                // Resetting here means the count never goes below zero.
                KeyCnt = 20;
            }
            return true;
        }

        /// <summary>
        /// 消息框按钮单击
        /// </summary>
        public bool __OnButton_OKClick(IXUIButton button)
        {
            // Default and NoInternet do nothing, so the box stays open until a later state shows a
            // different type.
            switch (MessageType)
            {
                case enumMessageType.MessageType_Default:
                case enumMessageType.MessageType_NoInternet:
                    //not action
                    break;
                case enumMessageType.MessageType_Download:
                    {
                        // Opens the new-app URL and then quits the application.
                        UnityEngine.Application.OpenURL(Platform.AutoPath.Instance.mPathDownloadUrl);
                        UnityEngine.Application.Quit();
                    }
                    break;
                case enumMessageType.MessageType_NetError:
                    {
                        // Returns to the connect phase and clears AutoPath's failure counter
                        // before restarting the version check. Init then resets the dialog state,
                        // including MessageType.
                        IsConnectServer = true;
                        Game.Platform.AutoPath.Instance.m_DownLoadFailedCnt = 0;
                        // For the "taiwan2" channel, CheckVersion runs only when
                        // TWIosFirstCheckVersion returns false.
                        if (Game.Platform.Interface.Instance.GetChannelLabel() == "taiwan2")
                        {
                            if (!Platform.AutoPath.Instance.TWIosFirstCheckVersion())
                            {
                                Platform.AutoPath.Instance.CheckVersion();//中间出错的时候提示玩家，检查版本信息，然后从头开始继续检查各种版本信息，重新走补丁流程
                            }
                        }
                        else
                        {
                            Platform.AutoPath.Instance.CheckVersion();//中间出错的时候提示玩家，检查版本信息，然后从头开始继续检查各种版本信息，重新走补丁流程
                        }
                        Init();
                    }
                    break;
                case enumMessageType.MessageType_PathLargeSize:
                    {
                        // Confirms the large patch: starts the same download that is started
                        // directly when no prompt is needed.
                        Platform.AutoPath.Instance.OnDowloadPath();
                    }
                    break;
                case enumMessageType.MessageType_FisrtPack:
                    {
                        Platform.AutoPath.Instance.OnDowloadFirstPath();
                    }
                    break;
            }
            return true;
        }

        public bool __OnButton_EnterClick(IXUIButton button)
        {
            // Same effect as the AllReady path: OnStartClient runs after five refreshes. The
            // button is disabled so further clicks do nothing.
            IsStartGame = true;
            m_EnterGameCountdown = 5;
            if (button != null) button.SetEnable(false);
                  
            return true;
        }

        /// <summary>
        /// 注册控件事件
        /// </summary>
        public override void RegisterEventHandlers()
        {
            // Wires the message box OK button, the key input button, the enter button and the
            // hidden logo click counter.
            Panel.m_Button_OK.RegisterClickEventHandler(__OnButton_OKClick);
            Panel.m_Button_Key.RegisterClickEventHandler(__OnButton_KeyClick);
            Panel.m_Button_Enter.RegisterClickEventHandler(__OnButton_EnterClick);
            Panel.m_Sprite_CopLogo.RegisterSpriteClickEventHandler(__OnSpriteCapLogo_Click);
        }
    }
}

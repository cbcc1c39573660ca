/*
 * Drives a player's login. RefreshLoginInfo copies the account state from Platform.Interface.
 * ConnectAndLogin, usually reached through TryAutoLogin, checks the chosen server and account,
 * then picks a port and opens the network connection. The SDK callbacks clear the logged-in flag
 * on failure, logout or session loss, and CheckAnnouncement keeps the highest announcement version
 * in UserHistory. One shared instance keeps the token, user names, host, port and server id for
 * other code to read.
 */
using System;
using UnityEngine;
using System.IO;
using Game.Data;
using DlgBtnBox = Game.UI.DlgBase<Game.UI.FlyTextDialog, FlyTextPanel>;
using DlgConnect = Game.UI.DlgBase<Game.UI.LoadingDialog, LoadingDialogData>;
using log4net;
using Game.Startup;

namespace Game.Logic
{
    public class Login
    {
        #region Singleton implement
        /// <summary>
        /// The only instance, created once by the static initializer through the private
        /// constructor.
        /// </summary>
        static readonly Login instance = new Login();
        public static Login Instance
        {
            get { return instance; }
        }
        #endregion
        static readonly ILog log = LogManager.GetLogger(typeof(Login));
        public string m_strContract1 = string.Empty;
        public string m_strContract2 = string.Empty;

        private string m_token = string.Empty;  // 帐号登录 token
        private string m_userName = string.Empty;   // 帐号
        private string m_host = string.Empty;
        private string m_sdkUserName = string.Empty;
        public string serverId = string.Empty;

        public uint serverIndex = 0;

        public uint m_uRoleID = 0;


        private System.Random m_randGenerator = new System.Random();
        public float timeOffset = 0;
        private int m_port;

        /// <summary>
        /// Reads and writes m_charNum.
        /// </summary>
        public int LoginType
        {
            get => m_charNum;

            set => m_charNum = value;
        }

        /// <summary>
        /// True only after RefreshLoginInfo saw a nonzero login status and until a failure, logout
        /// or invalid-session callback clears it.
        /// </summary>
        public bool IsLoggedIn
        {
            get { return m_bIsLogining; }
        }
        public ulong reservedId = 0;
        public float loadProgress = 0;

        private ushort m_uPlatform;
        long m_uid;

        bool m_bIsLogining = false;

        // for sdk
        public string Token
        {
            get { return m_token; }
        }

        public string UserName
        {
            get { return m_sdkUserName; }
        }
        public string Host
        {
            get { return m_host; }
        }

        public int Port
        {
            get { return m_port; }
        }

        public string PlatformUserName
        {
            get { return m_userName; }
        }
        public string ServerId
        {
            get { return serverId; }
        }

        public long UserId
        {
            get { return m_uid; }
        }

        int m_charNum;

        private Login()
        {
            Initialize();
        }

        /// <summary>
        /// The index is a random value modulo the configured count. With a count of 4 and a draw of
        /// 10 the index is 2, so the keys read are CityEnterPos2X and CityEnterPos2Y. A count of
        /// zero throws DivideByZeroException.
        /// </summary>
        public UnityEngine.Vector2 RandomCityEnterPosition()
        {
            int index = m_randGenerator.Next() % GameConfig.Instance.GetInt("CityEnterPosCnt");
            string paramX = string.Format("CityEnterPos{0}X", index);
            string paramY = string.Format("CityEnterPos{0}Y", index);
            return new UnityEngine.Vector2(GameConfig.Instance.GetFloat(paramX),
                GameConfig.Instance.GetFloat(paramY));
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Returns false only for an unknown server, a missing user name or a missing platform
        /// login; exceptions are logged and true is returned.
        /// </summary>
        public bool ConnectAndLogin(string strName, string userName)
        {
            try
            {
                ServerInfo info = ServerListManager.Instance.FindServerByName(strName);
                if (info == null)
                {
                    return false;
                }

                // The server id is stored before the login checks, so it changes even when this
                // call then returns false.
                serverId = strName;
                bool bLogin = false;
                if (IsLoggedIn)
                {
                    bLogin = true;
                }
                else
                {
                    // Without a platform login, only test servers accept a typed user name, which
                    // becomes the name exposed by UserName.
                    if ((info != null && info.IsTest) && !string.IsNullOrEmpty(userName))
                    {
                        bLogin = true;
                        m_sdkUserName = userName;
                    }

                    // An empty user name is rejected here only when not logged in; a logged-in
                    // account skips this check.
                    if (string.IsNullOrEmpty(userName))
                    {
                        DlgBtnBox.singleton.AddUniqueSystemInfo(TextManager.Instance.GetLocalString("Login_NotUserName"));
                        return false;
                    }
                }

                if (!bLogin)
                {
                    DlgBtnBox.singleton.AddUniqueSystemInfo(TextManager.Instance.GetLocalString("Login_LoginPlatform"));
                    return false;
                }

                AssetBundleManager.Instance.ReservedHook();

                string ip = info.Host;
                // Falls back to 30000 when the server lists no ports. Otherwise a number from 1 to
                // 99 modulo the port count picks one: with 3 ports a draw of 7 gives index 1.
                int port = 30000;
                if (info.Ports.Count > 0)
                {
                    int index = UnityEngine.Random.Range(1, 100) % info.Ports.Count;
                    port = info.Ports[index];
                }


                // The previous connection state is reset before a new connect is started.
                Client.Instance.Network.Reset();
                ConnectToServer(ip, port);
            }
            catch (System.Exception e)
            {
                log.ErrorFormat("ConnectAndLoginToServer Exception: {0} / {1}", e.ToString(), e.Message);
            }
            return true;
        }

        public void ConnectToServer(string host, int port)
        {
            // Host and port are kept for the Host and Port properties before the connect call.
            m_host = host;
            m_port = port;
            Client.Instance.Network.Connect(host, port);
            // The loading dialog is shown right after the connect call starts.
            DlgConnect.singleton.SetVisible(true, "");
        }

        #region 平台SDK回调函数
        public void OnSdkUserChanged(NetMessage message)
        {
        }

        public void OnSdkPayResult(NetMessage message)
        {
        }

        public void OnSdkLoginFail()
        {
            log.Warn("OnSdkLoginFail: ");
        }

        public void OnSdkLoginPlatformFailed()
        {
            log.Warn("OnSdkLoginFail: ");
            m_bIsLogining = false;
            DlgBtnBox.singleton.AddUniqueSystemInfo(TextManager.Instance.GetLocalString("Login_LoginPlatformFailed"));
        }

        public void OnSdkLogout()
        {
            log.Info("OnSdkLogout");
            m_bIsLogining = false;
            DlgBtnBox.singleton.AddUniqueSystemInfo(TextManager.Instance.GetLocalString("Login_LogoutPlatform"));
        }

        public void OnSdkLogoutRestart()
        {
            log.Info("OnSdkLogoutRestart");

            // A logout that restarts is handled exactly like a plain logout.
            OnSdkLogout();
        }

        public void OnSdkSessionInvalid()
        {
            log.Info("OnSdkSessionInvalid");
            m_bIsLogining = false;
        }
        #endregion

        #region 平台SDK接口

        public void RefreshLoginInfo()
        {
            try
            {
                log.Info("Login: RefreshLoginInfo");
                int retCode = Platform.Interface.Instance.GetLoginStatus();
                // A nonzero status counts as logged in, and the platform, user name, token and
                // user id are copied from the SDK.
                if (retCode != 0)
                {
                    m_bIsLogining = true;
                    m_uPlatform = (ushort)Platform.Interface.Instance.GetSDKPlatform();
                    m_userName = Platform.Interface.Instance.GetUserName();
                    m_token = Platform.Interface.Instance.GetToken();
                    m_uid = Platform.Interface.Instance.GetUserId();
                }
                else
                {
                    // A zero status is logged as an error only outside the Windows editor and
                    // Windows player.
                    if (RuntimePlatform.WindowsEditor != Application.platform && RuntimePlatform.WindowsPlayer != Application.platform)
                    {
                        log.ErrorFormat("SetLoginToken: GetLoginStatus {0}", retCode);
                    }
                }
            }
            catch (System.Exception e)
            {
                log.ErrorFormat("RefreshLoginInfo Exception: {0} / {1}", e.ToString(), e.Message);
            }
        }

        public void ResetLoginState()
        {
        }

        public void CheckAnnouncement()
        {
            // App Store builds never record announcement versions.
            if (Platform.Interface.Instance.IsAppStoreVersion())
            {
                return;
            }
            // Only a higher version is stored and written, so equal or older versions cause no
            // disk write.
            if (ServerListManager.Instance.Announcements.Version > UserHistory.Instance.Announcement)
            {
                UserHistory.Instance.Announcement = ServerListManager.Instance.Announcements.Version;
                UserHistory.Instance.Write();
            }
        }

        public void Start()
        {
            try
            {
                ServerListManager.Instance.Init();
            }
            catch (System.Exception e)
            {
                string message = string.Format("Login Start Exception: {0}", e.ToString());
                Debug.LogError(message);
                log.Error(message);
            }
            if (GamePortal.Instance.VRMode)
            {
                FightManager.Instance.StartVRFight();
            }
            else
                SceneManager.Instance.EnterLoginScene(false);
        }

        /// <summary>
        /// Needs a server id, a server known to ServerListManager and a stored current user name;
        /// messages are shown only when bLoginUI is set. It returns true once a connect was
        /// attempted, whatever ConnectAndLogin returned.
        /// </summary>
        public bool TryAutoLogin(string serverId, string userName, bool bLoginUI)
        {
            if (string.IsNullOrEmpty(serverId))
            {

                if (bLoginUI)
                {
                    DlgBtnBox.singleton.AddUniqueSystemInfo(TextManager.Instance.GetLocalString("Login_SelectServerPlease"));
                }
                return false;
            }
            if (ServerListManager.Instance.FindServerByName(serverId) == null)
            {
                if (bLoginUI)
                {
                    DlgBtnBox.singleton.AddUniqueSystemInfo(TextManager.Instance.GetLocalString("Login_ReSelectServer"));
                }
                return false;
            }

            if (string.IsNullOrEmpty(UserHistory.Instance.GetCurUserName()))
            {
                return false;
            }


            // The platform state is refreshed first so that IsLoggedIn is current when
            // ConnectAndLogin checks it.
            Instance.RefreshLoginInfo();
            Instance.ConnectAndLogin(serverId, userName);

            return true;
        }

        public void LoadContract(string strPath1, string strPath2)
        {
            // A missing file leaves the earlier contract text in place.
            if (File.Exists(strPath1))
            {
                using (StreamReader reader = File.OpenText(strPath1))
                    m_strContract1 = reader.ReadToEnd();
            }

            if (File.Exists(strPath2))
            {
                using (StreamReader reader = File.OpenText(strPath2))
                    m_strContract2 = reader.ReadToEnd();
            }
        }


        #endregion

    }

    class LoginInfo
    {
        public string Name;
        public string Token;
        public ulong UserId;
        public string Platform;
    }
}

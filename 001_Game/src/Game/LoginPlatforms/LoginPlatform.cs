/*
 * Keeps a registry of social login providers, keyed by name, and reports their results to the
 * ScriptMain script. LoginPlatformsManager.Instance holds the providers added with AddNewPlatform
 * and starts one by name. A provider subclasses ILoginPlatforms, overrides LoginPlatform and
 * GetPlatformUserID, and calls LoginResult with a LoginCallback when its login finishes.
 */
using System;
using System.Collections.Generic;
namespace Game.LoginPlatforms
{
    /// <summary>
    /// 基础平台
    /// </summary>
    public class ILoginPlatforms
    {
        //登录平台
        private string loginPlatformName = string.Empty;

        public String LoginPlatformName
        {
            get { return loginPlatformName; }
            set { loginPlatformName = value; }
        }

        /// <summary>
        /// 平台进行登录
        /// </summary>
        public virtual void LoginPlatform()
        {
            //子类调用
            XDebug.LogWarning("call parent function LoginPlatform " + LoginPlatformName);
        }
        /// <summary>
        ///  获取玩家ID
        /// </summary>
        /// <returns></returns>
        public virtual String GetPlatformUserID()
        {
            // Providers that do not override this get an empty ID and a logged warning.
            UnityEngine.Debug.LogWarning("not overide GetPlatformUserID " + LoginPlatformName);

            return string.Empty;
        }
        /// <summary>
        /// 平台返回Login的结果给ScriptMain，让其去调用
        /// </summary>
        /// <param name="lcb"></param>
        public void LoginResult(LoginCallback lcb)
        {
             // Sends one pipe-separated string to ScriptMain. For example, facebookPlatformName
             // with a successful result for user 123 gives facebookPlatformName|True|123| with an
             // empty error field.
             string result = LoginPlatformName + "|" + lcb.object2String();
             ScriptInstanceState.Instance.CallFunction("ScriptMain", "SocialPlaformLoginResult", typeof(String), result);
        }
    };
    
    //典型的平台登录状态
    public class LoginCallback
    {
        public bool __Onresult;
        public string __Onuserid;
        public string __Onerror;

        /// <summary>
        /// Fields are joined in the order result, user ID, error, and the bool prints as True or
        /// False.
        /// </summary>
        public string object2String()
        {
            return __Onresult + "|" + __Onuserid + "|" + __Onerror;
        }
    }

    /// <summary>
    /// 登录平台管理类
    /// </summary>
    public class LoginPlatformsManager
    {
        //登录支持的平台列表
        private Dictionary<string, ILoginPlatforms> platforms = new Dictionary<string,ILoginPlatforms>();
        
        /// <summary>
        /// Exposes the live registry, so callers can change it directly.
        /// </summary>
        public Dictionary<string, ILoginPlatforms> Platforms
        {
	        get { return platforms; }
	        
        }
        
        //添加新登录平台
        /// <summary>
        /// 添加新登录平台
        /// </summary>
        /// <param name="platformName"></param>
        /// <param name="platform"></param>
        public void AddNewPlatform(string platformName, ILoginPlatforms platform)
        {
            // The first provider registered under a name is kept; later ones with the same name
            // are ignored.
            if (!platforms.ContainsKey(platformName))
            {
                platforms.Add(platformName, platform);
            }
        }
        /// <summary>
        /// 使用指定平台登录
        /// </summary>
        /// <param name="platformName"></param>
        public void LoginPlatform(string platformName)
        {
            // An unknown name only logs an error, and no login starts.
            if (platforms.ContainsKey(platformName))
            {
                UnityEngine.Debug.Log("platforms.ContainsKey( )" + platformName);
                ILoginPlatforms ilPlatform = platforms[platformName];
                ilPlatform.LoginPlatform();
            }
            else
            {
                UnityEngine.Debug.LogError("LoginPlatform Error!not contain " + platformName);
            }
        }
        private static LoginPlatformsManager m_Instance = null;
        /// <summary>
        /// Created on first access and shared afterwards.
        /// </summary>
        public static LoginPlatformsManager Instance
        {
           
            get {
                if (m_Instance == null)
                {
                    m_Instance = new LoginPlatformsManager();
                }
                return LoginPlatformsManager.m_Instance; }
            
        }
        

    }
    //登录平台Consts
	public class LoginPlatformConst
	{
		/// <summary>
		/// Registry keys for the known providers.
		/// </summary>
		public const string facebookPlatformName="facebookPlatformName";
		public const string QQPlatformName="QQPlatformName";
		public const string weixinPlatformName="weixinPlatformName";
	}
}

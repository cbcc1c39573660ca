/*
 * Provides platform services behind one static Instance, which stays null until Create picks a
 * subclass by Application.platform and stores it. Every path getter except GetDataPath ends in
 * GetAssetPath, which joins ApplicationdataPath with a relative part normalised by
 * StandardlizePath. The other virtuals are no-ops or fixed defaults that subclasses override one
 * by one.
 */
using System;
using log4net;
using UnityEngine;

namespace Game.Platform
{
	/// <summary>
	/// The platform layer: paths, SDK, account, payment and device services. Create() picks the
	/// CustomInterface of the running platform; the defaults here are those of a desktop player
	/// with no SDK (it is finished at once, nothing to unzip, no payment).
	/// </summary>
	public abstract class Interface
	{
		protected static readonly ILog log = LogManager.GetLogger(typeof(Interface));

		public static Interface Instance { get; private set; }

		/// <summary>
		/// Base of every path built here; Init refreshes it from Application.dataPath.
		/// </summary>
		protected string ApplicationdataPath = Application.dataPath;
		protected bool bInitChannel;
		protected int CPUInfo;

		public static Interface Create()
		{
			// Any platform not listed, such as a Linux player, gets the Windows implementation;
			// each call replaces Instance.
			switch (Application.platform)
			{
			case RuntimePlatform.Android:
				Instance = new Game.Platform.Android.CustomInterface();
				break;
			case RuntimePlatform.IPhonePlayer:
				Instance = new Game.Platform.iOS.CustomInterface();
				break;
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.OSXEditor:
				Instance = new Game.Platform.Editor.CustomInterface();
				break;
			default:
				Instance = new Game.Platform.Win.CustomInterface();
				break;
			}
			return Instance;
		}

		protected string StandardlizePath(string path)
		{
			return (path ?? string.Empty).Replace("\\", "/").TrimStart('/');
		}

		// The data folder beside the player's: <dataPath>/../Data/.
		public virtual string GetBundlePath(string relativePath) { return "file://" + GetAssetPath(relativePath); }
		/// <summary>
		/// With dataPath /Game/App_Data and relative part ui\a.ab, the result is
		/// /Game/App_Data/../Data/ui/a.ab.
		/// </summary>
		public virtual string GetAssetPath(string relativePath) { return string.Format("{0}/../Data/{1}", ApplicationdataPath, StandardlizePath(relativePath)); }
		/// <summary>
		/// The write, native, update and dev paths all resolve through GetAssetPath, so a subclass
		/// that overrides only GetAssetPath moves them too.
		/// </summary>
		public virtual string GetWritePath(string relativePath) { return GetAssetPath(relativePath); }
		public virtual string GetNativePath(string relativePath) { return GetAssetPath(relativePath); }
		public virtual string GetUpdatePath(string text) { return GetAssetPath(text); }
		public virtual string GetDevPath(string relativePath) { return GetAssetPath(relativePath); }
		public virtual string GetDataPath() { return ApplicationdataPath; }
		public virtual string GetPlatformCode() { return Application.platform.ToString(); }

		public virtual void Init() { ApplicationdataPath = Application.dataPath; }
		/// <summary>
		/// Only records, in bInitChannel, that the channel was initialised.
		/// </summary>
		public virtual void InitChannel() { bInitChannel = true; }
		public virtual void InitSDK() { }
		/// <summary>
		/// With no SDK, the SDK counts as finished and GetProgress reports 100.
		/// </summary>
		public virtual bool IsSDKFinished() { return true; }
		public virtual bool IsHdVersion() { return true; }
		public virtual bool IsUnZip() { return false; }
		public virtual void FirstUnZip() { }
		public virtual int GetProgress() { return 100; }
		public virtual string GetMemInfo() { return SystemInfo.systemMemorySize.ToString(); }
		public virtual int GetCurrentState() { return 0; }
		public virtual int GetSDKPlatform() { return 0; }
		public virtual bool IsMySDK() { return false; }
		/// <summary>
		/// Falls back to the platform code, for example Android.
		/// </summary>
		public virtual string GetChannelLabel() { return GetPlatformCode(); }
		public virtual void onDestroy() { }
		public virtual void DoExit() { Application.Quit(); }
		public virtual void Login() { }
		public virtual void Logout() { }
		public virtual int GetLoginStatus() { return 0; }
		public virtual long GetUserId() { return 0; }
		public virtual string GetUserName() { return string.Empty; }
		public virtual string GetToken() { return string.Empty; }
		public virtual void SetToken(string text, int state) { }
		public virtual void SetUserInfo(string username, string userid) { }
		public virtual void CheckGuestAccount() { }
		public virtual void ChangeAccount() { }
		public virtual void StartAccountHome() { }
		public virtual void StartForum() { }
		public virtual void ShowToolBar() { }
		public virtual void HideToolBar() { }
		public virtual bool IsPad() { return false; }
		public virtual bool IsCydia() { return false; }
		/// <summary>
		/// Routes through OpenUrl, so overriding OpenUrl changes both.
		/// </summary>
		public virtual void StartWebView(string text) { OpenUrl(text); }
		public virtual void OpenUrl(string url) { Application.OpenURL(url); }
		public virtual void TakePhoto() { }
		public virtual void TakeCamera() { }
		public virtual void GiftSendMsg(string msg) { }
		public virtual void RegNotifier(string title, string content, int lastTime, int nID) { }
		public virtual void LiveLogin(string roomid, string sessionid, string nickname) { }
		public virtual void SetCurrency(int nMoneyCnt, int nGold, int nGiftCnt, int nVipLevel) { }
		public virtual void SetGiftInfo(int nID, string Name, int nPrices, int nPricesType) { }
		/// <summary>
		/// Payment is off by default, and Pay and Pay2 do nothing here.
		/// </summary>
		public virtual bool CanPay() { return false; }
		public virtual void Pay(int amount, string itemName, int count, string chargePointName, string callbackUrl, string payCode) { }
		public virtual void Pay2(int amount, string itemName, int count, string chargePointName, string callbackUrl, string payCode, string productid) { }
		public virtual void SetExtData(string Key, string productid, string RoleName, string RoleId, string ServerID, string zoneName, string banlance, string vip, string partyname) { }
		public virtual void Release() { }

		public virtual void RegisterNotificationService() { }
		/// <summary>
		/// True on iPhone players only, unless a subclass overrides it.
		/// </summary>
		public virtual bool IsAppStoreVersion() { return Application.platform == RuntimePlatform.IPhonePlayer; }
		public virtual string GetUDID() { return SystemInfo.deviceUniqueIdentifier; }
		/// <summary>
		/// Gives the platform name, a space, then the Unity version.
		/// </summary>
		public virtual string GetRuntime() { return Application.platform + " " + Application.unityVersion; }
	}
}

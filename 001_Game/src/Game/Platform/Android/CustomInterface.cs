/*
 * Connects the game to the Android host activity. Init first takes the current Unity activity as a
 * Java object, creates listener objects that persist across scenes and runs billing setup for the
 * distribution channel. It then picks a root folder on external storage, and every path method
 * builds on that folder. Most other members call the activity's Java method of the same purpose by
 * name, so they need ajo to be set first. InitSDK caches the SDK platform and the HD flag so that
 * later reads skip the native call. The channel label, read from the activity, decides the
 * helpers, billing key and root folder.
 */
using System;
using UnityEngine;

namespace Game.Platform.Android
{
	public class CustomInterface : Interface
	{
		/// <summary>
		/// Meaningful only once sdkInitialized is true. Until then IsHdVersion asks Java instead of
		/// reading this field.
		/// </summary>
		private bool cachedHdVersion = false;

		/// <summary>
		/// Filled by InitSDK. After that, GetSDKPlatform returns it instead of calling Java.
		/// </summary>
		private int cachedSdkPlatform;

		/// <summary>
		/// Set to true at the very end of InitSDK, after both cached fields are filled. From then
		/// on, the two getters return the cached values.
		/// </summary>
		private bool sdkInitialized;

		/// <summary>
		/// Holds the current activity that every forwarding member calls through. InitPlugin must
		/// set it before any of those members run.
		/// </summary>
		private AndroidJavaObject ajo;

		/// <summary>
		/// Static root for every data path. It starts as a relative folder name and becomes an
		/// absolute external-storage path once InitDirectory obtains a directory.
		/// </summary>
		private static string rootPath = "ProX";

		public override void Init()
		{
			Debug.Log("Init Platform Android");
			// InitPlugin must run before InitDirectory, because InitDirectory calls the activity
			// through ajo to get the storage directory and channel label.
			InitPlugin();
			InitDirectory();
			// Stored for the base class; the path methods in this class build on rootPath instead.
			ApplicationdataPath = Application.dataPath;
			XDebug.Log("path0" + Application.dataPath);
			XDebug.Log("path1" + Application.persistentDataPath);
			XDebug.Log("path2" + Application.streamingAssetsPath);
			XDebug.Log("path3" + CustomInterface.rootPath);
		}

		public override void TakeCamera()
		{
			XDebug.Log("TakeCamera1");
			if (this.ajo != null)
			{
				XDebug.Log("ajo OK!!!");
			}
			// Fetches the activity again instead of using ajo, so the ajo check above only logs.
			// The call passes takeSave where TakePhoto passes takePhoto.
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject @static = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
			@static.Call("TakePhoto", new object[]
			{
				"takeSave"
			});
		}

		public override void TakePhoto()
		{
			// Uses the cached activity and passes the takePhoto argument.
			this.ajo.Call("TakePhoto", new object[]
			{
				"takePhoto"
			});
		}

		public override void InitChannel()
		{
			// Only sets the base flag; no native call is made.
			base.bInitChannel = true;
		}

		public void InitPlugin()
		{
			Debug.Log("InitPlugin Platform Android");
			// Attaches the calling thread to the Java VM before any Java class or object is
			// touched.
			AndroidJNI.AttachCurrentThread();
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// Stores the activity object that every later native call goes through.
			this.ajo = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
			Debug.Log("init recorder....");
			// Each helper object is named and kept with DontDestroyOnLoad so it survives scene
			// changes for the whole session.
			GameObject gameObject = new GameObject();
			gameObject.name = "AudioRecorderAndroidEventListener";
			gameObject.AddComponent<AudioRecorderAndroidEventListener>();
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
			GameObject gameObject2 = new GameObject();
			gameObject2.AddComponent<Prime31.GoogleIABEventListener>();
			gameObject2.name = "IABEventManager";
			UnityEngine.Object.DontDestroyOnLoad(gameObject2);
			// Each GetChannelLabel call is a separate Java round trip, so this test can make up to
			// six. Any of the six taiwan labels adds three more persistent components, created
			// from their type names.
			if (this.GetChannelLabel() == "taiwan" || this.GetChannelLabel() == "taiwan1" || this.GetChannelLabel() == "taiwan11" || this.GetChannelLabel() == "taiwan21" || this.GetChannelLabel() == "taiwan2" || this.GetChannelLabel() == "taiwan3")
			{
				Debug.Log("InteractiveConsole....");
				GameObject gameObject3 = new GameObject();
				gameObject3.AddComponent("InteractiveConsole");
				gameObject3.name = "InteractiveConsole";
				UnityEngine.Object.DontDestroyOnLoad(gameObject3);
				GameObject gameObject4 = new GameObject();
				gameObject4.AddComponent("StartUp");
				gameObject4.name = "StartUp";
				UnityEngine.Object.DontDestroyOnLoad(gameObject4);
				GameObject gameObject5 = new GameObject();
				gameObject5.AddComponent("AppsFlyerTrackerCallbacks");
				gameObject5.name = "AppsFlyerTrackerCallbacks";
				UnityEngine.Object.DontDestroyOnLoad(gameObject5);
			}
			// The four KOREAN labels get their own pair of components created by type name.
			// KOREAN1 also matches one of the billing blocks below.
			if (this.GetChannelLabel() == "KOREAN" || this.GetChannelLabel() == "KOREAN1" || this.GetChannelLabel() == "KOREAN2" || this.GetChannelLabel() == "KOREAN3")
			{
				Debug.Log("InteractiveConsole....");
				GameObject gameObject6 = new GameObject();
				gameObject6.AddComponent("InteractiveConsole");
				gameObject6.name = "InteractiveConsole";
				UnityEngine.Object.DontDestroyOnLoad(gameObject6);
				GameObject gameObject7 = new GameObject();
				gameObject7.AddComponent("AndroidIgaworksUnityAOS");
				gameObject7.name = "AndroidIgaworksUnityAOS";
				UnityEngine.Object.DontDestroyOnLoad(gameObject7);
			}
			// Each of these labels starts GoogleIAB with its own key and turns on its logging.
			// Labels without a block here, such as KOREAN or taiwan2, get no billing init in this
			// method.
			if (this.GetChannelLabel() == "Ini3")
			{
				Debug.Log("Ini3");
				string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_INI3";
				Prime31.GoogleIAB.init(publicKey);
				Prime31.GoogleIAB.enableLogging(true);
			}
			if (this.GetChannelLabel() == "KOREAN1")
			{
				Debug.Log("KOREAN1");
				string publicKey2 = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_KOREAN1";
				Prime31.GoogleIAB.init(publicKey2);
				Prime31.GoogleIAB.enableLogging(true);
			}
			if (this.GetChannelLabel() == "taiwan")
			{
				Debug.Log("taiwan");
				string publicKey3 = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_TAIWAN";
				Prime31.GoogleIAB.init(publicKey3);
				Prime31.GoogleIAB.enableLogging(true);
			}
			if (this.GetChannelLabel() == "taiwan1")
			{
				Debug.Log("taiwan1");
				string publicKey4 = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_TAIWAN1";
				Prime31.GoogleIAB.init(publicKey4);
				Prime31.GoogleIAB.enableLogging(true);
			}
			if (this.GetChannelLabel() == "taiwan11")
			{
				Debug.Log("taiwan11");
				string publicKey5 = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_TAIWAN11";
				Prime31.GoogleIAB.init(publicKey5);
				Prime31.GoogleIAB.enableLogging(true);
			}
			if (this.GetChannelLabel() == "taiwan21")
			{
				Debug.Log("taiwan21");
				string publicKey6 = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_TAIWAN21";
				Prime31.GoogleIAB.init(publicKey6);
				Prime31.GoogleIAB.enableLogging(true);
			}
			Debug.Log("2");
		}

		private string GetExternalStorageDirectory()
		{
			// An exception from this Java call reaches InitDirectory, which catches it.
			return this.ajo.Call<string>("getExternalStorageDirectory", new object[0]);
		}

		public override bool IsHdVersion()
		{
			// Before InitSDK finishes, every call goes to Java; after that, the cached value is
			// returned.
			if (this.sdkInitialized)
			{
				return this.cachedHdVersion;
			}
			return this.ajo.Call<bool>("isHdVersion", new object[0]);
		}

		public override bool IsUnZip()
		{
			return this.ajo.Call<bool>("IsUnZip", new object[0]);
		}

		public override void GiftSendMsg(string msg)
		{
			this.ajo.Call("giftSendMsg", new object[]
			{
				msg
			});
		}

		public override void RegNotifier(string title, string content, int lastTime, int nID)
		{
			// The arguments are boxed into an object array and passed in this order, so the order
			// must match the parameters of the Java method.
			this.ajo.Call("RegNotifier", new object[]
			{
				title,
				content,
				lastTime,
				nID
			});
		}

		public void InitDirectory()
		{
			// Logs the default asset path; the same call is logged again after the root has been
			// chosen.
			CustomInterface.log.InfoFormat("Android Default Path {0}", AssetBundleManager.GetLocalPath(string.Empty));
			string text = string.Empty;
			try
			{
				// If this lookup throws, text stays unset and rootPath is left alone. If a later
				// step in the try throws, the returned directory is still used.
				text = this.GetExternalStorageDirectory();
				GamePortal.Instance.messgae(text);
				CustomInterface.log.InfoFormat("Android ExternalStorageDirectory = {0}", text);
				// The result is thrown away. Before InitSDK this only makes a native HD query.
				this.IsHdVersion();
			}
			catch (Exception ex)
			{
				string text2 = string.Format("Android Plugin Init Exception: {0}", ex.ToString());
				Debug.LogError(text2);
				CustomInterface.log.Error(text2);
			}
			// Only a directory that was actually returned changes rootPath; otherwise rootPath
			// keeps its earlier value, the relative ProX on first use.
			if (string.Empty != text)
			{
				// Example: with external storage /sdcard, channel KOREAN2 gives
				// /sdcard/Timetraveler, Ini3 gives /sdcard/TimeX and any other channel gives
				// /sdcard/ProX. The label is read through the shared Interface.Instance, not
				// through this object.
				if (Interface.Instance.GetChannelLabel() == "KOREAN" || Interface.Instance.GetChannelLabel() == "KOREAN1" || Interface.Instance.GetChannelLabel() == "KOREAN2" || Interface.Instance.GetChannelLabel() == "KOREAN3")
				{
					CustomInterface.rootPath = string.Format("{0}/Timetraveler", text);
				}
				else if (Interface.Instance.GetChannelLabel() == "Ini3")
				{
					CustomInterface.rootPath = string.Format("{0}/TimeX", text);
				}
				else
				{
					CustomInterface.rootPath = string.Format("{0}/ProX", text);
				}
			}
			CustomInterface.log.InfoFormat("Android New Path {0}", AssetBundleManager.GetLocalPath(string.Empty));
		}

		public override string GetDataPath()
		{
			// Returns the root itself, without the Data subfolder that the path methods append.
			return CustomInterface.rootPath;
		}

		public override int GetSDKPlatform()
		{
			// Same caching rule as IsHdVersion: the value comes from Java until InitSDK completes.
			if (this.sdkInitialized)
			{
				return this.cachedSdkPlatform;
			}
			return this.ajo.Call<int>("getSDKPlatform", new object[0]);
		}

		public override string GetPlatformCode()
		{
			return "android";
		}

		public override void InitSDK()
		{
			// Order matters. The native SDK is started first, then both values are read through
			// the native calls while sdkInitialized is still false, and only then is the flag set
			// so later reads use the cache.
			this.ajo.Call("initSDK", new object[0]);
			this.cachedSdkPlatform = this.GetSDKPlatform();
			this.cachedHdVersion = this.IsHdVersion();
			this.sdkInitialized = true;
			// The CPU information goes to a base property and is read from Java once per InitSDK
			// call.
			base.CPUInfo = this.ajo.Call<int>("getCPUInfo", new object[0]);
		}

		public override bool IsMySDK()
		{
			return this.ajo.Call<bool>("isMySDK", new object[0]);
		}

		public override string GetChannelLabel()
		{
			// Not cached, so every call, including the many made in InitPlugin and InitDirectory,
			// is a Java round trip. The method name must match the Java side exactly.
			return this.ajo.Call<string>("getChanelLabel", new object[0]);
		}

		public override void onDestroy()
		{
			this.ajo.Call("doDestory", new object[0]);
		}

		public override void DoExit()
		{
			this.ajo.Call("doExit", new object[0]);
		}

		public override void LiveLogin(string roomid, string sessionid, string nickname)
		{
			Debug.Log("andriod call");
			this.ajo.Call("LoginLive", new object[]
			{
				roomid,
				sessionid,
				nickname
			});
		}

		public override void SetCurrency(int nMoneyCnt, int nGold, int nGiftCnt, int nVipLevel)
		{
			this.ajo.Call("setCurrency", new object[]
			{
				nMoneyCnt,
				nGold,
				nGiftCnt,
				nVipLevel
			});
		}

		public override void SetGiftInfo(int nID, string Name, int nPrices, int nPricesType)
		{
			this.ajo.Call("setGiftInfo", new object[]
			{
				nID,
				Name,
				nPrices,
				nPricesType
			});
		}

		public override bool IsSDKFinished()
		{
			return this.ajo.Call<bool>("isSDKFinished", new object[0]);
		}

		public override void Login()
		{
			this.ajo.Call("login", new object[0]);
		}

		public override void Logout()
		{
			this.ajo.Call("logout", new object[0]);
		}

		public override bool CanPay()
		{
			// Always reports that payment is available, without asking Java.
			return true;
		}

		public override void Pay(int amount, string itemName, int count, string chargePointName, string callbackUrl, string payCode)
		{
			// The six arguments are boxed and passed in this order, which must match the
			// parameters of the Java doPay method.
			this.ajo.Call("doPay", new object[]
			{
				amount,
				itemName,
				count,
				chargePointName,
				callbackUrl,
				payCode
			});
		}

		public override void Pay2(int amount, string itemName, int count, string chargePointName, string callbackUrl, string payCode, string productid)
		{
			// Passes the same arguments as Pay, with productid added last, to doPay2.
			this.ajo.Call("doPay2", new object[]
			{
				amount,
				itemName,
				count,
				chargePointName,
				callbackUrl,
				payCode,
				productid
			});
		}

		public override void SetExtData(string Key, string productid, string RoleName, string RoleId, string ServerID, string zoneName, string banlance, string vip, string partyname)
		{
			// Passes all nine strings to doSetExtData by position.
			this.ajo.Call("doSetExtData", new object[]
			{
				Key,
				productid,
				RoleName,
				RoleId,
				ServerID,
				zoneName,
				banlance,
				vip,
				partyname
			});
		}

		public override int GetLoginStatus()
		{
			// Always 0; the login status is never asked of Java.
			return 0;
		}

		public override long GetUserId()
		{
			// The generic Call<long> expects the Java method to return a long.
			return this.ajo.Call<long>("getUserId", new object[0]);
		}

		public override string GetUserName()
		{
			return this.ajo.Call<string>("getUserName", new object[0]);
		}

		public override string GetToken()
		{
			return this.ajo.Call<string>("getToken", new object[0]);
		}

		public override void SetToken(string text, int state)
		{
			// The state is sent as decimal text, so the Java method receives two strings; for
			// example, state 3 arrives as the string 3.
			this.ajo.Call("setToken", new string[]
			{
				text,
				state.ToString()
			});
		}

		public override void SetUserInfo(string username, string userid)
		{
			Debug.Log("SetUserInfo" + username);
			// Both values are passed as a string array to the Java method.
			this.ajo.Call("setUserInfo", new string[]
			{
				username,
				userid
			});
		}

		public override void CheckGuestAccount()
		{
			this.ajo.Call("checkGuestAccount", new object[0]);
		}

		public override void ChangeAccount()
		{
			this.ajo.Call("changeAccount", new object[0]);
		}

		public override void StartAccountHome()
		{
			this.ajo.Call("startAccountHome", new object[0]);
		}

		public override void StartForum()
		{
			this.ajo.Call("startForum", new object[0]);
		}

		public override void ShowToolBar()
		{
			this.ajo.Call("showToolBar", new object[0]);
		}

		public override void HideToolBar()
		{
			this.ajo.Call("hideToolBar", new object[0]);
		}

		public override bool IsPad()
		{
			// A fixed answer with no native query.
			return false;
		}

		public override bool IsCydia()
		{
			// Always true, with no native query.
			return true;
		}

		public override void StartWebView(string text)
		{
			this.ajo.Call("startWebView", new object[]
			{
				text
			});
		}

		public override void OpenUrl(string text)
		{
			this.ajo.Call("openUrl", new object[]
			{
				text
			});
		}

		public override void FirstUnZip()
		{
			this.ajo.Call("FirstUnZip", new object[0]);
		}

		/// <summary>
		/// Each of these getters asks the activity on every call; nothing is cached.
		/// </summary>
		public override int GetProgress()
		{
			return this.ajo.Call<int>("getProgress", new object[0]);
		}

		public override string GetMemInfo()
		{
			return this.ajo.Call<string>("getMemInfo", new object[0]);
		}

		public override int GetCurrentState()
		{
			return this.ajo.Call<int>("getCurrentState", new object[0]);
		}

		public override string GetBundlePath(string relativePath)
		{
			return string.Format("file://{0}/Data/{1}", CustomInterface.rootPath, base.StandardlizePath(relativePath));
		}

		public override string GetNativePath(string relativePath)
		{
			return string.Format("{0}/Data/{1}", CustomInterface.rootPath, base.StandardlizePath(relativePath));
		}

		public override string GetUpdatePath(string text)
		{
			return string.Format("{0}/Data/{1}", CustomInterface.rootPath, base.StandardlizePath(text));
		}

		public override string GetAssetPath(string relativePath)
		{
			// If InitDirectory obtained no directory, rootPath is still the relative ProX, so this
			// path is relative too.
			return string.Format("{0}/Data/{1}", CustomInterface.rootPath, base.StandardlizePath(relativePath));
		}

		public override string GetWritePath(string relativePath)
		{
			return string.Format("{0}/Data/{1}", CustomInterface.rootPath, base.StandardlizePath(relativePath));
		}
	}
}

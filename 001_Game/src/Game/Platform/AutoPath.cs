/*
 * Runs the launcher's update flow as a state machine held in UpdateState. CheckVersion reads the
 * native and update localinfo.xml files, may wipe and re-extract bundled data, and otherwise
 * starts downloading updateinfo.xml. Each call to ProcessDownLoadUpdateInfo or
 * ProcessDownLoadServerList checks its download; they compare client and server versions and then
 * fetch serverlist.xml. IsUpdateState advances pack and patch downloads, checks a patch's MD5 and
 * hands the zip to a background thread that extracts it and sets state 2, after which the next
 * call promotes localinfo.xml_new and reruns CheckVersion. All transfers share XHttpDownload's
 * single progress value, and retries share m_DownLoadFailedCnt, ending in state 25 on the third
 * consecutive failure.
 */
using System;
using System.IO;
using System.Security;
using Mono.Xml;
using log4net;
using UnityEngine;
using System.Threading;
using System.Collections.Generic;

using Game.Data;

namespace Game.Platform
{
	/// <summary>
	/// One instance is created eagerly in mInstance and reached through Instance; the dictionaries
	/// and flags below are shared by every step of the flow.
	/// </summary>
	public class AutoPath
	{
		protected static readonly ILog Logger = LogManager.GetLogger(typeof(AutoPath));

		/// <summary>
		/// Tag-to-text pairs from the platform element of the update folder's localinfo.xml; empty
		/// when that file is missing, empty or unreadable.
		/// </summary>
		Dictionary<string, string> m_LocalInfoUpdate = new Dictionary<string, string>();
		/// <summary>
		/// Same pairs from the native localinfo.xml; CheckVersion replaces it with the update
		/// dictionary when the update copy is not older, so later URL and version reads use the
		/// newer data.
		/// </summary>
		Dictionary<string, string> m_LocalInfoNative = new Dictionary<string, string>();
		/// <summary>
		/// Tag-to-text pairs from the Update element of the downloaded updateinfo.xml; entries are
		/// overwritten tag by tag and never cleared, so keys from an earlier download stay.
		/// </summary>
		Dictionary<string, string> m_NewVerInfo = new Dictionary<string, string>();
		/// <summary>
		/// Set from the native version by CheckVersion and compared with mServerVer through
		/// Convert.ToInt32, so both must hold integer text.
		/// </summary>
		public string mClientVer = "";
		/// <summary>
		/// Reset to "0" before each updateinfo parse, so a file with no version tag reads as server
		/// version 0 and never triggers a patch.
		/// </summary>
		public string mServerVer = "";
		
		/// <summary>
		/// Archive that UnZipProcess extracts and then deletes; each download path sets it before
		/// the extraction thread starts.
		/// </summary>
		public string zipFileName = "";
		
		public string mPathName = string.Empty;
		public string mPathUrl = string.Empty;
		public string mPathDownloadUrl = string.Empty;
		public int mPathSize;

		/// <summary>
		/// 0 while extracting and 1 once UnZipProcess finishes; GetZipProgress scales it to
		/// 0–10000.
		/// </summary>
		public float mZipPorcess = 0f;
		
		public bool m_bFastStart = true;
		public bool m_bSetup = true;
		public bool m_bQAMode = false;
		public bool m_bQAMode2 = false;
		public bool m_bShadow = false;
		public bool m_bShadowKr = false;
		public bool m_bMajia = false;
		public bool m_bMajia1 = false;
		public bool m_bMajia2 = false;
		public bool m_bUseCurrPath = false;
		/// <summary>
		/// Overwritten from filecnt.txt by the pack downloads and from FilesCount when a patch
		/// completes.
		/// </summary>
		public int nUpdateFileCnt = 1;
		public int UpdateState;
		/// <summary>
		/// TickCount taken when a pack or patch download starts; IsUpdateState compares against it
		/// for its 60 s and 30 s no-progress timeouts.
		/// </summary>
		private int mPatchStartTick;
		
		/// <summary>
		/// Lets UpdateInfoFinish skip a second server-list download; ProcessDownLoadServerList
		/// clears it again when the list turns out bad.
		/// </summary>
		public bool m_bServerListFinish = false;
		public int m_DownLoadFailedCnt = 0;
		
		/// <summary>
		/// Milliseconds IsTimeOut allows after mTickCount before an updateinfo or serverlist
		/// download counts as failed.
		/// </summary>
		private const int TIMEOUT = 5000;
		public bool IsUpdating;
		/// <summary>
		/// TickCount recorded only when an updateinfo or serverlist download actually starts.
		/// </summary>
		private int mTickCount;
		private bool bSetuped = false;
		private static readonly AutoPath mInstance = new AutoPath();

		// The states the launcher dialog tests GetCurrentState() against (same numbers as Client.DownloadState).
		public static class PathState
		{
			public const int PathState_FirstPackConfim = 3;           // DOWNLOAD_FirstPack_Wait
			public const int PathState_CheckVersion = 11;             // DOWNLOAD_UPDATEINFO
			public const int PathState_DownloadCheckFileFailed = 13;  // DOWNLOAD_UPDATEINFO_FAILED
			public const int PathState_DownloadServerList = 14;       // DOWNLOAD_SERVERLIST
			public const int PathState_DownloadFailed = 16;           // DOWNLOAD_SERVERLIST_FAILED
			public const int PathState_Finish = 17;                   // DOWNLOAD_PATCH_WAIT
			public const int PathState_AllReady = 24;                 // STARTGAME
			public const int PathState_Error = 25;                    // DOWNLOAD_FAILED_RESET
		}
		public static AutoPath Instance
		{
			get
			{
				return mInstance;
			}
		}

		// 退出维护代码
		public bool ExitQAMode()
		{
			// qa_test.xml in the write path is what CheckQAMode looks for, so deleting it keeps QA
			// mode off on the next CheckVersion; File.Delete does nothing if the file is already
			// gone.
			Instance.m_bQAMode = false;
			string filePath = AssetBundleManager.GetWritePath("qa_test.xml");
			File.Delete(filePath);
			return true;
		}

		// 进入维护代码
		public bool EnterQAMode()
		{
			Instance.m_bQAMode = true;
			string filePath = AssetBundleManager.GetWritePath("qa_test.xml");
			// Only the marker file's existence matters to CheckQAMode; its content is just an
			// empty root element.
			StreamWriter sw = new StreamWriter(filePath);
			SecurityElement sec = new SecurityElement("root");
			sw.Write(sec.ToString());
			sw.Close();
			
			return true;
		}

		/// <summary>
		/// With both versions known, compares them as integers: client "105" against server "107"
		/// needs a patch, so PatchName, PatchSize and PatchURL are read; a missing or unsafe value
		/// logs, clears IsUpdating and returns without changing state. Patching sets state 17 if
		/// the list is already in, else fetches it. An equal or newer client goes to 24 or fetches
		/// the list. A missing version reruns CheckVersion. Always returns true.
		/// </summary>
		public bool UpdateInfoFinish()
		{
			if(mClientVer != "" && mServerVer != "")
			{
				if (Convert.ToInt32(mClientVer)<Convert.ToInt32(mServerVer))
				{
					mPathName = "";
					mPathSize = 0;
					mPathUrl = "";
					mPathDownloadUrl = "";
					
					IsUpdating = true;
					
					if (!m_NewVerInfo.ContainsKey("PatchName"))
					{
						IsUpdating = false;
						Logger.Error("Can't find PatchName int updateinfo)");
						return true;
					}
					m_NewVerInfo.TryGetValue("PatchName", out mPathName);
					// The name becomes part of a local file path, so anything with a directory
					// part or invalid characters stops the patch here.
					if (!IsPlainFileName(mPathName))
					{
						IsUpdating = false;
						Logger.Error("Invalid PatchName in updateinfo");
						return true;
					}
					
					if (!m_NewVerInfo.ContainsKey("PatchSize"))
					{
						IsUpdating = false;
						Logger.Error("Can't find PatchSize int updateinfo)");
						return true;
					}
					string patchSize = "";
					m_NewVerInfo.TryGetValue("PatchSize", out patchSize);
					// int.Parse throws on non-numeric text and nothing here catches it, so the
					// exception reaches the caller.
					mPathSize = int.Parse(patchSize);
					
					if (!m_NewVerInfo.ContainsKey("PatchURL"))
					{
						IsUpdating = false;
						Logger.Error("Can't find PatchURL int updateinfo)");
						return true;
					}
					m_NewVerInfo.TryGetValue("PatchURL", out mPathUrl);

					// Optional: when DownloadUrl is absent, TryGetValue leaves mPathDownloadUrl
					// null.
					m_NewVerInfo.TryGetValue("DownloadUrl", out mPathDownloadUrl);
					
					mPatchStartTick = System.Environment.TickCount;
					
					if (!Directory.Exists(Interface.Instance.GetWritePath("")))
					{												
						Directory.CreateDirectory(Interface.Instance.GetWritePath(""));
					}
					
					// Clearing fast start makes ProcessDownLoadServerList end in 17 rather than 24
					// once the list arrives.
					m_bFastStart = false;
					
					if( m_bServerListFinish )
					{
						UpdateState = 17;
						XDebug.Log("DOWNLOAD_PATCH_WAIT");
					}
					else
					{
						DownloadServerList();
					}
				}
				else
				{
					if( m_bServerListFinish )
					{
						UpdateState = 24;
					}
					else
					{
						DownloadServerList();
					}
				}
			}
			else CheckVersion();

			return true;
		}
		
		/// <summary>
		/// Fetches the full package from UpdateInfoURL1 + channel + "/full{update}-{native}.zip";
		/// with update version 100 and native 120 the file is full100-120.zip. A started download
		/// records the start tick and sets state 8, which IsUpdateState then advances. A missing
		/// version counts as 0.
		/// </summary>
		public void OnDowloadPackageUpdatePath()
		{
			string path = "";
			uint uMD = 0;
			uint uCD = 0;

			string md5value = string.Empty;
			if (m_LocalInfoNative.ContainsKey("version"))
			{
				m_LocalInfoNative.TryGetValue("version", out md5value);
				if (!string.IsNullOrEmpty(md5value))
				{
					uMD = Convert.ToUInt32(md5value);
				}
			}
			
			if (m_LocalInfoUpdate.ContainsKey("version"))
			{
				m_LocalInfoUpdate.TryGetValue("version", out md5value);
				if (!string.IsNullOrEmpty(md5value))
				{
					uCD = Convert.ToUInt32(md5value);
				}
			}

			m_LocalInfoNative.TryGetValue("UpdateInfoURL1", out path);
			
			path = path
					+ Interface.Instance.GetChannelLabel()
					+ "/full"
					+ uCD
					+ "-"
					+ uMD
					+ ".zip"
					;

			if (!Directory.Exists(Interface.Instance.GetWritePath("")))
			{												
				Directory.CreateDirectory(Interface.Instance.GetWritePath(""));
			}
			// Must name the same file the download below writes, since UnZipProcess extracts and
			// deletes whatever zipFileName points to.
			zipFileName = string.Format("{0}/full{1}-{2}.zip", Interface.Instance.GetWritePath(""), uCD, uMD);
			if (_HttpDownload(path, Interface.Instance.GetWritePath(""), "full" + uCD + "-" + uMD + ".zip",false, false))
			{
				mPatchStartTick = System.Environment.TickCount;
				UpdateState = 8;
			}
				
			// try get update file cnt
			string filecntpath = Interface.Instance.GetNativePath("filecnt.txt");
			if (System.IO.File.Exists(filecntpath))
			{
				var myfilecnt = System.IO.File.OpenText(filecntpath);
				string nativercinfo = myfilecnt.ReadToEnd();
				myfilecnt.Close();
				if (nativercinfo.Length != 0)
				{
					XDebug.Log("FileCnt " + nativercinfo);
					// int.Parse accepts surrounding whitespace such as a trailing newline, but any
					// other text throws out of this method.
					Instance.nUpdateFileCnt = int.Parse(nativercinfo);
				}
			}
		}
		
		/// <summary>
		/// Fetches the first pack from UpdateInfoURL1 + channel + "/{native version}.zip", e.g.
		/// 120.zip, and on a started download records the start tick and sets state 4 for
		/// IsUpdateState. Reached from TWIosFirstCheckVersion and from the state 8 stall branch of
		/// IsUpdateState.
		/// </summary>
		public void OnDowloadFirstPath()
		{
			string path = "";
			uint uRevision = 0;

			string md5value = string.Empty;
			if (m_LocalInfoNative.ContainsKey("version"))
			{
				m_LocalInfoNative.TryGetValue("version", out md5value);
				if (!string.IsNullOrEmpty(md5value))
				{
					uRevision = Convert.ToUInt32(md5value);
				}
			}
			m_LocalInfoNative.TryGetValue("UpdateInfoURL1", out path);
			path = path + Interface.Instance.GetChannelLabel() + "/" + uRevision + ".zip";	

			if (!Directory.Exists(Interface.Instance.GetWritePath("")))
			{												
				Directory.CreateDirectory(Interface.Instance.GetWritePath(""));
			}

			zipFileName = string.Format("{0}/{1}.zip", Interface.Instance.GetWritePath(""), uRevision);
			if (_HttpDownload(path, Interface.Instance.GetWritePath(""), uRevision+".zip",false, false))
			{
				mPatchStartTick = System.Environment.TickCount;
				UpdateState = 4;
			}
				
			// try get update file cnt
			string filecntpath = Interface.Instance.GetNativePath("filecnt.txt");
			// read native local info
			if (System.IO.File.Exists(filecntpath))
			{
				var myfilecnt = System.IO.File.OpenText(filecntpath);
				string nativercinfo = myfilecnt.ReadToEnd();
				myfilecnt.Close();
				if (nativercinfo.Length != 0)
				{
					XDebug.Log("FileCnt " + nativercinfo);
					Instance.nUpdateFileCnt = int.Parse(nativercinfo);
				}
			}
		}
		
		public void OnDowloadPath()
		{
			string path = string.Empty;
			XDebug.Log("path" + mPathUrl);
			string originalUrl = mPathUrl;
			string[] strsplit = originalUrl.Split('/');
			for (int i = 0; i < strsplit.Length-1; i++)
			{
				path = path + strsplit[i];
				path = path+"/";
			}
			path = path + Interface.Instance.GetChannelLabel() + "/";
			path = path + strsplit[strsplit.Length-1];
			XDebug.Log("path2" + path);
			if (_HttpDownload(path, Interface.Instance.GetWritePath("/"), mPathName,false, false))
				UpdateState = 18;
			XDebug.Log("DOWNLOAD_PATCH OnDowloadPath");
		}
		
		/// <summary>
		/// Returns false when updateinfo.xml is missing, empty, unparsable or lacks an Update
		/// element, the last case also deleting the file so a retry starts fresh. On success it
		/// fills m_NewVerInfo and mServerVer and turns on flags from covser (1 uses the versioned
		/// server-list folder) and Shadow (1–4 set m_bShadow plus one Majia flag for 2–4, 5 sets
		/// m_bShadowKr). Flags are only ever set here, never cleared.
		/// </summary>
		public bool DownloadUpdateInfoFinish()
		{
			string updateInfo = Interface.Instance.GetWritePath("updateinfo.xml");
			// check exited
			if (!File.Exists(updateInfo))
			{
				IsUpdating = false;
				Logger.Error("Download updateinfo failed!!! (File does NOT exist)");
				return false;
			}
			
			try
			{
				// read all string
				var sr = File.OpenText(updateInfo);
				string updateinfoS = sr.ReadToEnd();
				sr.Close();
				// An empty file returns false, which ProcessDownLoadUpdateInfo counts as one
				// failed attempt.
				if (updateinfoS.Length == 0) return false;
				
				// convent to security element
				SecurityParser securityParser = new SecurityParser();
				securityParser.LoadXml(updateinfoS.ToString());
				mServerVer = "0";

				SecurityElement newSE = securityParser.ToXml();
				SecurityElement newSE2 = newSE.SearchForChildByTag("Update");
				if(newSE2 == null)
				{
					IsUpdating = false;
					File.Delete(updateInfo);
					Logger.Error("Download updateinfo failed (File is NOT right)");
					return false;
				}
				foreach (SecurityElement child in newSE2.Children)
				{
					// Elements without text are skipped; tags and values are trimmed so whitespace
					// in the XML does not change keys.
					if (child.Text != null)
						m_NewVerInfo[child.Tag.Trim()] = child.Text.Trim();
				}
				
				if (m_NewVerInfo.ContainsKey("version"))
				{
					m_NewVerInfo.TryGetValue("version", out mServerVer);
				}	
				
				if (m_NewVerInfo.ContainsKey("covser"))
				{
					string covser = string.Empty;
					m_NewVerInfo.TryGetValue("covser", out covser);
					if (!string.IsNullOrEmpty(covser))
					{
						uint cover = Convert.ToUInt32(covser);
						if (cover == 1)
						{
							m_bUseCurrPath = true;
							XDebug.Log("使用当前目录Serverlist");
						}
					}
				}

				if (m_NewVerInfo.ContainsKey("Shadow"))
				{
					string value = string.Empty;
					m_NewVerInfo.TryGetValue("Shadow", out value);
					if (!string.IsNullOrEmpty(value))
					{
						// Non-numeric Shadow or covser text throws from Convert.ToUInt32, and the
						// catch below turns that into a false return.
						uint cover = Convert.ToUInt32(value);
						if (cover == 1)
						{
							m_bShadow = true;
							XDebug.Log("影子版本");
						}
						
						if (cover == 2)
						{
							m_bShadow = true;
							m_bMajia = true;
							XDebug.Log("影子版本");
						}

						if (cover == 3)
						{
							m_bShadow = true;
							m_bMajia1 = true;
							XDebug.Log("影子版本");
						}

						if (cover == 4)
						{
							m_bShadow = true;
							m_bMajia2 = true;
							XDebug.Log("影子版本");
						}
						if (cover == 5)
						{
							m_bShadowKr = true;
							XDebug.Log("影子版本-KR");
						}
					}
				}
			}
			catch(Exception ex)
			{
				IsUpdating = false;
				Logger.ErrorFormat("Load updateinfo Exception: {0} / {1}", ex.ToString(), ex.Message);
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Compares elapsed TickCount with TIMEOUT: started at 1000, now 6000 gives 5000, which
		/// counts as timed out. Unchecked int subtraction keeps the difference right across a
		/// TickCount wrap.
		/// </summary>
		public bool IsTimeOut()
		{
			int ctime = System.Environment.TickCount;
			if ( ctime-mTickCount >= TIMEOUT )
			{
				return true;
			}
			
			return false;
		}
		
		public void Reset()
		{
			// Zeroing RealNetTime also disarms CheckDownLoad's watchdog, so it cannot fire again
			// for the old download.
			UpdateState = 25;
			XHttpDownload.Instance.RealNetTime = 0.0f;
		}
		
		public void CheckDownLoad()
		{
			// RealNetTime is compared with Time.realtimeSinceStartup; when it is set (above 0.01)
			// and more than 60 seconds behind, the download is abandoned with state 25.
			if (XHttpDownload.Instance.RealNetTime > 0.01f)
			{
				if (UnityEngine.Time.realtimeSinceStartup-XHttpDownload.Instance.RealNetTime>60*1)
				{
					UpdateState = 25;
					XHttpDownload.Instance.RealNetTime = 0.0f;
				}
			}
		}
		
		/// <summary>
		/// Does nothing while the list download is unfinished and within TIMEOUT. A finished
		/// download is parsed; success clears the failure count and ends in 17 if a patch is
		/// pending or 24 otherwise. Passing TIMEOUT sets 16, then retries or gives up on the third
		/// consecutive failure, e.g. count 3 gives 25.
		/// </summary>
		public void ProcessDownLoadServerList()
		{
			if (!IsTimeOut())
			{
				if ( _CheckDownloadFinish() == 1)
				{
					DownloadServerListFinish();
					
					// A bad list keeps its failed state 16: tried again like a timeout, then given up (25);
					// it is not finished, so a retry asks for the list again.
					if (UpdateState == 16)
					{
						m_bServerListFinish = false;
						m_DownLoadFailedCnt++;
						if (m_DownLoadFailedCnt>2)
						{
							UpdateState = 25;
						}
						else
						{
							DownloadServerList();
						}
						return;
					}
					// The count is shared with the updateinfo retries, so a success here gives
					// later steps their full three tries.
					m_DownLoadFailedCnt = 0;
					
					if( !m_bFastStart )
					{
						UpdateState = 17;
						XDebug.Log("DOWNLOAD_PATCH_WAIT");
					}
					else
					{
						UpdateState = 24;
					}
				}
			}
			else
			{
				UpdateState = 16;
				m_DownLoadFailedCnt++;
				if (m_DownLoadFailedCnt>2)
				{
					UpdateState = 25;
				}
				else
				{
					DownloadServerList();
				}
			}
		}
		
		/// <summary>
		/// Marks the list finished and sets 15 before parsing; a root tag other than "table" or any
		/// exception sets 16, which ProcessDownLoadServerList treats as a failure. A failed tag
		/// check deletes the file so the next attempt downloads it again.
		/// </summary>
		private void DownloadServerListFinish()
		{
			UpdateState = 15;
			
			m_bServerListFinish = true;
			
			XDebug.Log("DOWNLOAD_SERVERLIST_FINISH");
			
			try
			{
				string serverlist = Interface.Instance.GetWritePath("config/serverlist.xml");
				var sr = File.OpenText(serverlist);
				string serverlistS = sr.ReadToEnd();
				if (serverlistS.Length == 0) {IsUpdating=false;return;}
			
				// convent to security element
				SecurityParser securityParser = new SecurityParser();
				securityParser.LoadXml(serverlistS.ToString());
				
				// convert to serverlist
				SecurityElement se = securityParser.ToXml();
				
				// check the tag 
				if (se.Tag != "table")
				{
					XDebug.Log(serverlistS.ToString());
					UpdateState = 16;
					XDebug.Log("DOWNLOAD_SERVERLIST_FAILED");
					sr.Close();
					File.Delete(serverlist);
					return;
				}
				
				sr.Close();
				
				// Runs only after the root-tag check passes and the reader is closed.
				ServerListManager.Instance.Init();

				IsUpdating = false;
			}
			catch(Exception ex)
			{
				UpdateState = 16;
				XDebug.Log("DOWNLOAD_SERVERLIST_FAILED");
				Logger.ErrorFormat("Load serverlist Exception: {0} / {1}", ex.ToString(), ex.Message);
			}
		}

		/// <summary>
		/// On success clears the failure count, sets 12 and continues through UpdateInfoFinish. On
		/// failure sets 13, then either gives up with 25 on the third consecutive failure or calls
		/// CheckVersion, which deletes the old updateinfo.xml and downloads it again.
		/// </summary>
		public void ProcessDownLoadUpdateInfo()
		{
			// A finished download that cannot be read (a 404 leaves no file) fails as a timeout does.
			bool failed = IsTimeOut();
			if (!failed)
			{
				if ( _CheckDownloadFinish() == 1)
				{
					if (!DownloadUpdateInfoFinish())
					{
						failed = true;
					}
					else
					{
						m_DownLoadFailedCnt = 0;
						UpdateState = 12;

						XDebug.Log("DOWNLOAD_UPDATEINFO_FINISH");
						UpdateInfoFinish();
					}
				}
			}
			if (failed)
			{
				UpdateState = 13;
				
				m_DownLoadFailedCnt++;
				if (m_DownLoadFailedCnt>2)
				{
					UpdateState = 25;
				}
				else CheckVersion();
			}
		}
		
		private void DownloadServerList()
		{
			if (!m_LocalInfoNative.ContainsKey("UpdateInfoURL1")) {Logger.Error("DownloadServerList: Local Info has NOT key UpdateInfoURL1"); }
			else
			{
				string path = "";
				m_LocalInfoNative.TryGetValue("UpdateInfoURL1", out path);
				
				if (m_bQAMode)
				{
					path += "qa/";
					path += Interface.Instance.GetChannelLabel();
					path += "/";
				}
				else if(m_bQAMode2)
				{
					path += "qa2/";
					path += Interface.Instance.GetChannelLabel();
					path += "/";
				}
				else if( m_bShadow || m_bShadowKr)
				{
					path += "shadow/";
					path += Interface.Instance.GetChannelLabel();
					path += "/";
				}
				else if(m_bUseCurrPath)
				{
					path += Interface.Instance.GetChannelLabel();
					path += "/";
					path += mClientVer;
					path += "/";
				}
				else
				{
					XDebug.Log("11");
					
					path += Interface.Instance.GetChannelLabel();
					path += "/";
				}

				path += "serverlist.xml";

				if (!Directory.Exists(Interface.Instance.GetWritePath("config")))
				{												
					Directory.CreateDirectory(Interface.Instance.GetWritePath("config"));
				}

				XDebug.Log("text " + path);
				
				if (_HttpDownload(path, Interface.Instance.GetWritePath("config/"), "serverlist.xml",true, true))
				{
					mTickCount = System.Environment.TickCount;
					UpdateState = 14;
					XDebug.Log("DOWNLOAD_SERVERLIST");
				}
			}
			
			IsUpdating = false;
		}

		public int GetCurrentState()
		{
			return UpdateState;
		}

		/// <summary>
		/// Hashes the file through XHttpDownload and compares upper-cased strings, so hex case
		/// differences do not matter; returns 1 on a match and 0 otherwise.
		/// </summary>
		private int _MD5Check(string str, string md5)
		{
			//采用MD5方式来检验传送数据是否正确
			string s = XHttpDownload.Instance._MD5Check(str);
			s = s.ToUpper();
			md5 = md5.ToUpper();
			if(s == md5) 
			{
				return 1;
			}
			else 
			{
				return 0;
			}
		}

		/// <summary>
		/// Runs on its own thread; after extraction it deletes the archive, sets progress to 1 and
		/// sets state 2, which the next IsUpdateState call acts on.
		/// </summary>
		protected void UnZipProcess()
		{
			mZipPorcess = 0.0f;

			XDebug.Log("UnZipProcess " + zipFileName);
			ZipExtractor zipExtractor = new ZipExtractor();
			
			zipExtractor.UnZipCoroutine(ZipExtractor.ZipTarget.ToCurrentDirctory, new string[] { zipFileName });
			
			// delete the pack
			if(System.IO.File.Exists(zipFileName))
			{
				System.IO.File.Delete(zipFileName);
			}
			
			mZipPorcess = 1.0f;

			UpdateState = 2;
			XDebug.Log("UNZIP_FINISH");
		}
		
		public int GetProgress()
		{
			// progress is a fraction, so 0.4567 becomes 4567 out of 10000.
			return (int)(XHttpDownload.Instance.progress*10000);
		}
		
		public int GetZipProgress()
		{
			return (int)(mZipPorcess*10000f);
		}
		
		/// <summary>
		/// Returns true at once for states 24, 25, 26, 11–13, 3, 17 and 14–16. In state 2 it
		/// promotes localinfo.xml_new and reruns CheckVersion. Otherwise it runs the network
		/// watchdog, then advances whichever of 8, 4 or 18 is current and returns IsUpdating;
		/// during state 1 (extraction running) it only returns IsUpdating. Exceptions are logged
		/// and clear IsUpdating.
		/// </summary>
		public bool IsUpdateState()
		{
			try
			{
				if (UpdateState == 24)
				{
					return true;
				}
				
				if ( UpdateState == 25 || UpdateState == 26)
				{
					return true;
				}
				
				if (UpdateState == 11 || UpdateState == 12 || UpdateState == 13)
				{
					return true;
				}
				
				if ( UpdateState == 3 )
				{
					return true;
				}
				
				if ( UpdateState == 17 )
				{
					return true;
				}
				
				if ( UpdateState == 14 || UpdateState == 15 || UpdateState == 16 )
				{
					return true;
				}

				if ( UpdateState == 2 )
				{
					string newinfoPath = Interface.Instance.GetUpdatePath("localinfo.xml_new");
					string oldinfoPath = Interface.Instance.GetUpdatePath("localinfo.xml");
					XDebug.Log(newinfoPath);
					XDebug.Log(oldinfoPath);
					// File.Move throws when the destination exists, so the old localinfo.xml is
					// deleted first.
					if (System.IO.File.Exists(newinfoPath)) {
						// del
						if (System.IO.File.Exists(oldinfoPath))
							System.IO.File.Delete(oldinfoPath);
						
						// move
						System.IO.File.Move(newinfoPath,oldinfoPath);
					}
					
					// check again
					CheckVersion();
					// continue update resource
					return true;
				}

				// Runs only for the states not handled above, so the watchdog covers the pack and
				// patch downloads and extraction.
				CheckDownLoad();
				
				if ( UpdateState == 8 )
				{
					IsUpdating = true;
					
					int ctime = System.Environment.TickCount;
					// && binds tighter than ||, so a downloader file error alone restarts, as does
					// 60 s with zero progress; either case starts the OnDowloadFirstPath download,
					// which moves to state 4.
					if ((ctime-mPatchStartTick)>=60*1000 && GetProgress() == 0 || XHttpDownload.Instance.bFileError)
					{
						OnDowloadFirstPath();
						return true;
					}
					
					int result = _CheckDownloadFinish();
					if( result == 1)
					{
						// unzip the patch
						UpdateState = 9;

						string md5value = string.Empty;
						string bvalue = string.Empty;
						if (m_LocalInfoNative.ContainsKey("version"))
						{
							m_LocalInfoNative.TryGetValue("version", out md5value);
						}
						if (m_LocalInfoUpdate.ContainsKey("version"))
						{
							m_LocalInfoUpdate.TryGetValue("version", out bvalue);
						}
						
						// Rebuilt from the raw version strings, with the update version first and
						// native second.
						zipFileName = string.Format("{0}/full{1}-{2}.zip", Interface.Instance.GetWritePath(""), bvalue, md5value);
						
						// States 9 here, 5 and 19 below are overwritten by 1 before the thread
						// starts, so callers never see them after this call.
						UpdateState = 1;
						XDebug.Log("UNZIPPING");
						System.Threading.Thread thread = new System.Threading.Thread(UnZipProcess);
						// The thread sets state 2 when done; until then later calls see state 1.
						thread.Start();
					}
				}
				
				if ( UpdateState == 4 )
				{
					IsUpdating = true;
					
					int ctime = System.Environment.TickCount;
					// After 60 s with no progress the first pack fails with state 6 and the method
					// returns false.
					if ((ctime-mPatchStartTick)>=60*1000 && GetProgress() == 0)
					{
						UpdateState = 6;
						XDebug.Log("DOWNLOAD_FirstPack_FAILED");
						IsUpdating = false;
						XDebug.Log("Download patch TIMEOUT!!!");
						return IsUpdating;
					}
					
					int result = _CheckDownloadFinish();
					if( result == 1)
					{
						// unzip the patch
						UpdateState = 5;

						string md5value = string.Empty;
						if (m_LocalInfoNative.ContainsKey("version"))
						{
							m_LocalInfoNative.TryGetValue("version", out md5value);
						}
						zipFileName = string.Format("{0}/{1}.zip", Interface.Instance.GetWritePath(""), md5value);
						
						UpdateState = 1;
						XDebug.Log("UNZIPPING");
						System.Threading.Thread thread = new System.Threading.Thread(UnZipProcess);
						thread.Start();
					}
				}
				
				if ( UpdateState == 18 )
				{
					IsUpdating = true;
					
					int ctime = System.Environment.TickCount;
					// Patches get 30 s to show any progress before failing with state 20.
					if ((ctime-mPatchStartTick)>=30*1000 && GetProgress() == 0)
					{
						UpdateState = 20;
						XDebug.Log("DOWNLOAD_PATCH_FAILED");
						IsUpdating = false;
						XDebug.Log("Download patch TIMEOUT!!!");
						return IsUpdating;
					}
					
					int result = _CheckDownloadFinish();
					if( result == 1)
					{
						string patchName = "";
						m_NewVerInfo.TryGetValue("PatchName", out patchName);
						// Rechecked because the name is joined into the local file path below.
						if (!IsPlainFileName(patchName))
						{
							UpdateState = 20;
							XDebug.Log("DOWNLOAD_PATCH_FAILED");
							IsUpdating = false;
							XDebug.Log("Invalid patch name!!!");
							return IsUpdating;
						}
						string patchDownloadFile = string.Format("{0}/{1}", Interface.Instance.GetWritePath(""), patchName);
						// A missing file returns false but leaves state 18, so the next call
						// checks again.
						if (!System.IO.File.Exists(patchDownloadFile))
						{
							IsUpdating = false;
							XDebug.Log("Download patch failed!!! (File does NOT exist)");
							return IsUpdating;
						}
						
						string hashMd5 = "";
						if (m_NewVerInfo.ContainsKey("MD5"))
							m_NewVerInfo.TryGetValue("MD5", out hashMd5);
						
						if (m_NewVerInfo.ContainsKey("FilesCount"))
						{
							string fileCntStr = string.Empty;
							m_NewVerInfo.TryGetValue("FilesCount", out fileCntStr);
	
							// Non-numeric FilesCount throws; the catch below logs it and clears
							// IsUpdating.
							nUpdateFileCnt = int.Parse(fileCntStr);
						}

						XDebug.Log(patchDownloadFile + " " + hashMd5);
						// Without an MD5 key the expected hash stays empty and is compared as
						// such.
						if (_MD5Check(patchDownloadFile ,hashMd5)==0)
						{
							UpdateState = 20;
							XDebug.Log("DOWNLOAD_PATCH_FAILED");
							IsUpdating = false;
							XDebug.Log("MD5 Check failed!!!");
							return IsUpdating;
						}
						
						// unzip the patch
						UpdateState = 19;
						XDebug.Log("DOWNLOAD_PATCH_FINISH");
						
						zipFileName = patchDownloadFile;
						UpdateState = 1;
						XDebug.Log("UNZIPPING");
						System.Threading.Thread thread = new System.Threading.Thread( UnZipProcess );
						thread.Start();
					}
					else
					{
						// 0 means still downloading; any other truncated progress besides 1 is
						// treated as a failed download.
						if (result != 0)
						{
							XDebug.Log("Pre:" + result);
							UpdateState = 20;
							XDebug.Log("DOWNLOAD_PATCH_FAILED");
							IsUpdating = false;
							XDebug.Log("Download patch failed!!!  (ret != 0)");
						}
					}
				}
			}
			catch(Exception ex)
			{
				IsUpdating = false;
				XDebug.Log("IsUpdateState Exception:" + ex.ToString()+ex.Message);
			}

			return IsUpdating;
		}

		/// <summary>
		/// Always assigns a fresh dictionary first, so callers get an empty one when the file is
		/// missing, empty, unreadable or lacks the platform element. The element name is "local" +
		/// platform code, with the SDK platform appended only when IsCydia is true; codes "1" and
		/// "2" give "local12" there and "local1" elsewhere.
		/// </summary>
		private void LoadLocalInfo(out Dictionary<string,string> pInfo, bool bNativeInfo) 
		{
			pInfo = new Dictionary<string,string>();
			
			string path = string.Empty;
			if (bNativeInfo)
			{
				path = Interface.Instance.GetNativePath("localinfo.xml");
			}
			else 
			{
				path = Interface.Instance.GetUpdatePath("localinfo.xml");
			}
			
			// check exited
			if (!File.Exists(path))
			{
				if (bNativeInfo) XDebug.Log("LoadLocalInfo error: can't find {0}" + path);
				return;
			}
			
			try
			{
				// read all string
				var wnr = File.OpenText(path);
				string all = wnr.ReadToEnd();
				wnr.Close();
				if (all.Length == 0) return;
				
				// convent to security element
				SecurityParser card = new SecurityParser();
				card.LoadXml(all.ToString());
				SecurityElement sec = card.ToXml();
				
				string platformLocal = string.Format("local{0}{1}", Interface.Instance.GetPlatformCode(), Interface.Instance.GetSDKPlatform());
				if (!Interface.Instance.IsCydia())
				{
					platformLocal = "local" + Interface.Instance.GetPlatformCode();
				}
				
				SecurityElement newsec2 = sec.SearchForChildByTag(platformLocal);
				if (newsec2 == null)
				{
					XDebug.Log("LoadLocalInfo: can't find key {0}!!!" + platformLocal);
					return;
				}
				
				foreach (SecurityElement child in newsec2.Children)
				{
					// A child without text throws here; the catch logs it and the dictionary keeps
					// the entries read before it.
					pInfo[child.Tag.Trim()] = child.Text.Trim();
				}
			}
			catch (Exception ex)
			{
				Logger.ErrorFormat("Load localinfo Exception: {0} / {1}", ex.ToString(), ex.Message);
			}
		}

		/// <summary>
		/// Rejects empty names, "." and "..", anything GetFileName would shorten such as "../x.zip"
		/// or "a/b.zip", and names with invalid file-name characters.
		/// </summary>
		private static bool IsPlainFileName(string name)
		{
			return !string.IsNullOrEmpty(name)
				&& name != "." && name != ".."
				&& name == Path.GetFileName(name)
				&& name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
		}

		/// <summary>
		/// Callers change state only when this returns true; the two flags are passed true for the
		/// small XML files and false for zip archives.
		/// </summary>
		private bool _HttpDownload(string url, string writePath, string fileName, bool bNewFile, bool bSmallFile)
		{
			XDebug.Log("DOWNLOAD " + url);
			return XHttpDownload.Instance.DownLoadFile(url, fileName, writePath, bNewFile, bSmallFile);
		}

		public int _CheckDownloadFinish()
		{
			// Truncation makes 0.99 read as 0 (still running) and 1.0 as 1 (finished).
			return (int)XHttpDownload.Instance.progress;
		}

		public bool CheckQAMode()
		{
			// The flag short-circuits; otherwise the qa_test.xml marker left by EnterQAMode
			// decides.
			if (m_bQAMode) return true;
			
			string qafile_writepath = string.Empty;
			qafile_writepath = Interface.Instance.GetWritePath("qa_test.xml");
			if (File.Exists(qafile_writepath))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// With no update info, starts the first pack, or on a carrier data network parks in state
		/// 3 without downloading, and returns true. When the update version is older than native,
		/// including an update file with no version (read as 0), starts the full package and
		/// returns true. Otherwise returns false and changes no state.
		/// </summary>
		public bool TWIosFirstCheckVersion()
		{
			bool result = false;
			bool result2 = false;
			
			LoadLocalInfo( out m_LocalInfoNative, true);
			LoadLocalInfo( out m_LocalInfoUpdate, false);
						
			uint curVersion = 0;
			string str = string.Empty;
			if (m_LocalInfoNative.ContainsKey("version"))
			{
				m_LocalInfoNative.TryGetValue("version", out str);
				if (!string.IsNullOrEmpty(str))
				{
					curVersion = Convert.ToUInt32(str);
				}
			}
			
			if (m_LocalInfoUpdate.Count== 0)
			{
				XDebug.Log("m_LocalInfoUpdate is null");
				result = true;
			}
			else
			{
				uint updateVersionN = 0;
				str = string.Empty;
				if (m_LocalInfoUpdate.ContainsKey("version"))
				{
					m_LocalInfoUpdate.TryGetValue("version", out str);
					if (!string.IsNullOrEmpty(str))
					{
						updateVersionN = Convert.ToUInt32(str);
					}
				}
				if (updateVersionN<curVersion)
				{
					XDebug.Log("curVersion" + updateVersionN + " " + curVersion);
					result2 = true;
				}
			}
			
			
			if (result2)
			{	
				OnDowloadPackageUpdatePath();
				return result2;
			}
			else
			{
				if (result)
				{
					if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
					{
						UpdateState = 3;
					}
					else
					{
						OnDowloadFirstPath();
					}
				}
				return result;
			}
		}
		
		public bool CheckVersion()
		{
			try
			{
				// 是否QA环境
				if (CheckQAMode())
				{
					m_bQAMode = true;  
				}
				else
				{
					m_bQAMode = false;
				}
				
				IsUpdating = false;
				
				LoadLocalInfo( out m_LocalInfoNative, true);
				LoadLocalInfo( out m_LocalInfoUpdate, false);
				
				if (m_LocalInfoNative.Count > 0) 
				{
					if (m_LocalInfoUpdate.Count > 0) 
					{
						uint curVersion = 0;
						uint updateVersion = 0;
						
						string str = string.Empty;
						if (m_LocalInfoNative.ContainsKey("version"))
						{
							m_LocalInfoNative.TryGetValue("version", out str);
							if (!string.IsNullOrEmpty(str))
							{
								curVersion = Convert.ToUInt32(str);
							}
						}
						XDebug.Log("Native Ver: " + curVersion);
						
						str = string.Empty;
						if (m_LocalInfoUpdate.ContainsKey("version"))
						{
							m_LocalInfoUpdate.TryGetValue("version", out str);
							if (!string.IsNullOrEmpty(str))
							{
								updateVersion = Convert.ToUInt32(str);
							}
						}
						XDebug.Log("Update Ver: " + updateVersion);
														
						if (curVersion>updateVersion || Interface.Instance.IsUnZip())
						{
							XDebug.Log("CheckVersion Info: We need delete all data in documents because of update method");
							string lpath = Interface.Instance.GetUpdatePath("");
							if (Directory.Exists(lpath) )
							{
								XDebug.Log("android 1");

								// These channels keep the existing update folder but still go
								// through FirstUnZip below.
								if (Interface.Instance.GetChannelLabel() == "taiwan" 
									|| Interface.Instance.GetChannelLabel() == "taiwan1" 
									|| Interface.Instance.GetChannelLabel() == "taiwan11" 
									|| Interface.Instance.GetChannelLabel() == "taiwan21" 
									|| Interface.Instance.GetChannelLabel() == "KOREAN" 
									|| Interface.Instance.GetChannelLabel() == "KOREAN1" )
								{
									XDebug.Log("CheckVersion Info: NO delete file");
								}
								else
								{
									XDebug.Log("CheckVersion Info: delete file");
									Directory.Delete(lpath, true);
								}									
								
								IsUpdating = true;
								m_bSetup = true;
								
								UpdateState = 1;
								Interface.Instance.FirstUnZip();

								return true;
							}
							else XDebug.Log("CheckVersion Error: We can't find  " + lpath);
						}
						else
						{
							// Assigns the same dictionary object, so both fields now refer to the
							// update info.
							m_LocalInfoNative = m_LocalInfoUpdate;
						}
					}
				}
				else
				{
					XDebug.Log("CheckVersion: Can't Read Native Local Info!!!");
					
					IsUpdating = true;
					m_bSetup = true;
					
					UpdateState = 1;
					Interface.Instance.FirstUnZip();
					
					return true;
				}


				
				//check version
				if (!m_LocalInfoNative.ContainsKey("UpdateInfoURL1")) {Logger.Error("CheckVersion: Local Info has NOT key UpdateInfoURL1");  }
				else
				{
					bool bCheckNeed = true;
					if( m_LocalInfoNative.ContainsKey("CheckVersion") )
					{
						string value = string.Empty;
						m_LocalInfoNative.TryGetValue("CheckVersion", out value);
						if (!string.IsNullOrEmpty(value))
						{
							uint bCheck = Convert.ToUInt32(value);
							if( bCheck == 0 )
							{
								bCheckNeed = false;
							}
						}
					}
					if( bCheckNeed )	
					{
						string path = "";
						m_LocalInfoNative.TryGetValue("UpdateInfoURL1", out path);
						
						if (m_LocalInfoNative.ContainsKey("version"))
						{
							m_LocalInfoNative.TryGetValue("version", out mClientVer);
	
							if (m_bQAMode)
							{
								path = path + "qa/" + Interface.Instance.GetChannelLabel() + "/"+ mClientVer +"/updateinfo.xml";
							}
							else
							{
								path = path + Interface.Instance.GetChannelLabel() + "/"+ mClientVer +"/updateinfo.xml";
							}
							string updateInfo = Interface.Instance.GetWritePath("updateinfo.xml");
							// Removing the old file keeps DownloadUpdateInfoFinish from reading a
							// stale copy if the new download fails.
							if (File.Exists(updateInfo))
							{
								File.Delete(updateInfo);
							}
							
							// init dir
							if (!Directory.Exists(Interface.Instance.GetWritePath("")))
							{												
								Directory.CreateDirectory(Interface.Instance.GetWritePath(""));
							}
							if (_HttpDownload(path, Interface.Instance.GetWritePath(""), "updateinfo.xml",true, true))
							{
								UpdateState = 11;
								XDebug.Log("DOWNLOAD_UPDATEINFO");
								
								mTickCount = System.Environment.TickCount;
							}
						}
					}
					else
					{
						// pass update_info
						UpdateState = 24;
					}
					// m_bShadow is only set by DownloadUpdateInfoFinish, so this acts on a flag
					// from an earlier updateinfo parse in the same run.
					if(AutoPath.Instance.m_bShadow) PlayerPrefs.DeleteAll();
				}
			}
			catch(Exception ex)
			{
				Logger.ErrorFormat("CheckVersion: {0} / {1}", ex.ToString(), ex.Message);
				IsUpdating = false;
			}
			return true;
		}
	}
}

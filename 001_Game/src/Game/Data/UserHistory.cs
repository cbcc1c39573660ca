/*
 * Keeps one shared record of saved login accounts, per-role data strings, four first-time flags
 * and a few client settings, and saves it to an XML file under the asset-bundle write path. Read
 * fills the fields from that file using Mono's SecurityParser, and Write rebuilds the whole
 * document from memory and overwrites the file. The Add and Remove methods keep each list
 * newest-first with at most five entries, and call Write at once so each change is saved. The
 * getters treat entry 0 of UserLogins as the current account.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.IO;
using log4net;

namespace Game.Data
{
    /// <summary>
    /// Represents a user's login history and latest server 
    /// </summary>
    public class UserHistory
    {
        /// <summary>
        /// Relative path that both Read and Write pass through AssetBundleManager.GetWritePath, so
        /// both use the same file.
        /// </summary>
        private const string UserHistoryPath = "config/user/userhistory.xml";

		/// <summary>
		/// Created eagerly; the private constructor means every caller shares this one instance and
		/// its lists.
		/// </summary>
		private static readonly UserHistory instance = new UserHistory();
		public static UserHistory Instance
		{
			get
			{
                return instance;
			}
		}
        private static readonly log4net.ILog Log = LogManager.GetLogger(typeof(UserHistory));

        public int Announcement { get; set; }

        public int Cutscene { get; set; }

        public string ServerName { get; set; }

		/// <summary>
		/// The first-time flags start true, and Read sets a flag back to true whenever its element
		/// is missing.
		/// </summary>
		public bool bFirstLaunch = true;

		public bool bFirstContract = true;
		public bool bFirstLogin = true;

		public bool bFirstEnterWorld = true;

		/// <summary>
		/// Newest first and at most five entries, kept that way by AddUserLogin and by Read's
		/// five-slot loop; index 0 is the current account.
		/// </summary>
		public List<LoginAccount> UserLogins = new List<LoginAccount>();
        /// <summary>
        /// Follows the same newest-first, five-entry rule as UserLogins, with entries matched by
        /// UserId.
        /// </summary>
        public List<UserRoleData> RoleDatas = new List<UserRoleData>();

        /// <summary>
        /// Leaves empty lists, an empty server name and zero counters until Read loads saved
        /// values.
        /// </summary>
        private UserHistory()
		{
            UserLogins.Clear();
            RoleDatas.Clear();
            ServerName = string.Empty;
            Announcement = 0;
            Cutscene = 0;
		}

        /// <summary>
        /// A missing file or an empty file returns early and leaves every field as it was.
        /// </summary>
        public void Read()
        {
			string path = AssetBundleManager.GetWritePath(UserHistoryPath);
            if (!File.Exists(path))
				return;

            // The whole file is read into memory, and the finally block closes the reader even if
            // ReadToEnd throws.
            StreamReader r = File.OpenText(path);
            string info;
            try
            {
                info = r.ReadToEnd();
            }
            finally
            {
                r.Close();
            }
            if (info.Length == 0)
                return;

            Mono.Xml.SecurityParser parser = new Mono.Xml.SecurityParser();
            parser.LoadXml(info.ToString());
            SecurityElement root = parser.ToXml();
            if (root == null)
                return;

			SecurityElement firstlaunch = root.SearchForChildByTag("FirstLaunch");
			if (firstlaunch != null)
				bFirstLaunch = bool.Parse(firstlaunch.Attribute("value"));
			else
				bFirstLaunch = true;

			SecurityElement firstcontract = root.SearchForChildByTag("FirstContract");
			if (firstcontract != null)
				bFirstContract = bool.Parse(firstcontract.Attribute("value"));
			else
				bFirstContract = true;

			SecurityElement firstlogin = root.SearchForChildByTag("FirstLogin");
			if (firstlogin != null)
				bFirstLogin = bool.Parse(firstlogin.Attribute("value"));
			else
				bFirstLogin = true;

			SecurityElement firstenterworld = root.SearchForChildByTag("FirstEnterWorld");
			if (firstenterworld != null)
				bFirstEnterWorld = bool.Parse(firstenterworld.Attribute("value"));
			else
				bFirstEnterWorld = true;

			// Only slots 0 to 4 are probed by tag name; for i = 2 these are username2,
			// UserPassword2, UserNote2 and FastLogin2. Slots above 4 in the file are ignored.
			UserLogins.Clear();
			for (int i = 0; i < 5; i++)
			{
                LoginAccount login = new LoginAccount();

				string reference = string.Format("username{0}", i);
				SecurityElement username = root.SearchForChildByTag(reference);
                if (username != null)
                {
                    login.UserName = username.Attribute("value");
                }

				reference = string.Format("UserPassword{0}", i);
				SecurityElement userpass = root.SearchForChildByTag(reference);
				if (userpass != null)
				{
                    login.Password = userpass.Attribute("value");
				}

                reference = string.Format("UserNote{0}", i);
                SecurityElement usernote = root.SearchForChildByTag(reference);
				if (usernote != null)
				{
					login.UserNote = usernote.Attribute("value");
				}

				reference = string.Format("FastLogin{0}", i);
				SecurityElement fastlogin = root.SearchForChildByTag(reference);
				if (fastlogin != null)
				{
					login.bFastLogin = int.Parse(fastlogin.Attribute("value"));
				}

				// An entry is kept only if it has a name and either a password or FastLogin equal
				// to 1; for example, name "a" with an empty password and FastLogin 0 is dropped.
				// Kept entries are packed with no gaps.
				if (!string.IsNullOrEmpty(login.UserName) && (!string.IsNullOrEmpty(login.Password) || login.bFastLogin == 1))
                {
					UserLogins.Add(login);
                }
			}

            // Each slot is read on its own, so a missing roleid1 does not stop roleid2 from
            // loading; an entry needs both its id and its data.
            RoleDatas.Clear();
			for (int i = 0; i < 5; i++)
			{
                UserRoleData user = new UserRoleData();

                string reference = string.Format("roleid{0}", i);
                SecurityElement account = root.SearchForChildByTag(reference);
				if (account != null)
				{
                    user.UserId = account.Attribute("value");
				}

                reference = string.Format("roledata{0}", i);
				SecurityElement data = root.SearchForChildByTag(reference);
				if (data != null)
				{
                    user.RoleData = data.Attribute("value");
				}

				if (!string.IsNullOrEmpty(user.UserId) && !string.IsNullOrEmpty(user.RoleData))
				{
                    RoleDatas.Add(user);
				}
			}

            // These tags are found by scanning every child, so if a tag appears more than once,
            // the last value wins. Convert.ToInt32 returns 0 when the value attribute is missing.
            foreach (System.Object obj in root.Children)
            {
                SecurityElement element = (SecurityElement) obj;
                if (element.Tag == "servername")
                {
                    ServerName = element.Attribute("value");
                }
                if (element.Tag == "announcement")
                {
                    Announcement = Convert.ToInt32(element.Attribute("value"));
                }
                if (element.Tag == "cutscene")
                {
                    Cutscene = Convert.ToInt32(element.Attribute("value"));
                }
                if (element.Tag == "showstats")
                {
                    string value = element.Attribute("value");
                    // Only the exact text "True", which is what bool.ToString gives in Write, sets
                    // the pause; nothing here ever clears it.
                    if (!string.IsNullOrEmpty(value) && value == "True")
                    {
                        TimeKeeper.Instance.IsPaused = true;
                    }
                }
            }
        }

        public void Write()
        {
            // Every failure in this block, including directory creation and file I/O, is logged
            // instead of thrown, so callers such as AddUserLogin do not learn that the save
            // failed.
            try
            {
				string path = AssetBundleManager.GetWritePath(UserHistoryPath);
                string directory = System.IO.Path.GetDirectoryName(path);
                // Creates the config directory the first time anything is saved.
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The document is built from scratch on each call, so entries removed from the
                // lists also disappear from the file.
                SecurityElement root = new SecurityElement("root");

				SecurityElement firstlaunch = new SecurityElement("FirstLaunch");
				firstlaunch.AddAttribute("value", bFirstLaunch.ToString());
				root.AddChild(firstlaunch);

				SecurityElement firstcontract = new SecurityElement("FirstContract");
				firstcontract.AddAttribute("value", bFirstContract.ToString());
				root.AddChild(firstcontract);

				SecurityElement firstlogin = new SecurityElement("FirstLogin");
				firstlogin.AddAttribute("value", bFirstLogin.ToString());
				root.AddChild(firstlogin);

				SecurityElement firstenterworld = new SecurityElement("FirstEnterWorld");
				firstenterworld.AddAttribute("value", bFirstEnterWorld.ToString());
				root.AddChild(firstenterworld);

				// Slot numbers follow list order, so the newest account is written as username0
				// and Read loads it first.
				for (int i = 0; i < UserLogins.Count; i++)
				{
                    string reference = string.Format("username{0}", i);
					SecurityElement username = new SecurityElement(reference);
					// A null name, password or note is written as an empty string; Read skips
					// empty values, so such fields come back null.
					username.AddAttribute("value", SecurityElement.Escape(UserLogins[i].UserName ?? string.Empty));
					root.AddChild(username);

                    reference = string.Format("UserPassword{0}", i);
					SecurityElement userpassowrd = new SecurityElement(reference);
					userpassowrd.AddAttribute("value", SecurityElement.Escape(UserLogins[i].Password ?? string.Empty));
                    root.AddChild(userpassowrd);

                    reference = string.Format("UserNote{0}", i);
                    SecurityElement usernote = new SecurityElement(reference);
					usernote.AddAttribute("value", SecurityElement.Escape(UserLogins[i].UserNote ?? string.Empty));
					root.AddChild(usernote);

					reference = string.Format("FastLogin{0}", i);
					SecurityElement fastlogin = new SecurityElement(reference);
					fastlogin.AddAttribute("value", UserLogins[i].bFastLogin.ToString());
					root.AddChild(fastlogin);
				}

				for (int i = 0; i < RoleDatas.Count; i++)
				{
                    string reference = string.Format("roleid{0}", i);
                    SecurityElement account = new SecurityElement(reference);
                    account.AddAttribute("value", RoleDatas[i].UserId);
                    root.AddChild(account);

					reference = string.Format("roledata{0}", i);
					SecurityElement data = new SecurityElement(reference);
					data.AddAttribute("value", SecurityElement.Escape(RoleDatas[i].RoleData ?? string.Empty));
					root.AddChild(data);
				}

                SecurityElement sename = new SecurityElement("servername");
				sename.AddAttribute("value", ServerName);
				root.AddChild(sename);

                SecurityElement serev = new SecurityElement("announcement");
                serev.AddAttribute("value", Announcement.ToString());
                root.AddChild(serev);

                SecurityElement serevideo = new SecurityElement("cutscene");
                serevideo.AddAttribute("value", Cutscene.ToString());
                root.AddChild(serevideo);

                // showstats is written only while paused; when it is absent, Read leaves IsPaused
                // unchanged.
                if (TimeKeeper.Instance.IsPaused)
                {
                    SecurityElement serdebugstats = new SecurityElement("showstats");
                    serdebugstats.AddAttribute("value", TimeKeeper.Instance.IsPaused.ToString());
                    root.AddChild(serdebugstats);
                }

                // Opening StreamWriter on the path overwrites any existing file.
                StreamWriter w = new StreamWriter(path);
                try
                {
                    w.Write(root.ToString());
                }
                finally
                {
                    w.Close();
                }

			} catch (System.Exception exception) {
                Log.ErrorFormat("UserHistory Write Exception: {0} / {1}", exception.ToString(), exception.Message);
			}
        }

		/// <summary>
		/// This getter and the next four use entry 0 only; with no accounts they return null, or 0
		/// for the fast-login flag.
		/// </summary>
		public string GetCurUserName()
		{
			if (UserLogins.Count > 0)
			{
				return UserLogins[0].UserName;
			}
			return null;
		}

		public int CurUserIsFastLogin()
		{
			if (UserLogins.Count > 0)
			{
				return UserLogins[0].bFastLogin;
			}
			return 0;
		}

		public string GetCurUserPassword()
		{
			if (UserLogins.Count > 0)
			{
				return UserLogins[0].Password;
			}
			return null;
		}
        
		/// <summary>
		/// Does nothing when no account is saved; otherwise it saves the note at once.
		/// </summary>
		public void SetCurUserNote(string notes)
		{
			if (UserLogins.Count > 0)
			{
				UserLogins[0].UserNote = notes;
				Write();
			}
		}

        public string GetCurUserNote()
		{
			if (UserLogins.Count > 0)
			{
                return UserLogins[0].UserNote;
			}
			return null;
		}

		/// <summary>
		/// Returns the first entry whose id matches, or an empty string rather than null when none
		/// matches.
		/// </summary>
		public string GetRoleData(string id)
		{
			foreach (UserRoleData data in RoleDatas)
			{
				if (data.UserId == id)
				{
					return data.RoleData;
				}
			}

			return "";
		}

		/// <summary>
		/// Replaces or inserts: an old entry with this id is removed, the oldest entry is dropped
		/// if five remain, and the new entry goes to the front. With five entries and this id at
		/// index 2, removing it leaves four, so nothing else is dropped.
		/// </summary>
		public void AddRoleData(string id, string data)
		{
			if (string.IsNullOrEmpty(id))
				return;

            foreach (UserRoleData role in RoleDatas)
			{
				if (role.UserId == id)
				{
                    RoleDatas.Remove(role);
					// The break is needed because removing from a List during foreach makes the
					// next step of the loop throw.
					break;
				}
			}

			if (RoleDatas.Count == 5)
			{
                RoleDatas.RemoveAt(4);
			}

            UserRoleData user = new UserRoleData();
			user.UserId = id;
            user.RoleData = data;
            RoleDatas.Insert(0, user);

			Write();
		}

		/// <summary>
		/// Works like AddRoleData; if the name is already saved, the stored fast-login flag
		/// replaces the argument, while the new password is used.
		/// </summary>
		public void AddUserLogin(string name, string password, int bFastLogin)
		{
			if (string.IsNullOrEmpty(name))
				return;

			foreach (LoginAccount t in UserLogins)
			{
				if (t.UserName == name)
				{
					bFastLogin = t.bFastLogin;
					UserLogins.Remove(t);
					break;
				}
			}

			if (UserLogins.Count == 5)
			{
				UserLogins.RemoveAt(4);
			}

			LoginAccount login = new LoginAccount();
			login.UserName = name;
            login.Password = password;
            login.bFastLogin = bFastLogin;
			UserLogins.Insert(0, login);

			Write();
		}

		/// <summary>
		/// Removes the first entry with this name, and calls Write even when no entry matched.
		/// </summary>
		public void RemoveUserName(string name)
		{
			if (string.IsNullOrEmpty(name))
				return;
			foreach (LoginAccount t in UserLogins)
			{
				if (t.UserName == name)
				{
					UserLogins.Remove(t);
					break;
				}
			}
			Write();
		}

    }
}

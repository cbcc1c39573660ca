/*
 * Keeps the login server lists and related settings, parsed from XML. Init must run first. It
 * loads a bundled test-server list, then the local server list, and falls back to a bundled
 * default list when the local one yields no areas. Every load funnels into ParseServerList. That
 * method always adds areas to the shared areas list, so LoadTestServers moves the list it parsed
 * into testAreas and starts a fresh one. The recommend ids, APITW settings, registration server
 * and announcements are shared across loads: whichever file parsed later overwrites them.
 * Recommend ids are the exception, adding up until a reset.
 */
namespace Game.Data
{
    using Game;
    using Game.Common;
    using Game.UI;
    using log4net;
    using Mono.Xml;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security;
    using UnityEngine;

    public class ServerListManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ServerListManager));
        /// <summary>
        /// Created eagerly by the static initializer; the private constructor keeps Instance as the
        /// only way to reach it.
        /// </summary>
        private static readonly ServerListManager instance = new ServerListManager();
        private const string ConfigPath = "config/serverlist.xml";
        private AnnouncementData m_Announcements = new AnnouncementData();
        /// <summary>
        /// This one object is reused across loads: each regserver element overwrites its host,
        /// name, id, ports and description, but never sets its IsTest or State.
        /// </summary>
        public ServerInfo regserverInfo = new ServerInfo();
        private APITWData m_APITW = new APITWData();
        private List<ServerArea> areas = new List<ServerArea>();
        /// <summary>
        /// Filled only by LoadTestServers, which hands over the list it parsed; FindServerByName
        /// and GetTestAreaByIndex read it.
        /// </summary>
        private List<ServerArea> testAreas = new List<ServerArea>();
        /// <summary>
        /// Ids from recommend elements, in file order. LoadTestServers and LoadDefault clear it,
        /// but Load does not, so ids from the test file and the local file pile up in one list.
        /// </summary>
        private List<uint> m_RecommendServer = new List<uint>();

        private ServerListManager()
        {
        }

        public ServerArea GetAreaByIndex(int areaIndex)
        {
            if ((areaIndex >= 0) && (areaIndex < this.areas.Count))
            {
                return this.areas[areaIndex];
            }
            return null;
        }

        /// <summary>
        /// Searches only the regular areas, never testAreas. A negative serverID becomes a huge
        /// uint after the cast, so it never matches, because ids are parsed as ushort. Out-of-range
        /// indexes and unknown ids both return null.
        /// </summary>
        public ServerInfo GetServerDataByID(int areaIndex, int serverID)
        {
            if ((areaIndex >= 0) && (areaIndex < this.areas.Count))
            {
                if (this.areas[areaIndex].servers.ContainsKey((uint) serverID))
                {
                    return this.areas[areaIndex].servers[(uint) serverID];
                }
            }
            return null;
        }

        /// <summary>
        /// Regular areas are searched before test areas, and the first server whose Name equals the
        /// argument wins. Uniqueness is checked only for ids within one area, so two areas may
        /// share a name.
        /// </summary>
        public ServerInfo FindServerByName(string name)
        {
            foreach (ServerArea a in this.areas)
            {
                foreach (KeyValuePair<uint, ServerInfo> pair in a.servers)
                {
                    if (name == pair.Value.Name)
                    {
                        return pair.Value;
                    }
                }
            }
            foreach (ServerArea a2 in this.testAreas)
            {
                foreach (KeyValuePair<uint, ServerInfo> pair2 in a2.servers)
                {
                    if (name == pair2.Value.Name)
                    {
                        return pair2.Value;
                    }
                }
            }
            return null;
        }

        public ServerArea GetTestAreaByIndex(int areaIndex)
        {
            if ((areaIndex >= 0) && (areaIndex < this.testAreas.Count))
            {
                return this.testAreas[areaIndex];
            }
            return null;
        }

        /// <summary>
        /// The recommended id is looked up inside the one area given. If that area does not hold
        /// the server, the result is null even when another area does.
        /// </summary>
        public ServerInfo GetRecommendServerByIndex(int areaIndex, int index)
        {
            if (((this.RecommendServers != null) && (index >= 0)) && (index < this.RecommendServers.Count))
            {
                return this.GetServerDataByID(areaIndex, (int) this.RecommendServers[index]);
            }
            return null;
        }

        /// <summary>
        /// Order matters. LoadTestServers must run first because it parses through the shared areas
        /// list and then empties it, and Load clears areas again before its own parse. The method
        /// returns true even when both the local and default lists fail.
        /// </summary>
        public bool Init()
        {
            this.LoadTestServers();
            // Load reports failure when it ends with no areas. The user is then shown a localized
            // error text, and the bundled default list is parsed in its place.
            if (!this.Load())
            {
                DlgBase<FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(TextManager.Instance.GetLocalString("Login_ServerListError"));
                this.LoadDefault();
            }
            return true;
        }

        /// <summary>
        /// Reads the local serverlist.xml. A missing file returns false at once. Any exception is
        /// logged, and the result is still decided by how many areas were added before it.
        /// </summary>
        private bool Load()
        {
            this.areas.Clear();
            try
            {
                string path = AssetBundleManager.GetLocalPath("config/serverlist.xml");
                if (!File.Exists(path))
                {
                    return false;
                }
                StreamReader reader = File.OpenText(path);
                string str2 = reader.ReadToEnd();
                reader.Close();
                SecurityParser parser = new SecurityParser();
                parser.LoadXml(str2.ToString());
                SecurityElement se = parser.ToXml();
                this.ParseServerList(se);
            }
            catch (Exception exception)
            {
                object[] args = new object[] { exception.ToString(), exception.Message };
                log.ErrorFormat("ServerConfig Load Exception: {0} / {1}", args);
            }
            // A file that parses but holds no area with at least one server counts as failure. An
            // exception thrown after one area was already added still counts as success.
            return (this.areas.Count > 0);
        }

        /// <summary>
        /// Used only as the fallback from Init. Clearing the recommend ids here drops those that
        /// came from the test file. Errors are only logged, so areas may end up empty.
        /// </summary>
        private void LoadDefault()
        {
            this.areas.Clear();
            this.m_RecommendServer.Clear();
            try
            {
                TextAsset asset = Resources.Load("config/serverlist") as TextAsset;
                if (null != asset)
                {
                    SecurityParser parser = new SecurityParser();
                    parser.LoadXml(asset.text);
                    SecurityElement se = parser.ToXml();
                    this.ParseServerList(se);
                }
            }
            catch (Exception exception)
            {
                object[] args = new object[] { exception.ToString(), exception.Message };
                log.ErrorFormat("ServerConfig LoadDefault Exception: {0} / {1}", args);
            }
        }

        /// <summary>
        /// Parses the test list from Resources into the shared areas list. It then makes that list
        /// the test areas and gives the regular lists a new empty one. The test file also sets the
        /// recommend ids and shared settings, which later loads may overwrite.
        /// </summary>
        private void LoadTestServers()
        {
            this.testAreas.Clear();
            this.m_RecommendServer.Clear();
            try
            {
                TextAsset asset = Resources.Load("config/testserver") as TextAsset;
                if (null != asset)
                {
                    SecurityParser parser = new SecurityParser();
                    parser.LoadXml(asset.text);
                    SecurityElement se = parser.ToXml();
                    this.ParseServerList(se);
                }
            }
            catch (Exception exception)
            {
                object[] args = new object[] { exception.ToString(), exception.Message };
                log.ErrorFormat("ServerConfig Load Exception: {0} / {1}", args);
            }
            // This handover happens even after an exception, so any areas parsed before the
            // failure still become test areas.
            this.testAreas = this.areas;
            this.areas = new List<ServerArea>();
        }

        /// <summary>
        /// Handles the root's direct children by tag: apitw, recommend, regserver, area and
        /// announcement. Each of these can appear more than once, and the later one wins. An
        /// exception from a missing or malformed attribute stops the whole parse, and the caller's
        /// catch logs it. Results from earlier children are kept.
        /// </summary>
        private void ParseServerList(SecurityElement SE)
        {
            foreach (SecurityElement element in SE.Children)
            {
                // Each apitw element replaces the whole settings object. Convert.ToInt32 turns a
                // missing gameid, which arrives as a null string, into 0.
                if (element.Tag == "apitw")
                {
                    this.m_APITW = new APITWData();
                    this.m_APITW.m_UrlName =element.Attribute("name");
                    string str = element.Attribute("gameid");
                    this.m_APITW.m_GameID = Convert.ToInt32(str);
                    this.m_APITW.m_GameKey = element.Attribute("gamekey");
                    this.m_APITW.m_GameIV = element.Attribute("gameiv");
                    this.m_APITW.m_APKID = element.Attribute("apkid");
                }
                if (element.Tag == "recommend")
                {
                    foreach (SecurityElement element2 in element.Children)
                    {
                        if (element2.Tag == "server")
                        {
                            string str2 = element2.Attribute("id");
                            // Ids are added without a duplicate check, so one id listed twice
                            // appears twice in RecommendServers.
                            this.RecommendServers.Add(Convert.ToUInt32(str2));
                        }
                    }
                }
                if (element.Tag == "regserver")
                {
                    this.regserverInfo.Host = element.Attribute("host");
                    this.regserverInfo.Name = element.Attribute("name");
                    string str3 = element.Attribute("id");
                    this.regserverInfo.Id = Convert.ToUInt16(str3);
                    this.regserverInfo.Ports = new List<int>();
                    // The port attribute may hold several numbers separated by '|', so "8001|8002"
                    // gives [8001, 8002]. An empty part or a missing attribute throws and ends the
                    // parse.
                    string[] strArray = element.Attribute("port").Split(new char[] { '|' });
                    foreach (string str4 in strArray)
                    {
                        string str5 = str4;
                        this.regserverInfo.Ports.Add(Convert.ToInt32(str5));
                    }
                    this.regserverInfo.Description = element.Attribute("desc");
                }
                // Builds a fresh id-to-server map for each area element. Only server children are
                // read, and an area is added only if it ends with at least one server.
                if (element.Tag == "area")
                {
                    string str6 = element.Attribute("name");
                    Dictionary<uint, ServerInfo> dictionary = new Dictionary<uint, ServerInfo>();
                    foreach (SecurityElement element3 in element.Children)
                    {
                        if (element3.Tag == "server")
                        {
                            ServerInfo item = new ServerInfo();
                            item.Name = element3.Attribute("name");
                            item.Host = element3.Attribute("host");
                            string str7 = element3.Attribute("id");
                            item.Id = Convert.ToUInt16(str7);
                            item.Ports = new List<int>();
                            string[] strArray2 = element3.Attribute("port").Split(new char[] { '|' });
                            foreach (string str8 in strArray2)
                            {
                                string str9 = str8;
                                item.Ports.Add(Convert.ToInt32(str9));
                            }
                            item.Description = element3.Attribute("desc");
                            // Only a value that converts to 1 marks a test server. A missing or
                            // empty attribute and "0" both give false, and non-numeric text
                            // throws.
                            string str10 = element3.Attribute("test");
                            if (!string.IsNullOrEmpty(str10))
                            {
                                if (1 == Convert.ToInt32(str10))
                                {
                                    item.IsTest = true;
                                }
                                else
                                {
                                    item.IsTest = false;
                                }
                            }
                            else
                            {
                                item.IsTest = false;
                            }
                            item.State = element3.Attribute("state");
                            string str11 = element3.Attribute("new");
                            if (!string.IsNullOrEmpty(str11))
                            {
                                if (1 == Convert.ToInt32(str11))
                                {
                                    item.m_New = true;
                                }
                                else
                                {
                                    item.m_New = false;
                                }
                            }
                            else
                            {
                                item.m_New = false;
                            }
                            // A repeated id within one area is logged, and the next line then lets
                            // the later entry replace the earlier one. Ids are not checked across
                            // areas.
                            if (dictionary.ContainsKey(item.Id))
                            {
                                log.ErrorFormat("Server Data repeated! id:{0}", (object) item.Id);
                            }
                            dictionary[item.Id] = item;
                        }
                    }
                    if (dictionary.Count > 0)
                    {
                        ServerArea item = new ServerArea();
                        item.Name = str6;
                        item.servers = dictionary;
                        this.areas.Add(item);
                    }
                }
                // Notices are collected into a new map first, so an announcement element with no
                // notice children leaves the previous announcements untouched.
                if (element.Tag == "announcement")
                {
                    string str12 = element.Attribute("version");
                    Dictionary<uint, NoticeData> dictionary2 = new Dictionary<uint, NoticeData>();
                    foreach (SecurityElement element4 in element.Children)
                    {
                        if (element4.Tag == "notice")
                        {
                            NoticeData item = new NoticeData();
                            item.Title = element4.Attribute("title");
                            item.Content = element4.Attribute("content");
                            // Keys are assigned in order of appearance (0, 1, 2…) from the running
                            // count, so they never collide.
                            dictionary2.Add((uint) dictionary2.Count, item);
                        }
                    }
                    if (dictionary2.Count > 0)
                    {
                        this.m_Announcements = new AnnouncementData();
                        // A missing version converts to 0 because Convert.ToInt32 maps a null
                        // string to 0.
                        this.m_Announcements.Version = Convert.ToInt32(str12);
                        this.m_Announcements.m_NoticeLists = dictionary2;
                    }
                }
            }
        }

        public static ServerListManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy. A later load clears and refills this same list,
        /// except LoadTestServers, which swaps in a new one.
        /// </summary>
        public List<ServerArea> Areas
        {
            get
            {
                return this.areas;
            }
        }

        public List<uint> RecommendServers
        {
            get
            {
                return this.m_RecommendServer;
            }
        }

        public AnnouncementData Announcements
        {
            get
            {
                return this.m_Announcements;
            }
        }

        public APITWData APITW
        {
            get
            {
                return this.m_APITW;
            }
        }
    }
}

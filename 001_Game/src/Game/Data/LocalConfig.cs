/*
 * Reads a small local XML config that sets a local-mode flag and a map id. It finds the file
 * through AssetBundleManager.GetLocalPath. Until Load runs, or when the file is missing, the flag
 * stays false and the map id stays 0.
 */
namespace Game.Data
{
    using Game.Common;
    using log4net;
    using Mono.Xml;
    using System;
    using System.IO;
    using System.Security;

    internal class LocalConfig : Singleton<LocalConfig>
    {
        private const string ConfigPath = "Config/Local.xml";
        private static readonly ILog log = LogManager.GetLogger(typeof(LocalConfig));
        private bool localEnabled;
        private uint mapId;

        public LocalConfig()
        {
            this.LocalEnabled = false;
            this.MapId = 0;
        }

        /// <summary>
        /// Scans the root element's direct children and applies each local and mapid tag as it
        /// meets them. A later tag of the same kind overwrites an earlier one.
        /// </summary>
        public void Load()
        {
            try
            {
                string path = AssetBundleManager.GetLocalPath("Config/Local.xml");
                if (File.Exists(path))
                {
                    StreamReader reader = File.OpenText(path);
                    string str2 = reader.ReadToEnd();
                    reader.Close();
                    SecurityParser parser = new SecurityParser();
                    parser.LoadXml(str2.ToString());
                    SecurityElement element = parser.ToXml();
                    foreach (SecurityElement element2 in element.Children)
                    {
                        if (element2.Tag == "local")
                        {
                            // Any non-zero value turns local mode on, so "2" counts the same as
                            // "1".
                            this.LocalEnabled = !(0 == Convert.ToInt32(element2.Attribute("value")));
                        }
                        if (element2.Tag == "mapid")
                        {
                            this.MapId = Convert.ToUInt32(element2.Attribute("value"));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                object[] args = new object[] { exception.ToString(), exception.Message };
                log.ErrorFormat("Local Load Exception: {0} / {1}", args);
            }
        }

        /// <summary>
        /// The setter is private, so only the constructor and Load change this flag.
        /// </summary>
        public bool LocalEnabled
        {
            get
            {
                return this.localEnabled;
            }
            private set
            {
                this.localEnabled = value;
            }
        }

        public uint MapId
        {
            get
            {
                return this.mapId;
            }
            private set
            {
                this.mapId = value;
            }
        }
    }
}

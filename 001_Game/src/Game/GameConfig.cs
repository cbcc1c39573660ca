/*
 * Gives typed access to configuration values and localised text. GameConfig looks each key up
 * through DataConfigManager and parses the stored string, while TextManager keeps a StringTable
 * that Init fills and GetLocalString reads. Each class builds its one instance in a static
 * readonly field.
 */
using System.Text;

namespace Game
{
    public class GameConfig
    {
        private static readonly GameConfig m_instance = new GameConfig();

        public static GameConfig Instance
        {
            get
            {
                return m_instance;
            }
        }
        private GameConfig() { }
        
        /// <summary>
        /// With an explicit static constructor, the runtime can't initialise m_instance before the
        /// class is first used.
        /// </summary>
        static GameConfig() { }
        /// <summary>
        /// A missing key gives 0. A present value that doesn't parse throws FormatException, and
        /// one outside the int range throws OverflowException. The other numeric getters behave the
        /// same way.
        /// </summary>
        public int GetInt(string key)
        {
            DataConfig cfg = DataConfigManager.GetInstance().GetDataByIndex(key);
            if (cfg != null)
            {
                return int.Parse(cfg.Value);
            }

            return 0;
        }
        public uint GetUInt(string key)
        {
            DataConfig cfg = DataConfigManager.GetInstance().GetDataByIndex(key);
            if (cfg != null)
            {
                // A negative stored value such as "-1" throws OverflowException here.
                return uint.Parse(cfg.Value);
            }

            return 0;
        }
        public ushort GetUShort(string key)
        {
            DataConfig cfg = DataConfigManager.GetInstance().GetDataByIndex(key);
            if (cfg != null)
            {
                return ushort.Parse(cfg.Value);
            }

            return 0;
        }
        public float GetFloat(string key)
        {
            DataConfig cfg = DataConfigManager.GetInstance().GetDataByIndex(key);
            if (cfg != null)
            {
                // Parses with the invariant culture, so the decimal separator does not follow the
                // device's settings.
                return float.Parse(cfg.Value, System.Globalization.CultureInfo.InvariantCulture);
            }

            return 0;
        }
        public double GetDouble(string key)
        {
            DataConfig cfg = DataConfigManager.GetInstance().GetDataByIndex(key);
            if (cfg != null)
            {
                return double.Parse(cfg.Value, System.Globalization.CultureInfo.InvariantCulture);
            }

            return 0;
        }

        public bool GetBool(string key)
        {
            DataConfig cfg = DataConfigManager.GetInstance().GetDataByIndex(key);
            if (cfg != null)
            {
                // Accepts "true" or "false" in any letter case; "1" or "yes" throws
                // FormatException.
                return bool.Parse(cfg.Value);
            }

            return false;
        }
        public string GetString(string key)
        {
            DataConfig cfg = DataConfigManager.GetInstance().GetDataByIndex(key);
            if (cfg != null)
            {
                return cfg.Value;
            }

            // A missing key and a key stored with an empty value both return an empty string.
            return "";
        }
    }

    public class TextManager
    {
        private static readonly TextManager m_instance = new TextManager();

        public static TextManager Instance
        {
            get
            {
                return m_instance;
            }
        }

        private StringTable m_config = new StringTable();

        private TextManager()
        { }

        static TextManager() { }

        public string GetLocalString(string key)
        {
            return m_config.GetString(key);
        }

        /// <summary>
        /// GetLocalString reads whatever this loads into m_config. ReloadLocalConfig passes the
        /// relative path directly instead of resolving it through AssetBundleManager.GetLocalPath.
        /// </summary>
        public void Init()
        {
            // 加载本地配置数据
            m_config.LoadFromFile(AssetBundleManager.GetLocalPath("config/local.ini"));
        }

        public void ReloadLocalConfig()
        {
            m_config.LoadFromFile("config/local.ini");
        }

    }
}

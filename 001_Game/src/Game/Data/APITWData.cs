/*
 * Holds the values read from an apitw element of the server list; they stay empty or -1 until one
 * is parsed.
 */
namespace Game.Data
{
    public class APITWData
    {
        public string m_UrlName = string.Empty;
        public int m_GameID = -1;
        public string m_GameKey = string.Empty;
        public string m_GameIV = string.Empty;
        public string m_APKID = string.Empty;
    }
}

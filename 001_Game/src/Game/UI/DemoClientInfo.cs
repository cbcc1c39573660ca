/*
 * Defines integer fight-type codes in enumFightType and one shared DlgFightData object with public
 * fields for a single fight. nFightType starts at eFightType_Default (0), and the other fields
 * start at zero, empty or false.
 */
namespace Game.UI
{
    public class enumFightType
    {
        public static int eFightType_Default = 0;
        public static int eFightType_Arena = 1;
        public static int eFightType_Duel = 2;
        public static int eFightType_CrossArena = 3;
        public static int eFightType_PvERandom = 4;
        public static int eFightType_Zodiac = 5;
        public static int eFightType_3V3PVP = 6;
        public static int eFightType_ArenaRoom = 7;
    }
    public class DlgFightData
    {
        /// <summary>
        /// Created by the static initializer. GetInstance always returns this same object, so a
        /// field written by one caller is seen by every other caller.
        /// </summary>
        private static DlgFightData s_Instance = new DlgFightData();

        public static DlgFightData GetInstance()
        {
            return s_Instance;
        }

        public int nFightType = enumFightType.eFightType_Default;
        public uint nUseTeamIdx = 0;
        public uint nMeHeadID = 0;
        public uint nMeLv = 0;
        public string MeName = string.Empty;
        public uint nMeTop = 0;
        public bool bAutoPVPFight = false;
    }
}

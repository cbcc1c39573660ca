/*
 * Supplies the launcher's text strings from one string table. Init loads a table resource picked
 * by the platform channel label, and GetString reads from whatever table has been loaded.
 */
namespace Game
{
    using Game.Platform;

    internal class LauncherText
    {
        private static readonly LauncherText instance = new LauncherText();
        private StringTable stringTable = new StringTable();

        private LauncherText()
        {
        }

        /// <summary>
        /// Only returns useful text after Init has loaded a table.
        /// </summary>
        public string GetString(string key)
        {
            return this.stringTable.GetString(key);
        }

        /// <summary>
        /// Chooses "launcher_lorvonia" or "launcher_kr" for the two matching channel labels. Every
        /// other label, including an unknown one, gets "launcher". The label is fetched again for
        /// each comparison.
        /// </summary>
        public void Init()
        {
            if (Interface.Instance.GetChannelLabel() == "Lorvonia")
            {
                this.stringTable.LoadFromResources("launcher_lorvonia");
            }
            else if (Interface.Instance.GetChannelLabel() == "KOREAN")
            {
                this.stringTable.LoadFromResources("launcher_kr");
            }
            else
            {
                this.stringTable.LoadFromResources("launcher");
            }
        }

        public static LauncherText Instance
        {
            get
            {
                return instance;
            }
        }
    }
}

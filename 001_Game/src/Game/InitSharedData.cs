/*
 * Loads the shared static data at start (Client.InitData): config/data.dat through DataLoader,
 * whose bytes go to the script that fills the tables.
 */
using Game.Common;

namespace Game
{
    public class InitSharedData
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(InitSharedData));

        /// <summary>
        /// False when config/data.dat is missing; the tables then stay empty.
        /// </summary>
        public bool Init()
        {
            bool loaded = Singleton<DataLoader>.singleton.LoadStaticData();
            if (!loaded)
                log.Info("InitSharedData: no static data (config/data.dat)");
            return loaded;
        }
    }
}

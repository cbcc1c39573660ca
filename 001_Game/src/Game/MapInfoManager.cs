/*
 * Singleton created on first use; it loads a count-prefixed run of MapInfo records from a
 * ByteBuffer into a dictionary keyed by MapId for lookup.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

namespace Game
{
    public class MapInfoManager
    {
        private static MapInfoManager instance = null;
        public static MapInfoManager GetInstance()
        {
            if (instance == null) instance = new MapInfoManager();
            return instance;
        }

        /// <summary>
        /// Adds to the dictionary without clearing it first, and a MapId that is already present
        /// makes Dictionary.Add throw.
        /// </summary>
        public void Read(ByteBuffer buffer)
        {
            int count = (int)buffer.ReadUInt32();
            for (int i = 0; i < count; ++i)
            {
                MapInfo mapInfo = new MapInfo();
                mapInfo.Read(buffer);
                MapInfos.Add(mapInfo.MapId, mapInfo);
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public MapInfo GetMapInfo(uint mapid)
        {
            if (MapInfos.ContainsKey(mapid))
            {
                return MapInfos[mapid];
            }
            else
                return null;
        }

        public Dictionary<uint, MapInfo> MapInfos = new Dictionary<uint, MapInfo>();
    }
}

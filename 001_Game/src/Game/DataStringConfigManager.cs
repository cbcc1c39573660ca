/*
 * Lazily created singleton that loads string-config rows into a dictionary keyed by Index and
 * returns them by that key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Game
{
    public class DataStringConfigManager
    {
        static DataStringConfigManager instance;

        public Dictionary<string, DataStringConfig> ConfigsByIndex = new Dictionary<string, DataStringConfig>();

        public static DataStringConfigManager GetInstance()
        {
            if (instance == null) instance = new DataStringConfigManager();
            return instance;
        }


        public void Deserialize(ByteBuffer ms)
        {
            int num = (int)ms.ReadUInt32();
            for (int i = 0; i < num; i++)
            {
                DataStringConfig data = new DataStringConfig();
                data.Deserialize(ms);
                // Rows are keyed by Index, so a repeated or null Index makes Add throw.
                this.ConfigsByIndex.Add(data.Index, data);
            }
        }

        /// <summary>
        /// Returns null for a missing key, but a null argument makes ContainsKey throw.
        /// </summary>
        public DataStringConfig GetDataByIndex(string strIndex)
        {
            if (ConfigsByIndex.ContainsKey(strIndex))
            {
                return ConfigsByIndex[strIndex];
            }
            return null;
        }
    }
}

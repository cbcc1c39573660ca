/*
 * Lazily created singleton that loads server config rows into a dictionary keyed by each row's
 * Index string and returns them by that string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Game
{
    /// <summary>
    /// 服务器配置表管理器
    /// </summary>
    public class DataConfigManager
    {
        static DataConfigManager instance;

        //服务器配置表列表
        public Dictionary<string, DataConfig> ConfigsByIndex = new Dictionary<string, DataConfig>();

        public static DataConfigManager GetInstance()
        {
            if (instance == null) instance = new DataConfigManager();
            return instance;
        }


        public void Deserialize(ByteBuffer ms)
        {
            int num = (int)ms.ReadUInt32();
            for (int i = 0; i < num; i++)
            {
                DataConfig data = new DataConfig();
                data.Deserialize(ms);
                // Add throws on a repeated Index and on a null one.
                this.ConfigsByIndex.Add(data.Index, data);
            }
        }

        /// <summary>
        /// 获取服务器配置表数据，这个不会缓存每条数据
        /// </summary>
        public DataConfig GetDataByIndex(string strIndex)
        {
            // Returns null for an unknown index, but a null strIndex makes ContainsKey throw
            // ArgumentNullException.
            if (ConfigsByIndex.ContainsKey(strIndex))
            {
                return ConfigsByIndex[strIndex];
            }
            return null;
        }
    }
}

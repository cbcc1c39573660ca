/*
 * Lazily created singleton that loads guide rows from a count-prefixed stream into a dictionary
 * keyed by ID and returns them by key.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Game
{
    /// <summary>
    /// 新手引导表管理器
    /// </summary>
    public class DataActHelpManager
    {
        static DataActHelpManager instance;

        //新手引导表列表
        public Dictionary<int, DataActHelp> HelpsById = new Dictionary<int, DataActHelp>();


        

        public static DataActHelpManager GetInstance()
        {
            if (instance == null) instance = new DataActHelpManager();
            return instance;
        }


        /// <summary>
        /// Dictionary.Add throws on a repeated ID, whether the ID repeats within one stream or
        /// Deserialize runs twice over the same data.
        /// </summary>
        public void Deserialize(ByteBuffer ms)
        {
            int num = (int)ms.ReadUInt32();
            for (int i = 0; i < num; i++)
            {
                DataActHelp data = new DataActHelp();
                data.Deserialize(ms);
                this.HelpsById.Add(data.ID, data);
            }
        }

        /// <summary>
        /// 获取新手引导表数据，这个不会缓存每条数据
        /// </summary>
        public DataActHelp FindById(int id)
        {
            // An unknown ID gives null rather than a KeyNotFoundException, so callers must check
            // for null before using the result.
            if (HelpsById.ContainsKey(id))
            {
                return HelpsById[id];
            }
            return null;
        }
    }
}

/*
 * Lazily created singleton that loads binding rows from a count-prefixed stream into a dictionary
 * keyed by ID and returns them by key.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Game
{
    /// <summary>
    /// 系统绑定表管理器
    /// </summary>
    public class DataBindManager
    {
        static DataBindManager instance;

        //系统绑定表列表
        public Dictionary<int, DataBind> BindsById = new Dictionary<int, DataBind>();

        public static DataBindManager GetInstance()
        {
            if (instance == null) instance = new DataBindManager();
            return instance;
        }


        /// <summary>
        /// Dictionary.Add throws if two rows share an ID, including when this method is called
        /// twice on the same data.
        /// </summary>
        public void Deserialize(ByteBuffer ms)
        {
            int num = (int)ms.ReadUInt32();
            for (int i = 0; i < num; i++)
            {
                DataBind data = new DataBind();
                data.Deserialize(ms);
                this.BindsById.Add(data.ID, data);
            }
        }

        /// <summary>
        /// 获取系统绑定表数据，这个不会缓存每条数据
        /// </summary>
        public DataBind FindById(int id)
        {
            // Returns null for an unknown ID instead of throwing.
            if (BindsById.ContainsKey(id))
            {
                return BindsById[id];
            }
            return null;
        }
    }
}

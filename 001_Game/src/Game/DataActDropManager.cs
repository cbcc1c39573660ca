/*
 * Lazily created singleton that reads drop groups from a count-prefixed stream into a list and
 * finds them by ID with a linear scan.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Game
{
    /// <summary>
    /// 掉落组管理器
    /// </summary>
    public class DataActDropManager
    {
        static DataActDropManager instance;
        //掉落组列表
        public List<DataActDrop> Drops = new List<DataActDrop>();

        public static DataActDropManager GetInstance()
        {
            if (instance == null) instance = new DataActDropManager();
            return instance;
        }


        /// <summary>
        /// Reads a uint count, then that many rows, appending each one; a second call keeps the
        /// first batch and can add duplicate IDs.
        /// </summary>
        public void Deserialize(ByteBuffer ms)
        {
            int num = (int)ms.ReadUInt32();
            for (int i = 0; i < num; i++)
            {
                DataActDrop age = new DataActDrop();
                age.Deserialize(ms);
                this.Drops.Add(age);
            }
        }


        /// <summary>
        /// 获取掉落表数据，这个不会缓存每条数据
        /// </summary>
        public DataActDrop FindById(uint id)
        {
            // Returns the first row whose ID matches, so with duplicates the earliest loaded row
            // wins; returns null when none match.
            for (int i = 0; i < Drops.Count; i++)
            {
                if (Drops[i].ID == id)
                {
                    return Drops[i];
                }
            }
            return null;
        }
    }
}

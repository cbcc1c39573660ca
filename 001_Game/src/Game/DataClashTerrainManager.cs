/*
 * Lazily created singleton that keeps terrain rows in a list in stream order. It finds one row by
 * ID and collects all rows of a given Type, both by linear scan.
 */
using System;
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// 对决地形表管理器
    /// </summary>
    public class DataClashTerrainManager
    {
        static DataClashTerrainManager instance;

        //对决地形表列表
        public List<DataClashTerrain> Terrains = new List<DataClashTerrain>();

        public static DataClashTerrainManager GetInstance()
        {
            if (instance == null) instance = new DataClashTerrainManager();
            return instance;
        }


        /// <summary>
        /// Appends rows without checking for duplicates, so a second call leaves two copies of each
        /// row.
        /// </summary>
        public void Deserialize(ByteBuffer ms)
        {
            int num = (int)ms.ReadUInt32();
            for (int i = 0; i < num; i++)
            {
                DataClashTerrain data = new DataClashTerrain();
                data.Deserialize(ms);
                this.Terrains.Add(data);
            }
        }

        /// <summary>
        /// The first match in load order wins; returns null when no row has this ID.
        /// </summary>
        public DataClashTerrain FindById(uint id)
        {
            foreach (DataClashTerrain terrain in Terrains)
            {
                if (terrain.ID == id)
                {
                    return terrain;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a new list, which is empty rather than null when no row matches.
        /// </summary>
        public List<DataClashTerrain> FindByType(int type)
        {
            List<DataClashTerrain> result = new List<DataClashTerrain>();
            foreach (DataClashTerrain terrain in Terrains)
            {
                if (terrain.Type == type)
                {
                    result.Add(terrain);
                }
            }
            return result;
        }
    }
}

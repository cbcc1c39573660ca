/*
 * Lazily created singleton that stores clash units in a two-level dictionary, with UnitID as the
 * outer key and Level as the inner key, and returns the row for an exact ID and level pair.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Game
{
    /// <summary>
    /// 对决生物单位表管理器
    /// </summary>
    public class DataClashUnitManager
    {
        static DataClashUnitManager instance;

        //对决生物单位表列表
        public Dictionary<uint, Dictionary<uint, DataClashUnit>> UnitsByIdAndLevel = new Dictionary<uint, Dictionary<uint, DataClashUnit>>();



        public static DataClashUnitManager GetInstance()
        {
            if (instance == null) instance = new DataClashUnitManager();
            return instance;
        }


        /// <summary>
        /// Creates the inner dictionary the first time a UnitID appears. A repeated ID and level
        /// pair overwrites the earlier row instead of throwing. Example: rows (5,1), (5,2), (5,1)
        /// leave [5] with levels 1 and 2, and level 1 holds the third row.
        /// </summary>
        public void Deserialize(ByteBuffer ms)
        {
            int num = (int)ms.ReadUInt32();
            for (int i = 0; i < num; i++)
            {
                DataClashUnit data = new DataClashUnit();
                data.Deserialize(ms);
                if (this.UnitsByIdAndLevel.ContainsKey(data.UnitID))
                {
                    if (this.UnitsByIdAndLevel[data.UnitID].ContainsKey(data.Level))
                    {
                        this.UnitsByIdAndLevel[data.UnitID][data.Level] = data;
                    }
                    else
                    {
                        this.UnitsByIdAndLevel[data.UnitID].Add(data.Level, data);
                    }
                }
                else
                {
                    this.UnitsByIdAndLevel.Add(data.UnitID, new Dictionary<uint, DataClashUnit>());
                    this.UnitsByIdAndLevel[data.UnitID].Add(data.Level, data);
                }
            }
        }

        /// <summary>
        /// Returns null when either the ID or the level is missing; there is no fallback to a
        /// nearby level.
        /// </summary>
        public DataClashUnit GetDataByUnitID(uint unitid, uint level)
        {
            if (UnitsByIdAndLevel.ContainsKey(unitid))
            {
                if (UnitsByIdAndLevel[unitid].ContainsKey(level))
                {
                    return UnitsByIdAndLevel[unitid][level];
                }
            }
            return null;
        }
    }
}

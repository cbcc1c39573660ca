/*
 * Groups DataSkillAwake records in a two-level table, outer key SkillID and inner key AwakeLevel,
 * shared through GetInstance. Read fills it from a count-prefixed run of records, and
 * GetDataBySkillID returns one level of one skill, or null when either key is missing.
 */
using System;
using System.Collections.Generic;
using Game.Data;

namespace Game
{
	public class DataSkillAwakeManager
	{
		static DataSkillAwakeManager instance;
		public Dictionary<int, Dictionary<SByte, DataSkillAwake>> Entries = new Dictionary<int,Dictionary<SByte, DataSkillAwake>>();

		public static DataSkillAwakeManager GetInstance()
		{
			if (instance == null) instance = new DataSkillAwakeManager();
			return instance;
		}

        #region Read
		public void Read(ByteBuffer buffer)
		{
			int count = (int)buffer.ReadUInt32();
			for (int i = 0; i < count; i++)
			{
				DataSkillAwake item = new DataSkillAwake();
				item.Read(buffer);
				// Unlike the other managers, a repeated SkillID and AwakeLevel pair is overwritten
				// instead of throwing: reading skill 1001 level 2 twice keeps only the second
				// record.
				if (Entries.ContainsKey(item.SkillID))
				{
					if (Entries[item.SkillID].ContainsKey(item.AwakeLevel))
					{
						Entries[item.SkillID][item.AwakeLevel] = item;
					}
					else
					{
						Entries[item.SkillID].Add(item.AwakeLevel, item);
					}
				}
				else
				{
					Entries.Add(item.SkillID, new Dictionary<SByte, DataSkillAwake>());
					Entries[item.SkillID].Add(item.AwakeLevel, item);
				}				
			}
		}
        #endregion

        #region GetDataBySkillID
		public DataSkillAwake GetDataBySkillID(int skillId, SByte AwakeLevel)
		{
			if (Entries.ContainsKey(skillId))
			{
				if (Entries[skillId].ContainsKey(AwakeLevel))
				{
					return Entries[skillId][AwakeLevel];
				}
			}
			return null;
		}
        #endregion
    }
}

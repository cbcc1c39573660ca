/*
 * Keeps one shared DataSkill table keyed by SkillID, filled by Read from a UInt32 count followed
 * by that many records, and queried by GetDataBySkillID, which returns null for an unknown ID.
 */
using System;
using System.Collections.Generic;
using Game.Data;

namespace Game
{
public class DataSkillManager
{
    static DataSkillManager instance;
    public Dictionary<Int32, DataSkill> Entries = new Dictionary<Int32, DataSkill>();

    public static DataSkillManager GetInstance()
    {
        if (instance == null) instance = new DataSkillManager();
        return instance;
    }

	#region Read
    public void Read(ByteBuffer buffer)
    {
        Int32 count = (Int32)buffer.ReadUInt32();
        for (int i = 0; i < count; i++ )
        {
            DataSkill item = new DataSkill();
            item.Read(buffer);
            // Dictionary.Add throws on a SkillID already present, including one added by an
            // earlier Read.
            Entries.Add(item.SkillID, item);
        }
    }
	#endregion

	#region GetDataBySkillID
	public DataSkill GetDataBySkillID(Int32 skillId)
	{
		if (Entries.ContainsKey(skillId))
		{
            return Entries[skillId];
		}
		return null;
	}
	#endregion
}
}

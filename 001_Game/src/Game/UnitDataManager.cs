/*
 * Keeps one shared UnitData table keyed by ID, created on the first GetInstance call; GetById
 * returns null for an absent ID.
 */
using System.Collections.Generic;
using Game.Data;

namespace Game
{
	public class UnitDataManager
	{
		static UnitDataManager instance;
		public Dictionary<uint, UnitData> Entries = new Dictionary<uint,UnitData>();

		public static UnitDataManager GetInstance()
		{
			if (instance == null) instance = new UnitDataManager();
			return instance;
		}

		#region Read
		/// <summary>
		/// Appends a UInt32-counted run of records without clearing Entries; a repeated ID throws
		/// from Dictionary.Add.
		/// </summary>
		public void Read(ByteBuffer buffer)
		{
			int count = (int)buffer.ReadUInt32();
			for (int i = 0; i < count; i++)
			{
				Game.UnitData item = new Game.UnitData();
				item.Read(buffer);
				Entries.Add(item.ID, item);
			}
		}
        #endregion

        #region GetById
        public UnitData GetById(uint id)
		{
			if (Entries.ContainsKey(id))
			{
				return Entries[id];
			}
			return null;
		}
        #endregion
    }
}

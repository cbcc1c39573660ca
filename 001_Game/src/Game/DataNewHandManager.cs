/*
 * Keeps one shared DataNewHand table keyed by ID; Read appends a count-prefixed run of records and
 * GetById returns null for an unknown ID.
 */
using System.Collections.Generic;
using Game.Data;

namespace Game
{
	public class DataNewHandManager
	{
		static DataNewHandManager instance;
		public Dictionary<int, DataNewHand> Entries = new Dictionary<int, DataNewHand>();

		public static DataNewHandManager GetInstance()
		{
			if (instance == null) instance = new DataNewHandManager();
			return instance;
		}

        #region Read
		/// <summary>
		/// Entries is never cleared, so a second Read adds to the first; a repeated ID makes
		/// Dictionary.Add throw.
		/// </summary>
		public void Read(ByteBuffer buffer)
		{
			int count = (int)buffer.ReadUInt32();
			for (int i = 0; i < count; i++)
			{
				DataNewHand item = new DataNewHand();
				item.Read(buffer);
				Entries.Add(item.ID, item);
			}
		}
        #endregion

        #region GetById
		public DataNewHand GetById(int id)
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

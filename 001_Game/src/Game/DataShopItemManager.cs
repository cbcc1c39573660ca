/*
 * Keeps one shared table of DataShopItem keyed by ID, created on the first GetInstance call;
 * GetById returns null when the ID is absent.
 */
using System.Collections.Generic;
using Game.Data;

namespace Game
{
	public class DataShopItemManager
	{
		static DataShopItemManager instance;
		public Dictionary<uint, DataShopItem> Entries = new Dictionary<uint,DataShopItem>();

		public static DataShopItemManager GetInstance()
		{
			if (instance == null) instance = new DataShopItemManager();
			return instance;
		}

		#region Read
		/// <summary>
		/// Reads a UInt32 count and then that many items into Entries without clearing it; a
		/// duplicate ID throws from Dictionary.Add.
		/// </summary>
		public void Read(ByteBuffer buffer)
		{
			int count = (int)buffer.ReadUInt32();
			for (int i = 0; i < count; i++)
			{
				DataShopItem item = new DataShopItem();
				item.Read(buffer);
				Entries.Add(item.ID, item);
			}
		}
        #endregion

        #region GetById
        public DataShopItem GetById(uint id)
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

/*
 * Keeps one shared ItemData table keyed by ID, filled by a count-prefixed Read and queried by ID
 * or by localized name.
 */
using System.Collections.Generic;
using Game.Data;

namespace Game
{
	public class ItemDataManager
	{
		static ItemDataManager instance;
		public Dictionary<uint, ItemData> Entries = new Dictionary<uint,ItemData>();

		public static ItemDataManager GetInstance()
		{
			if (instance == null) instance = new ItemDataManager();
			return instance;
		}

		#region Read
		public void Read(ByteBuffer buffer)
		{
			int count = (int)buffer.ReadUInt32();
			for (int i = 0; i < count; i++)
			{
				Game.ItemData item = new Game.ItemData();
				item.Read(buffer);
				// Entries is not cleared between reads; a repeated ID throws from Dictionary.Add.
				Entries.Add(item.ID, item);
			}
		}
		#endregion

        #region GetById
        public ItemData GetById(uint id)
		{
			if (Entries.ContainsKey(id))
			{
				return Entries[id];
			}
			return null;
		}
        #endregion

        #region GetByName
        /// <summary>
        /// Compares each item's resolved language-table name to the argument with string equality,
        /// so the match depends on the language table currently loaded; it scans all entries and
        /// returns the first match the enumeration reaches, or null.
        /// </summary>
        public ItemData GetByName(string nameindex)
        {
            foreach (KeyValuePair<uint, ItemData> kvp in Entries)
            {
                if (StringDataStore.GetInstance().GetLanguageString(kvp.Value.NameIndex) == nameindex)
                {
                    return kvp.Value;
                }
            }
            return null;
        }
        #endregion
    }
}

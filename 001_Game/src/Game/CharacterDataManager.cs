/*
 * Keeps a single shared table of CharacterData keyed by ID, filled by Read from a count-prefixed
 * run of records and queried by ID or by ChipId. GetInstance creates the table on first use and
 * returns the same one afterwards.
 */
using System.Collections.Generic;
using Game.Data;

namespace Game
{
	public class CharacterDataManager
	{
		static CharacterDataManager instance;
		public Dictionary<uint, CharacterData> Entries = new Dictionary<uint, CharacterData>();

		public static CharacterDataManager GetInstance()
		{
			if (instance == null) instance = new CharacterDataManager();
			return instance;
		}

		#region Read
		/// <summary>
		/// Reads a UInt32 record count, then that many records. Entries is not cleared first, and a
		/// repeated ID makes Dictionary.Add throw, leaving the records already added in place.
		/// </summary>
		public void Read(ByteBuffer buffer)
		{
			int count = (int)buffer.ReadUInt32();
			for (int i = 0; i < count; i++ )
			{
				Game.CharacterData item = new Game.CharacterData();
				item.Read(buffer);
				Entries.Add(item.ID, item);
			}
		}
		#endregion

        #region GetById
        public CharacterData GetById(uint id)
		{
			if (Entries.ContainsKey(id))
			{
				return Entries[id];
			}
			return null;
		}
        #endregion

        #region GetByChipId
        /// <summary>
        /// Scans every entry, returns whichever matching record the enumeration reaches first, and
        /// returns null when no ChipId matches.
        /// </summary>
        public CharacterData GetByChipId(uint chipid)
        {
            foreach (KeyValuePair<uint, CharacterData> kvp in Entries)
            {
                if (kvp.Value.ChipId == chipid)
                {
                    return kvp.Value;
                }
            }
            return null;
        }
        #endregion
    }
}

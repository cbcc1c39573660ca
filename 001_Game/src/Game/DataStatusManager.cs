/*
 * Keeps one shared DataStatus table keyed by StatusID; GetDataByStatusID returns null when the ID
 * is absent.
 */
using System.Collections.Generic;
using Game.Data;

namespace Game
{
	public class DataStatusManager
	{
		static DataStatusManager instance;
		public Dictionary<uint, DataStatus> Entries = new Dictionary<uint, DataStatus>();

		public static DataStatusManager GetInstance()
		{
			if (instance == null) instance = new DataStatusManager();
			return instance;
		}

		#region Read
		/// <summary>
		/// Reads a UInt32 count and then that many records, appending to Entries; a duplicate
		/// StatusID throws from Dictionary.Add.
		/// </summary>
		public void Read(ByteBuffer buffer)
		{
			int count = (int)buffer.ReadUInt32();
			for (int i = 0; i < count; i++)
			{
				DataStatus item = new DataStatus();
				item.Read(buffer);
				Entries.Add(item.StatusID, item);
			}
		}
		#endregion

		#region GetDataByStatusID
		public DataStatus GetDataByStatusID(uint statusid)
		{
			if (Entries.ContainsKey(statusid))
			{
				return Entries[statusid];
			}
			return null;
		}
		#endregion
	}
}

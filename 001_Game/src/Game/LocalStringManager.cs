/*
 * Maps string keys to positions in the language table. Each LocalStringEntry read from the buffer
 * pairs a key with a LocalStringIndex, and LocalStringManager stores the entries by key. Resolving
 * text takes two steps: GetDataByIndex for the entry, then GetLocalString on it.
 */
using System;
using System.Collections.Generic;
using Game.Data;
using Object = UnityEngine.Object;

namespace Game
{
	public class LocalStringEntry
	{
		public string Index;
		public Int32 LocalStringIndex;

        #region Read
        public void Read(ByteBuffer buffer)
		{
			this.Index = buffer.ReadString();
			this.LocalStringIndex = buffer.ReadInt32();
		}
        #endregion

        #region GetLocalString
        public string GetLocalString()
        {
            return Game.Data.StringDataStore.GetInstance().GetLanguageString(LocalStringIndex);
        }
        #endregion
    }

    public class LocalStringManager
	{
		static LocalStringManager instance;
		public Dictionary<string, LocalStringEntry> Entries = new Dictionary<string, LocalStringEntry>();

		public static LocalStringManager GetInstance()
		{
			if (instance == null) instance = new LocalStringManager();
			return instance;
		}

		#region Read
		public void Read(ByteBuffer buffer)
		{
			int count = (int)buffer.ReadUInt32();
			for (int i = 0; i < count; i++)
			{
				Game.LocalStringEntry item = new Game.LocalStringEntry();
				item.Read(buffer);
				// Keys are strings, so Dictionary.Add throws on a repeated key or a null key.
				Entries.Add(item.Index, item);
			}
		}
        #endregion

        #region GetDataByIndex
		/// <summary>
		/// Returns null for an unknown key, so callers must check the result before calling
		/// GetLocalString.
		/// </summary>
		public LocalStringEntry GetDataByIndex(string key)
		{
			if (Entries.ContainsKey(key))
			{
				return Entries[key];
			}
			return null;
		}
        #endregion
    }
}

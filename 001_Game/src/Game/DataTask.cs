/*
 * Loads task definitions from a ByteBuffer into a shared dictionary keyed by task id.
 * DataTaskManager reads a record count and then that many DataTask records, each reading its
 * fields in a fixed order. Text fields are stored as integer indexes, and the getters resolve them
 * through StringDataStore when called: some through GetLanguageString and the rest through
 * GetBaseString.
 */
namespace Game
{
    using Game.Data;
    using System;
    using System.Collections.Generic;

    public class DataTask
    {
        public int ID;
        public int NameIndex;
        public int DescIndex;
        public sbyte Type;
        public sbyte Achieve;
        public int IconPathIndex;
        public int ShowUIIndex;
        public int ControlPathIndex;
        public int UIParamIndex;
        public sbyte NeedReturn;
        public sbyte Direction;
        public int BeginTimeIndex;
        public int EndTimeIndex;
        public int CompleteNeedCount;
        public int CompleteTipIndex;
        public int UnCompleteTipIndex;
        public List<uint> TaskInfo;
        public List<uint> AddItem;
        public List<uint> AddItemNum;
        public List<int> DataVar_TextIndex;
        public List<int> DataVar_StringIndex;

        /// <summary>
        /// Reads fields in exactly this order and width: four-byte ints, single signed bytes, then
        /// five lists. Any change must match the data that was written, or every later field and
        /// record is read from the wrong offset.
        /// </summary>
        public void Deserialize(ByteBuffer stream)
        {
            this.ID = stream.ReadInt32();
            this.NameIndex = stream.ReadInt32();
            this.DescIndex = stream.ReadInt32();
            this.Type = stream.ReadSByte();
            this.Achieve = stream.ReadSByte();
            this.IconPathIndex = stream.ReadInt32();
            this.ShowUIIndex = stream.ReadInt32();
            this.ControlPathIndex = stream.ReadInt32();
            this.UIParamIndex = stream.ReadInt32();
            this.NeedReturn = stream.ReadSByte();
            this.Direction = stream.ReadSByte();
            this.BeginTimeIndex = stream.ReadInt32();
            this.EndTimeIndex = stream.ReadInt32();
            this.CompleteNeedCount = stream.ReadInt32();
            this.CompleteTipIndex = stream.ReadInt32();
            this.UnCompleteTipIndex = stream.ReadInt32();
            // Each list is read whole by the buffer's list readers; AddItem and AddItemNum are
            // read as two separate lists, and nothing here checks that their lengths match.
            this.TaskInfo = stream.ReadUInt32List();
            this.AddItem = stream.ReadUInt32List();
            this.AddItemNum = stream.ReadUInt32List();
            this.DataVar_TextIndex = stream.ReadInt32List();
            this.DataVar_StringIndex = stream.ReadInt32List();
        }

        /// <summary>
        /// Name, description and both completion tips resolve through GetLanguageString, while icon
        /// path, UI, control path, UI parameter and the begin and end times resolve through
        /// GetBaseString.
        /// </summary>
        public string GetName()
        {
            return Game.Data.StringDataStore.GetInstance().GetLanguageString(this.NameIndex);
        }

        public string GetDesc()
        {
            return Game.Data.StringDataStore.GetInstance().GetLanguageString(this.DescIndex);
        }

        public string GetIconPath()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(this.IconPathIndex);
        }

        public string GetShowUI()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(this.ShowUIIndex);
        }

        public string GetControlPath()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(this.ControlPathIndex);
        }

        public string GetUIParam()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(this.UIParamIndex);
        }

        public string GetBeginTime()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(this.BeginTimeIndex);
        }

        public string GetEndTime()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(this.EndTimeIndex);
        }

        public string GetCompleteTip()
        {
            return Game.Data.StringDataStore.GetInstance().GetLanguageString(this.CompleteTipIndex);
        }

        public string GetUnCompleteTip()
        {
            return Game.Data.StringDataStore.GetInstance().GetLanguageString(this.UnCompleteTipIndex);
        }

        /// <summary>
        /// The index selects an entry of DataVar_TextIndex, so an index outside the list throws
        /// ArgumentOutOfRangeException before any lookup happens.
        /// </summary>
        public string GetDataVar_Text(int index)
        {
            return Game.Data.StringDataStore.GetInstance().GetLanguageString(this.DataVar_TextIndex[index]);
        }

        /// <summary>
        /// Same indexing rule as GetDataVar_Text, but it uses DataVar_StringIndex and resolves
        /// through GetBaseString.
        /// </summary>
        public string GetDataVar_String(int index)
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(this.DataVar_StringIndex[index]);
        }
    }

    public class DataTaskManager
    {
        public Dictionary<int, DataTask> Tasks = new Dictionary<int, DataTask>();
        private static DataTaskManager _instance;

        /// <summary>
        /// Created lazily on first call and then reused, so every caller shares one Tasks
        /// dictionary.
        /// </summary>
        public static DataTaskManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new DataTaskManager();
            }
            return _instance;
        }

        /// <summary>
        /// Adds to Tasks without clearing it first. Reading the same data twice throws on the first
        /// repeated ID, because Dictionary.Add rejects duplicates, and records read before that
        /// point stay stored.
        /// </summary>
        public void Deserialize(ByteBuffer stream)
        {
            // The count is read as unsigned and cast to int. A count of 0x80000000 or more becomes
            // negative, so the loop reads no records.
            int num = (int)stream.ReadUInt32();
            for (int i = 0; i < num; i++)
            {
                DataTask task = new DataTask();
                task.Deserialize(stream);
                this.Tasks.Add(task.ID, task);
            }
        }

        /// <summary>
        /// Returns null for an unknown id rather than throwing.
        /// </summary>
        public DataTask GetTask(int id)
        {
            if (this.Tasks.ContainsKey(id))
            {
                return this.Tasks[id];
            }
            return null;
        }
    }
}

/*
 * Loads UI definitions from a ByteBuffer into a shared list. DataUIManager reads a record count
 * and then that many DataUI records, and offers linear lookups by code name or by display name.
 */
namespace Game
{
    using Game.Data;
    using System.Collections.Generic;

    public class DataUI
    {
        public string CodeName;
        public string Name;
        public int SystemType;
        public bool IsModal;
        public bool IsFullScreen;
        public bool IsTopMost;
        public string ParentName;
        public string UIPath;
        public int SortOrder;
        public int Depth;
        public bool ResetQueue;
        public bool IsPopup;
        public bool IsPersistent;
        public List<string> ExtraParams;

        /// <summary>
        /// The order and types of these reads must match the stored layout exactly. A single
        /// mismatch shifts every later field and every following record.
        /// </summary>
        public void Deserialize(ByteBuffer stream)
        {
            this.CodeName = stream.ReadString();
            this.Name = stream.ReadString();
            this.SystemType = stream.ReadInt32();
            this.IsModal = stream.ReadBool();
            this.IsFullScreen = stream.ReadBool();
            this.IsTopMost = stream.ReadBool();
            this.ParentName = stream.ReadString();
            this.UIPath = stream.ReadString();
            this.SortOrder = stream.ReadInt32();
            this.Depth = stream.ReadInt32();
            this.ResetQueue = stream.ReadBool();
            this.IsPopup = stream.ReadBool();
            this.IsPersistent = stream.ReadBool();
            this.ExtraParams = stream.ReadStringList();
        }
    }

    public class DataUIManager
    {
        public List<DataUI> UIs = new List<DataUI>();
        private static DataUIManager _instance;

        public static DataUIManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new DataUIManager();
            }
            return _instance;
        }

        /// <summary>
        /// Appends without clearing, so calling it twice leaves every entry listed twice. The count
        /// uses the same unsigned-to-int cast as the task loader.
        /// </summary>
        public void Deserialize(ByteBuffer stream)
        {
            int num = (int)stream.ReadUInt32();
            for (int i = 0; i < num; i++)
            {
                DataUI item = new DataUI();
                item.Deserialize(stream);
                this.UIs.Add(item);
            }
        }

        /// <summary>
        /// Scans in load order and returns the first entry whose CodeName matches, or null; when
        /// entries repeat, the earlier one wins.
        /// </summary>
        public DataUI FindUIByCodeName(string codename)
        {
            foreach (DataUI item in this.UIs)
            {
                if (item.CodeName == codename)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Same linear scan as FindUIByCodeName, but it matches the Name field instead.
        /// </summary>
        public DataUI FindUIByName(string name)
        {
            foreach (DataUI item in this.UIs)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }
    }
}

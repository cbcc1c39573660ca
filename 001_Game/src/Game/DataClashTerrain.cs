/*
 * Holds one clash-terrain row read from a ByteBuffer. Name and description resolve through the
 * language string table, while the model and icon paths are stored as inline strings.
 */
using System;
using Game.Data;

namespace Game
{
    //对决地形表
    public class DataClashTerrain
    {
        //基础索引
        public uint ID;
        public int ModelId;
        public sbyte Level;
        //名称
        public int NameIndex;
        //类型
        public int Type;
        //描述
        public int DescIndex;
        public int Cost;
        public int CostType;
        public sbyte BuyPrice;
        public sbyte SellPrice;
        /// <summary>
        /// ModelPath and IconPath are read with ReadString rather than as indexes, so they need no
        /// StringDataStore lookup.
        /// </summary>
        public string ModelPath;
        public string IconPath;
        public float ViewAngles;
        public float ViewDistance;
        /// <summary>
        /// Length and Width are signed bytes, so they hold values from -128 to 127.
        /// </summary>
        public sbyte Length;
        public sbyte Width;
        public int EffectId;
        public int SoundId;
        public int SpawnId;

        /// <summary>
        /// Reads all 19 fields in declaration order. Any width change in the table must be mirrored
        /// here, or every later field is misaligned.
        /// </summary>
        public void Deserialize(ByteBuffer ms)
        {
            ID = ms.ReadUInt32();
            ModelId = ms.ReadInt32();
            Level = ms.ReadSByte();
            NameIndex = ms.ReadInt32();
            Type = ms.ReadInt32();
            DescIndex = ms.ReadInt32();
            Cost = ms.ReadInt32();
            CostType = ms.ReadInt32();
            BuyPrice = ms.ReadSByte();
            SellPrice = ms.ReadSByte();
            ModelPath = ms.ReadString();
            IconPath = ms.ReadString();
            ViewAngles = ms.ReadSingle();
            ViewDistance = ms.ReadSingle();
            Length = ms.ReadSByte();
            Width = ms.ReadSByte();
            EffectId = ms.ReadInt32();
            SoundId = ms.ReadInt32();
            SpawnId = ms.ReadInt32();
        }

        /// <summary>
        /// Only the name and description go through StringDataStore, and both use the language
        /// table.
        /// </summary>
        public string GetName()
        {
            return StringDataStore.GetInstance().GetLanguageString(NameIndex);
        }

        public string GetDesc()
        {
            return StringDataStore.GetInstance().GetLanguageString(DescIndex);
        }
    }
}

/*
 * Holds one chapter row read from a ByteBuffer: requirements, costs, type and difficulty bytes,
 * display indexes, a monster list, next and drop IDs, rewards and default heroes. The two name
 * fields resolve through the language string table. UI position, showcase monster, monster names
 * and DataVar string entries resolve through the base table, and DataVar text entries use the
 * language table.
 */
using System;
using System.Collections.Generic;
using Game.Data;

namespace Game
{
    //章节表
    public class DataChapter
    {
        //基础索引
        public uint ID;
        //章节ID
        public short ChapterId;
        public int MapIndex;
        public int NeedLv;
        public ushort NeedPower;
        public sbyte FastNum;
        public ushort FastCost;
        public sbyte Type;
        public sbyte Difficulty;
        public sbyte ActElement;
        public sbyte BossType;
        public int ChapterNameIndex;
        public int SubNameIndex;
        public byte StarCount;
        public int UIPosIndex;
        public int ShowMonsterIndex;
        public ushort MonsterLevel;
        /// <summary>
        /// Each entry is a base-table string index; GetMonsterName picks one by its position in the
        /// list.
        /// </summary>
        public List<int> MonsterIndex;
        public sbyte FastLevelType;
        public ushort FastLevelMaxCnt;
        public ushort FastLevelCost;
        public uint NextId;
        /// <summary>
        /// DropID is only stored, and nothing in this class resolves it to a row.
        /// </summary>
        public uint DropID;
        /// <summary>
        /// DataVar_Int holds raw values with no string lookup, unlike the two index lists after it.
        /// </summary>
        public List<int> DataVar_Int;
        public List<int> DataVar_TextIndex;
        public List<int> DataVar_StringIndex;
        public int AddMoney;
        public int AddExp;
        public int RecPower;
        public List<uint> DefaultHero;

        /// <summary>
        /// Reads all 30 fields in declaration order with mixed widths (short, ushort, sbyte, byte,
        /// int, uint and lists). The stream must match each width, because one mismatch misaligns
        /// the rest of the table.
        /// </summary>
        public void Deserialize(ByteBuffer ms)
        {
            ID = ms.ReadUInt32();
            ChapterId = ms.ReadInt16();
            MapIndex = ms.ReadInt32();
            NeedLv = ms.ReadInt32();
            NeedPower = ms.ReadUInt16();
            FastNum = ms.ReadSByte();
            FastCost = ms.ReadUInt16();
            Type = ms.ReadSByte();
            Difficulty = ms.ReadSByte();
            ActElement = ms.ReadSByte();
            BossType = ms.ReadSByte();
            ChapterNameIndex = ms.ReadInt32();
            SubNameIndex = ms.ReadInt32();
            StarCount = ms.ReadByte();
            UIPosIndex = ms.ReadInt32();
            ShowMonsterIndex = ms.ReadInt32();
            MonsterLevel = ms.ReadUInt16();
            MonsterIndex = ms.ReadInt32s();
            FastLevelType = ms.ReadSByte();
            FastLevelMaxCnt = ms.ReadUInt16();
            FastLevelCost = ms.ReadUInt16();
            NextId = ms.ReadUInt32();
            DropID = ms.ReadUInt32();
            DataVar_Int = ms.ReadInt32s();
            DataVar_TextIndex = ms.ReadInt32s();
            DataVar_StringIndex = ms.ReadInt32s();
            AddMoney = ms.ReadInt32();
            AddExp = ms.ReadInt32();
            RecPower = ms.ReadInt32();
            DefaultHero = ms.ReadUInt32s();
        }

        public string GetChapterName()
        {
            return StringDataStore.GetInstance().GetLanguageString(ChapterNameIndex);
        }

        public string GetSubName()
        {
            return StringDataStore.GetInstance().GetLanguageString(SubNameIndex);
        }

        public string GetUIPos()
        {
            return StringDataStore.GetInstance().GetBaseString(UIPosIndex);
        }

        public string GetShowMonster()
        {
            return StringDataStore.GetInstance().GetBaseString(ShowMonsterIndex);
        }

        /// <summary>
        /// s indexes MonsterIndex by position, and an out-of-range value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string GetMonsterName(int s)
        {
            return StringDataStore.GetInstance().GetBaseString(MonsterIndex[s]);
        }

        /// <summary>
        /// Text entries go through the language table and string entries through the base table;
        /// both getters take a list position, not a string index.
        /// </summary>
        public string GetDataVar_Text(int s)
        {
            return StringDataStore.GetInstance().GetLanguageString(DataVar_TextIndex[s]);
        }

        public string GetDataVar_String(int s)
        {
            return StringDataStore.GetInstance().GetBaseString(DataVar_StringIndex[s]);
        }
    }
}

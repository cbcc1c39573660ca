/*
 * Holds one system-binding row read from a ByteBuffer. Name and info resolve through the language
 * string table, while attribute and value entries resolve through the base table by list position.
 */
using System.Collections.Generic;
using Game.Data;

namespace Game
{
    //系统绑定表
    public class DataBind
    {
        //基础索引
        public int ID;
        //名称
        public int NameIndex;
        //描述
        public int InfoIndex;
        //绑定属性类型 0=没有 1=团队成员 2=特定英雄 3=冒险等级 4=无限塔层数 5=任务条件 6=爬塔次数
        public byte BindType;
        //绑定任务类型 0=达成 1=进行中 2=未完成 
        public uint BindCard;
        //绑定任务ID，绑定编成中的英雄ID
        public List<uint> BindID;
        public sbyte BindAttrNum;

        public List<int> BindAttrIndex;
        public List<int> BindValueIndex;

        /// <summary>
        /// BindAttrNum is a separate byte read between BindID and the two index lists; nothing here
        /// checks it against the lengths of those lists.
        /// </summary>
        public void Deserialize(ByteBuffer ms)
        {
            ID = ms.ReadInt32();
            NameIndex = ms.ReadInt32();
            InfoIndex = ms.ReadInt32();
            BindType = ms.ReadByte();
            BindCard = ms.ReadUInt32();
            BindID = ms.ReadUInt32s();
            BindAttrNum = ms.ReadSByte();
            BindAttrIndex = ms.ReadInt32s();
            BindValueIndex = ms.ReadInt32s();
        }

        public string GetName()
        {
            return StringDataStore.GetInstance().GetLanguageString(NameIndex);
        }

        public string GetInfo()
        {
            return StringDataStore.GetInstance().GetLanguageString(InfoIndex);
        }

        /// <summary>
        /// s is a position in BindAttrIndex, not a string index, and a value outside 0..Count-1
        /// throws ArgumentOutOfRangeException. GetBindValue uses BindValueIndex the same way.
        /// </summary>
        public string GetBindAttr(int s)
        {
            return StringDataStore.GetInstance().GetBaseString(BindAttrIndex[s]);
        }

        public string GetBindValue(int s)
        {
            return StringDataStore.GetInstance().GetBaseString(BindValueIndex[s]);
        }
    }
}

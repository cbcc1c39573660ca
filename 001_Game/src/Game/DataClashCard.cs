/*
 * Holds one clash-board card row read from a ByteBuffer: ID, name and description indexes, type,
 * attribute requirements, face and move-preview paths, preview size, deployed unit ID and count,
 * use time, cost and two flags. Name and description resolve through the language string table,
 * and the image paths resolve through the base table.
 */
using System.Collections.Generic;
using Game.Data;

namespace Game
{
    //对决棋盘牌表
    public class DataClashCard
    {
        //编号
        public uint CardId;
        //名称
        public int CardNameIndex;
        //描述
        public int DescIndex;
        //卡牌类型
        public int CardType;

        //属性要求
        public List<uint> AttrType;
        //牌面图片
        public int FacePathIndex;
        //移动组件路径
        public int MovePathIndex;
        //移动预览图片，宽度（世界坐标）
        public uint MoveWidth;
        //移动预览图片，高度（世界坐标）
        public uint MoveHeight;
        //部署兵种ID
        public uint UnitID;
        //部署兵种1级牌数量
        public uint UnitNum;
        //卡片使用时间
        public float UseTime;
        //消耗蓝量
        public float Cost;
        //无数量限制 默认false
        public bool NoLimit;
        //镜像 默认false
        public bool Mirror;

        /// <summary>
        /// Reads all 15 fields in declaration order. AttrType is read as a list by ReadUInt32s;
        /// every other field is a single value.
        /// </summary>
        public void Deserialize(ByteBuffer ms)
        {
            CardId = ms.ReadUInt32();
            CardNameIndex = ms.ReadInt32();
            DescIndex = ms.ReadInt32();
            CardType = ms.ReadInt32();
            AttrType = ms.ReadUInt32s();
            FacePathIndex = ms.ReadInt32();
            MovePathIndex = ms.ReadInt32();
            MoveWidth = ms.ReadUInt32();
            MoveHeight = ms.ReadUInt32();
            // UnitID and UnitNum are only stored. DataClashUnitManager keys units by both ID and
            // level, so looking up UnitID there also needs a level.
            UnitID = ms.ReadUInt32();
            UnitNum = ms.ReadUInt32();
            UseTime = ms.ReadSingle();
            Cost = ms.ReadSingle();
            NoLimit = ms.ReadBoolean();
            Mirror = ms.ReadBoolean();
		}

        /// <summary>
        /// CardNameIndex and DescIndex use the language table, while GetFacePath and GetMovePath
        /// below use the base table.
        /// </summary>
        public string GetCardName()
        {
            return StringDataStore.GetInstance().GetLanguageString(CardNameIndex);
        }

        public string GetDesc()
        {
            return StringDataStore.GetInstance().GetLanguageString(DescIndex);
        }

        public string GetFacePath()
        {
            return StringDataStore.GetInstance().GetBaseString(FacePathIndex);
        }

        public string GetMovePath()
        {
            return StringDataStore.GetInstance().GetBaseString(MovePathIndex);
        }
    }
}

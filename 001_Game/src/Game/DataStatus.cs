/*
 * Holds one status record read from a binary buffer in declaration order and stored by
 * DataStatusManager under StatusID. Its type, plus-type and icon indices resolve through the base
 * table of StringDataStore, while the tip text resolves through the language table.
 */
using System;
using Game.Data;

namespace Game
{
	public class DataStatus
	{
		public uint StatusID;
		/// <summary>
		/// IsBuff is read as a full UInt32 rather than a bool, the same read as StatusID.
		/// </summary>
		public uint IsBuff;
		public bool CanHeap;
		public Int32 AttrTypeIndex;
		public float BaseValue;
		public float AttrValueUp;
		public float AttrParam;
		public float AttrParamUp;
        public Int32 AttrParam1;
        public SByte AttrValuePlusTarget;
        public Int32 AttrValuePlusTypeIndex;
        public float AttrValuePlusRate;
        public float AttrValuePlusRateUp;
        public SByte MaxStack;
        public float DurationUp;
        /// <summary>
        /// 状态图标
        /// </summary>
        public Int32 IconIndex;
        /// <summary>
        /// ParticleIndex has no getter in this class and is stored as read.
        /// </summary>
        public Int32 ParticleIndex;
		public Int32 StatusTipIndex;

		#region 获取字符串
        /// <summary>
        /// 获取状态类型
        /// </summary>
        public string GetAttrType()
        {
            // Fails if StringDataStore has not loaded its tables yet or AttrTypeIndex falls
            // outside the base table.
            return Game.Data.StringDataStore.GetInstance().GetBaseString(AttrTypeIndex);
        }

        /// <summary>
        /// 获取状态加成(附加)类型
        /// </summary>
        public string GetAttrValuePlusType()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(AttrValuePlusTypeIndex);
        }
        
		/// <summary>
        /// 状态图标
        /// </summary>
        public string GetIcon()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(IconIndex);
        }

		/// <summary>
		/// Uses the language table, the only getter in this class that does.
		/// </summary>
		public string GetStatusTip()
		{
			return Game.Data.StringDataStore.GetInstance().GetLanguageString(StatusTipIndex);
		}
        #endregion

        #region 获取
		/// <summary>
		/// Overwrites every field from the current buffer position; AttrValuePlusTarget and
		/// MaxStack are single SByte reads between wider ones, so their read methods must not
		/// change.
		/// </summary>
		public void Read(ByteBuffer buffer)
		{
			this.StatusID = buffer.ReadUInt32();
			this.IsBuff = buffer.ReadUInt32();
			this.CanHeap = buffer.ReadBool();
			this.AttrTypeIndex = buffer.ReadInt32();
			this.BaseValue = buffer.ReadFloat();
			this.AttrValueUp = buffer.ReadFloat();
			this.AttrParam = buffer.ReadFloat();
			this.AttrParamUp = buffer.ReadFloat();
			this.AttrParam1 = buffer.ReadInt32();
			this.AttrValuePlusTarget = buffer.ReadSByte();
			this.AttrValuePlusTypeIndex = buffer.ReadInt32();
			this.AttrValuePlusRate = buffer.ReadFloat();
			this.AttrValuePlusRateUp = buffer.ReadFloat();
			this.MaxStack = buffer.ReadSByte();
			this.DurationUp = buffer.ReadFloat();
			this.IconIndex = buffer.ReadInt32();
			this.ParticleIndex = buffer.ReadInt32();
			this.StatusTipIndex = buffer.ReadInt32();
		}
        #endregion
    }
}

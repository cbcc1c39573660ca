/*
 * Holds one awakening level of a skill, read from a binary buffer in declaration order and grouped
 * by DataSkillAwakeManager under SkillID and AwakeLevel. NeedItem is read as an Int32-to-Int32
 * dictionary, and the description resolves through the language table of StringDataStore.
 */
using System;
using System.Collections.Generic;
using Game.Data;

namespace Game
{
	public class DataSkillAwake
	{
		public Int32 SkillID;
		public SByte AwakeLevel;
		public SByte AwakeLevelMax;
		public Int32 DescIndex;
        public Int32 AwakeCost;
		/// <summary>
		/// The empty dictionary from this initializer is replaced by whatever ReadInt32Dictionary
		/// returns during Read.
		/// </summary>
		public Dictionary<Int32, Int32> NeedItem = new Dictionary<Int32, Int32>();
		public Int32 RollbackGold;
		public Int32 TriggerType;
		public float TriggerRate;
		public Int32 TriggerNeedHit;
		public Int32 TriggerEffect;
		public Int32 TriggerTarget;
		public float TriggerParam1;
		public float TriggerParam2;
		public bool TriggerAOE;
		public Int32 MaxBuffNum;

        #region 获取
		public void Read(ByteBuffer buffer)
		{
			this.SkillID = buffer.ReadInt32();
			// AwakeLevel becomes the inner key in DataSkillAwakeManager, read as a single SByte.
			this.AwakeLevel = buffer.ReadSByte();
			this.AwakeLevelMax = buffer.ReadSByte();
			this.DescIndex = buffer.ReadInt32();
			this.AwakeCost = buffer.ReadInt32();
			this.NeedItem = buffer.ReadInt32Dictionary();
			this.RollbackGold = buffer.ReadInt32();
			this.TriggerType = buffer.ReadInt32();
			this.TriggerRate = buffer.ReadFloat();
			this.TriggerNeedHit = buffer.ReadInt32();
			this.TriggerEffect = buffer.ReadInt32();
			this.TriggerTarget = buffer.ReadInt32();
			this.TriggerParam1 = buffer.ReadFloat();
			this.TriggerParam2 = buffer.ReadFloat();
			this.TriggerAOE = buffer.ReadBool();
			this.MaxBuffNum = buffer.ReadInt32();
        }
        #endregion

        #region GetDesc
        public string GetDesc()
        {
            return Game.Data.StringDataStore.GetInstance().GetLanguageString(DescIndex);
        }
        #endregion
    }
}

/*
 * Holds one skill record: combat numbers, status lists, and indices into StringDataStore for its
 * name, description, sound, icon, action and damage-type strings. Read fills the fields from a
 * binary buffer in declaration order, and DataSkillManager calls it once per record and keys the
 * result by SkillID. The record mixes SByte, UInt16, Int32, float, bool and list reads, so each
 * field's read method fixes its place in the layout; changing one, such as MaxLevel's ReadUInt16,
 * shifts every field after it. Name and description come from the language table; the other string
 * getters use the base table.
 */
using System;
using System.Collections.Generic;
using Game.Data;

namespace Game
{
	public class DataSkill
	{
		/// <summary>
		/// Key under which DataSkillManager stores the record; a duplicate value stops the load.
		/// </summary>
		public Int32 SkillID;
		/// <summary>
		/// NameIndex and DescIndex index the language table; HitSoundIndex, IconFileIndex, the
		/// three action indices and DamagePlusTypeIndex index the base table.
		/// </summary>
		public Int32 NameIndex;
		public Int32 DescIndex;
		public Int32 HitSoundIndex;
		public Int32 ClassLimit;
		public SByte Type;
		public SByte Tier;
		public SByte NeedRank;
		public float CooldownTime;
		public UInt16 MaxLevel;
		public float CostSP;
		public SByte Element;
		public Int32 IconFileIndex;
		public Int32 MoveActionIndex;
		public Int32 SkillActionIndex;
		public Int32 IntonateActionIndex;
		public SByte Category;
		/// <summary>
		/// EffectIndex, HitEffectIndex and BuffIndex have no getters here, so this class does not
		/// resolve them through StringDataStore.
		/// </summary>
		public Int32 EffectIndex;
		public Int32 HitEffectIndex;
		public Int32 BuffIndex;
		public SByte BuffLevel;
		/// <summary>
		/// List read by ReadFloatList; the bytes it consumes decide where BaseDamage starts in the
		/// buffer.
		/// </summary>
		public List<float> SkillValues;
		public float BaseDamage;
		public float TargetAddPower;
		public float LevelDamage;
		public float DamageRate;
		public Int32 DamageAdd;
		public SByte Hits;
		public SByte SelectRange;
		public SByte AttackType;
		public SByte InitCooldown;
		public SByte Cooldown;
		public SByte CastTarget;
		public float BlockIgnore;
		public float BlockReduce;
		public float DmgLvUp;
		public bool IgnoreDefence;
		public SByte DamageType;
		public SByte DamagePlusTarget;
		public Int32 DamagePlusTypeIndex;
		public float DamagePlusRate;
		public float DamagePlusRateUp;
		public bool NoCrit;
		public SByte AddStatusHitFrame;
		public UInt16 AddStatusRate;
		/// <summary>
		/// AddStatus, SelfStatus and TeamStatus hold UInt32 values, the same type as
		/// DataStatus.StatusID, the key of DataStatusManager.
		/// </summary>
		public List<UInt32> AddStatus;
		public SByte SelfStatusHitFrame;
		public List<UInt32> SelfStatus;
		public List<UInt32> TeamStatus;
		public Int32 ColliderID;
		public float KillTriggerHP;
		public float KillTriggerHPUp;
		public float KillDamageRate;
		public float KillDamageRateUp;
		public Int32 StatusDamage;
		public float StatusDamageUp;
		public float BloodSuck;
		public float PowerWash;
		public float PowerWashRate;
		public float CleanStatusTime;
		public UInt16 CleanStatusRate;
		public bool CleanBuff;
		public Int32 CleanStatusNum;
		public float TeamAddPower;
		public float MaxDamageRate;
		public float MaxDamageRateLvUp;
		public float SkillOverRecover;

        #region 获取
		/// <summary>
		/// Reads one record from the current buffer position and overwrites every field, so the
		/// instance reflects only the last record read. SkillValues, AddStatus, SelfStatus and
		/// TeamStatus are list reads, and a mismatch in any of them misaligns everything after it.
		/// </summary>
		public void Read(ByteBuffer buffer)
		{
			this.SkillID = buffer.ReadInt32();
			this.NameIndex = buffer.ReadInt32();
			this.DescIndex = buffer.ReadInt32();
			this.HitSoundIndex = buffer.ReadInt32();
			this.ClassLimit = buffer.ReadInt32();
			this.Type = buffer.ReadSByte();
			this.Tier = buffer.ReadSByte();
			this.NeedRank = buffer.ReadSByte();
			this.CooldownTime = buffer.ReadFloat();
			// MaxLevel, AddStatusRate and CleanStatusRate are the UInt16 reads; keeping them
			// ReadUInt16 preserves the layout.
			this.MaxLevel = buffer.ReadUInt16();
			this.CostSP = buffer.ReadFloat();
			this.Element = buffer.ReadSByte();
			this.IconFileIndex = buffer.ReadInt32();
			this.MoveActionIndex = buffer.ReadInt32();
			this.SkillActionIndex = buffer.ReadInt32();
			this.IntonateActionIndex = buffer.ReadInt32();
			this.Category = buffer.ReadSByte();
			this.EffectIndex = buffer.ReadInt32();
			this.HitEffectIndex = buffer.ReadInt32();
			this.BuffIndex = buffer.ReadInt32();
			this.BuffLevel = buffer.ReadSByte();
			this.SkillValues = buffer.ReadFloatList();
			this.BaseDamage = buffer.ReadFloat();
			this.TargetAddPower = buffer.ReadFloat();
			this.LevelDamage = buffer.ReadFloat();
			this.DamageRate = buffer.ReadFloat();
			this.DamageAdd = buffer.ReadInt32();
			this.Hits = buffer.ReadSByte();
			this.SelectRange = buffer.ReadSByte();
			this.AttackType = buffer.ReadSByte();
			this.InitCooldown = buffer.ReadSByte();
			this.Cooldown = buffer.ReadSByte();
			this.CastTarget = buffer.ReadSByte();
			this.BlockIgnore = buffer.ReadFloat();
			this.BlockReduce = buffer.ReadFloat();
			this.DmgLvUp = buffer.ReadFloat();
			// IgnoreDefence, NoCrit and CleanBuff are the three bool fields, each read with
			// ReadBool.
			this.IgnoreDefence = buffer.ReadBool();
			this.DamageType = buffer.ReadSByte();
			this.DamagePlusTarget = buffer.ReadSByte();
			this.DamagePlusTypeIndex = buffer.ReadInt32();
			this.DamagePlusRate = buffer.ReadFloat();
			this.DamagePlusRateUp = buffer.ReadFloat();
			this.NoCrit = buffer.ReadBool();
			this.AddStatusHitFrame = buffer.ReadSByte();
			this.AddStatusRate = buffer.ReadUInt16();
			this.AddStatus = buffer.ReadUInt32List();
			this.SelfStatusHitFrame = buffer.ReadSByte();
			this.SelfStatus = buffer.ReadUInt32List();
			this.TeamStatus = buffer.ReadUInt32List();
			this.ColliderID = buffer.ReadInt32();
			this.KillTriggerHP = buffer.ReadFloat();
			this.KillTriggerHPUp = buffer.ReadFloat();
			this.KillDamageRate = buffer.ReadFloat();
			this.KillDamageRateUp = buffer.ReadFloat();
			this.StatusDamage = buffer.ReadInt32();
			this.StatusDamageUp = buffer.ReadFloat();
			this.BloodSuck = buffer.ReadFloat();
			this.PowerWash = buffer.ReadFloat();
			this.PowerWashRate = buffer.ReadFloat();
			this.CleanStatusTime = buffer.ReadFloat();
			this.CleanStatusRate = buffer.ReadUInt16();
			this.CleanBuff = buffer.ReadBool();
			this.CleanStatusNum = buffer.ReadInt32();
			this.TeamAddPower = buffer.ReadFloat();
			this.MaxDamageRate = buffer.ReadFloat();
			this.MaxDamageRateLvUp = buffer.ReadFloat();
			this.SkillOverRecover = buffer.ReadFloat();
		}
        #endregion

        #region GetName
        /// <summary>
        /// Language-table lookup; it fails if StringDataStore has not loaded its tables or
        /// NameIndex lies outside them.
        /// </summary>
        public string GetName()
        {
            return Game.Data.StringDataStore.GetInstance().GetLanguageString(NameIndex);
        }
        #endregion

        #region GetDesc
        public string GetDesc()
        {
            return Game.Data.StringDataStore.GetInstance().GetLanguageString(DescIndex);
        }
        #endregion

        #region GetHitSound
        /// <summary>
        /// Base-table lookup, as are the icon, action and damage-plus-type getters below.
        /// </summary>
        public string GetHitSound()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(HitSoundIndex);
        }
        #endregion

        #region GetIconFile
        public string GetIconFile()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(IconFileIndex);
        }
        #endregion

        #region GetMoveAction
        public string GetMoveAction()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(MoveActionIndex);
        }
        #endregion

        #region GetSkillAction
        public string GetSkillAction()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(SkillActionIndex);
        }
        #endregion

        #region GetIntonateAction
        public string GetIntonateAction()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(IntonateActionIndex);
        }
        #endregion

        #region GetDamagePlusType
        public string GetDamagePlusType()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(DamagePlusTypeIndex);
        }
        #endregion
    }
}

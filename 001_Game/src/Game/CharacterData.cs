/*
 * Holds one character record decoded from a binary ByteBuffer and turns its integer index fields
 * into strings. Read fills every field in one fixed sequence, so the byte layout of the data has
 * to match the assignment order exactly. CharacterDataManager creates the instances and calls Read
 * once per record. Name, title and info resolve through the language table of the StringDataStore
 * singleton, while the model, skin, texture, icon and sound indices resolve through its base
 * table. The getters therefore work only after StringDataStore.OnEnter has loaded both tables.
 */
using System;
using System.Collections.Generic;
using Game.Data;

namespace Game
{
	public class CharacterData
	{
		/// <summary>
		/// Key under which CharacterDataManager stores the record; a value already present stops
		/// the load with an exception.
		/// </summary>
		public uint ID;
		/// <summary>
		/// Secondary key searched linearly by CharacterDataManager.GetByChipId; nothing here keeps
		/// it unique.
		/// </summary>
		public uint ChipId;
		/// <summary>
		/// NameIndex, TitleIndex and InfoIndex index the language table; the path, skin and sound
		/// index fields index the base table.
		/// </summary>
		public Int32 NameIndex;
		public Int32 TitleIndex;
		public Int32 InfoIndex;
		public SByte Gender;
		public SByte Constellation;
		public float ModelScale;
		public float ModelHeight;
		public Int32 ModelPathIndex;
		public Int32 SkinIndex;
		public Int32 TexSkinIndex;
		public float ShadowScale;
		public float ViewAngles;
		public float ViewDistance;
		public float ViewX;
		public float ViewY;
		public Int32 FacePathIndex;
		public Int32 ControlIconPathIndex;
		public Int32 XPTexturePathIndex;
		public Int32 FeatureTexturePathIndex;
		/// <summary>
		/// Filled by PackReadInt16s, the only field in this record read with that packed form; its
		/// length is whatever that call returns.
		/// </summary>
		public Int16[] XPRect;
		public SByte Camp;
		public SByte Grade;
		public SByte Quality;
		public SByte Element;
		public float HP;
		public float Defence;
		public float Attack;
		public float Speed;
		public float CritRate;
		public Int32 PowerMax;
		public float DodgeRate;
		public float DamageAdd;
		public float HitRate;
		public float CritDamage;
		public float ResistRate;
		public float Luck;
		public Int32 SkillCost;
		/// <summary>
		/// SkillList and PassiveSkill are assigned new lists on each Read rather than appended to.
		/// </summary>
		public List<Int32> SkillList;
		public Int32 AwakeSkillIndex;
		public List<Int32> PassiveSkill;
		public Int32 PowerSoundPathIndex;
		public Int32 XPSkillSoundPathIndex;
		public Int32 UISoundPathIndex;
		public Int32 Priority;
		public Int32 ToFaceDir;
		public SByte bShowUI;
		public SByte FaceDir;

        #region GetName
        /// <summary>
        /// Returns the language-table entry at NameIndex; it throws if the table is still null or
        /// the index is negative or past its end.
        /// </summary>
        public string GetName()
        {
            return Game.Data.StringDataStore.GetInstance().GetLanguageString(NameIndex);
        }
        #endregion

        #region GetTitle
        public string GetTitle()
        {
            return Game.Data.StringDataStore.GetInstance().GetLanguageString(TitleIndex);
        }
        #endregion

        #region GetInfo
        public string GetInfo()
        {
            return Game.Data.StringDataStore.GetInstance().GetLanguageString(InfoIndex);
        }
        #endregion

        #region GetModelPath
        public string GetModelPath()
        {
            // Looks up ModelPathIndex in the base table; the other path, skin and sound getters
            // below follow the same pattern with their own index fields.
            return Game.Data.StringDataStore.GetInstance().GetBaseString(ModelPathIndex);
        }
        #endregion

        #region GetSkin
        public string GetSkin()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(SkinIndex);
        }
        #endregion

        #region GetTexSkin
        public string GetTexSkin()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(TexSkinIndex);
        }
        #endregion

        #region GetFacePath
        public string GetFacePath()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(FacePathIndex);
        }
        #endregion

        #region GetControlIconPath
        public string GetControlIconPath()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(ControlIconPathIndex);
        }
        #endregion

        #region GetXPTexturePath
        public string GetXPTexturePath()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(XPTexturePathIndex);
        }
        #endregion

        #region GetFeatureTexturePath
        public string GetFeatureTexturePath()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(FeatureTexturePathIndex);
        }
        #endregion

        #region GetXPSkillSoundPath
        public string GetXPSkillSoundPath()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(XPSkillSoundPathIndex);
        }
        #endregion

        #region GetUISoundPath
        public string GetUISoundPath()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(UISoundPathIndex);
        }
        #endregion

        #region 获取
		/// <summary>
		/// Consumes one record from the buffer's current position in the same order the fields are
		/// declared, so inserting, removing or reordering a read shifts every later field. Each
		/// call overwrites all fields, so an instance holds only the last record read.
		/// </summary>
		public void Read(ByteBuffer buffer)
		{
			this.ID = buffer.ReadUInt32();
			this.ChipId = buffer.ReadUInt32();
			this.NameIndex = buffer.ReadInt32();
			this.TitleIndex = buffer.ReadInt32();
			this.InfoIndex = buffer.ReadInt32();
			this.Gender = buffer.ReadSByte();
			this.Constellation = buffer.ReadSByte();
			this.ModelScale = buffer.ReadFloat();
			this.ModelHeight = buffer.ReadFloat();
			this.ModelPathIndex = buffer.ReadInt32();
			this.SkinIndex = buffer.ReadInt32();
			this.TexSkinIndex = buffer.ReadInt32();
			this.ShadowScale = buffer.ReadFloat();
			this.ViewAngles = buffer.ReadFloat();
			this.ViewDistance = buffer.ReadFloat();
			this.ViewX = buffer.ReadFloat();
			this.ViewY = buffer.ReadFloat();
			this.FacePathIndex = buffer.ReadInt32();
			this.ControlIconPathIndex = buffer.ReadInt32();
			this.XPTexturePathIndex = buffer.ReadInt32();
			this.FeatureTexturePathIndex = buffer.ReadInt32();
			// XPRect sits between the four texture path indices and the SByte group, so the packed
			// read has to consume exactly its own bytes for Camp and the fields after it to line
			// up.
			this.XPRect = buffer.PackReadInt16s();
			this.Camp = buffer.ReadSByte();
			this.Grade = buffer.ReadSByte();
			this.Quality = buffer.ReadSByte();
			this.Element = buffer.ReadSByte();
			this.HP = buffer.ReadFloat();
			this.Defence = buffer.ReadFloat();
			this.Attack = buffer.ReadFloat();
			this.Speed = buffer.ReadFloat();
			this.CritRate = buffer.ReadFloat();
			this.PowerMax = buffer.ReadInt32();
			this.DodgeRate = buffer.ReadFloat();
			this.DamageAdd = buffer.ReadFloat();
			this.HitRate = buffer.ReadFloat();
			this.CritDamage = buffer.ReadFloat();
			this.ResistRate = buffer.ReadFloat();
			this.Luck = buffer.ReadFloat();
			this.SkillCost = buffer.ReadInt32();
			// The bytes consumed by this list read decide where AwakeSkillIndex starts, and
			// PassiveSkill's list read decides where PowerSoundPathIndex starts.
			this.SkillList = buffer.ReadInt32List();
			this.AwakeSkillIndex = buffer.ReadInt32();
			this.PassiveSkill = buffer.ReadInt32List();
			this.PowerSoundPathIndex = buffer.ReadInt32();
			this.XPSkillSoundPathIndex = buffer.ReadInt32();
			this.UISoundPathIndex = buffer.ReadInt32();
			this.Priority = buffer.ReadInt32();
			this.ToFaceDir = buffer.ReadInt32();
			this.bShowUI = buffer.ReadSByte();
			this.FaceDir = buffer.ReadSByte();
		}
        #endregion
    }
}

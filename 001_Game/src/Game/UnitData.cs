/*
 * Holds one unit record read from a binary buffer in declaration order and stored by
 * UnitDataManager under ID. Path, skin, texture and sound indices resolve through the base table
 * of StringDataStore, and the name through the language table. Unlike ItemData, its DataVar_Text
 * and DataVar_String lists hold strings read directly from the buffer rather than table indices.
 */
using System;
using System.Collections.Generic;
using Game.Data;

namespace Game
{
public class UnitData
{
    public uint ID;
    public Int32 NameIndex;
    /// <summary>
    /// MaxLevel is read as UInt16, a different read than the Int32 fields around it.
    /// </summary>
    public UInt16 MaxLevel;
    public Int32 FacePathIndex;
    public Int32 ModelPathIndex;
    public List<Int32> Skill;
    public SByte Grade;
    public Int32 SkinIndex;
    public Int32 TexSkinIndex;
    public List<float> DataVar;
    public List<Int32> DataVar_Int;
    public List<string> DataVar_Text;
    public List<string> DataVar_String;
    public Int32 FeatureTexturePathIndex;
    /// <summary>
    /// AttackSoundPathIndex, AwakeSkillIndex and the Skill list are stored as read; this class
    /// gives them no getter.
    /// </summary>
    public Int32 AttackSoundPathIndex;
    public Int32 XPSkillSoundPathIndex;
	public Int32 AwakeSkillIndex;
	public Int32 Priority;
	public Int32 ManualSkillInitCD;

    #region GetName
    public string GetName()
    {
        return Game.Data.StringDataStore.GetInstance().GetLanguageString(NameIndex);
    }
    #endregion

    #region GetFacePath
    public string GetFacePath()
    {
        return Game.Data.StringDataStore.GetInstance().GetBaseString(FacePathIndex);
    }
    #endregion

    #region GetModelPath
    public string GetModelPath()
    {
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

    #region Read
    /// <summary>
    /// The Skill list and the four DataVar lists sit in the middle of the record; the bytes they
    /// consume decide where FeatureTexturePathIndex starts, so their order and read methods must
    /// match the data.
    /// </summary>
    public void Read(ByteBuffer buffer)
	{
		this.ID = buffer.ReadUInt32();
		this.NameIndex = buffer.ReadInt32();
		this.MaxLevel = buffer.ReadUInt16();
		this.FacePathIndex = buffer.ReadInt32();
		this.ModelPathIndex = buffer.ReadInt32();
		this.Skill = buffer.ReadInt32List();
		this.Grade = buffer.ReadSByte();
		this.SkinIndex = buffer.ReadInt32();
		this.TexSkinIndex = buffer.ReadInt32();
		this.DataVar = buffer.ReadFloatList();
		this.DataVar_Int = buffer.ReadInt32List();
		this.DataVar_Text = buffer.ReadStringList();
		this.DataVar_String = buffer.ReadStringList();
		this.FeatureTexturePathIndex = buffer.ReadInt32();
		this.AttackSoundPathIndex = buffer.ReadInt32();
		this.XPSkillSoundPathIndex = buffer.ReadInt32();
		this.AwakeSkillIndex = buffer.ReadInt32();
		this.Priority = buffer.ReadInt32();
		this.ManualSkillInitCD = buffer.ReadInt32();
	}
	#endregion
}
}

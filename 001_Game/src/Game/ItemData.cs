/*
 * Holds one item record read from a binary buffer in declaration order and stored by
 * ItemDataManager under ID. Name, description and info resolve through the language table of
 * StringDataStore, and the icon through its base table. DataVar_TextIndex entries index the
 * language table, DataVar_StringIndex entries index the base table, and DataVar_Int holds plain
 * numbers.
 */
using System;
using System.Collections.Generic;
using Game.Data;

namespace Game
{
public class ItemData
{
	public uint ID;
	public Int32 NameIndex;
	public byte Rarity;
	public byte Category;
	public Int32 DescriptionIndex;
	public Int32 InfoIndex;
	public byte Quality;
	public Int32 BuyPrice;
	public Int32 Value;
	public Int32 Weight;
	public Int32 IconFileIndex;
	public Int32 SellPrice;
	public Int32 UseLevel;
	public Int32 UseCount;
	public List<Int32> DataVar_Int;
	public List<Int32> DataVar_TextIndex;
	public List<Int32> DataVar_StringIndex;

	#region Read
	public void Read(ByteBuffer buffer)
	{
		this.ID = buffer.ReadUInt32();
		this.NameIndex = buffer.ReadInt32();
		// Rarity, Category and Quality are single-byte reads set between Int32 fields.
		this.Rarity = buffer.ReadByte();
		this.Category = buffer.ReadByte();
		this.DescriptionIndex = buffer.ReadInt32();
		this.InfoIndex = buffer.ReadInt32();
		this.Quality = buffer.ReadByte();
		this.BuyPrice = buffer.ReadInt32();
		this.Value = buffer.ReadInt32();
		this.Weight = buffer.ReadInt32();
		this.IconFileIndex = buffer.ReadInt32();
		this.SellPrice = buffer.ReadInt32();
		this.UseLevel = buffer.ReadInt32();
		this.UseCount = buffer.ReadInt32();
		this.DataVar_Int = buffer.ReadInt32List();
		this.DataVar_TextIndex = buffer.ReadInt32List();
		this.DataVar_StringIndex = buffer.ReadInt32List();
	}
	#endregion

    #region GetName
    public string GetName()
    {
        return Game.Data.StringDataStore.GetInstance().GetLanguageString(NameIndex);
    }
    #endregion

    #region GetDescription
    public string GetDescription()
    {
        return Game.Data.StringDataStore.GetInstance().GetLanguageString(DescriptionIndex);
    }
    #endregion

    #region GetInfo
    public string GetInfo()
    {
        return Game.Data.StringDataStore.GetInstance().GetLanguageString(InfoIndex);
    }
    #endregion

    #region GetIconFile
    public string GetIconFile()
    {
        return Game.Data.StringDataStore.GetInstance().GetBaseString(IconFileIndex);
    }
    #endregion

    #region GetDataVar_Text
    /// <summary>
    /// Makes two lookups: first DataVar_TextIndex[i], then the language table at that value. With
    /// DataVar_TextIndex = [7, 12], GetDataVar_Text(1) returns LanguageString[12]; an i outside the
    /// list throws ArgumentOutOfRangeException.
    /// </summary>
    public string GetDataVar_Text(int i)
    {
        return Game.Data.StringDataStore.GetInstance().GetLanguageString(DataVar_TextIndex[i]);
    }
    #endregion

    #region GetDataVar_String
    /// <summary>
    /// Same two-step lookup through DataVar_StringIndex, ending in the base table.
    /// </summary>
    public string GetDataVar_String(int i)
    {
        return Game.Data.StringDataStore.GetInstance().GetBaseString(DataVar_StringIndex[i]);
    }
    #endregion
}
}

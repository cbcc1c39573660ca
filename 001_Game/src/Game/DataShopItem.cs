/*
 * Holds one shop entry read from a binary buffer as five UInt32 values, then a bool and an SByte,
 * in that order; it has no string lookups, so it does not depend on StringDataStore.
 */
using System;
using Game.Data;

namespace Game
{
	public class DataShopItem
	{
		public uint ID;
		public uint Price;
		public uint PriceType;
		public uint NeedVIP;
		public uint NeedShopLevel;
		public bool IsRare;
		public SByte Discount;

        #region Read
		public void Read(ByteBuffer buffer)
		{
			this.ID = buffer.ReadUInt32();
			this.Price = buffer.ReadUInt32();
			this.PriceType = buffer.ReadUInt32();
			this.NeedVIP = buffer.ReadUInt32();
			this.NeedShopLevel = buffer.ReadUInt32();
			this.IsRare = buffer.ReadBool();
			this.Discount = buffer.ReadSByte();
		}
        #endregion
    }
}

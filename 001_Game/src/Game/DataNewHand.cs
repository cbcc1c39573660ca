/*
 * Describes one step record read from a binary buffer, linked to other steps through integer IDs
 * and to strings through indices into StringDataStore. Read consumes the fields in a fixed order
 * that must match the data layout, and DataNewHandManager calls it once per record. Unlike the
 * index fields, failureProcessing, disconnectProcessing, ControlPath and DlgShowNext hold their
 * strings directly, read from the buffer itself. NoteIndex and NameIndex resolve through the
 * language table; the dialog, sound and picture indices resolve through the base table.
 */
using System;
using Game.Data;

namespace Game
{
	public class DataNewHand
	{
		/// <summary>
		/// Key in DataNewHandManager; a duplicate value stops a load with an exception.
		/// </summary>
		public Int32 ID;
		public Int32 GroupId;
		public Int32 SelfTigger;
		public float AutoPressTime;
		public Int32 CompleteActIDTigger;
		public Int32 EnterActIDComplete;
		public Int32 NextID;
		public Int32 WaitDlgOpenIndex;
		/// <summary>
		/// Read with PackReadStrings, the same packed form StringDataStore uses for its whole
		/// tables.
		/// </summary>
		public string[] failureProcessing;
		public string[] disconnectProcessing;
		/// <summary>
		/// Stored inline from ReadString rather than as a table index, so it needs no getter.
		/// </summary>
		public string ControlPath;
		public string DlgShowNext;
		public Int32 JumpID;
		public SByte reset;
		public SByte forcedark;
		public SByte Dir;
		public Int32 DlgShow;
		public Int32 NoteIndex;
		public Int32 SoundPathIndex;
		public float SoundDelayTime;
		public float NoteOffsetX;
		public float NoteOffsetY;
		public float DelayShowPoint;
		public SByte TimeStop;
		public byte ClickNext;
		public UInt32 ListID;
		public UInt32 AutoPathReset;
		public float DelayTime;
		public Int32 ShowDlgIndex;
		public Int32 NameIndex;
		public Int32 PicPathIndex;
		public float PicOffsetX;
		public float PicOffsetY;
		public float PointOffsetX;
		public float PointOffsetY;
		public Int32 CloseDlgIndex;
		public Int32 HideDlgIndex;

        #region GetWaitDlgOpen
        /// <summary>
        /// Resolves WaitDlgOpenIndex in the base table; like every getter here it fails if the
        /// tables are not yet loaded or the index falls outside them.
        /// </summary>
        public string GetWaitDlgOpen()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(WaitDlgOpenIndex);
        }
        #endregion

        #region GetNote
        /// <summary>
        /// Uses the language table, as GetName does.
        /// </summary>
        public string GetNote()
        {
            return Game.Data.StringDataStore.GetInstance().GetLanguageString(NoteIndex);
        }
        #endregion

        #region GetSoundPath
        public string GetSoundPath()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(SoundPathIndex);
        }
        #endregion

        #region GetShowDlg
        public string GetShowDlg()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(ShowDlgIndex);
        }
        #endregion

        #region GetName
        public string GetName()
        {
            return Game.Data.StringDataStore.GetInstance().GetLanguageString(NameIndex);
        }
        #endregion

        #region GetPicPath
        public string GetPicPath()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(PicPathIndex);
        }
        #endregion

        #region GetCloseDlg
        public string GetCloseDlg()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(CloseDlgIndex);
        }
        #endregion

        #region GetHideDlg
        public string GetHideDlg()
        {
            return Game.Data.StringDataStore.GetInstance().GetBaseString(HideDlgIndex);
        }
        #endregion

        #region Read
		/// <summary>
		/// The two packed string arrays and the two strings come right after WaitDlgOpenIndex;
		/// their byte sizes depend on the strings read, so any mismatch there misaligns everything
		/// from JumpID onward.
		/// </summary>
		public void Read(ByteBuffer buffer)
		{
			this.ID = buffer.ReadInt32();
			this.GroupId = buffer.ReadInt32();
			this.SelfTigger = buffer.ReadInt32();
			this.AutoPressTime = buffer.ReadFloat();
			this.CompleteActIDTigger = buffer.ReadInt32();
			this.EnterActIDComplete = buffer.ReadInt32();
			this.NextID = buffer.ReadInt32();
			this.WaitDlgOpenIndex = buffer.ReadInt32();
			this.failureProcessing = buffer.PackReadStrings();
			this.disconnectProcessing = buffer.PackReadStrings();
			this.ControlPath = buffer.ReadString();
			this.DlgShowNext = buffer.ReadString();
			this.JumpID = buffer.ReadInt32();
			this.reset = buffer.ReadSByte();
			this.forcedark = buffer.ReadSByte();
			this.Dir = buffer.ReadSByte();
			this.DlgShow = buffer.ReadInt32();
			this.NoteIndex = buffer.ReadInt32();
			this.SoundPathIndex = buffer.ReadInt32();
			this.SoundDelayTime = buffer.ReadFloat();
			this.NoteOffsetX = buffer.ReadFloat();
			this.NoteOffsetY = buffer.ReadFloat();
			this.DelayShowPoint = buffer.ReadFloat();
			this.TimeStop = buffer.ReadSByte();
			// ClickNext is the only unsigned byte in the record; it must stay ReadByte so that
			// exactly one byte is consumed.
			this.ClickNext = buffer.ReadByte();
			// ListID and AutoPathReset are read as UInt32, unlike the Int32 fields around them.
			this.ListID = buffer.ReadUInt32();
			this.AutoPathReset = buffer.ReadUInt32();
			this.DelayTime = buffer.ReadFloat();
			this.ShowDlgIndex = buffer.ReadInt32();
			this.NameIndex = buffer.ReadInt32();
			this.PicPathIndex = buffer.ReadInt32();
			this.PicOffsetX = buffer.ReadFloat();
			this.PicOffsetY = buffer.ReadFloat();
			this.PointOffsetX = buffer.ReadFloat();
			this.PointOffsetY = buffer.ReadFloat();
			this.CloseDlgIndex = buffer.ReadInt32();
			this.HideDlgIndex = buffer.ReadInt32();
		}
        #endregion
    }
}

/*
 * Plain data record for a clickable link in chat text: position, size, text forms, player id and
 * type.
 */
using System;


namespace Game.UI.UICommon
{
    public class UrlData
    {
        public int PosX;
        public int PosY;
        public int nHeight;
        public int nWidth;
        public string strUrlTextFull;
        public string strUrlText;
        public uint unPlayerId;
        public UInt64 nOnlyId;
        public byte type;
    }
}

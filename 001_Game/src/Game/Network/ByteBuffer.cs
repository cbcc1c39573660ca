/*
 * One-megabyte receive area whose position and length callers set freely; Reset zeroes both but
 * leaves the bytes in place.
 */
using System;

namespace Game.Network
{
    public class ByteBuffer
    {
        /// <summary>
        /// 1048576 bytes, allocated once for each instance.
        /// </summary>
        public const int BufferSize = 1048576;
        private byte[] buffer = new byte[BufferSize];

        private int position;
        private int length;

        public byte[] Buffer
        {
            get { return buffer; }
        }

        public int Position
        {
            get { return position; }
            set { position = value; }
        }

        public int Length
        {
            get { return length; }
            set { length = value; }
        }

        public void Reset()
        {
            Length = 0;
            Position = 0;
        }
    }
}

/*
 * Received packet that owns a byte array; Dispose passes the field by ref to
 * BufferPool.ReturnBuffer.
 */
using System;
using Game.Network;

namespace Game.Startup
{
    public class MessageSource : SentPacket, IDisposable
    {
        private byte[] buffer;

        public byte[] Buffer
        {
            get { return buffer; }
            set { buffer = value; }
        }

        public void Dispose()
        {
            BufferPool.ReturnBuffer(ref buffer);
        }
    }
}

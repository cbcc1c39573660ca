/*
 * Base of the shared packet buffers: a memory stream (a4004) with a binary writer over it (a4694).
 * PacketPayload builds outgoing packets in it and NetMessage holds a received payload.
 */
using System.IO;

namespace Game.Startup
{
    public class PacketWriterBase
    {
        protected MemoryStream a4004 = new MemoryStream();
        protected BinaryWriter a4694;

        protected PacketWriterBase()
        {
            a4694 = new BinaryWriter(a4004);
        }

        public virtual byte[] GetBuffer()
        {
            return a4004.GetBuffer();
        }

        public virtual byte[] ToArray()
        {
            return a4004.ToArray();
        }

        public int GetLength()
        {
            return (int)a4004.Length;
        }
    }
}

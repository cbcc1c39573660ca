/*
 * Packet type whose Write and Read do nothing.
 */
namespace Game.Startup
{
    public class EmptyPacket : NetworkEntity
    {
        public void Write(PacketWriterBase writer)
        {

        }

        public void Read(PacketWriterBase writer)
        {
        }
    }
}

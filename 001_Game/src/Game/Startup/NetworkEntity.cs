/*
 * A packet body that writes itself into, and reads itself from, a packet buffer.
 */
namespace Game.Startup
{
    public interface NetworkEntity
    {
        void Write(PacketWriterBase writer);
        void Read(PacketWriterBase writer);
    }
}

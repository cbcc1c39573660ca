/*
 * A recorded fight's packet bytes (FightManager loads a replay file into it for the script to
 * read back).
 */
namespace Game
{
    public class ReplayPacket : ByteBuffer
    {
        public ReplayPacket(byte[] data) : base(data)
        {
        }
    }
}

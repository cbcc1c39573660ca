/*
 * Stores a skill's source and target as single signed bytes, along with the skill level and the
 * manual flag. It reads and writes them in one fixed order.
 */
namespace Game
{
    public class SkillTargetData
    {
        public sbyte uSrcIndex = 0;
        public sbyte uDstIndex = 0;
        public int SkillLevel = 0;
        public bool bManualSkill = false;

        /// <summary>
        /// Reads one signed byte each for the two indexes, then an int and a bool. Serialize writes
        /// the same sequence, relying on the sbyte fields to pick one-byte overloads.
        /// </summary>
        public void Deserialize(ByteBuffer stream)
        {
            this.uSrcIndex = stream.ReadSByte();
            this.uDstIndex = stream.ReadSByte();
            this.SkillLevel = stream.ReadInt32();
            this.bManualSkill = stream.ReadBool();
        }

        public void Serialize(ByteBuffer stream)
        {
            stream.Write(this.uSrcIndex);
            stream.Write(this.uDstIndex);
            stream.Write(this.SkillLevel);
            stream.Write(this.bManualSkill);
        }
    }
}

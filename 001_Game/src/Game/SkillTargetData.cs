namespace Game
{
    public class SkillTargetData
    {
        public sbyte uSrcIndex = 0;
        public sbyte uDstIndex = 0;
        public int SkillLevel = 0;
        public bool bManualSkill = false;

        /// <summary>
        /// Keep these four reads in the same order as the writes in Serialize, or a round trip
        /// swaps fields.
        /// </summary>
        public void Deserialize(ByteBuffer stream)
        {
            this.uSrcIndex = stream.a1960();
            this.uDstIndex = stream.a1960();
            this.SkillLevel = stream.a1949();
            this.bManualSkill = stream.a1925();
        }

        public void Serialize(ByteBuffer stream)
        {
            stream.a1971(this.uSrcIndex);
            stream.a1971(this.uDstIndex);
            stream.a1971(this.SkillLevel);
            stream.a1971(this.bManualSkill);
        }
    }
}

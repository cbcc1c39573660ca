/*
 * Holds one battle action for replay and writes or reads it as ActionType, source index,
 * destination index and manual-skill flag, in the same order both ways.
 */
namespace Game
{
    //战斗行为(用于录像  重现战斗过程)
    public class SFightActionRecord
    {
        public void Deserialize(ByteBuffer ms)
        {
            ActionType = ms.ReadInt32();
            SrcIndex = ms.ReadSByte();
            DstIndex = ms.ReadSByte();
            bManualSkill = ms.ReadBoolean();
        }
        /// <summary>
        /// The write order must match Deserialize. Each Write overload is chosen by the field's
        /// type, so changing a type changes what Deserialize must read.
        /// </summary>
        public void Serialize(ByteBuffer ms)
        {
            ms.Write(ActionType);
            ms.Write(SrcIndex);
            ms.Write(DstIndex);
            ms.Write(bManualSkill);
        }

        public int ActionType = 0;
        /// <summary>
        /// 攻击方ID
        /// </summary>
        public sbyte SrcIndex = 0;
        /// <summary>
        /// 被击方ID
        /// </summary>
        public sbyte DstIndex = 0;
        /// <summary>
        /// 玩家释放的手动技能
        /// </summary>
        public bool bManualSkill = false;
    }
}

/*
 * Defines fight-related records that move through a ByteBuffer in both directions. For each type,
 * Serialize writes the same fields in the same order that Deserialize reads them, so a record
 * written by one can be read back by the other. SFightLog embeds an SDamageCalc in the middle of
 * its own fields.
 */
namespace Game
{
    using System;

    /// <summary>
    /// Holds the stages of one damage computation as floats, each defaulting to 0, plus the final
    /// integer result.
    /// </summary>
    public class SDamageCalc
    {
        public float BaseDamage = 0f;
        public float ElementDamageRate = 0f;
        public float ElementDamageAdd = 0f;
        public float DamageAdd = 0f;
        public float ElementDamageDec = 0f;
        public float SexDamageRate = 0f;
        public float CritDamageRate = 0f;
        public float ComboDamageRate = 0f;
        public float AirDamageRate = 0f;
        public float DamageReduce = 0f;
        public float HitDamageRate = 0f;
        public float KillDamageRate = 0f;
        public float FinalDamageRate = 0f;
        public int ResultDamage = 0;

        /// <summary>
        /// Reads thirteen floats and then one int, in the declared field order. Serialize must keep
        /// this exact sequence so the two stay in step.
        /// </summary>
        public void Deserialize(ByteBuffer stream)
        {
            this.BaseDamage = stream.ReadFloat();
            this.ElementDamageRate = stream.ReadFloat();
            this.ElementDamageAdd = stream.ReadFloat();
            this.DamageAdd = stream.ReadFloat();
            this.ElementDamageDec = stream.ReadFloat();
            this.SexDamageRate = stream.ReadFloat();
            this.CritDamageRate = stream.ReadFloat();
            this.ComboDamageRate = stream.ReadFloat();
            this.AirDamageRate = stream.ReadFloat();
            this.DamageReduce = stream.ReadFloat();
            this.HitDamageRate = stream.ReadFloat();
            this.KillDamageRate = stream.ReadFloat();
            this.FinalDamageRate = stream.ReadFloat();
            this.ResultDamage = stream.ReadInt32();
        }

        /// <summary>
        /// The overloads chosen by the field types decide the size written: float for the rates,
        /// int for ResultDamage. Changing a field's type changes the byte layout.
        /// </summary>
        public void Serialize(ByteBuffer stream)
        {
            stream.Write(this.BaseDamage);
            stream.Write(this.ElementDamageRate);
            stream.Write(this.ElementDamageAdd);
            stream.Write(this.DamageAdd);
            stream.Write(this.ElementDamageDec);
            stream.Write(this.SexDamageRate);
            stream.Write(this.CritDamageRate);
            stream.Write(this.ComboDamageRate);
            stream.Write(this.AirDamageRate);
            stream.Write(this.DamageReduce);
            stream.Write(this.HitDamageRate);
            stream.Write(this.KillDamageRate);
            stream.Write(this.FinalDamageRate);
            stream.Write(this.ResultDamage);
        }
    }

    /// <summary>
    /// One fight log entry, linking a source and target by id, with their HP, flags, a nested
    /// damage breakdown, both positions and the skill id.
    /// </summary>
    public class SFightLog
    {
        public int Kind = 0;
        public uint uSrcID = 0;
        public uint uDstID = 0;
        public uint uSrcHP = 0;
        public uint uDstHP = 0;
        public bool bManualSkill = false;
        public int Flags = 0;
        public SDamageCalc DamageCalc = new SDamageCalc();
        public float fSrcX = 0f;
        public float fSrcY = 0f;
        public float fDstX = 0f;
        public float fDstY = 0f;
        public int nSkillID = 0;

        /// <summary>
        /// The nested damage record is read after Flags and before the positions, so its size must
        /// be consumed here for the coordinates to line up.
        /// </summary>
        public void Deserialize(ByteBuffer stream)
        {
            this.Kind = stream.ReadInt32();
            this.uSrcID = stream.ReadUInt32();
            this.uDstID = stream.ReadUInt32();
            this.uSrcHP = stream.ReadUInt32();
            this.uDstHP = stream.ReadUInt32();
            this.bManualSkill = stream.ReadBool();
            this.Flags = stream.ReadInt32();
            this.DamageCalc.Deserialize(stream);
            this.fSrcX = stream.ReadFloat();
            this.fSrcY = stream.ReadFloat();
            this.fDstX = stream.ReadFloat();
            this.fDstY = stream.ReadFloat();
            this.nSkillID = stream.ReadInt32();
        }

        public void Serialize(ByteBuffer stream)
        {
            stream.Write(this.Kind);
            stream.Write(this.uSrcID);
            stream.Write(this.uDstID);
            stream.Write(this.uSrcHP);
            stream.Write(this.uDstHP);
            stream.Write(this.bManualSkill);
            stream.Write(this.Flags);
            // Written at the same point that Deserialize reads it, between Flags and the source X
            // coordinate.
            this.DamageCalc.Serialize(stream);
            stream.Write(this.fSrcX);
            stream.Write(this.fSrcY);
            stream.Write(this.fDstX);
            stream.Write(this.fDstY);
            stream.Write(this.nSkillID);
        }
    }

    /// <summary>
    /// Wraps one list of unsigned ints so that it can be read and written as a record.
    /// </summary>
    public class SListData
    {
        public System.Collections.Generic.List<uint> data = new System.Collections.Generic.List<uint>();

        public void Deserialize(ByteBuffer stream)
        {
            // Replaces the list object with the one the buffer returns, rather than filling the
            // existing list.
            this.data = stream.ReadUInt32List();
        }

        public void Serialize(ByteBuffer stream)
        {
            stream.Write(this.data);
        }
    }

    /// <summary>
    /// Holds a pair of card ids, always read and written first then second.
    /// </summary>
    public class SClashCardData
    {
        public uint CardIdFirst = 0;
        public uint CardIdSecond = 0;

        public void Deserialize(ByteBuffer stream)
        {
            this.CardIdFirst = stream.ReadUInt32();
            this.CardIdSecond = stream.ReadUInt32();
        }

        public void Serialize(ByteBuffer stream)
        {
            stream.Write(this.CardIdFirst);
            stream.Write(this.CardIdSecond);
        }
    }
}

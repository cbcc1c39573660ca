namespace Game
{
    using System;

    /// <summary>
    /// A breakdown of one damage result: thirteen float factors, then the integer ResultDamage.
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
        /// The order must match Serialize one field at a time, because the stream carries no field
        /// tags.
        /// </summary>
        public void Deserialize(ByteBuffer stream)
        {
            this.BaseDamage = stream.a1947();
            this.ElementDamageRate = stream.a1947();
            this.ElementDamageAdd = stream.a1947();
            this.DamageAdd = stream.a1947();
            this.ElementDamageDec = stream.a1947();
            this.SexDamageRate = stream.a1947();
            this.CritDamageRate = stream.a1947();
            this.ComboDamageRate = stream.a1947();
            this.AirDamageRate = stream.a1947();
            this.DamageReduce = stream.a1947();
            this.HitDamageRate = stream.a1947();
            this.KillDamageRate = stream.a1947();
            this.FinalDamageRate = stream.a1947();
            this.ResultDamage = stream.a1949();
        }

        /// <summary>
        /// Write order mirrors Deserialize; changing one without the other breaks the round trip.
        /// </summary>
        public void Serialize(ByteBuffer stream)
        {
            stream.a1971(this.BaseDamage);
            stream.a1971(this.ElementDamageRate);
            stream.a1971(this.ElementDamageAdd);
            stream.a1971(this.DamageAdd);
            stream.a1971(this.ElementDamageDec);
            stream.a1971(this.SexDamageRate);
            stream.a1971(this.CritDamageRate);
            stream.a1971(this.ComboDamageRate);
            stream.a1971(this.AirDamageRate);
            stream.a1971(this.DamageReduce);
            stream.a1971(this.HitDamageRate);
            stream.a1971(this.KillDamageRate);
            stream.a1971(this.FinalDamageRate);
            stream.a1971(this.ResultDamage);
        }
    }

    /// <summary>
    /// One fight-log record, with a nested SDamageCalc block sitting between Flags and the
    /// positions.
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

        public void Deserialize(ByteBuffer stream)
        {
            this.Kind = stream.a1949();
            this.uSrcID = stream.a1965();
            this.uDstID = stream.a1965();
            this.uSrcHP = stream.a1965();
            this.uDstHP = stream.a1965();
            this.bManualSkill = stream.a1925();
            this.Flags = stream.a1949();
            // The nested block is read inline at this point, so its field count sets the stream
            // offset for the positions that follow.
            this.DamageCalc.Deserialize(stream);
            this.fSrcX = stream.a1947();
            this.fSrcY = stream.a1947();
            this.fDstX = stream.a1947();
            this.fDstY = stream.a1947();
            this.nSkillID = stream.a1949();
        }

        public void Serialize(ByteBuffer stream)
        {
            stream.a1971(this.Kind);
            stream.a1971(this.uSrcID);
            stream.a1971(this.uDstID);
            stream.a1971(this.uSrcHP);
            stream.a1971(this.uDstHP);
            stream.a1971(this.bManualSkill);
            stream.a1971(this.Flags);
            // Written at the same point where Deserialize reads it, between Flags and fSrcX.
            this.DamageCalc.Serialize(stream);
            stream.a1971(this.fSrcX);
            stream.a1971(this.fSrcY);
            stream.a1971(this.fDstX);
            stream.a1971(this.fDstY);
            stream.a1971(this.nSkillID);
        }
    }

    public class SListData
    {
        public System.Collections.Generic.List<uint> data = new System.Collections.Generic.List<uint>();

        /// <summary>
        /// Replaces the list with the one that is read; the field initializer only matters if this
        /// is never called.
        /// </summary>
        public void Deserialize(ByteBuffer stream)
        {
            this.data = stream.a1957();
        }

        public void Serialize(ByteBuffer stream)
        {
            stream.a1971(this.data);
        }
    }

    public class SClashCardData
    {
        public uint CardIdFirst = 0;
        public uint CardIdSecond = 0;

        /// <summary>
        /// Same order as Serialize: first card, then second.
        /// </summary>
        public void Deserialize(ByteBuffer stream)
        {
            this.CardIdFirst = stream.a1965();
            this.CardIdSecond = stream.a1965();
        }

        public void Serialize(ByteBuffer stream)
        {
            stream.a1971(this.CardIdFirst);
            stream.a1971(this.CardIdSecond);
        }
    }
}

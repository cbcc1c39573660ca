/*
 * Holds one clash-unit row for a single unit ID and level. Its stats cover targeting, area damage,
 * movement, health, summoning, death effects, stun, charging, shields, multi-hit attacks and
 * auras, all filled from a ByteBuffer by Deserialize. Unlike the other tables here, the name,
 * model, skin, icon and animation are inline strings rather than string-table indexes, so the
 * class needs no lookup getters. DataClashUnitManager stores each row under its UnitID and Level.
 */
using System;

namespace Game
{
    //对决生物单位表
    public class DataClashUnit
    {
        //ID(编号)
        public uint UnitID;
        //等级
        public uint Level;
        //名称
        public string UnitName;
        //模型名字
        public string Model;
        //换装
        public string ModelSkin;
        //小图标
        public string IconPath;
        //攻击动作名字
        public string AttackAnim;
        //自动攻击技能ID
        public int AutoSkillID;
        //手动攻击技能ID
        public int ManualSkillID;
        //类型 1=英雄 2=怪物
        public sbyte UnitType;
        // 攻击方式(反复攻击方式,只有伤害方式是范围生效)
        public sbyte AttackType;
        //伤害方式
        public sbyte DamageType;
        //攻击部位缩放
        public float AttackPartScale;
        //视野 _ 米
        public float ViewRange;
        //攻击距离 _ 米
        public float AttackRange;
        //AOE范围 _ 米 
        public float AoeRange;
        //最大目标数量
        public uint AoeNum;
        //按生命排序
        public bool AoeByHP;
        //范围_横向 (展开宽度)
        public float AoeWidth;
        //范围_纵向 (前进方向)
        public float AoeHeight;
        //前进距离 _ 米
        public float MoveDistance;
        //生命值
        public uint HP;
        //移速
        public float MoveSpeed;
        //攻速 (次每秒)
        public float AttackSpeed;
        //攻击辅助系数
        public float AttackPoint;
        //基础仇恨
        public float TraceSpeed;
        public float Range;
        //召唤兵种
        public uint SummonID;
        //召唤数量
        public uint SummonNum;
        //召唤等级
        public uint SummonLevel;
        //召唤次数
        public float SummonTime;
        //亡语AOE范围 _ 米
        public float DeadAoeRange;
        //亡语伤害
        public uint DeadAoeAtk;
        //亡语持续时间
        public uint DeadTime;
        //亡语特效
        public int DeadEffect;
        public uint DeadUseCard;
        //复活后士气值
        public uint DeadUseCardLevel;
        //晕眩
        public float AttackStun;
        //冲撞次数
        public float RushTime;
        //冲撞伤害系数(冲撞伤害百分比)
        public float RushAtk;
        //冲撞速度(冲撞速度除以移动速度(10))
        public float RushSpeed;
        //满法力值倍率
        public float AddPowerTime;
        //伤害护盾
        public float DamageShield;
        /// <summary>
        /// DamageStack is a float read right after DamageShield; nothing in this class interprets
        /// it.
        /// </summary>
        public float DamageStack;
        //连续攻击次数 1=单次
        public uint AttackNum;
        //每段攻击间隔
        public float AttackStep;
        //光环持续时间
        public float BuffTime;
        //光环伤害系数
        public float BuffAtk;
        //光环攻击力加成 %
        public float BuffAtkPer;
        //光环攻速加成 %
        //0.01
        public float BuffAtkSpeed;
        //光环移动速度加成 %
        //0.01
        public float BuffSpeedPer;
        //影响的对象是否为友方 false=敌方
        public bool BuffFriend;
        //光环特效
        public uint BuffEffect;
        //对塔伤害系数 %
        public float TowerAtk;

        /// <summary>
        /// Reads all 54 fields in declaration order. With this many mixed int, float, bool and
        /// string reads, adding a column to the table means adding the matching read at the same
        /// position here, or every later stat is misread.
        /// </summary>
        public void Deserialize(ByteBuffer ms)
        {
            // UnitID and Level come first, and together they form the key under which
            // DataClashUnitManager stores this row.
            UnitID = ms.ReadUInt32();
            Level = ms.ReadUInt32();
            UnitName = ms.ReadString();
            Model = ms.ReadString();
            ModelSkin = ms.ReadString();
            IconPath = ms.ReadString();
            AttackAnim = ms.ReadString();
            // The skill IDs and DeadEffect are signed ints, while BuffEffect and the summon IDs
            // are uints; each Read call must keep its field's width.
            AutoSkillID = ms.ReadInt32();
            ManualSkillID = ms.ReadInt32();
            UnitType = ms.ReadSByte();
            AttackType = ms.ReadSByte();
            DamageType = ms.ReadSByte();
            AttackPartScale = ms.ReadSingle();
            ViewRange = ms.ReadSingle();
            AttackRange = ms.ReadSingle();
            AoeRange = ms.ReadSingle();
            AoeNum = ms.ReadUInt32();
            AoeByHP = ms.ReadBoolean();
            AoeWidth = ms.ReadSingle();
            AoeHeight = ms.ReadSingle();
            MoveDistance = ms.ReadSingle();
            // HP is an unsigned 32-bit value, so it ranges from 0 to about 4.29 billion and can
            // never be negative.
            HP = ms.ReadUInt32();
            MoveSpeed = ms.ReadSingle();
            AttackSpeed = ms.ReadSingle();
            AttackPoint = ms.ReadSingle();
            TraceSpeed = ms.ReadSingle();
            Range = ms.ReadSingle();
            SummonID = ms.ReadUInt32();
            SummonNum = ms.ReadUInt32();
            SummonLevel = ms.ReadUInt32();
            SummonTime = ms.ReadSingle();
            DeadAoeRange = ms.ReadSingle();
            DeadAoeAtk = ms.ReadUInt32();
            DeadTime = ms.ReadUInt32();
            DeadEffect = ms.ReadInt32();
            DeadUseCard = ms.ReadUInt32();
            DeadUseCardLevel = ms.ReadUInt32();
            AttackStun = ms.ReadSingle();
            RushTime = ms.ReadSingle();
            RushAtk = ms.ReadSingle();
            RushSpeed = ms.ReadSingle();
            AddPowerTime = ms.ReadSingle();
            DamageShield = ms.ReadSingle();
            DamageStack = ms.ReadSingle();
            AttackNum = ms.ReadUInt32();
            AttackStep = ms.ReadSingle();
            BuffTime = ms.ReadSingle();
            BuffAtk = ms.ReadSingle();
            BuffAtkPer = ms.ReadSingle();
            BuffAtkSpeed = ms.ReadSingle();
            BuffSpeedPer = ms.ReadSingle();
            // BuffFriend is the last boolean, read between BuffSpeedPer and BuffEffect. TowerAtk
            // closes the row, and the next row's UnitID follows directly in the stream.
            BuffFriend = ms.ReadBoolean();
            BuffEffect = ms.ReadUInt32();
            TowerAtk = ms.ReadSingle();
        }
        
    }
}

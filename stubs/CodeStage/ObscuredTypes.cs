// Stand-in for CodeStage Anti-Cheat Toolkit (ObscuredTypes): only the members the game calls.
// The value is kept XOR-ed with a random key, so it never sits in memory as is.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    internal static class ObscuredKey
    {
        [ThreadStatic] private static Random random;

        // Never 0 for a set value; a default (unset) struct has key 0 and value 0, which reads as 0.
        public static int Next()
        {
            if (random == null) random = new Random();
            return random.Next(1, int.MaxValue);
        }
    }

    public struct ObscuredInt
    {
        private readonly int key;
        private readonly int hidden;

        private ObscuredInt(int value)
        {
            key = ObscuredKey.Next();
            hidden = value ^ key;
        }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.hidden ^ value.key; }

        public override string ToString() { return ((int)this).ToString(); }
    }

    public struct ObscuredUInt
    {
        private readonly uint key;
        private readonly uint hidden;

        private ObscuredUInt(uint value)
        {
            key = (uint)ObscuredKey.Next();
            hidden = value ^ key;
        }

        public static implicit operator ObscuredUInt(uint value) { return new ObscuredUInt(value); }
        public static implicit operator uint(ObscuredUInt value) { return value.hidden ^ value.key; }

        public override string ToString() { return ((uint)this).ToString(); }
    }
}

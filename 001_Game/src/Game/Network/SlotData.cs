/*
 * Plain record of five public slot fields, with no logic or checks.
 */
using System;
using System.Runtime.CompilerServices;

namespace Game.Network
{
    public class SlotData
    {
        public uint Count;
        public uint Index;
        public int Value;
        public bool IsLocked;
        public int BaseType;
    }
}

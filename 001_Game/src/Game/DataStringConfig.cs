/*
 * Holds one string-config row, an Index key and its Value, read in that order from a ByteBuffer.
 */
using System;

namespace Game
{
    public class DataStringConfig
    {
        //基础索引
        public string Index;
        //变量值
        public string Value;

        public void Deserialize(ByteBuffer ms)
        {
            Index = ms.ReadString();
            Value = ms.ReadString();
        }
    }
}

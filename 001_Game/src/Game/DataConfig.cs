using System;

namespace Game
{
    //服务器配置表
    public class DataConfig
    {
        //基础索引
        public string Index;
        //变量值
        public string Value;

        /// <summary>
        /// Both key and value are stored as raw strings, so callers parse the value to whatever
        /// type they need.
        /// </summary>
        public void Deserialize(ByteBuffer ms)
        {
            Index = ms.ReadString();
            Value = ms.ReadString();
        }
    }
}

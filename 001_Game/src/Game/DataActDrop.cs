/*
 * Holds one drop-group row (a numeric ID, an act ID, control path strings and three variable
 * lists), filled from a ByteBuffer by Deserialize.
 */
using System.Collections.Generic;

namespace Game
{
    //掉落组
    public class DataActDrop
    {
        //基础索引
        public uint ID;
        public uint ActId;
        public List<string> ControlPaths;
        //掉落表变量列表
        public List<int> DataVar_Int;
        //掉落表变量列表
        public List<string> DataVar_Text;
        //掉落表变量列表
        public List<string> DataVar_String;


        /// <summary>
        /// Reads the fields in declaration order, so the stream layout must match exactly or every
        /// later value is misaligned.
        /// </summary>
        public void Deserialize(ByteBuffer ms)
        {
            ID = ms.ReadUInt32();
            ActId = ms.ReadUInt32();
            ControlPaths = ms.ReadStrings();
            DataVar_Int = ms.ReadInt32s();
            DataVar_Text = ms.ReadStrings();
            DataVar_String = ms.ReadStrings();
        }
    }
}

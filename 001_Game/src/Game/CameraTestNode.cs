/*
 * Holds a position and a rotation vector; as Vector3 is a struct, the copy constructor gives the
 * new node its own values.
 */
using UnityEngine;


namespace Game
{
 /// <summary>
    /// 点类
    /// </summary>
    public class CameraTestNode
    {
        public Vector3 vPos = new Vector3();
        public Vector3 vRot = new Vector3();
        public CameraTestNode()
        { }
        public CameraTestNode(CameraTestNode Data)
        {
            vPos=  Data.vPos;
            vRot = Data.vRot;
        }
    }
}

/*
 * Character subtype for buildings that adds three guard values. The constructor, OnSetup, Release
 * and Reset each zero them, and Release and Reset run the base class first.
 */
namespace  Game
{
    public class BuildingEntity : CharacterBase
    {
        public uint        uGuardNum;          //警戒数
        public float      fGuardRate;         //警戒率
        public float      fGuardRange;        //警戒范围

        public BuildingEntity()
        {
            uGuardNum = 0;
            fGuardRate = 0f;
            fGuardRange = 0f;
        }

        /// <summary>
        /// Clears the values without calling the base class.
        /// </summary>
        public override void OnSetup()
        {
            uGuardNum = 0;
            fGuardRate = 0f;
            fGuardRange = 0f;
        }

        protected override void OnModelReady()
        {
            base.OnModelReady();
        }

        public override void Release()
        {
            base.Release();

            uGuardNum = 0;
            fGuardRate = 0f;
            fGuardRange = 0f;
        }

        public override void Reset()
        {
            base.Reset();

            uGuardNum = 0;
            fGuardRate = 0f;
            fGuardRange = 0f;
        }
    }
}

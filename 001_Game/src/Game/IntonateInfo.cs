/*
 * Progress of one skill chant: skill, stage, progress, completion and effect id.
 */
using Game.UI;

namespace Game
{
    public class IntonateInfo
    {
        public int Index = 0;
        public uint SkillId;
        public int Stage;
        public float Progress;
        public bool IsFinished;

        public int IntonateEffectID;
    }
}

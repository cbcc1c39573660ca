/*
 * Plain data for one hit: attacker, target, skill, hit count and position, sequence, critical
 * flag, damage and source action type.
 */
using UnityEngine;
using Game.UI;

namespace Game
{
    public class AttackRecord
    {
        public Fighter Attacker;
        public Fighter Target;
        public DataSkill Skill;
        public int HitCount;
        public Vector3 HitPosition;
        public int Sequence;
        public bool IsCritical;
        public uint Damage;
        public ActionType Source;
    }
}

using System;
using System.Collections.Generic;
using Game.UI;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The state queries, target selection, computer-side actions, skill areas and fighter
    /// lookups the other pieces and their callers use.
    /// </summary>
    public partial class FightManager
    {
        #region 状态

        public FightState GetState()
        {
            return (FightState)CameraShaker.GetState();
        }

        /// <summary>
        /// Time.time when the current state was entered.
        /// </summary>
        public float GetStateTime()
        {
            return CameraShaker.StateStartTime;
        }
        #endregion

        #region 选择目标
        /// <summary>
        /// The enemy the player aims at (held in EffectCasterId).
        /// </summary>
        public Fighter GetSelectedTarget()
        {
            return fighterManager.FindEntity(EffectCasterId) as Fighter;
        }

        public Fighter GetTargetFighter()
        {
            return GetSelectedTarget();
        }

        /// <summary>
        /// Selects an enemy. Id 0 picks the first living enemy of the front-most row, or none
        /// when every enemy is dead. The selected row is then counted from the front.
        /// </summary>
        public void SetSelectedTarget(uint id)
        {
            if (id == 0)
            {
                Fighter front = null;
                foreach (Fighter f in EnemyFighter)
                {
                    if (f != null && !f.IsDead() && (front == null || f.nRow < front.nRow))
                        front = f;
                }
                id = front != null ? front.Id : 0;
            }
            EffectCasterId = id;
            UpdateSelectFighterRow();
        }

        public void SetSelectFighter(uint id)
        {
            SetSelectedTarget(id);
        }

        /// <summary>
        /// A tap on an enemy fighter.
        /// </summary>
        public void a2217(uint id)
        {
            SetSelectedTarget(id);
        }

        /// <summary>
        /// m_nSelectFighterFrontRow = the selected fighter's row minus the front-most living row
        /// of its team (0 when it stands in front, or when nothing is selected).
        /// </summary>
        public void UpdateSelectFighterRow()
        {
            m_nSelectFighterFrontRow = 0;
            Fighter target = GetSelectedTarget();
            if (target == null || target.m_Team == null)
                return;
            int front = int.MaxValue;
            foreach (Fighter f in target.m_Team.m_FighterList)
            {
                if (f != null && !f.IsDead())
                    front = Math.Min(front, f.nRow);
            }
            if (front != int.MaxValue)
                m_nSelectFighterFrontRow = Math.Max(0, target.nRow - front);
        }

        /// <summary>
        /// True when the hero's next skill reaches the selected row.
        /// </summary>
        public bool CheckHeroAttackRange(int index)
        {
            if (index < 0 || index >= RoleFighter.Count || RoleFighter[index] == null)
                return false;
            DataSkill skill = DataSkillManager.GetInstance().GetDataBySkillID(RoleFighter[index].GetNextSkillId());
            if (skill == null)
                return true;
            return m_nSelectFighterFrontRow <= skill.SelectRange;
        }
        #endregion

        #region 技能范围
        /// <summary>
        /// Fighters an area skill reaches around the target, from list (living ones only):
        /// AttackType 1 the whole side, 2 the target's row, 3 the target's line front to back
        /// (same z), any other type the target alone.
        /// </summary>
        public List<Fighter> GetSkillFighter(Fighter target, DataSkill skill, List<Fighter> list)
        {
            List<Fighter> result = new List<Fighter>();
            if (list == null)
                return result;
            foreach (Fighter f in list)
            {
                if (f == null || f.IsDead())
                    continue;
                bool hit;
                switch (skill.AttackType)
                {
                    case 1:
                        hit = true;
                        break;
                    case 2:
                        hit = target != null && f.nRow == target.nRow;
                        break;
                    case 3:
                        hit = target != null && Mathf.Abs(f.InitPos.z - target.InitPos.z) < 0.1f;
                        break;
                    default:
                        hit = f == target;
                        break;
                }
                if (hit)
                    result.Add(f);
            }
            if (skill.AttackType == 3)
                result.Sort((a, b) => a.nRow != b.nRow ? a.nRow.CompareTo(b.nRow) : a.Index.CompareTo(b.Index));
            return result;
        }

        /// <summary>
        /// Slot indexes of the cells a skill covers: the caster's own side for CastTarget 1,
        /// otherwise the other side.
        /// </summary>
        public List<int> GetSkillRange(Fighter caster, Fighter target, DataSkill skill)
        {
            List<int> result = new List<int>();
            if (caster == null || skill == null)
                return result;
            bool ownSide = skill.CastTarget == 1;
            List<Fighter> list = caster.IsRoleSide() == ownSide ? RoleFighter : EnemyFighter;
            foreach (Fighter f in GetSkillFighter(target, skill, list))
            {
                result.Add((int)f.Index);
            }
            return result;
        }
        #endregion

        #region 电脑出手
        /// <summary>
        /// Side that a computer fighter's skill aims at: the foes of its team, or its own team for
        /// CastTarget 1. A revive (DamageType 2) takes a dead ally, other own-side skills the
        /// living ally lowest in health.
        /// </summary>
        Fighter FindUnRoleTarget(Fighter fighter, DataSkill skill)
        {
            bool roleSide = fighter.m_Team == m_RoleTeam;
            if (skill.CastTarget == 0)
            {
                if (roleSide)
                    return FindTargetEnemy((sbyte)skill.SelectRange);
                return FindTargetHero((sbyte)skill.SelectRange);
            }
            Fighter best = null;
            foreach (Fighter f in fighter.m_Team.m_FighterList)
            {
                if (f == null)
                    continue;
                if (skill.DamageType == (sbyte)eSkillDamageType.eSkillDamage_Supplement)
                {
                    if (f.IsDead() && f != fighter)
                        return f;
                    continue;
                }
                if (!f.IsDead() && (best == null || (float)f.Hp / Math.Max(1u, f.MaxHP) < (float)best.Hp / Math.Max(1u, best.MaxHP)))
                    best = f;
            }
            return best;
        }

        /// <summary>
        /// A computer fighter's normal attack. An attack it cannot make (no skill off cooldown, no
        /// target, no collider data) is used up all the same, so the round always runs out.
        /// </summary>
        public bool UnRoleTryAttack(Fighter fighter, uint index)
        {
            if (fighter == null || fighter.IsDead() || !fighter.CanAttack())
                return false;
            DataSkill skill = DataSkillManager.GetInstance().GetDataBySkillID(fighter.GetNextSkillId());
            Fighter target = skill != null ? FindUnRoleTarget(fighter, skill) : null;
            fighter.ForwardPos = fighter.InitPos;
            bool attacked = target != null && fighter.TryAttack(skill, target, -1);
            if (attacked)
                AddFightRecord((int)index, (int)target.Index, false);
            if (!IsFightBreak())
                fighter.m_nAttackNum -= 1;
            else
                fighter.BreakSkillIndex++;
            RefreshFightUI();
            RequestSkillCountUpdate();
            return attacked;
        }

        /// <summary>
        /// A computer fighter's special skill: it pays the power cost, puts the skill on its
        /// cooldown (m_ManualSkillInitCD, at least 1) and enters the manual-skill state, as the
        /// PVP replay does.
        /// </summary>
        public bool UnRoleTryManualSkill(Fighter fighter, uint index)
        {
            if (fighter == null || fighter.IsDead() || !fighter.CanAttack())
                return false;
            DataSkill skill = DataSkillManager.GetInstance().GetDataBySkillID(fighter.ManualSkillId);
            Fighter target = skill != null ? FindUnRoleTarget(fighter, skill) : null;
            fighter.ManualSkillCooldown = Math.Max(1, fighter.m_ManualSkillInitCD);
            if (target == null)
                return false;
            fighter.ForwardPos = fighter.InitPos;
            m_ManualSkillHero = fighter;
            m_Manualskilldata = skill;
            m_Manualselplayer = target;
            CurrTeam.AddPower(fighter.Id, -skill.MaxLevel);
            IsHpChanged = true;
            RequestRefresh();
            SetFightState(10);
            AddFightRecord((int)index, (int)target.Index, true);
            return true;
        }

        /// <summary>
        /// An attack of a computer fighter during break mode.
        /// </summary>
        public bool OnRoleAttack(Fighter fighter, uint index)
        {
            return UnRoleTryAttack(fighter, index);
        }

        /// <summary>
        /// Replay: the recorded actions of whichever side is attacking are played back.
        /// </summary>
        public void ProcessFightRecord()
        {
            if (IsFighting())
                ProcessUnRolePvpActions();
        }
        #endregion

        #region 场景
        private uint m_uCurrentSpeaker = 0;

        public void ChangeCurrentSpeaker(uint id)
        {
            m_uCurrentSpeaker = id;
        }

        public Fighter GetCurrentSpeaker()
        {
            return GetFighter(m_uCurrentSpeaker);
        }

        /// <summary>
        /// The role fighter that acts next: the first living one with attacks left, else the
        /// first living one.
        /// </summary>
        public Fighter GetCurrentRoleFighter()
        {
            Fighter first = null;
            foreach (Fighter f in RoleFighter)
            {
                if (f == null || f.IsDead())
                    continue;
                if (f.m_nAttackNum > 0)
                    return f;
                if (first == null)
                    first = f;
            }
            return first;
        }

        public Fighter GetCurrTeamFighter(uint index)
        {
            return CurrTeam.GetFighter((int)index);
        }

        /// <summary>
        /// Any fighter of this fight by entity id.
        /// </summary>
        public Fighter GetFighter(uint id)
        {
            if (id == 0)
                return null;
            foreach (Fighter f in RoleFighter)
            {
                if (f != null && f.Id == id)
                    return f;
            }
            foreach (Fighter f in EnemyFighter)
            {
                if (f != null && f.Id == id)
                    return f;
            }
            return null;
        }

        public Fighter GetRandomEnemy()
        {
            return GetFighter(GetRandomEnemyId());
        }

        /// <summary>
        /// Where a fighter of this fight stands (Vector3.zero when it is not in the fight).
        /// </summary>
        public Vector3 GetMonsterPos(uint id)
        {
            Fighter f = GetFighter(id);
            return f != null ? f.Pos : Vector3.zero;
        }

        /// <summary>
        /// Home spot a role fighter walks back to once the fight flow is over (zero for enemies).
        /// </summary>
        public Vector3 GetFighterIdlePos(uint id)
        {
            Fighter f = GetFighter(id);
            if (f == null || !f.IsRoleSide() || f.IsDead())
                return Vector3.zero;
            return f.InitPos;
        }

        public void RefreshCharacterHeadInfo()
        {
            foreach (Fighter f in RoleFighter)
            {
                if (f != null)
                    HeadInfoDialog.singleton.Refresh(f);
            }
            foreach (Fighter f in EnemyFighter)
            {
                if (f != null)
                    HeadInfoDialog.singleton.Refresh(f);
            }
        }

        /// <summary>
        /// Once per fight scene: nothing is selected and nobody speaks yet.
        /// </summary>
        public void InitFightScene()
        {
            EffectCasterId = 0;
            m_nSelectFighterFrontRow = 0;
            m_uCurrentSpeaker = 0;
            SortedFighters.Clear();
        }

        /// <summary>
        /// After the walk to the next wave: living role fighters stand at their (shifted) homes
        /// with all knockback cleared, and the enemies are put on their slots.
        /// </summary>
        public void ResetRoundScene()
        {
            foreach (Fighter f in RoleFighter)
            {
                if (f == null || f.IsDead())
                    continue;
                f.Pos = f.InitPos;
                f.FlyStartTime = 0;
                f.PushXStartTime = 0;
                f.YSpeed = 0;
                f.XSpeed = 0;
            }
            foreach (Fighter f in EnemyFighter)
            {
                if (f == null)
                    continue;
                f.InitPos = GetEnemyPosition(f.Index);
                f.InitPos.y = GamePortal.Instance.DefaultHeight;
                f.Pos = f.InitPos;
                f.LookAt.Set(f.InitPos.x - 1f, GamePortal.Instance.DefaultHeight, f.InitPos.z);
            }
        }

        /// <summary>
        /// VR mode starts straight into the script's demo fight.
        /// </summary>
        public void StartVRFight()
        {
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "StartVRFight");
        }

        /// <summary>
        /// Far fighters (larger z) first, so nearer ones draw over them; ties by id.
        /// </summary>
        public class FighterDepthComparer : IComparer<Fighter>
        {
            public int Compare(Fighter a, Fighter b)
            {
                int c = b.Pos.z.CompareTo(a.Pos.z);
                return c != 0 ? c : a.Id.CompareTo(b.Id);
            }
        }
        #endregion
    }
}

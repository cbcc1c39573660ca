namespace Game
{
	/// <summary>
	/// Fight states under the names TryUseManualSkill and the break checks use; the values are
	/// the CameraShaker state ids of FightState. Fight_Break is the manual-skill cast (state 10),
	/// as every other manual cast path enters state 10 after paying the cost.
	/// Fight_Round_Enemy_End lies past every registered state, so IsYouRound counts no state as
	/// the player's round by itself.
	/// </summary>
	public enum eFightState
	{
		Fight_BreakReady = FightState.Fight_BreakReady,
		Fight_Break = FightState.Round_ManualSkill,
		Fight_Manual_Sleect_Target = FightState.Round_SelectTarget,
		Fight_Round_Enemy_End = FightState.Test_Fight + 1,
	}

	/// <summary>
	/// Fight score rank; CalcFightScore caps it by number (2 = A ... 5 = SSS).
	/// </summary>
	public enum EFightRank
	{
		C = 0,
		B,
		A,
		S,
		SS,
		SSS,
	}

	/// <summary>
	/// Stat named by a skill's or status's plus type (lowercase text, parsed by name).
	/// </summary>
	public enum EFightAttrType
	{
		damage,
		recover,
		defence,
		crit,
		critdamage,
		hpmax,
		hp,
	}

	public enum eSkillAttackType
	{
		Skill_Attaack_Normal = 0,
	}

	/// <summary>
	/// DataSkill.DamageType 2 revives a dead ally (SelectCastTarget checks the number).
	/// </summary>
	public enum eSkillDamageType
	{
		eSkillDamage_Supplement = 2,
	}

	/// <summary>
	/// What a skill does on hit, cast from DataSkill.DamageType; 2 is the revive, as in
	/// eSkillDamageType.
	/// </summary>
	public enum ESkillType
	{
		eSkill_Damage = 0,
		eSkill_Heal = 1,
		eSkill_Relive = 2,
		eSkill_Break = 3,
		eSkill_AddPower = 4,
		eSkill_AddStatus = 5,
	}

	public enum EFighterFlyState
	{
		eState_Normal,
		eState_Fly,
		eState_Down,
	}

	/// <summary>
	/// DataSkillAwake.TriggerEffect. 13 swaps in the skill named by TriggerParam1 (Fighter and
	/// FightManager test the number 13 directly).
	/// </summary>
	public enum ESkillAwakeTriggerEffect
	{
		Other_Damage = 1,
		Self_Buff = 2,
		Self_Debuff = 3,
		Self_Status = 4,
		Foe_Buff = 5,
		Foe_Debuff = 6,
		Foe_Status = 7,
		Target_Add_Status = 8,
		Target_Del_Buff_Status = 9,
		Target_Del_Debuff_Status = 10,
		Target_Hp_Heal = 11,
		Target_Ap_Heal = 12,
		Other_SkillAwake = 13,
		Target_Ap_Up = 14,
	}

	/// <summary>
	/// DataSkillAwake.TriggerType: rolled at cast time, or on a hit on a flying or floored target.
	/// </summary>
	public enum ESkillAwakeTriggerType
	{
		SkillCalc = 0,
		Hit_Fly = 1,
		Hit_GroPallyn = 2,
	}

	/// <summary>
	/// DataSkillAwake.TriggerTarget: one own-side or foe target, the caster, or all foes.
	/// </summary>
	public enum ESkillAwakeTarget
	{
		Self_A = 0,
		Foe_A = 1,
		Self = 2,
		Foe = 3,
	}

	/// <summary>
	/// Fighter.CleanStatus compares the value with DataStatus.uBuffType, where 1 is a buff.
	/// </summary>
	public enum ECleanStatusType
	{
		Debuff = 0,
		Buff = 1,
	}

	public enum ColliderType
	{
		Collider_Box,
		Collider_Sphere,
	}

	/// <summary>
	/// The names are the text collider.xml holds in its Offest tag.
	/// </summary>
	public enum ColliderOffsetType
	{
		Offset_Target,
		Offset_Me,
	}
}

namespace Game.Common
{
	/// <summary>
	/// DataSkill.AttackType: 0 is one target.
	/// </summary>
	public enum ESkillAttackType
	{
		Single = 0,
	}
}

namespace Game.Battle.BattleAI
{
	/// <summary>
	/// Action kind as ActionStates compares it; None is the idle slot (ActionState.Idle), which
	/// never blocks itself.
	/// </summary>
	public enum AIActionType
	{
		None = 0,
	}
}

/*
 * Shared enums, structs, delegates and small interfaces for combat status attributes, effect
 * placement, fight and round states, action bit flags, clash units and resource loading; no logic
 * lives here. Enums without explicit values number their members from 0 in declaration order, so
 * inserting a member in the middle renumbers every member after it. The structs are plain value
 * holders that are copied on assignment, and their default value has every number at zero and
 * every reference field null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Game
{
	/// <summary>
	/// Backed by int, with values running from 0 to 51 without gaps, so a value can index a
	/// 52-entry array directly; the trailing notes say which numbers each attribute carries.
	/// </summary>
	public enum EStatusAttr : int
	{
		//正常滚动条数据持续回合数，伤害，施法目标。
		无 = 0,
		攻击 = 1, // 加成基础值
		回复 = 2, // 加成基础值
		防御 = 3, // 加成基础值
		暴击 = 4, // 加成当前值
		暴伤 = 5, // 加成当前值
		生命上限 = 6, // 加成基础值
		伤害减免 = 7, // 加成当前值
		浮空伤害 = 8, // 加成当前值
		倒地伤害 = 9, // 加成当前值
		连击伤害 = 10, // 加成当前值
		眩晕 = 11, // 持续回合数
		改变生命 = 12, // 持续回合数，当前配置伤害
		改变能量 = 13, // 持续回合数，当前配置伤害
		元素减免1 = 14, // 加成当前值
		元素减免2 = 15, // 加成当前值
		元素减免3 = 16, // 加成当前值
		元素减免4 = 17, // 加成当前值
		元素减免5 = 18, // 加成当前值
		持续伤害 = 19, // 持续回合数，当前固定伤害值
		持续治疗 = 20, // 持续回合数，当前回复值
		沉默 = 21, // 持续回合数
		治疗削弱 = 22, // 持续回合数，加成当前值
		免疫增益 = 23, // 持续回合数
		免疫减益 = 24, // 持续回合数
		伤害分担 = 25, // 持续回合数，比例值
		连击加成 = 26, // 持续回合数，比例值
		无敌 = 27, // 持续回合数
		生命链接 = 28, // 持续回合数，比例值
		对男性伤害 = 29, // 持续回合数，比例值
		对女性伤害 = 30, // 持续回合数，比例值
		受男性伤害 = 31, // 持续回合数，比例值
		受女性伤害 = 32, // 持续回合数，比例值
		攻击怒气 = 33, // 持续回合数，比例值，当前真实值
		受击怒气 = 34, // 持续回合数，比例值，当前真实值
		开战怒气 = 35, // 持续回合数，比例值，当前真实值
		队友死亡怒气 = 36, // 持续回合数，比例值，当前真实值
		持续怒气 = 37, // 持续回合数，比例值，当前真实值
		他人必杀怒气 = 38, // 持续回合数，比例值，当前真实值
		复活几率 = 39, // 比例值
		免疫减益几率 = 40, // 比例值
		忽视防御比例 = 41, // 比例值
		忽视防御值 = 42, // 当前值
		攻击附加状态 = 43, // Buff表中Buff项
		受击附加状态 = 44, // Buff表中Buff项
		反弹比例伤害 = 45, // 比例值， 当前伤害值
		反弹固定伤害 = 46, // 当前伤害值
		斩杀 = 47, // 伤害比例
		最终伤害 = 48, // 加成当前值
		吸血 = 49, // 持续回合数，加成比例
		战斗开始增加状态 = 50,  // 持续回合数，参考表BUFF做出修改。
		回合开始增加状态  = 51, // 持续回合数，参考表BUFF做出修改。
	}

	/// <summary>
	/// Values are implicit, so Stand is 0 and SceneMask is 8; UIStand_Top is declared after
	/// PhysicBall and so takes 7, not the value next to UIStand.
	/// </summary>
	public enum EffectInstanceType
	{
		Stand, // 站立
		Target, // 目标
		Trace,	// 跟身增加局部坐标
		SpaceLink, // 与身体不产生空间联系，(镜像不翻转)
		BindToCamera, // 绑定在摄像机上
		UIStand, // UI上的站立
		PhysicBall, // 物理球
		UIStand_Top, // UI上的站立，在英雄形象前面显示
		SceneMask, // 遮罩特效

	}

	public enum EffectInstanceBindType
	{
		Body ,
		Head ,
		Foot ,
		LeftHand ,
		RightHand ,
		Weapon1 ,
		Weapon2 ,
		Floor , // 站立在地面上
		Center ,
	}


	public enum TraceType
	{
		Line,
		Bezier,
	}


	/// <summary>
	/// A copy is made on every assignment; the default value has both ids at 0 and SoundPath null.
	/// </summary>
	public struct SColliderEffect
	{
		// 碰撞体特效
		public int ColliderHitEffect;
		public uint ColliderHitPlayerID;
		public string SoundPath;
	}

	/// <summary>
	/// Only Fight_End is given a value and the rest count up from it, so Round_Start is 8,
	/// Round_End is 12 and Test_Fight is 14.
	/// </summary>
	public enum FightState
	{
		Fight_End = 0, // 战斗对象不存在
		Fight_Go, // 战斗就绪，必须设置战斗对象
		Fight_Back, // 战斗树
		Fight_Over, // 战斗对象退场
		Fight_Ready, // 战斗就绪
		Fight_Jump, //战斗跳转
		Fight_BreakReady,// 被打断准备
		Fight_Break, //被打断
		Round_Start , //回合开始
		Round_Fight,  //战斗进行
		Round_ManualSkill,
		Round_SelectTarget,
		Round_End, // 回合结束
		Test_Ready, //测试状态, 选择4个英雄,需要在inspector面板填写id
		Test_Fight, // 测试战斗
	}


	/// <summary>
	/// Stage script only.
	/// </summary>
	public enum FightSceneType
	{
		/// <summary>
		/// The pve.
		/// </summary>
		PVE = 0,
		/// <summary>
		/// The pvp.
		/// </summary>
		PVP = 1,

		/// <summary>
		/// Every member of this enum has an explicit value, so reordering them keeps the numbers
		/// stable.
		/// </summary>
		AutoPVP = 2,

		DailyActivty = 3,
		/// <summary>
		/// 公会BOSS挑战
		/// </summary>
		AutoGuildBossPVP = 4,
	}

	//--------------------------------

	public enum UIState
	{
		Login = 0,
		Create = 1,
		Select = 2,
		Main = 3,
	}

	//--------------------------

	public enum FightFlags // fight actionType
	{
		/// <summary>
		/// Each member is a distinct single bit from 0x0001 to 0x4000, so states can be OR-ed into
		/// one value and tested with AND: eFight_Jump | eFight_Hit gives 0x2020, and 0x2020 &amp;
		/// eFight_Hit is non-zero.
		/// </summary>
		eFight_Idle = 0x0001,
		eFight_Go = 0x0002,
		eFight_XPCast = 0x0004,	
		eFight_Attack = 0x0008,
		eFight_FightIdle = 0x0010,
		eFight_Jump = 0x0020, // 跳跃 并不意味着一定会落地
		eFight_ReJump = 0x0040,
		eFight_Back = 0x0080,
		eFight_End = 0x0100,
		eFight_DeadBegin = 0x0200,
		eFight_DeadAnim = 0x0400,
		eFight_DeadFade = 0x0800,
		eFight_DeadOver = 0x1000,
		eFight_Hit = 0x2000,//Damage 伤害 表示抽血
		
		eFight_Escape = 0x4000
	}


	public enum CityBuilderMode
	{
		eCityBuilder_Builder = 0,
		eCityBuilder_Defense = 1,
		eCityBuilder_Resources = 2,
		eCityBuilder_Decorate = 3,
		eCityBuilder_Error = 4,
	}


	public enum FighterType
	{	
		ePlayerRole,
		ePlayer,
		eHero,
		eMonster,
		eNpc,
		eBuild,
		eClash,
	}


	public enum DropType
	{
		eDrop_AP,
		eDrop_HP,
	}


	/// <summary>
	/// Values are positional: eAction_Attack is 0, the four XP steps take 1 to 4 in start, move,
	/// cast, end order, and eAction_BreakExit is 15.
	/// </summary>
	public enum ActionType
	{
		eAction_Attack,
		eAction_XPStart, // 开始
		eAction_XPMove, // 开始
		eAction_XPCast,// Cast
		eAction_XPEnd, // 结束
		eAction_Jump,
		eAction_Damage,
		eAction_Recover,
		eAction_DropHP,
		eAction_DropAP,
		eAction_Heal, //治疗
		eAction_Relive, // 复活
		eAction_ManualSkill, // 手动技能
		eAction_ManualSkillExit,
		eAction_Break, // 被打断
		eAction_BreakExit,
	}


	/// <summary>
	/// e_ElementInvalid is 0, which is also default(ElementType), so an element field that is never
	/// set reads as invalid; the five real elements take 1 to 5.
	/// </summary>
	public enum ElementType
	{
		e_ElementInvalid = 0, 
		e_ElementFire = 1,
		e_ElementWater = 2,
		e_ElementWind = 3,
		e_ElementLight = 4,
		e_ElementDark = 5,
	}


	public enum enumAttackType
	{
		eAttack_Single,
		eAttack_All,
		eAttack_Horizontal, // 水平
		eAttack_Vertical, // 垂直
		eAttack_Cross, // 十字
		eAttack_Box, //9宫格
	}


	public enum enumCastTargetType
	{
		eCastTarget_Enemy,
		eCastTarget_Friend,
	}


	public enum enumDataClashCardType
	{
		eClashCardType_Fighter,
		eClashCardType_Tower,
		eClashCardType_Mage,
	}


	public interface IXHttpDownload
	{
		void DownLoadFile(string UrlPath, string Name, string SaveFilePath);
		void CloseDownload();
		string _MD5Check(string fileName);
	}


	public enum enumFastLevelType
	{
		eFastLevel_Default = 0,
		eFastLevel_RoundNum,
		eFastLevel_MissNum,
		eFastLevel_FlyNum,
		eFastLevel_HitNum,
		eFastLevel_FlyPerNum,
		eFastLevel_FloorPerNum,
	}


	public enum enumFightActionType
	{
		eFightActionType_Duel,//碎片决斗
		eFightActionType_CrossArena,//友谊赛
		eFightActionType_FreeChallenge,//自由痛殴
	}


	// login type
	public enum LoginType
	{
		/// <summary>
		/// eLoginType_Max comes out as 5, the count of the members before it, so it can size an
		/// array indexed by login type as long as new members are added before it.
		/// </summary>
		eLoginType_Contract,
		eLoginType_Notice,
		eLoginType_Login,
		eLoginType_ChangeID,
		eLoginType_ChangeServer,
		eLoginType_Max,
	}



	public enum eAPIRequestType
	{
		eRequestType_Random,
		eRequestType_Create,
		eRequestType_Login,
		eRequestType_Edit,
		eRequestType_CreateOrder,
		eRequestType_GoToPay,
		eRequestType_Max,
	}

	// team type
	public enum UIType
	{
		eUIType_Team,
		eUIType_All,
		eUIType_Max
	}


	public struct SClashStatus
	{
		public float BaseAtk;
		public float BaseSpeed;
		public float fAtkPer;
		public float fAtkSpeed;
		public float fSpeedPer;
	}


	public enum LinkType
	{
		Default = 0,
		Text = 1,
		Url = 2,
		ShortCut = 3,
	}


	/// <summary>
	/// Any method or lambda that takes a uint and returns bool fits, for example id =&gt; id != 0.
	/// </summary>
	public delegate bool IdPredicate(uint id);

	public enum BattleState
	{
		Idle = 0,
		Ready = 1,
		Attack = 2,
		End = 3,
		WaitEnd = 4,
	}


	public enum eClashFighterType
	{
		eFighter_Tower,
		eFighter_Footman,
		eFighter_Airman,
		eFighter_Build,
	}


	public enum eClashDamageType
	{
		eDamage_Single,
		eDamage_Aoe,
		eDamage_TargetAoe,
		eDamage_PointAoe, //区域群攻AOE
		eDamage_MoveAoe, //纵向直线飞行AOE，例如闪电前导命中单位之后AOE传播。
		eDamage_AoeBuff,//有子弹，aoe buff
	}


	public enum eClashAttackType
	{
		eAttack_Floor,
		eAttack_Air,
		eAttack_Tower,
	}


	public struct SClashUse
	{
		public uint uTimeTick;
		public uint uStartTimeTick;
		public uint UseTick;
		public uint CooldownTick;
		public float x;
		public float y;
		public bool IsReady;
	}


	/// <summary>
	/// HitFighter is a reference inside a value type: copying the struct copies only the reference,
	/// so both copies add to the same list, and in the default value it stays null until a list is
	/// assigned.
	/// </summary>
	public struct SClashAttack
	{
		public uint ClashId;
		public uint uTimeTick;
		public int nEffect;
		public int nHitEffect;
		public ClashFighter Fighter;
		public Vector3 vPos;
		public float AttackInterval;
		public float TowerAtk;
		public float AoeRange;
		public uint AoeNum;
		public bool bAoeByHP;
		public float AoeWidth;
		public float AoeHeight;
		public float MoveSpeed;
		public float MoveDistance;
		public List<uint> HitFighter;
		public bool IsDone;
		public uint AttackNum;
		public float StepTime;
		public float AtkStun;
		public float fBuffTime;
		public float fBuffAtk;
		public float fBuffAtkPer;
		public float fBuffAtkSpeed;
		public float fBuffSpeedPer;
		public uint uBuffEffect;
	}

	public interface ISceneListener
	{
		void OnEnter(ByteBuffer buffer);
		void OnExit(ByteBuffer buffer);
	}

	public enum MoveType
	{
		Normal = 0,
		CastSkill = 1,
		FastMove = 2,
		ReqNpc = 3,
		Go = 4,
		Back = 5,
		FightMove = 6,
		Escape = 7,
	}

	/// <summary>
	/// Each non-zero member is a single bit (1, 2, 4, then 32 up to 1024, with 8 and 16
	/// unassigned), so flags combine with OR: Cache | Immediate is 34. Default is 0 and carries no
	/// bit, so testing it with AND always gives zero.
	/// </summary>
	internal enum ResourceLoadFlags
	{
		Default = 0,
		Persistent = 1,
		Cache = 2,
		InstantiateQueque = 4,
		Immediate = 32,
		ImmediateIfPossible = 64,
		Prefetch = 128,
		FullAnimations = 256,
		SimpleAnimations = 512,
		LoadPlayerHead = 1024,
	}

	/// <summary>
	/// A factory rather than a single IEnumerator, because an iterator that has run to its end
	/// can't be restarted; each call can hand out a fresh one.
	/// </summary>
	public delegate IEnumerator CoroutineFactory();

	public enum ActionState
	{
		Idle = 0,
		Move = 1,
		Attack = 2,
		eMax = 3,
	}

	#region SDelayFlyText
	public struct SDelayFlyText
	{
		public string Text;
		public uint nTagetID;
		public Game.UI.FlyTextType Type;
		public int Style;
	}
	#endregion
}

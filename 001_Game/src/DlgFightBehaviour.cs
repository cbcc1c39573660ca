/*
 * Binds the widgets of a fight screen to typed fields. Init first runs the base panel
 * initialization, then looks up each widget with FindUIObject using a slash-separated path, and
 * casts the result to the interface its field expects. Every lookup is independent and follows the
 * same pattern. A widget that is absent or has the wrong type leaves only its own field null and
 * sends a message naming it to XDebug.Log, and the remaining lookups still run. The fields stay
 * null until Init runs, so other code must call Init before reading them and must still null-check
 * any field a lookup could not fill.
 */
using UnityEngine;
using Game.UI;
using Game.UI.UICommon;

/// <summary>
/// Derives from XUIPanel and overrides only Init. Each widget reference is a public field, so other
/// code reads the widgets directly from this object after Init has assigned them, and could also
/// overwrite them.
/// </summary>
public class DlgFightBehaviour : Game.UI.UICommon.XUIPanel
{
	/// <summary>
	/// Every field holds an interface reference and has no initializer, so it is null until Init
	/// assigns it. This list and the break countdown are the only two lookups whose paths start at
	/// Panel1. Every other path starts at an anchor or at a top-level group name.
	/// </summary>
	public Game.UI.UICommon.IXUIList m_List_Fighter;
	/// <summary>
	/// Five progress widgets. In their lookup paths, HP2, HP and XP all sit under
	/// Anchor_BottomLeft/Group_Enemy. LevelProcess sits under Anchor_Top/Group_LevelInfo, and
	/// breakCountDown sits under Panel1/Anchor_Center2.
	/// </summary>
	public Game.UI.UICommon.IXUIProgress m_Progress_breakCountDown;
	public Game.UI.UICommon.IXUIProgress m_Progress_LevelProcess;
	public Game.UI.UICommon.IXUIProgress m_Progress_HP2;
	public Game.UI.UICommon.IXUIProgress m_Progress_HP;
	public Game.UI.UICommon.IXUIProgress m_Progress_XP;
	/// <summary>
	/// The group fields include parents and their children as separate references. m_Group_BossTip
	/// and the two BossPrompt groups found under Group_BossTip are an example, so showing or hiding
	/// a parent and one of its children are separate calls on separate fields.
	/// </summary>
	public Game.UI.UICommon.IXUIGroup m_Group_BossTip;
	public Game.UI.UICommon.IXUIGroup m_Group_BossPrompt0;
	public Game.UI.UICommon.IXUIGroup m_Group_BossPrompt1;
	public Game.UI.UICommon.IXUIGroup m_Group_Replay;
	/// <summary>
	/// Stores a whole anchor as an IXUIGroup, in the same way as m_Anchor_Center below. Their paths
	/// show that this anchor contains the special hit and reward labels, while Anchor_Center
	/// contains Panel_Speed and the speed groups.
	/// </summary>
	public Game.UI.UICommon.IXUIGroup m_Anchor_Center1;
	public Game.UI.UICommon.IXUIGroup m_Group_Train;
	public Game.UI.UICommon.IXUIGroup m_Group_LevelInfo;
	public Game.UI.UICommon.IXUIGroup m_Group_RoundInfo;
	public Game.UI.UICommon.IXUIGroup m_Group_PVPRoundInfo;
	public Game.UI.UICommon.IXUIGroup m_Group_PVPRound;
	public Game.UI.UICommon.IXUIGroup m_Group_RewardTip;
	/// <summary>
	/// These three fields have no Group_ prefix but use the same IXUIGroup type. DropMoney and
	/// DropExp are looked up under DropBoxItem in the path strings.
	/// </summary>
	public Game.UI.UICommon.IXUIGroup m_DropBoxItem;
	public Game.UI.UICommon.IXUIGroup m_DropMoney;
	public Game.UI.UICommon.IXUIGroup m_DropExp;
	public Game.UI.UICommon.IXUIGroup m_Group_Score;
	public Game.UI.UICommon.IXUIGroup m_Anchor_BottomLeft;
	public Game.UI.UICommon.IXUIGroup m_Group_Enemy;
	/// <summary>
	/// Group_Fly is the parent of the three Sprite_Fly_Attack sprites, and each of those sprites is
	/// the parent of one upEffect group with the matching number.
	/// </summary>
	public Game.UI.UICommon.IXUIGroup m_Group_Fly;
	public Game.UI.UICommon.IXUIGroup m_Group_upEffect1;
	public Game.UI.UICommon.IXUIGroup m_Group_upEffect2;
	public Game.UI.UICommon.IXUIGroup m_Group_upEffect3;
	public Game.UI.UICommon.IXUIGroup m_Group_Recovery;
	public Game.UI.UICommon.IXUIGroup m_Anchor_Center;
	/// <summary>
	/// These two groups sit side by side under Anchor_Center/Panel_Speed. Each is the parent of one
	/// name label, one speed label and one picture.
	/// </summary>
	public Game.UI.UICommon.IXUIGroup m_Group_EmenySpeed;
	public Game.UI.UICommon.IXUIGroup m_Group_PlayerSpeed;
	public Game.UI.UICommon.IXUISprite m_Sprite_BossPrompt0;
	/// <summary>
	/// ProcessHead plus seven ProcessPert sprites numbered 0 to 6. They are separate fields rather
	/// than an array, so any code that picks one by number has to map the number to the field by
	/// hand.
	/// </summary>
	public Game.UI.UICommon.IXUISprite m_LevelInfo_ProcessHead;
	public Game.UI.UICommon.IXUISprite m_LevelInfo_ProcessPert0;
	public Game.UI.UICommon.IXUISprite m_LevelInfo_ProcessPert1;
	public Game.UI.UICommon.IXUISprite m_LevelInfo_ProcessPert2;
	public Game.UI.UICommon.IXUISprite m_LevelInfo_ProcessPert3;
	public Game.UI.UICommon.IXUISprite m_LevelInfo_ProcessPert4;
	public Game.UI.UICommon.IXUISprite m_LevelInfo_ProcessPert5;
	public Game.UI.UICommon.IXUISprite m_LevelInfo_ProcessPert6;
	public Game.UI.UICommon.IXUISprite m_Sprite_FastLevel;
	public Game.UI.UICommon.IXUISprite m_Sprite_PVPTimeStop;
	public Game.UI.UICommon.IXUISprite m_Sprite_PKWarning;
	/// <summary>
	/// Six separate score sprites, A, B, C, S, SS and SSS, all looked up under
	/// Anchor_BottomTop/Group_Score. The panel holds no collection of them, so selecting one by
	/// grade is left to the caller.
	/// </summary>
	public Game.UI.UICommon.IXUISprite m_Sprite_scoreA;
	public Game.UI.UICommon.IXUISprite m_Sprite_scoreB;
	public Game.UI.UICommon.IXUISprite m_Sprite_scoreC;
	public Game.UI.UICommon.IXUISprite m_Sprite_scoreS;
	public Game.UI.UICommon.IXUISprite m_Sprite_scoreSS;
	public Game.UI.UICommon.IXUISprite m_Sprite_scoreSSS;
	/// <summary>
	/// The Fly attack sprites are declared 1, 2, 3 and the Recovery attack sprites 3, 2, 1. Init
	/// looks up every field in exactly the order the fields are declared, so it finds the Recovery
	/// sprites in that descending order too.
	/// </summary>
	public Game.UI.UICommon.IXUISprite m_Sprite_Fly_Attack1;
	public Game.UI.UICommon.IXUISprite m_Sprite_Fly_Attack2;
	public Game.UI.UICommon.IXUISprite m_Sprite_Fly_Attack3;
	public Game.UI.UICommon.IXUISprite m_Sprite_Recovery_Attack3;
	public Game.UI.UICommon.IXUISprite m_Sprite_Recovery_Attack2;
	public Game.UI.UICommon.IXUISprite m_Sprite_Recovery_Attack1;
	public Game.UI.UICommon.IXUISprite m_Sprite_SpeedClose;
	/// <summary>
	/// The label fields start here. Several value labels are looked up as children of another label
	/// in the hierarchy, for example Label_ComboValue under Label_Combo. The parent label itself is
	/// never stored.
	/// </summary>
	public Game.UI.UICommon.IXUILabel m_Label_SpecialHitTip;
	public Game.UI.UICommon.IXUILabel m_Label_SpecialRewardTip;
	public Game.UI.UICommon.IXUILabel m_Label_SpecialHit;
	public Game.UI.UICommon.IXUILabel m_Label_SpecialReward;
	/// <summary>
	/// Five training value labels, all under Anchor_Left/Group_Train. Each one is nested in its own
	/// same-named parent label: Combo, AirHit, FloorHit, TotalDamage and Miss.
	/// </summary>
	public Game.UI.UICommon.IXUILabel m_Label_ComboValue;
	public Game.UI.UICommon.IXUILabel m_Label_AirHitValue;
	public Game.UI.UICommon.IXUILabel m_Label_FloorHitValue;
	public Game.UI.UICommon.IXUILabel m_Label_TotalDamageValue;
	public Game.UI.UICommon.IXUILabel m_Label_MissValue;
	/// <summary>
	/// Label_FastLevelName01 and Label_LevelName are children of Label_FastLevel and
	/// Label_LevelProcess respectively, and all four sit under Anchor_Top/Group_RoundInfo.
	/// </summary>
	public Game.UI.UICommon.IXUILabel m_Label_FastLevel;
	public Game.UI.UICommon.IXUILabel m_Label_FastLevelName01;
	public Game.UI.UICommon.IXUILabel m_Label_LevelProcess;
	public Game.UI.UICommon.IXUILabel m_Label_LevelName;
	/// <summary>
	/// Every PVP and TVT label here is looked up under Anchor_Top/Group_PVPRoundInfo. PVPRoundNum
	/// and ActionInfo are one level deeper, inside Group_PVPRound.
	/// </summary>
	public Game.UI.UICommon.IXUILabel m_Label_PVPRoundNum;
	public Game.UI.UICommon.IXUILabel m_Label_ActionInfo;
	public Game.UI.UICommon.IXUILabel m_Label_PVPRoundTime;
	public Game.UI.UICommon.IXUILabel m_Label_AddTime;
	public Game.UI.UICommon.IXUILabel m_Label_TVTEnemyScore;
	public Game.UI.UICommon.IXUILabel m_Label_TVTSelfScore;
	public Game.UI.UICommon.IXUILabel m_Label_RewardTime;
	public Game.UI.UICommon.IXUILabel m_Label_RewardInfo;
	/// <summary>
	/// Label_DropMoneyNum is looked up inside DropMoney. Label_DropExpNum and m_Label_1 are both
	/// looked up inside DropExp.
	/// </summary>
	public Game.UI.UICommon.IXUILabel m_Label_DropMoneyNum;
	public Game.UI.UICommon.IXUILabel m_Label_DropExpNum;
	public Game.UI.UICommon.IXUILabel m_Label_1;
	public Game.UI.UICommon.IXUILabel m_Label_Num1;
	/// <summary>
	/// All labels from here to FightFloorDamge sit under Anchor_BottomLeft/Group_Enemy. The four
	/// hit labels come through Group_HitLabel, which has no field of its own.
	/// </summary>
	public Game.UI.UICommon.IXUILabel m_Label_HP;
	public Game.UI.UICommon.IXUILabel m_Label_HitBack_2;
	public Game.UI.UICommon.IXUILabel m_Label_HitBack_1;
	public Game.UI.UICommon.IXUILabel m_Label_HitBack;
	public Game.UI.UICommon.IXUILabel m_Label_Hit;
	public Game.UI.UICommon.IXUILabel m_Label_HitRate;
	public Game.UI.UICommon.IXUILabel m_Label_FightFloorDamge;
	public Game.UI.UICommon.IXUILabel m_Label_EmenyName;
	public Game.UI.UICommon.IXUILabel m_Label_EmenySpeed;
	public Game.UI.UICommon.IXUILabel m_Label_PlayerName;
	public Game.UI.UICommon.IXUILabel m_Label_PlayerSpeed;
	/// <summary>
	/// The only two IXUIPicture fields. Each is looked up inside its own speed group, next to that
	/// group's name and speed labels.
	/// </summary>
	public Game.UI.UICommon.IXUIPicture m_Texture_Emeny;
	public Game.UI.UICommon.IXUIPicture m_Texture_Player;
	
	/// <summary>
	/// Has no failure path of its own. A lookup that yields null only produces a log call, so Init
	/// runs to its end even if the widget hierarchy has changed, leaving the affected fields null.
	/// </summary>
	public override void Init()
	{
		// Called before any lookup, so whatever the base initialization prepares is in place
		// before the first FindUIObject call. Moving lookups above this line would run them first.
		base.Init();
		
		// The as cast yields null in two cases: FindUIObject returns null, or it returns an object
		// that does not implement IXUIList. Both cases reach the same log message, so the message
		// alone cannot tell a wrong path from a wrong component type.
		m_List_Fighter = FindUIObject("Panel1/Anchor_BottomRight/List_Fighter") as Game.UI.UICommon.IXUIList;
		// The branch only logs. The field keeps its null, control falls through to the next
		// lookup, and any later code that dereferences this field without a check gets a
		// NullReferenceException.
		if ( m_List_Fighter == null )
		{
			XDebug.Log("List_Fighter is null!");
		}
		
		// Only the progress widget is stored. Anchor_Center2 appears only inside this path and has
		// no field.
		m_Progress_breakCountDown = FindUIObject("Panel1/Anchor_Center2/Progress_breakCountDown") as Game.UI.UICommon.IXUIProgress;
		if ( m_Progress_breakCountDown == null )
		{
			XDebug.Log("Progress_breakCountDown is null!");
		}
		
		m_Progress_LevelProcess = FindUIObject("Anchor_Top/Group_LevelInfo/Progress_LevelProcess") as Game.UI.UICommon.IXUIProgress;
		if ( m_Progress_LevelProcess == null )
		{
			XDebug.Log("Progress_LevelProcess is null!");
		}
		
		// Group_Enemy is part of this path and of every later path that passes through it.
		// Renaming that node in the hierarchy nulls all of those fields at once, and each one logs
		// its own message.
		m_Progress_HP2 = FindUIObject("Anchor_BottomLeft/Group_Enemy/Progress_HP2") as Game.UI.UICommon.IXUIProgress;
		if ( m_Progress_HP2 == null )
		{
			XDebug.Log("Progress_HP2 is null!");
		}
		
		m_Progress_HP = FindUIObject("Anchor_BottomLeft/Group_Enemy/Progress_HP") as Game.UI.UICommon.IXUIProgress;
		if ( m_Progress_HP == null )
		{
			XDebug.Log("Progress_HP is null!");
		}
		
		m_Progress_XP = FindUIObject("Anchor_BottomLeft/Group_Enemy/Progress_XP") as Game.UI.UICommon.IXUIProgress;
		if ( m_Progress_XP == null )
		{
			XDebug.Log("Progress_XP is null!");
		}
		
		// Group_BossTip and Group_Replay are looked up with bare top-level names, unlike most
		// paths, which start at an anchor.
		m_Group_BossTip = FindUIObject("Group_BossTip") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_BossTip == null )
		{
			XDebug.Log("Group_BossTip is null!");
		}
		
		// The child is looked up with its full path string, not through m_Group_BossTip. It
		// therefore does not depend on the parent lookup having succeeded, and renaming the parent
		// node means editing every path that contains it.
		m_Group_BossPrompt0 = FindUIObject("Group_BossTip/Group_BossPrompt0") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_BossPrompt0 == null )
		{
			XDebug.Log("Group_BossPrompt0 is null!");
		}
		
		m_Group_BossPrompt1 = FindUIObject("Group_BossTip/Group_BossPrompt1") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_BossPrompt1 == null )
		{
			XDebug.Log("Group_BossPrompt1 is null!");
		}
		
		m_Group_Replay = FindUIObject("Group_Replay") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_Replay == null )
		{
			XDebug.Log("Group_Replay is null!");
		}
		
		m_Anchor_Center1 = FindUIObject("Anchor_Center1") as Game.UI.UICommon.IXUIGroup;
		if ( m_Anchor_Center1 == null )
		{
			XDebug.Log("Anchor_Center1 is null!");
		}
		
		m_Group_Train = FindUIObject("Anchor_Left/Group_Train") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_Train == null )
		{
			XDebug.Log("Group_Train is null!");
		}
		
		m_Group_LevelInfo = FindUIObject("Anchor_Top/Group_LevelInfo") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_LevelInfo == null )
		{
			XDebug.Log("Group_LevelInfo is null!");
		}
		
		m_Group_RoundInfo = FindUIObject("Anchor_Top/Group_RoundInfo") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_RoundInfo == null )
		{
			XDebug.Log("Group_RoundInfo is null!");
		}
		
		m_Group_PVPRoundInfo = FindUIObject("Anchor_Top/Group_PVPRoundInfo") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_PVPRoundInfo == null )
		{
			XDebug.Log("Group_PVPRoundInfo is null!");
		}
		
		// Group_PVPRound is looked up inside Group_PVPRoundInfo, which was found by the previous
		// lookup. Its own child labels are found later with paths that repeat this prefix.
		m_Group_PVPRound = FindUIObject("Anchor_Top/Group_PVPRoundInfo/Group_PVPRound") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_PVPRound == null )
		{
			XDebug.Log("Group_PVPRound is null!");
		}
		
		m_Group_RewardTip = FindUIObject("Anchor_Top/Group_RewardTip") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_RewardTip == null )
		{
			XDebug.Log("Group_RewardTip is null!");
		}
		
		// DropBoxItem and its two children below are all IXUIGroup lookups under Anchor_TopRight.
		m_DropBoxItem = FindUIObject("Anchor_TopRight/DropBoxItem") as Game.UI.UICommon.IXUIGroup;
		if ( m_DropBoxItem == null )
		{
			XDebug.Log("DropBoxItem is null!");
		}
		
		m_DropMoney = FindUIObject("Anchor_TopRight/DropBoxItem/DropMoney") as Game.UI.UICommon.IXUIGroup;
		if ( m_DropMoney == null )
		{
			XDebug.Log("DropMoney is null!");
		}
		
		m_DropExp = FindUIObject("Anchor_TopRight/DropBoxItem/DropExp") as Game.UI.UICommon.IXUIGroup;
		if ( m_DropExp == null )
		{
			XDebug.Log("DropExp is null!");
		}
		
		// Anchor_BottomTop is used exactly as spelled in these paths, and the score sprites and
		// Label_Num1 later in Init use the same prefix. A path string that differs from the
		// hierarchy by one character just leaves its field null.
		m_Group_Score = FindUIObject("Anchor_BottomTop/Group_Score") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_Score == null )
		{
			XDebug.Log("Group_Score is null!");
		}
		
		m_Anchor_BottomLeft = FindUIObject("Anchor_BottomLeft") as Game.UI.UICommon.IXUIGroup;
		if ( m_Anchor_BottomLeft == null )
		{
			XDebug.Log("Anchor_BottomLeft is null!");
		}
		
		m_Group_Enemy = FindUIObject("Anchor_BottomLeft/Group_Enemy") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_Enemy == null )
		{
			XDebug.Log("Group_Enemy is null!");
		}
		
		m_Group_Fly = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_Fly") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_Fly == null )
		{
			XDebug.Log("Group_Fly is null!");
		}
		
		// These paths pass through Sprite_Fly_AttackN, whose own sprite lookups come later.
		// Neither lookup reads the other's field, so the order between the group lookups and the
		// sprite lookups does not affect the result.
		m_Group_upEffect1 = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_Fly/Sprite_Fly_Attack1/Group_upEffect1") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_upEffect1 == null )
		{
			XDebug.Log("Group_upEffect1 is null!");
		}
		
		m_Group_upEffect2 = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_Fly/Sprite_Fly_Attack2/Group_upEffect2") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_upEffect2 == null )
		{
			XDebug.Log("Group_upEffect2 is null!");
		}
		
		m_Group_upEffect3 = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_Fly/Sprite_Fly_Attack3/Group_upEffect3") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_upEffect3 == null )
		{
			XDebug.Log("Group_upEffect3 is null!");
		}
		
		m_Group_Recovery = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_Recovery") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_Recovery == null )
		{
			XDebug.Log("Group_Recovery is null!");
		}
		
		m_Anchor_Center = FindUIObject("Anchor_Center") as Game.UI.UICommon.IXUIGroup;
		if ( m_Anchor_Center == null )
		{
			XDebug.Log("Anchor_Center is null!");
		}
		
		// Panel_Speed sits between Anchor_Center and the two speed groups in these paths but gets
		// no field. Sprite_SpeedClose is the only other widget stored from directly inside it.
		m_Group_EmenySpeed = FindUIObject("Anchor_Center/Panel_Speed/Group_EmenySpeed") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_EmenySpeed == null )
		{
			XDebug.Log("Group_EmenySpeed is null!");
		}
		
		m_Group_PlayerSpeed = FindUIObject("Anchor_Center/Panel_Speed/Group_PlayerSpeed") as Game.UI.UICommon.IXUIGroup;
		if ( m_Group_PlayerSpeed == null )
		{
			XDebug.Log("Group_PlayerSpeed is null!");
		}
		
		// The sprite lookups start here. Each one uses the same cast, null check and log as the
		// group lookups.
		m_Sprite_BossPrompt0 = FindUIObject("Group_BossTip/Group_BossPrompt0/Sprite_BossPrompt0") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_BossPrompt0 == null )
		{
			XDebug.Log("Sprite_BossPrompt0 is null!");
		}
		
		m_LevelInfo_ProcessHead = FindUIObject("Anchor_Top/Group_LevelInfo/LevelInfo_ProcessHead") as Game.UI.UICommon.IXUISprite;
		if ( m_LevelInfo_ProcessHead == null )
		{
			XDebug.Log("LevelInfo_ProcessHead is null!");
		}
		
		// The seven ProcessPert lookups differ only in the digit at the end of the path and the
		// field name. Each path and field pair has to be kept matched by hand.
		m_LevelInfo_ProcessPert0 = FindUIObject("Anchor_Top/Group_LevelInfo/LevelInfo_ProcessPert0") as Game.UI.UICommon.IXUISprite;
		if ( m_LevelInfo_ProcessPert0 == null )
		{
			XDebug.Log("LevelInfo_ProcessPert0 is null!");
		}
		
		m_LevelInfo_ProcessPert1 = FindUIObject("Anchor_Top/Group_LevelInfo/LevelInfo_ProcessPert1") as Game.UI.UICommon.IXUISprite;
		if ( m_LevelInfo_ProcessPert1 == null )
		{
			XDebug.Log("LevelInfo_ProcessPert1 is null!");
		}
		
		m_LevelInfo_ProcessPert2 = FindUIObject("Anchor_Top/Group_LevelInfo/LevelInfo_ProcessPert2") as Game.UI.UICommon.IXUISprite;
		if ( m_LevelInfo_ProcessPert2 == null )
		{
			XDebug.Log("LevelInfo_ProcessPert2 is null!");
		}
		
		m_LevelInfo_ProcessPert3 = FindUIObject("Anchor_Top/Group_LevelInfo/LevelInfo_ProcessPert3") as Game.UI.UICommon.IXUISprite;
		if ( m_LevelInfo_ProcessPert3 == null )
		{
			XDebug.Log("LevelInfo_ProcessPert3 is null!");
		}
		
		m_LevelInfo_ProcessPert4 = FindUIObject("Anchor_Top/Group_LevelInfo/LevelInfo_ProcessPert4") as Game.UI.UICommon.IXUISprite;
		if ( m_LevelInfo_ProcessPert4 == null )
		{
			XDebug.Log("LevelInfo_ProcessPert4 is null!");
		}
		
		m_LevelInfo_ProcessPert5 = FindUIObject("Anchor_Top/Group_LevelInfo/LevelInfo_ProcessPert5") as Game.UI.UICommon.IXUISprite;
		if ( m_LevelInfo_ProcessPert5 == null )
		{
			XDebug.Log("LevelInfo_ProcessPert5 is null!");
		}
		
		m_LevelInfo_ProcessPert6 = FindUIObject("Anchor_Top/Group_LevelInfo/LevelInfo_ProcessPert6") as Game.UI.UICommon.IXUISprite;
		if ( m_LevelInfo_ProcessPert6 == null )
		{
			XDebug.Log("LevelInfo_ProcessPert6 is null!");
		}
		
		// This sprite is looked up as a child of Label_FastLevel, so it moves with that label in
		// the hierarchy even though the two are stored in fields of different types.
		m_Sprite_FastLevel = FindUIObject("Anchor_Top/Group_RoundInfo/Label_FastLevel/Sprite_FastLevel") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_FastLevel == null )
		{
			XDebug.Log("Sprite_FastLevel is null!");
		}
		
		m_Sprite_PVPTimeStop = FindUIObject("Anchor_Top/Group_PVPRoundInfo/Sprite_PVPTimeStop") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_PVPTimeStop == null )
		{
			XDebug.Log("Sprite_PVPTimeStop is null!");
		}
		
		m_Sprite_PKWarning = FindUIObject("Anchor_LeftTop/Sprite_PKWarning") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_PKWarning == null )
		{
			XDebug.Log("Sprite_PKWarning is null!");
		}
		
		// The six score sprites are looked up one by one from A to SSS. If one is absent, only
		// that grade's field stays null.
		m_Sprite_scoreA = FindUIObject("Anchor_BottomTop/Group_Score/Sprite_scoreA") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_scoreA == null )
		{
			XDebug.Log("Sprite_scoreA is null!");
		}
		
		m_Sprite_scoreB = FindUIObject("Anchor_BottomTop/Group_Score/Sprite_scoreB") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_scoreB == null )
		{
			XDebug.Log("Sprite_scoreB is null!");
		}
		
		m_Sprite_scoreC = FindUIObject("Anchor_BottomTop/Group_Score/Sprite_scoreC") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_scoreC == null )
		{
			XDebug.Log("Sprite_scoreC is null!");
		}
		
		m_Sprite_scoreS = FindUIObject("Anchor_BottomTop/Group_Score/Sprite_scoreS") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_scoreS == null )
		{
			XDebug.Log("Sprite_scoreS is null!");
		}
		
		m_Sprite_scoreSS = FindUIObject("Anchor_BottomTop/Group_Score/Sprite_scoreSS") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_scoreSS == null )
		{
			XDebug.Log("Sprite_scoreSS is null!");
		}
		
		m_Sprite_scoreSSS = FindUIObject("Anchor_BottomTop/Group_Score/Sprite_scoreSSS") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_scoreSSS == null )
		{
			XDebug.Log("Sprite_scoreSSS is null!");
		}
		
		m_Sprite_Fly_Attack1 = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_Fly/Sprite_Fly_Attack1") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_Fly_Attack1 == null )
		{
			XDebug.Log("Sprite_Fly_Attack1 is null!");
		}
		
		m_Sprite_Fly_Attack2 = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_Fly/Sprite_Fly_Attack2") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_Fly_Attack2 == null )
		{
			XDebug.Log("Sprite_Fly_Attack2 is null!");
		}
		
		m_Sprite_Fly_Attack3 = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_Fly/Sprite_Fly_Attack3") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_Fly_Attack3 == null )
		{
			XDebug.Log("Sprite_Fly_Attack3 is null!");
		}
		
		// Recovery sprites are found in descending order, 3 then 2 then 1, matching their
		// declaration order.
		m_Sprite_Recovery_Attack3 = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_Recovery/Sprite_Recovery_Attack3") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_Recovery_Attack3 == null )
		{
			XDebug.Log("Sprite_Recovery_Attack3 is null!");
		}
		
		m_Sprite_Recovery_Attack2 = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_Recovery/Sprite_Recovery_Attack2") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_Recovery_Attack2 == null )
		{
			XDebug.Log("Sprite_Recovery_Attack2 is null!");
		}
		
		m_Sprite_Recovery_Attack1 = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_Recovery/Sprite_Recovery_Attack1") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_Recovery_Attack1 == null )
		{
			XDebug.Log("Sprite_Recovery_Attack1 is null!");
		}
		
		m_Sprite_SpeedClose = FindUIObject("Anchor_Center/Panel_Speed/Sprite_SpeedClose") as Game.UI.UICommon.IXUISprite;
		if ( m_Sprite_SpeedClose == null )
		{
			XDebug.Log("Sprite_SpeedClose is null!");
		}
		
		// The four special labels are the only children of Anchor_Center1 that are stored.
		m_Label_SpecialHitTip = FindUIObject("Anchor_Center1/Label_SpecialHitTip") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_SpecialHitTip == null )
		{
			XDebug.Log("Label_SpecialHitTip is null!");
		}
		
		m_Label_SpecialRewardTip = FindUIObject("Anchor_Center1/Label_SpecialRewardTip") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_SpecialRewardTip == null )
		{
			XDebug.Log("Label_SpecialRewardTip is null!");
		}
		
		m_Label_SpecialHit = FindUIObject("Anchor_Center1/Label_SpecialHit") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_SpecialHit == null )
		{
			XDebug.Log("Label_SpecialHit is null!");
		}
		
		m_Label_SpecialReward = FindUIObject("Anchor_Center1/Label_SpecialReward") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_SpecialReward == null )
		{
			XDebug.Log("Label_SpecialReward is null!");
		}
		
		// Each value label's path runs through its own parent label, such as Label_Combo or
		// Label_AirHit, and none of those parent labels is stored.
		m_Label_ComboValue = FindUIObject("Anchor_Left/Group_Train/Label_Combo/Label_ComboValue") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_ComboValue == null )
		{
			XDebug.Log("Label_ComboValue is null!");
		}
		
		m_Label_AirHitValue = FindUIObject("Anchor_Left/Group_Train/Label_AirHit/Label_AirHitValue") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_AirHitValue == null )
		{
			XDebug.Log("Label_AirHitValue is null!");
		}
		
		m_Label_FloorHitValue = FindUIObject("Anchor_Left/Group_Train/Label_FloorHit/Label_FloorHitValue") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_FloorHitValue == null )
		{
			XDebug.Log("Label_FloorHitValue is null!");
		}
		
		m_Label_TotalDamageValue = FindUIObject("Anchor_Left/Group_Train/Label_TotalDamage/Label_TotalDamageValue") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_TotalDamageValue == null )
		{
			XDebug.Log("Label_TotalDamageValue is null!");
		}
		
		m_Label_MissValue = FindUIObject("Anchor_Left/Group_Train/Label_Miss/Label_MissValue") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_MissValue == null )
		{
			XDebug.Log("Label_MissValue is null!");
		}
		
		m_Label_FastLevel = FindUIObject("Anchor_Top/Group_RoundInfo/Label_FastLevel") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_FastLevel == null )
		{
			XDebug.Log("Label_FastLevel is null!");
		}
		
		// Found with the full path through Label_FastLevel, the same way Label_LevelName is found
		// through Label_LevelProcess below.
		m_Label_FastLevelName01 = FindUIObject("Anchor_Top/Group_RoundInfo/Label_FastLevel/Label_FastLevelName01") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_FastLevelName01 == null )
		{
			XDebug.Log("Label_FastLevelName01 is null!");
		}
		
		m_Label_LevelProcess = FindUIObject("Anchor_Top/Group_RoundInfo/Label_LevelProcess") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_LevelProcess == null )
		{
			XDebug.Log("Label_LevelProcess is null!");
		}
		
		m_Label_LevelName = FindUIObject("Anchor_Top/Group_RoundInfo/Label_LevelProcess/Label_LevelName") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_LevelName == null )
		{
			XDebug.Log("Label_LevelName is null!");
		}
		
		// PVPRoundNum and ActionInfo are the labels inside Group_PVPRound. The next four PVP
		// labels are direct children of Group_PVPRoundInfo.
		m_Label_PVPRoundNum = FindUIObject("Anchor_Top/Group_PVPRoundInfo/Group_PVPRound/Label_PVPRoundNum") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_PVPRoundNum == null )
		{
			XDebug.Log("Label_PVPRoundNum is null!");
		}
		
		m_Label_ActionInfo = FindUIObject("Anchor_Top/Group_PVPRoundInfo/Group_PVPRound/Label_ActionInfo") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_ActionInfo == null )
		{
			XDebug.Log("Label_ActionInfo is null!");
		}
		
		m_Label_PVPRoundTime = FindUIObject("Anchor_Top/Group_PVPRoundInfo/Label_PVPRoundTime") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_PVPRoundTime == null )
		{
			XDebug.Log("Label_PVPRoundTime is null!");
		}
		
		m_Label_AddTime = FindUIObject("Anchor_Top/Group_PVPRoundInfo/Label_AddTime") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_AddTime == null )
		{
			XDebug.Log("Label_AddTime is null!");
		}
		
		m_Label_TVTEnemyScore = FindUIObject("Anchor_Top/Group_PVPRoundInfo/Label_TVTEnemyScore") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_TVTEnemyScore == null )
		{
			XDebug.Log("Label_TVTEnemyScore is null!");
		}
		
		m_Label_TVTSelfScore = FindUIObject("Anchor_Top/Group_PVPRoundInfo/Label_TVTSelfScore") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_TVTSelfScore == null )
		{
			XDebug.Log("Label_TVTSelfScore is null!");
		}
		
		// Both reward labels are looked up inside Group_RewardTip.
		m_Label_RewardTime = FindUIObject("Anchor_Top/Group_RewardTip/Label_RewardTime") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_RewardTime == null )
		{
			XDebug.Log("Label_RewardTime is null!");
		}
		
		m_Label_RewardInfo = FindUIObject("Anchor_Top/Group_RewardTip/Label_RewardInfo") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_RewardInfo == null )
		{
			XDebug.Log("Label_RewardInfo is null!");
		}
		
		m_Label_DropMoneyNum = FindUIObject("Anchor_TopRight/DropBoxItem/DropMoney/Label_DropMoneyNum") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_DropMoneyNum == null )
		{
			XDebug.Log("Label_DropMoneyNum is null!");
		}
		
		m_Label_DropExpNum = FindUIObject("Anchor_TopRight/DropBoxItem/DropExp/Label_DropExpNum") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_DropExpNum == null )
		{
			XDebug.Log("Label_DropExpNum is null!");
		}
		
		// Looked up inside DropExp, beside Label_DropExpNum, with the same pattern as every other
		// label.
		m_Label_1 = FindUIObject("Anchor_TopRight/DropBoxItem/DropExp/Label_1") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_1 == null )
		{
			XDebug.Log("Label_1 is null!");
		}
		
		// The only label looked up under Group_Score, the same group as the six score sprites.
		m_Label_Num1 = FindUIObject("Anchor_BottomTop/Group_Score/Label_Num1") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_Num1 == null )
		{
			XDebug.Log("Label_Num1 is null!");
		}
		
		m_Label_HP = FindUIObject("Anchor_BottomLeft/Group_Enemy/Label_HP") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_HP == null )
		{
			XDebug.Log("Label_HP is null!");
		}
		
		// The four hit labels are looked up through Group_HitLabel, a node with no field of its
		// own.
		m_Label_HitBack_2 = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_HitLabel/Label_HitBack_2") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_HitBack_2 == null )
		{
			XDebug.Log("Label_HitBack_2 is null!");
		}
		
		m_Label_HitBack_1 = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_HitLabel/Label_HitBack_1") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_HitBack_1 == null )
		{
			XDebug.Log("Label_HitBack_1 is null!");
		}
		
		m_Label_HitBack = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_HitLabel/Label_HitBack") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_HitBack == null )
		{
			XDebug.Log("Label_HitBack is null!");
		}
		
		m_Label_Hit = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_HitLabel/Label_Hit") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_Hit == null )
		{
			XDebug.Log("Label_Hit is null!");
		}
		
		// The only label looked up inside Group_Fly, alongside the three attack sprites.
		m_Label_HitRate = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_Fly/Label_HitRate") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_HitRate == null )
		{
			XDebug.Log("Label_HitRate is null!");
		}
		
		m_Label_FightFloorDamge = FindUIObject("Anchor_BottomLeft/Group_Enemy/Group_Recovery/Label_FightFloorDamge") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_FightFloorDamge == null )
		{
			XDebug.Log("Label_FightFloorDamge is null!");
		}
		
		// The name and speed labels for each side are looked up inside that side's speed group.
		m_Label_EmenyName = FindUIObject("Anchor_Center/Panel_Speed/Group_EmenySpeed/Label_EmenyName") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_EmenyName == null )
		{
			XDebug.Log("Label_EmenyName is null!");
		}
		
		m_Label_EmenySpeed = FindUIObject("Anchor_Center/Panel_Speed/Group_EmenySpeed/Label_EmenySpeed") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_EmenySpeed == null )
		{
			XDebug.Log("Label_EmenySpeed is null!");
		}
		
		m_Label_PlayerName = FindUIObject("Anchor_Center/Panel_Speed/Group_PlayerSpeed/Label_PlayerName") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_PlayerName == null )
		{
			XDebug.Log("Label_PlayerName is null!");
		}
		
		m_Label_PlayerSpeed = FindUIObject("Anchor_Center/Panel_Speed/Group_PlayerSpeed/Label_PlayerSpeed") as Game.UI.UICommon.IXUILabel;
		if ( m_Label_PlayerSpeed == null )
		{
			XDebug.Log("Label_PlayerSpeed is null!");
		}
		
		// The last two lookups cast to IXUIPicture. After the second null check Init returns, and
		// every field this panel assigns has then been tried exactly once.
		m_Texture_Emeny = FindUIObject("Anchor_Center/Panel_Speed/Group_EmenySpeed/Texture_Emeny") as Game.UI.UICommon.IXUIPicture;
		if ( m_Texture_Emeny == null )
		{
			XDebug.Log("Texture_Emeny is null!");
		}
		
		m_Texture_Player = FindUIObject("Anchor_Center/Panel_Speed/Group_PlayerSpeed/Texture_Player") as Game.UI.UICommon.IXUIPicture;
		if ( m_Texture_Player == null )
		{
			XDebug.Log("Texture_Player is null!");
		}
		
	}
}

using System;
using UnityEngine;

namespace Game.UI
{
	#region Enum
	/// <summary>
	/// eFlyTextType_BC is pinned to 10; the members before it run 0 to 9, and the ones after
	/// continue from 11.
	/// </summary>
	public enum FlyTextType
	{
		/// <summary>
		/// 显示经验
		/// </summary>
		eFlyTextType_Exp = 0,

		/// <summary>
		/// 显示伤害
		/// </summary>
		eFlyTextType_Damage = 1,

		/// <summary>
		/// 显示闪避
		/// </summary>
		eFlyTextType_Dodge = 2,

		/// <summary>
		/// 显示HPmp
		/// </summary>
		eFlyTextType_Cure = 3,

		/// <summary>
		/// 免疫
		/// </summary>
		eFlyTextType_WardOff = 4,

		eFlyTextType_Hot,

		eFlyTextType_DotDamage,

		/// <summary>
		/// 显示暴击
		/// </summary>
		eFlyTextType_Crit,

		eFlyTextType_Bulletin,

		/// <summary>
		/// 显示战斗属性信息
		/// </summary>
		eFlyTextType_SystemInfo,

		eFlyTextType_BC = 10,

		eFlyTextType_SystemInfo2,

		/// <summary>
		/// 角色有属性增加时使用
		/// </summary>
		eFlyTextType_AttrUp,

		eFlyTextType_Status,

		/// <summary>
		/// 飘出一个系统图片和文字
		/// </summary>
		eFlyTextType_SystemInfoIcon,

		/// <summary>
		/// Count marker for the enum and not a real text type.
		/// </summary>
		eFlyTextType_Max,
	}
	#endregion
}

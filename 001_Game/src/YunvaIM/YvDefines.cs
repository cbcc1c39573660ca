/*
 * Option enums for removing a friend and for confirming an add-friend request.
 */
using PlatformSupport.Collections.Specialized;

namespace YunvaIM
{
    public enum e_delfriend						// 删除好友类型
    {
        df_exit_in_list,	// 从列表里删除(本人单边)
        df_remove_from_list,// 直接删除列表(本人双边)
    };
	/// <summary>
	/// The base type is int: af_refuse is 0, af_agree is 1 and af_agree_add is 2.
	/// </summary>
	public enum e_addfriend_affirm : int				// 添加好友确认操作(先于E_ADDFRIEND_ANSWER操作)
	{
		af_refuse,	// 拒绝加好友
		af_agree,	// 游戏加好友同意,则自动加对应好友到通信录列表
		af_agree_add, // 游戏加好友同意,但还未加入通信录,则只加到游戏列表标记为临时列表,与人交友的时候,是否加到通信录列表待定
	};
}

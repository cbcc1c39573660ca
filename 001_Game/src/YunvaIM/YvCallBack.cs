/*
 * Holds the network state, the raw command callback delegate, log verbosity levels and blacklist
 * operation codes.
 */
namespace YunvaIM
{
    public enum YvNet// 网络
    {
        YvNetDisconnect,// 网络不可 用或断开,
        YvNetConnect,// 网络连 接
    };



    public delegate void YvCallBack(CmdChannel type, uint cmdid, uint parser, uint context);

    /// <summary>
    /// The base type is int, so members count up from 0: LOG_LEVEL_OFF is 0 and LOG_LEVEL_ERROR is
    /// 3.
    /// </summary>
    public enum YvlogLevel  : int
    {
        LOG_LEVEL_OFF,     /* 日志关闭，不输出任何日志信息 */
        LOG_LEVEL_DEBUG,   /* 调试输出日志(优先级最高): 软件协议状态的调试信息和其他辅助信息 */
        LOG_LEVEL_INFO,    /* 一般软件使用产生的日志(优先级: 较高): 软件相关状态机、协议相关日志等重要信息 */
        LOG_LEVEL_ERROR,   /* 严重的软件运行错误相关日志(优先级最低): 关键环节的运行出错及其相关出错信息 */
    }

    public enum e_oper_friend_act: int
    {
        oper_add_blacklist	=	3,  /* 加入黑名单操作类型 */
        oper_del_blacklist	=	4,  /* 删除黑名单操作类型 */
    }
}

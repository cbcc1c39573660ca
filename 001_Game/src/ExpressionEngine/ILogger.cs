    /*
     * Logs on the platform in three levels: plain, warning and error.
     */
    namespace ExpressionEngine
    {
	/**
	用来实现在指定平台输出日志
	*/
	public interface ILogger
	{
		void Log(string message);
		void Log_Warn(string message);
		void Log_Error(string message);
	}
}

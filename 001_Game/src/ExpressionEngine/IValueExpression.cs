    /*
     * A compiled constant or variable that exposes its type and value and has a settable source
     * span.
     */
    namespace ExpressionEngine
    {
	/**
	expr编译变量时的接口
	*/
	public interface IValueExpression : CompiledScript, Game.ISceneListener
	{
		ScriptParamType type { get;}
		object  value { get;}
		int StartLine { get; set;}
		int StartColumn { get; set;}
		int EndLine { get; set;}
		int EndColumn { get; set;}
	}
}

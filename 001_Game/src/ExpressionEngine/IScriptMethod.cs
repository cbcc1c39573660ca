/*
 * A named callable that is invoked with an ErrorReporter, a target object and argument values, and
 * returns one value.
 */
using System.Collections.Generic;

    namespace ExpressionEngine
{
	/**
	IScriptFunction,IScriptMethod 是两种调用外部.NET 方法的包装接口,IScriptMethod多一个target用来传入函数所属对象
	*/
	public interface IScriptMethod
	{
		string Name { get; }
		ErrorReporter.Value Call(ErrorReporter reporter, object target, IList<ErrorReporter.Value> args);
	}
}

/*
 * A named callable that takes an ErrorReporter and argument values, with no target object.
 */
using System.Collections.Generic;

    namespace ExpressionEngine
{
		/**
		IScriptFunction,IScriptMethod 是两种调用外部.NET 方法的包装接口
		*/
		public interface IScriptFunction
		{
			string Name { get; }
			ErrorReporter.Value Call(ErrorReporter reporter, IList<ErrorReporter.Value> args);
		}
	}

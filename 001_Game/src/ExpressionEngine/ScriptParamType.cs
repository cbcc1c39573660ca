/*
 * Contracts for the expression engine's per-type handling. An ITypeHandler names a type, gives its
 * default value, and makes constants. It also converts values, applies operators and comparisons,
 * and passes member work to its IMemberAccessor. IMemberAccessor covers calls, construction,
 * property reads and writes, and indexed access. Every one of these takes the ErrorReporter, and
 * the ones that produce a result return an ErrorReporter.Value. Delegate handlers turn script
 * lambdas into .NET delegates, and collection handlers register lists of further handlers.
 */
using System;
using System.Collections.Generic;

    namespace ExpressionEngine
    {
    /**
    具体语言对应的类型，例如 bool， int，
    */
	public interface ITypeHandler : Game.ISceneListener {
		string Name {get;}
		ScriptParamType ClrType{ get;}
		object DefaultValue {get;}

		IValueExpression MakeConstant(object value);

		object Convert(ErrorReporter reporter, object value, ScriptParamType targetType);
		/// <summary>
		/// The left operand is a raw object, but the right one arrives as an ErrorReporter.Value;
		/// the type of the result comes back through the out parameter.
		/// </summary>
		object ApplyOperator(ErrorReporter reporter, char op, object left, ErrorReporter.Value right, out ScriptParamType resultType);
		bool Compare(ErrorReporter reporter, ComparisonOperator op, object left, ErrorReporter.Value right);

		IMemberAccessor MemberAccessor {get;}
    }

    public interface IMemberAccessor : Game.ISceneListener {
		ErrorReporter.Value Invoke(ErrorReporter reporter, IList<ErrorReporter.Value> args);

		ErrorReporter.Value CallMethod(ErrorReporter reporter, string methodName, IList<ErrorReporter.Value> args);
		ErrorReporter.Value CallMethod(ErrorReporter reporter, string methodName, IList<ErrorReporter.Value> args, ScriptCallOptions options);
		ErrorReporter.Value Construct(ErrorReporter reporter, IList<ErrorReporter.Value> args, ScriptCallOptions options);
		ErrorReporter.Value GetValue(ErrorReporter reporter, string memberName);
		/// <summary>
		/// A write returns bool rather than a Value, so callers see whether it succeeded only
		/// through this flag.
		/// </summary>
		bool SetValue(ErrorReporter reporter, string memberName, object value);

		/// <summary>
		/// The overloads above act without a target, while InvokeMember, GetMember, SetMember and
		/// the indexed members take the object to act on explicitly.
		/// </summary>
		ErrorReporter.Value InvokeMember(ErrorReporter reporter, object target, string memberName, IList<ErrorReporter.Value> args);
        ErrorReporter.Value InvokeMember(ErrorReporter reporter, object target, string memberName, IList<ErrorReporter.Value> args, ScriptCallOptions options);
		ErrorReporter.Value GetMember(ErrorReporter reporter, object target, string memberName);
        ErrorReporter.Value InvokeObject(ErrorReporter reporter, object target, IList<ErrorReporter.Value> args, ScriptCallOptions options);
        //写属性值的时候
        bool SetMember(ErrorReporter reporter, object target, string memberName, object value);
        //[""]类型的读取写入
        ErrorReporter.Value GetIndexed(ErrorReporter reporter, object target, object key);
        void SetIndexed(ErrorReporter reporter, object target, object key, object value);
	}	

    public interface IDelegateTypeHandler : ITypeHandler {
        Delegate CreateDelegate(IScriptContext context, ScriptLambda lambda);
        Delegate CreateDelegate(IScriptContext context, TypedScriptLambda lambda);
    }

    public interface ITypeCollectionHandler : ITypeHandler {
        void RegisterTypes(IList<ITypeHandler> types);
    }
}

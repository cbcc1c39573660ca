// Stand-in for the script engine library (ScriptTypes): its value types, in the global namespace because the game
// reaches them both through `using ScriptTypes;` (ScriptBridge) and through `using ExpressionEngine;` (ScriptInstanceState).
using System;
using System.Collections.Generic;
using ExpressionEngine;

/// <summary>A CLR type as the engine passes it around; made from System.Type, prints as the CLR full name.</summary>
public sealed class ScriptParamType
{
    public readonly Type type;

    public ScriptParamType(Type type) { this.type = type ?? throw new ArgumentNullException(nameof(type)); }

    public static implicit operator ScriptParamType(Type type) => type == null ? null : new ScriptParamType(type);
    public override string ToString() => type.FullName ?? type.Name;
    public override bool Equals(object obj) => obj is ScriptParamType p && p.type == type;
    public override int GetHashCode() => type.GetHashCode();
}

/// <summary>The call context: the script object a call runs against, the frames being run, and the last error with
/// the frames it happened in.</summary>
public class ErrorReporter
{
    /// <summary>A typed value: an argument or the result of a call.</summary>
    public class Value
    {
        public ScriptParamType type;
        public object value;

        public Value() { }
        public Value(ScriptParamType type, object value) { this.type = type; this.value = value; }
    }

    public ScriptTypes.ScriptClass CallType;
    public ScriptObject CallThis;
    public Exception LastError;
    public string LastErrorFrames = "";
    public readonly List<string> Frames = new List<string>();

    public void Clear()
    {
        Frames.Clear();
        LastError = null;
        LastErrorFrames = "";
    }

    public string GetErrorMessage() => LastError == null ? "" : "script error: " + LastError.Message + "\n";

    /// <summary>The script frames of the last error, then the CLR stack of the given exception (or of the last error).</summary>
    public string GetStackTrace(Exception error) => "script stack: " + LastErrorFrames + "\n" + (error ?? LastError)?.StackTrace;

    public string CustomDump() =>
        "script: " + (CallType == null ? "(none)" : CallType.Name) + ", frames: " + (Frames.Count > 0 ? string.Join(" > ", Frames) : LastErrorFrames)
        + (LastError == null ? "" : "\n" + LastError);
}

/// <summary>One piece of script source: a token, or the blanks or a comment between tokens.</summary>
public class ScriptSyntax
{
    public TokenKind kind;
    public string text;

    public ScriptSyntax(TokenKind kind, string text) { this.kind = kind; this.text = text; }
    public override string ToString() => text;
}

/// <summary>An instance of a script class (instance is null for a static class).</summary>
public class ScriptObject
{
    public ScriptTypes.ScriptClass type;
    public object instance;

    public ScriptObject(ScriptTypes.ScriptClass type, object instance) { this.type = type; this.instance = instance; }
}

/// <summary>A script function as a value: delegate handlers turn it into a .NET delegate.</summary>
public class ScriptLambda
{
    public readonly Func<object[], object> body;

    public object Invoke(params object[] args) => body(args);
}

/// <summary>A script function whose parameter types are known.</summary>
public class TypedScriptLambda : ScriptLambda
{
}

/// <summary>Call options: the type arguments of a generic method (GetComponent&lt;T&gt; and the like).</summary>
public class ScriptCallOptions
{
    public ScriptParamType[] typeArguments;
}

/// <summary>Reused argument holders.</summary>
public static class CLS_ValueObjectPool
{
    static readonly Stack<ErrorReporter.Value> s_free = new Stack<ErrorReporter.Value>();

    public static ErrorReporter.Value GetValue()
    {
        lock (s_free) return s_free.Count > 0 ? s_free.Pop() : new ErrorReporter.Value();
    }

    public static void ReleaseValue(ErrorReporter.Value value)
    {
        if (value == null) return;
        value.type = null;
        value.value = null;
        lock (s_free) s_free.Push(value);
    }
}

/// <summary>Call contexts the engine lends itself for a call that comes without one, taken back in order; Release
/// takes back every one still out (after an exception cut a call short).</summary>
public static class CLS_ContentObjectPool
{
    static readonly List<ErrorReporter> s_items = new List<ErrorReporter>();
    static int s_used;

    public static ErrorReporter Get()
    {
        if (s_used == s_items.Count) s_items.Add(new ErrorReporter());
        ErrorReporter r = s_items[s_used++];
        r.Clear();
        return r;
    }

    public static void Put(ErrorReporter reporter)
    {
        if (s_used > 0 && s_items[s_used - 1] == reporter) s_used--;
    }

    public static void Release() { s_used = 0; }
}

/// <summary>The short call forms the game uses on a type's member accessor.</summary>
public static class ScriptAccessorExtensions
{
    public static ErrorReporter.Value New(this IMemberAccessor accessor, ErrorReporter reporter, IList<ErrorReporter.Value> args) =>
        accessor.Construct(reporter, args, null);

    public static ErrorReporter.Value MemberCall(this IMemberAccessor accessor, ErrorReporter reporter, object target, string name,
        IList<ErrorReporter.Value> args, ScriptCallOptions options) => accessor.InvokeMember(reporter, target, name, args, options);
}

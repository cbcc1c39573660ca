// Stand-in for the script engine library (ScriptTypes): type handlers that reach host and script types by reflection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ExpressionEngine;
using ICompiledScript = ExpressionEngine.CompiledScript;
using Value = ErrorReporter.Value;
using Values = System.Collections.Generic.IList<ErrorReporter.Value>;

namespace ScriptTypes;

/// <summary>The engine's logger; the same three members as ExpressionEngine.ILogger.</summary>
public interface ILogger : ExpressionEngine.ILogger
{
}

public static class TypeDescriptorFactory
{
    /// <summary>A handler for a host type, known to scripts by name (null: a name made from the type).</summary>
    public static ITypeHandler Create(Type type, string name) => new TypeDescriptor(type, name);

    /// <summary>C#-like name: keywords for the built-in types, Name&lt;args&gt; for generics, [] for arrays.</summary>
    public static string DefaultName(Type t)
    {
        if (t.IsArray) return DefaultName(t.GetElementType()) + "[" + new string(',', t.GetArrayRank() - 1) + "]";
        if (s_keywords.TryGetValue(t, out string keyword)) return keyword;
        int tick = t.Name.IndexOf('`');
        if (tick < 0) return t.Name;
        if (t.IsGenericTypeDefinition) return t.Name.Substring(0, tick);
        return t.Name.Substring(0, tick) + "<" + string.Join(",", t.GetGenericArguments().Select(DefaultName)) + ">";
    }

    static readonly Dictionary<Type, string> s_keywords = new Dictionary<Type, string>
    {
        { typeof(bool), "bool" }, { typeof(byte), "byte" }, { typeof(sbyte), "sbyte" }, { typeof(char), "char" },
        { typeof(short), "short" }, { typeof(ushort), "ushort" }, { typeof(int), "int" }, { typeof(uint), "uint" },
        { typeof(long), "long" }, { typeof(ulong), "ulong" }, { typeof(float), "float" }, { typeof(double), "double" },
        { typeof(decimal), "decimal" }, { typeof(string), "string" }, { typeof(object), "object" },
    };
}

/// <summary>
/// A host type for scripts: conversions, operators, comparisons, and its members (methods, constructors, fields,
/// properties, indexers) by name through reflection. Without a target the static members, with one the instance's.
/// A member that is not there gives null and is noted in the reporter; an exception from the member goes on.
/// </summary>
public class TypeDescriptor : ITypeHandler, IMemberAccessor
{
    protected readonly Type type;
    readonly string name;

    public TypeDescriptor(Type type, string name)
    {
        this.type = type;
        this.name = name ?? TypeDescriptorFactory.DefaultName(type);
    }

    protected virtual BindingFlags Flags => BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

    public string Name => name;
    public ScriptParamType ClrType => type;
    public IMemberAccessor MemberAccessor => this;
    public object DefaultValue => type.IsValueType && !type.ContainsGenericParameters ? Activator.CreateInstance(type) : null;
    public void OnEnter(global::Game.ByteBuffer buffer) { }
    public void OnExit(global::Game.ByteBuffer buffer) { }

    public IValueExpression MakeConstant(object value) => new ScriptConstant(type, Convert(null, value, type));

    public virtual object Convert(ErrorReporter reporter, object value, ScriptParamType targetType)
    {
        if (TryConvert(value, targetType.type, false, out object result)) return result;
        Exception e = new InvalidCastException("cannot convert " + (value == null ? "null" : value.GetType().FullName) + " to " + targetType);
        if (reporter != null) reporter.LastError = e;
        throw e;
    }

    public object ApplyOperator(ErrorReporter reporter, char op, object left, Value right, out ScriptParamType resultType)
    {
        dynamic a = left, b = right?.value;
        object result = op switch
        {
            '+' => a + b, '-' => a - b, '*' => a * b, '/' => a / b, '%' => a % b, '&' => a & b, '|' => a | b, '^' => a ^ b,
            _ => throw new NotSupportedException("operator " + op),
        };
        resultType = result == null ? type : result.GetType();
        return result;
    }

    public bool Compare(ErrorReporter reporter, ComparisonOperator op, object left, Value right)
    {
        object r = right?.value;
        if (op == ComparisonOperator.equal || op == ComparisonOperator.not_equal)
        {
            bool same = Equals(left, r) || (left != null && r != null && (bool)((dynamic)left == (dynamic)r));
            return same == (op == ComparisonOperator.equal);
        }
        dynamic a = left, b = r;
        return op switch
        {
            ComparisonOperator.less => a < b, ComparisonOperator.less_equal => a <= b, ComparisonOperator.more => a > b, _ => a >= b,
        };
    }

    // ---- IMemberAccessor

    public Value Invoke(ErrorReporter reporter, Values args) => Construct(reporter, args, null);
    public Value CallMethod(ErrorReporter reporter, string methodName, Values args) => Call(reporter, type, null, methodName, args, null);
    public Value CallMethod(ErrorReporter reporter, string methodName, Values args, ScriptCallOptions options) => Call(reporter, type, null, methodName, args, options);
    public Value GetValue(ErrorReporter reporter, string memberName) => GetMember(reporter, null, memberName);
    public bool SetValue(ErrorReporter reporter, string memberName, object value) => SetMember(reporter, null, memberName, value);
    public Value InvokeMember(ErrorReporter reporter, object target, string memberName, Values args) => InvokeMember(reporter, target, memberName, args, null);

    public virtual Value Construct(ErrorReporter reporter, Values args, ScriptCallOptions options)
    {
        if (type.IsValueType && (args == null || args.Count == 0)) return new Value(type, Activator.CreateInstance(type));
        MethodBase ctor = Pick(type.GetConstructors(), args, out object[] callArgs);
        if (ctor == null) return Missing(reporter, "new " + name);
        return Run(reporter, name + ".ctor", type, () => ((ConstructorInfo)ctor).Invoke(callArgs));
    }

    public virtual Value InvokeMember(ErrorReporter reporter, object target, string memberName, Values args, ScriptCallOptions options)
    {
        object self = Unwrap(target);
        return Call(reporter, TypeOf(target, self), self, memberName, args, options);
    }

    public Value InvokeObject(ErrorReporter reporter, object target, Values args, ScriptCallOptions options)
    {
        object self = Unwrap(target);
        return self is Delegate ? Call(reporter, self.GetType(), self, "Invoke", args, options) : Missing(reporter, name + " is not callable");
    }

    public Value GetMember(ErrorReporter reporter, object target, string memberName)
    {
        object self = Unwrap(target);
        Type t = TypeOf(target, self);
        FieldInfo f = t.GetField(memberName, Flags);
        if (f != null && (self != null || f.IsStatic)) return new Value(f.FieldType, f.GetValue(self));
        PropertyInfo p = Property(t, memberName);
        if (p != null && p.CanRead) return Run(reporter, name + "." + memberName, p.PropertyType, () => p.GetValue(self));
        return Missing(reporter, name + "." + memberName);
    }

    public bool SetMember(ErrorReporter reporter, object target, string memberName, object value)
    {
        object self = Unwrap(target);
        Type t = TypeOf(target, self);
        FieldInfo f = t.GetField(memberName, Flags);
        PropertyInfo p = f == null ? Property(t, memberName) : null;
        if (f != null && !f.IsInitOnly && TryConvert(value, f.FieldType, false, out object v)) f.SetValue(self, v);
        else if (p != null && p.CanWrite && TryConvert(value, p.PropertyType, false, out v))
            Run(reporter, name + "." + memberName, typeof(void), () => { p.SetValue(self, v); return null; });
        else
        {
            Missing(reporter, name + "." + memberName + " (set)");
            return false;
        }
        return true;
    }

    public Value GetIndexed(ErrorReporter reporter, object target, object key)
    {
        object self = Unwrap(target);
        if (self is Array array) return new Value(array.GetType().GetElementType(), array.GetValue(System.Convert.ToInt32(key)));
        return self == null ? Missing(reporter, name + "[]") : Call(reporter, self.GetType(), self, "get_Item", Args(key), null);
    }

    public void SetIndexed(ErrorReporter reporter, object target, object key, object value)
    {
        object self = Unwrap(target);
        if (self is Array array && TryConvert(value, array.GetType().GetElementType(), false, out object v)) array.SetValue(v, System.Convert.ToInt32(key));
        else if (self != null) Call(reporter, self.GetType(), self, "set_Item", Args(key, value), null);
    }

    // ---- helpers

    static Values Args(params object[] values) =>
        values.Select(v => new Value(v == null ? typeof(object) : v.GetType(), v)).ToList();

    static object Unwrap(object target) => target is ScriptObject so ? so.instance : target;

    /// <summary>A script object and a missing target use this type; any other target its own runtime type.</summary>
    Type TypeOf(object target, object self) => self == null || target is ScriptObject ? type : self.GetType();

    PropertyInfo Property(Type t, string memberName) =>
        t.GetProperties(Flags).FirstOrDefault(p => p.Name == memberName && p.GetIndexParameters().Length == 0);

    /// <summary>Calls the method of that name that takes these arguments (instance methods only with a target).</summary>
    protected Value Call(ErrorReporter reporter, Type t, object self, string methodName, Values args, ScriptCallOptions options)
    {
        IEnumerable<MethodInfo> candidates = t.GetMethods(Flags).Where(m => m.Name == methodName && (self != null || m.IsStatic));
        Type[] typeArgs = options?.typeArguments?.Select(a => a.type).ToArray();
        if (typeArgs != null && typeArgs.Length > 0)
            candidates = candidates.Where(m => m.IsGenericMethodDefinition && m.GetGenericArguments().Length == typeArgs.Length)
                .Select(m => m.MakeGenericMethod(typeArgs));
        MethodInfo method = (MethodInfo)Pick(candidates.Where(m => !m.ContainsGenericParameters), args, out object[] callArgs);
        string frame = TypeDescriptorFactory.DefaultName(t) + "." + methodName;
        return method == null ? Missing(reporter, frame) : Run(reporter, frame, method.ReturnType, () => method.Invoke(self, callArgs));
    }

    /// <summary>Runs a call with its frame on the reporter (one lent by the pool when there is none); an exception
    /// from the call is noted with the frames it passed and thrown on as it is.</summary>
    public static Value Run(ErrorReporter reporter, string frame, Type resultType, Func<object> call)
    {
        bool lent = reporter == null;
        if (lent) reporter = CLS_ContentObjectPool.Get();
        reporter.Frames.Add(frame);
        try
        {
            object result = call();
            return new Value(result != null ? result.GetType() : resultType, result);
        }
        catch (Exception e)
        {
            Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
            if (reporter.LastError != inner)
            {
                reporter.LastError = inner;
                reporter.LastErrorFrames = string.Join(" > ", reporter.Frames);
            }
            ExceptionDispatchInfo.Capture(inner).Throw();
            throw;
        }
        finally
        {
            reporter.Frames.RemoveAt(reporter.Frames.Count - 1);
            if (lent) CLS_ContentObjectPool.Put(reporter);
        }
    }

    static Value Missing(ErrorReporter reporter, string what)
    {
        if (reporter != null)
        {
            reporter.LastError = new MissingMemberException("no such member: " + what);
            reporter.LastErrorFrames = string.Join(" > ", reporter.Frames);
        }
        return null;
    }

    /// <summary>Picks the overload these arguments fit: first as they are, then with conversions.</summary>
    static MethodBase Pick(IEnumerable<MethodBase> candidates, Values args, out object[] callArgs)
    {
        int n = args == null ? 0 : args.Count;
        List<MethodBase> list = candidates.ToList();
        for (int pass = 0; pass < 2; pass++)
        {
            foreach (MethodBase m in list)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (n > ps.Length || ps.Skip(n).Any(p => !p.HasDefaultValue)) continue;
                object[] a = new object[ps.Length];
                bool ok = true;
                for (int i = 0; i < ps.Length && ok; i++)
                {
                    if (i < n) ok = TryConvert(args[i]?.value, ps[i].ParameterType, pass == 0, out a[i]);
                    else a[i] = ps[i].DefaultValue;
                }
                if (ok) { callArgs = a; return m; }
            }
        }
        callArgs = null;
        return null;
    }

    /// <summary>As it is when the value already fits; otherwise (unless strict) enums, numbers, strings and delegates convert.</summary>
    public static bool TryConvert(object value, Type target, bool strict, out object result)
    {
        if (target.IsByRef) target = target.GetElementType();
        result = value = Unwrap(value);
        if (value == null) return !target.IsValueType || Nullable.GetUnderlyingType(target) != null;
        if (target.IsInstanceOfType(value)) return true;
        if (strict) return false;
        Type under = Nullable.GetUnderlyingType(target) ?? target;
        try
        {
            if (under.IsEnum) result = value is string s ? Enum.Parse(under, s) : Enum.ToObject(under, value);
            else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(under)) result = System.Convert.ChangeType(value, under, CultureInfo.InvariantCulture);
            else if (value is Delegate d && typeof(Delegate).IsAssignableFrom(target)) result = Delegate.CreateDelegate(target, d.Target, d.Method);
            else return false;
            return true;
        }
        catch (Exception)
        {
            result = null;
            return false;
        }
    }
}

/// <summary>A class compiled from the script sources; its objects are ScriptObjects and its functions are known by name.</summary>
public sealed class ScriptClass : TypeDescriptor
{
    public readonly Dictionary<string, List<MethodInfo>> functions = new Dictionary<string, List<MethodInfo>>();

    public ScriptClass(Type type, string name) : base(type, name)
    {
        foreach (MethodInfo m in type.GetMethods(Flags))
        {
            if (m.DeclaringType == typeof(object) || m.IsSpecialName || m.Name.StartsWith("<")) continue;
            if (!functions.TryGetValue(m.Name, out List<MethodInfo> overloads)) functions[m.Name] = overloads = new List<MethodInfo>();
            overloads.Add(m);
        }
    }

    protected override BindingFlags Flags => base.Flags | BindingFlags.NonPublic;

    /// <summary>Always a ScriptObject: a static class has no instance, and a failed construction leaves it empty.</summary>
    public override Value Construct(ErrorReporter reporter, Values args, ScriptCallOptions options)
    {
        Value v = type.IsAbstract ? null : base.Construct(reporter, args, options);
        return new Value(type, new ScriptObject(this, v?.value));
    }

    /// <summary>A function the class does not have gives null, like a missing script.</summary>
    public override Value InvokeMember(ErrorReporter reporter, object target, string memberName, Values args, ScriptCallOptions options) =>
        functions.ContainsKey(memberName) ? base.InvokeMember(reporter, target, memberName, args, options) : null;
}

/// <summary>A delegate type: script functions (ScriptLambda) and other delegates of the same shape become it.</summary>
public abstract class DelegateHandler : TypeDescriptor, IDelegateTypeHandler
{
    protected DelegateHandler(Type type, string name) : base(type, name) { }

    protected abstract Delegate Wrap(ScriptLambda lambda);

    public Delegate CreateDelegate(IScriptContext context, ScriptLambda lambda)
    {
        Delegate d = Wrap(lambda);
        return d.GetType() == type ? d : Delegate.CreateDelegate(type, d.Target, d.Method);
    }

    public Delegate CreateDelegate(IScriptContext context, TypedScriptLambda lambda) => CreateDelegate(context, (ScriptLambda)lambda);

    public override object Convert(ErrorReporter reporter, object value, ScriptParamType targetType) =>
        value is ScriptLambda l && targetType.type == type ? CreateDelegate(null, l) : base.Convert(reporter, value, targetType);

    protected static T Result<T>(object value) => value is T t ? t : default(T);
}

public class DelegateRegistration<TRet, TArg> : DelegateHandler
{
    public DelegateRegistration(Type type, string name) : base(type, name) { }
    protected override Delegate Wrap(ScriptLambda l) => new Func<TArg, TRet>(a => Result<TRet>(l.Invoke(a)));
}

public class ActionRegistration : DelegateHandler
{
    public ActionRegistration(Type type, string name) : base(type, name) { }
    protected override Delegate Wrap(ScriptLambda l) => new Action(() => l.Invoke());
}

public class ActionRegistration<T> : DelegateHandler
{
    public ActionRegistration(Type type, string name) : base(type, name) { }
    protected override Delegate Wrap(ScriptLambda l) => new Action<T>(a => l.Invoke(a));
}

public class ActionRegistration<T1, T2> : DelegateHandler
{
    public ActionRegistration(Type type, string name) : base(type, name) { }
    protected override Delegate Wrap(ScriptLambda l) => new Action<T1, T2>((a, b) => l.Invoke(a, b));
}

/// <summary>A constant with its type (ITypeHandler.MakeConstant).</summary>
public sealed class ScriptConstant : IValueExpression
{
    public ScriptConstant(ScriptParamType type, object value) { this.type = type; this.value = value; }

    public ScriptParamType type { get; }
    public object value { get; }
    public int StartLine { get; set; }
    public int StartColumn { get; set; }
    public int EndLine { get; set; }
    public int EndColumn { get; set; }
    public List<ICompiledScript> Children { get; } = new List<ICompiledScript>();
    public Value Evaluate(ErrorReporter reporter) => new Value(type, value);
    public void OnEnter(global::Game.ByteBuffer buffer) { }
    public void OnExit(global::Game.ByteBuffer buffer) { }
}

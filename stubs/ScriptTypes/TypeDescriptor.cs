// Stand-in for the script engine library (ScriptTypes): type handlers that reach host and script types by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ExpressionEngine;

namespace ScriptTypes
{
    /// <summary>The engine's logger; the same three members as ExpressionEngine.ILogger.</summary>
    public interface ILogger : ExpressionEngine.ILogger
    {
    }

    public static class TypeDescriptorFactory
    {
        /// <summary>A handler for a host type, known to scripts by name (null: a name made from the type).</summary>
        public static ITypeHandler Create(Type type, string name)
        {
            return new TypeDescriptor(type, name);
        }

        /// <summary>C#-like name: keywords for the built-in types, Name&lt;args&gt; for generics, [] for arrays.</summary>
        public static string DefaultName(Type t)
        {
            if (t.IsArray) return DefaultName(t.GetElementType()) + "[" + new string(',', t.GetArrayRank() - 1) + "]";
            string keyword;
            if (s_keywords.TryGetValue(t, out keyword)) return keyword;
            string name = t.Name;
            int tick = name.IndexOf('`');
            if (tick < 0) return name;
            name = name.Substring(0, tick);
            if (t.IsGenericTypeDefinition) return name;
            return name + "<" + string.Join(",", t.GetGenericArguments().Select(DefaultName)) + ">";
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
    /// A host type for scripts: conversions, operators and comparisons, and every member (methods, constructors,
    /// fields, properties, indexers) by name through reflection. A member that is not there gives null and is
    /// noted in the reporter; an exception thrown by the member goes on to the caller.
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

        protected virtual BindingFlags Flags
        {
            get { return BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy; }
        }

        public string Name { get { return name; } }
        public ScriptParamType ClrType { get { return type; } }
        public IMemberAccessor MemberAccessor { get { return this; } }

        public object DefaultValue
        {
            get { return type.IsValueType && !type.ContainsGenericParameters ? Activator.CreateInstance(type) : null; }
        }

        public void OnEnter(global::Game.ByteBuffer buffer) { }
        public void OnExit(global::Game.ByteBuffer buffer) { }

        public IValueExpression MakeConstant(object value)
        {
            return new ScriptConstant(type, Convert(null, value, type));
        }

        public virtual object Convert(ErrorReporter reporter, object value, ScriptParamType targetType)
        {
            object result;
            if (TryConvert(value, targetType.type, false, out result)) return result;
            InvalidCastException e = new InvalidCastException("cannot convert " + (value == null ? "null" : value.GetType().FullName) + " to " + targetType);
            if (reporter != null) reporter.LastError = e;
            throw e;
        }

        public object ApplyOperator(ErrorReporter reporter, char op, object left, ErrorReporter.Value right, out ScriptParamType resultType)
        {
            dynamic a = left, b = right == null ? null : right.value;
            object result;
            switch (op)
            {
                case '+': result = a + b; break;
                case '-': result = a - b; break;
                case '*': result = a * b; break;
                case '/': result = a / b; break;
                case '%': result = a % b; break;
                case '&': result = a & b; break;
                case '|': result = a | b; break;
                case '^': result = a ^ b; break;
                default: throw new NotSupportedException("operator " + op);
            }
            resultType = result == null ? type : result.GetType();
            return result;
        }

        public bool Compare(ErrorReporter reporter, ComparisonOperator op, object left, ErrorReporter.Value right)
        {
            object r = right == null ? null : right.value;
            if (op == ComparisonOperator.equal || op == ComparisonOperator.not_equal)
            {
                bool same = Equals(left, r) || (left != null && r != null && (bool)((dynamic)left == (dynamic)r));
                return op == ComparisonOperator.equal ? same : !same;
            }
            dynamic a = left, b = r;
            switch (op)
            {
                case ComparisonOperator.less: return a < b;
                case ComparisonOperator.less_equal: return a <= b;
                case ComparisonOperator.more: return a > b;
                default: return a >= b;
            }
        }

        // ---- IMemberAccessor: without a target the static members of the type, with one its instance members.

        public ErrorReporter.Value Invoke(ErrorReporter reporter, IList<ErrorReporter.Value> args)
        {
            return Construct(reporter, args, null);
        }

        public ErrorReporter.Value CallMethod(ErrorReporter reporter, string methodName, IList<ErrorReporter.Value> args)
        {
            return Call(reporter, type, null, methodName, args, null);
        }

        public ErrorReporter.Value CallMethod(ErrorReporter reporter, string methodName, IList<ErrorReporter.Value> args, ScriptCallOptions options)
        {
            return Call(reporter, type, null, methodName, args, options);
        }

        public virtual ErrorReporter.Value Construct(ErrorReporter reporter, IList<ErrorReporter.Value> args, ScriptCallOptions options)
        {
            if (type.IsValueType && (args == null || args.Count == 0))
                return new ErrorReporter.Value(type, Activator.CreateInstance(type));
            object[] callArgs;
            MethodBase ctor = Pick(type.GetConstructors(), args, out callArgs);
            if (ctor == null) return Missing(reporter, "new " + name);
            return Run(reporter, name + ".ctor", type, delegate { return ((ConstructorInfo)ctor).Invoke(callArgs); });
        }

        public ErrorReporter.Value GetValue(ErrorReporter reporter, string memberName)
        {
            return GetMember(reporter, null, memberName);
        }

        public bool SetValue(ErrorReporter reporter, string memberName, object value)
        {
            return SetMember(reporter, null, memberName, value);
        }

        public ErrorReporter.Value InvokeMember(ErrorReporter reporter, object target, string memberName, IList<ErrorReporter.Value> args)
        {
            return InvokeMember(reporter, target, memberName, args, null);
        }

        public virtual ErrorReporter.Value InvokeMember(ErrorReporter reporter, object target, string memberName, IList<ErrorReporter.Value> args, ScriptCallOptions options)
        {
            object self = Unwrap(target);
            return Call(reporter, self == null || target is ScriptObject ? type : self.GetType(), self, memberName, args, options);
        }

        public ErrorReporter.Value GetMember(ErrorReporter reporter, object target, string memberName)
        {
            object self = Unwrap(target);
            Type t = self == null || target is ScriptObject ? type : self.GetType();
            FieldInfo f = t.GetField(memberName, Flags);
            if (f != null && (self != null || f.IsStatic)) return new ErrorReporter.Value(f.FieldType, f.GetValue(self));
            PropertyInfo p = Property(t, memberName);
            if (p != null && p.CanRead) return Run(reporter, name + "." + memberName, p.PropertyType, delegate { return p.GetValue(self); });
            return Missing(reporter, name + "." + memberName);
        }

        public ErrorReporter.Value InvokeObject(ErrorReporter reporter, object target, IList<ErrorReporter.Value> args, ScriptCallOptions options)
        {
            object self = Unwrap(target);
            if (!(self is Delegate)) return Missing(reporter, name + " is not callable");
            return Call(reporter, self.GetType(), self, "Invoke", args, options);
        }

        public bool SetMember(ErrorReporter reporter, object target, string memberName, object value)
        {
            object self = Unwrap(target);
            Type t = self == null || target is ScriptObject ? type : self.GetType();
            object v;
            FieldInfo f = t.GetField(memberName, Flags);
            if (f != null && !f.IsInitOnly && TryConvert(value, f.FieldType, false, out v)) { f.SetValue(self, v); return true; }
            PropertyInfo p = Property(t, memberName);
            if (p != null && p.CanWrite && TryConvert(value, p.PropertyType, false, out v))
            {
                Run(reporter, name + "." + memberName, typeof(void), delegate { p.SetValue(self, v); return null; });
                return true;
            }
            Missing(reporter, name + "." + memberName + " (set)");
            return false;
        }

        public ErrorReporter.Value GetIndexed(ErrorReporter reporter, object target, object key)
        {
            object self = Unwrap(target);
            Array array = self as Array;
            if (array != null) return new ErrorReporter.Value(array.GetType().GetElementType(), array.GetValue(System.Convert.ToInt32(key)));
            if (self == null) return Missing(reporter, name + "[]");
            return Call(reporter, self.GetType(), self, "get_Item", Args(key), null);
        }

        public void SetIndexed(ErrorReporter reporter, object target, object key, object value)
        {
            object self = Unwrap(target);
            Array array = self as Array;
            object v;
            if (array != null && TryConvert(value, array.GetType().GetElementType(), false, out v))
                array.SetValue(v, System.Convert.ToInt32(key));
            else if (self != null)
                Call(reporter, self.GetType(), self, "set_Item", Args(key, value), null);
        }

        // ---- helpers

        static IList<ErrorReporter.Value> Args(params object[] values)
        {
            return values.Select(v => new ErrorReporter.Value(v == null ? typeof(object) : v.GetType(), v)).ToList();
        }

        static object Unwrap(object target)
        {
            ScriptObject so = target as ScriptObject;
            return so != null ? so.instance : target;
        }

        PropertyInfo Property(Type t, string memberName)
        {
            return t.GetProperties(Flags).FirstOrDefault(p => p.Name == memberName && p.GetIndexParameters().Length == 0);
        }

        /// <summary>Calls the method named so that takes these arguments (instance methods only with a target).</summary>
        protected ErrorReporter.Value Call(ErrorReporter reporter, Type t, object self, string methodName, IList<ErrorReporter.Value> args, ScriptCallOptions options)
        {
            IEnumerable<MethodInfo> candidates = t.GetMethods(Flags).Where(m => m.Name == methodName && (self != null || m.IsStatic));
            if (options != null && options.typeArguments != null && options.typeArguments.Length > 0)
            {
                Type[] typeArgs = options.typeArguments.Select(a => a.type).ToArray();
                candidates = candidates.Where(m => m.IsGenericMethodDefinition && m.GetGenericArguments().Length == typeArgs.Length)
                    .Select(m => m.MakeGenericMethod(typeArgs));
            }
            object[] callArgs;
            MethodInfo method = (MethodInfo)Pick(candidates.Where(m => !m.ContainsGenericParameters), args, out callArgs);
            if (method == null) return Missing(reporter, TypeDescriptorFactory.DefaultName(t) + "." + methodName);
            return Run(reporter, TypeDescriptorFactory.DefaultName(t) + "." + methodName, method.ReturnType, delegate { return method.Invoke(self, callArgs); });
        }

        /// <summary>Runs a call with its frame on the reporter; an exception from the call is noted and thrown on as it is.</summary>
        public static ErrorReporter.Value Run(ErrorReporter reporter, string frame, Type resultType, Func<object> call)
        {
            bool lent = reporter == null;
            if (lent) reporter = CLS_ContentObjectPool.Get();
            reporter.Frames.Add(frame);
            try
            {
                object result = call();
                return new ErrorReporter.Value(result != null ? result.GetType() : resultType, result);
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

        static ErrorReporter.Value Missing(ErrorReporter reporter, string what)
        {
            if (reporter != null)
            {
                reporter.LastError = new MissingMemberException("no such member: " + what);
                reporter.LastErrorFrames = string.Join(" > ", reporter.Frames);
            }
            return null;
        }

        /// <summary>Picks the overload these arguments fit: first without conversions, then with them.</summary>
        static MethodBase Pick(IEnumerable<MethodBase> candidates, IList<ErrorReporter.Value> args, out object[] callArgs)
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
                        if (i < n) ok = TryConvert(args[i] == null ? null : args[i].value, ps[i].ParameterType, pass == 0, out a[i]);
                        else a[i] = ps[i].DefaultValue;
                    }
                    if (ok) { callArgs = a; return m; }
                }
            }
            callArgs = null;
            return null;
        }

        /// <summary>As-is when the value already fits; otherwise (unless strict) enums, numbers, strings and delegates convert.</summary>
        public static bool TryConvert(object value, Type target, bool strict, out object result)
        {
            if (target.IsByRef) target = target.GetElementType();
            value = Unwrap(value);
            result = value;
            if (value == null) return !target.IsValueType || Nullable.GetUnderlyingType(target) != null;
            if (target.IsInstanceOfType(value)) return true;
            if (strict) return false;
            Type under = Nullable.GetUnderlyingType(target) ?? target;
            try
            {
                if (under.IsEnum)
                {
                    result = value is string ? Enum.Parse(under, (string)value) : Enum.ToObject(under, value);
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(under))
                {
                    result = System.Convert.ChangeType(value, under, CultureInfo.InvariantCulture);
                    return true;
                }
                Delegate d = value as Delegate;
                if (d != null && typeof(Delegate).IsAssignableFrom(target))
                {
                    result = Delegate.CreateDelegate(target, d.Target, d.Method);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            result = null;
            return false;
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
                List<MethodInfo> overloads;
                if (!functions.TryGetValue(m.Name, out overloads)) functions[m.Name] = overloads = new List<MethodInfo>();
                overloads.Add(m);
            }
        }

        protected override BindingFlags Flags
        {
            get { return base.Flags | BindingFlags.NonPublic; }
        }

        /// <summary>Always gives a ScriptObject: a static class has no instance, and a failed construction leaves it empty.</summary>
        public override ErrorReporter.Value Construct(ErrorReporter reporter, IList<ErrorReporter.Value> args, ScriptCallOptions options)
        {
            ErrorReporter.Value v = type.IsAbstract ? null : base.Construct(reporter, args, options);
            return new ErrorReporter.Value(type, new ScriptObject(this, v == null ? null : v.value));
        }

        /// <summary>A function the class does not have gives null, like a missing script.</summary>
        public override ErrorReporter.Value InvokeMember(ErrorReporter reporter, object target, string memberName, IList<ErrorReporter.Value> args, ScriptCallOptions options)
        {
            if (!functions.ContainsKey(memberName)) return null;
            return base.InvokeMember(reporter, target, memberName, args, options);
        }
    }

    /// <summary>A delegate type: scripts' functions (ScriptLambda) and other delegates of the same shape become it.</summary>
    public abstract class DelegateHandler : TypeDescriptor, IDelegateTypeHandler
    {
        protected DelegateHandler(Type type, string name) : base(type, name) { }

        protected abstract Delegate Wrap(ScriptLambda lambda);

        public Delegate CreateDelegate(IScriptContext context, ScriptLambda lambda)
        {
            Delegate d = Wrap(lambda);
            return d.GetType() == type ? d : Delegate.CreateDelegate(type, d.Target, d.Method);
        }

        public Delegate CreateDelegate(IScriptContext context, TypedScriptLambda lambda)
        {
            return CreateDelegate(context, (ScriptLambda)lambda);
        }

        public override object Convert(ErrorReporter reporter, object value, ScriptParamType targetType)
        {
            ScriptLambda lambda = value as ScriptLambda;
            if (lambda != null && targetType.type == type) return CreateDelegate(null, lambda);
            return base.Convert(reporter, value, targetType);
        }

        protected static T Result<T>(object value)
        {
            return value is T ? (T)value : default(T);
        }
    }

    public class DelegateRegistration<TRet, TArg> : DelegateHandler
    {
        public DelegateRegistration(Type type, string name) : base(type, name) { }
        protected override Delegate Wrap(ScriptLambda l) { return new Func<TArg, TRet>(a => Result<TRet>(l.Invoke(a))); }
    }

    public class ActionRegistration : DelegateHandler
    {
        public ActionRegistration(Type type, string name) : base(type, name) { }
        protected override Delegate Wrap(ScriptLambda l) { return new Action(() => l.Invoke()); }
    }

    public class ActionRegistration<T> : DelegateHandler
    {
        public ActionRegistration(Type type, string name) : base(type, name) { }
        protected override Delegate Wrap(ScriptLambda l) { return new Action<T>(a => l.Invoke(a)); }
    }

    public class ActionRegistration<T1, T2> : DelegateHandler
    {
        public ActionRegistration(Type type, string name) : base(type, name) { }
        protected override Delegate Wrap(ScriptLambda l) { return new Action<T1, T2>((a, b) => l.Invoke(a, b)); }
    }

    /// <summary>A constant value with its type (ITypeHandler.MakeConstant).</summary>
    public sealed class ScriptConstant : IValueExpression
    {
        readonly ScriptParamType m_type;
        readonly object m_value;

        public ScriptConstant(ScriptParamType type, object value) { m_type = type; m_value = value; }

        public ScriptParamType type { get { return m_type; } }
        public object value { get { return m_value; } }
        public int StartLine { get; set; }
        public int StartColumn { get; set; }
        public int EndLine { get; set; }
        public int EndColumn { get; set; }
        public List<ExpressionEngine.CompiledScript> Children { get { return new List<ExpressionEngine.CompiledScript>(); } }

        public ErrorReporter.Value Evaluate(ErrorReporter reporter) { return new ErrorReporter.Value(m_type, m_value); }
        public void OnEnter(global::Game.ByteBuffer buffer) { }
        public void OnExit(global::Game.ByteBuffer buffer) { }
    }
}

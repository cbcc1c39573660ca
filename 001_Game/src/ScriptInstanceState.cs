/*
 * Keeps one script object per script name, created on first lookup from the engine's type registry
 * and cached until its exit hook runs, and runs calls against it. Every entry point goes through
 * GetInstance, which also points the single shared call context at that object's type and
 * instance, so the context always reflects the most recent lookup. Init must run before any lookup
 * because GetInstance writes into that context. Hooks and functions are invoked by name through
 * the type's member accessor. Exceptions are caught and logged with a dump of the context, and the
 * CallFunction variants reduce the script's return value to a bool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ExpressionEngine;

public class ScriptInstanceState
{
    /// <summary>
    /// Cache of created script objects keyed by script name; an entry lives from its first lookup
    /// until OnExit removes it.
    /// </summary>
    Dictionary<string, InstanceRecord> m_instances = new Dictionary<string, InstanceRecord>();

    /// <summary>
    /// One evaluation context shared by every call made through this class; Init creates it and
    /// each GetInstance retargets it at the script about to be called.
    /// </summary>
    ErrorReporter m_context;


    /// <summary>
    /// Created on first access of Instance and reused after that.
    /// </summary>
    static ScriptInstanceState s_instance = null;
    public static ScriptInstanceState Instance
    {
        get
        {
            if (s_instance == null)
                s_instance = new ScriptInstanceState();
            return s_instance;
        }
    }

    /// <summary>
    /// Must run before the other members: GetInstance sets fields on the context created here, and
    /// the first two CallFunction overloads return false while it is still null.
    /// </summary>
    public void Init()
    {
        m_context = ScriptBridge.Instance.Engine.CreateContent();
    }

    /// <summary>
    /// Returns the cached record for scriptName, or builds one by looking the type up by keyword,
    /// constructing an object through the type's accessor with no arguments, and caching it.
    /// Returns null without caching when there is no engine or no type for that name. On both paths
    /// the shared context's CallType and CallThis are set to the object, so the member call that
    /// follows runs against it.
    /// </summary>
    public InstanceRecord GetInstance(string scriptName)
    {
        InstanceRecord temp;

        if( m_instances.TryGetValue( scriptName, out temp ) )
        {
            // The context is retargeted even on a cache hit because another script may have been
            // looked up since this one.
            m_context.CallType = temp.inst.type;
            m_context.CallThis = temp.inst;

            return temp;
        }
        else
        {
            InstanceRecord inst = new InstanceRecord();

            // Checked only on the creation path; cached records are returned without consulting
            // the engine.
            if (ScriptBridge.Instance.Engine == null)
                return null;

            inst.type = ScriptBridge.Instance.Engine.GetTypeByKeyword(scriptName);
            if (inst.type == null)
                return null;

            // The constructor call returns a wrapped value, and its value is cast to ScriptObject
            // with as.
            inst.inst = inst.type.MemberAccessor.New(m_context, null).value as ScriptObject;

            // Cached before use, so later lookups of the same name reuse this one object instead
            // of constructing another.
            m_instances[scriptName] = inst;

            m_context.CallType = inst.inst.type;
            m_context.CallThis = inst.inst;

            return inst;
        }        
    }

    /// <summary>
    /// Runs the script's OnInit hook, creating the object first if it is not cached; failures are
    /// logged and not rethrown.
    /// </summary>
    public void OnInit(string scriptName)
    {
        InstanceRecord inst = GetInstance(scriptName);
        if (inst == null)
            return;

        try
        {
            if (inst.type != null)
                inst.type.MemberAccessor.MemberCall(m_context, inst.inst, "OnInit", null, null);
        }
        catch (Exception ex)
        {
            // The log carries the context dump and the script name, not the exception itself.
            string dump = m_context.CustomDump();
            Debug.Log("ScriptSystem Exception:\n" + dump + " " + scriptName);
        }
    }

    /// <summary>
    /// Runs OnExit and then drops the cached object, so the next lookup of this name constructs a
    /// fresh one. If no object existed yet, GetInstance creates one just to run this hook.
    /// </summary>
    public void OnExit(string scriptName)
    {
        InstanceRecord inst = GetInstance(scriptName);
        if (inst == null)
            return;

        try
        {
            if (inst.type != null)
                inst.type.MemberAccessor.MemberCall(m_context, inst.inst, "OnExit", null, null);
        }
        catch (Exception ex)
        {
            string dump = m_context.CustomDump();
            Debug.Log("ScriptSystem Exception:\n" + dump + " " + scriptName);
        }

        // Removal sits after the try/catch, so the entry is dropped even when OnExit throws.
        m_instances.Remove(scriptName);
    }

    /// <summary>
    /// Uses the same cached object on every call; a failure is logged and the next update calls the
    /// hook again.
    /// </summary>
    public void OnUpdate(string scriptName)
    {
        InstanceRecord inst = GetInstance(scriptName);
        if (inst == null)
            return;

        try
        {
            inst.type.MemberAccessor.MemberCall(m_context, inst.inst, "OnUpdate", null, null);
        }
        catch (Exception ex)
        {
            string dump = m_context.CustomDump();
            Debug.Log("ScriptSystem Exception:\n" + dump + "  " + scriptName);
        }
    }

    /// <summary>
    /// Calls a parameterless script function and returns true only when it returns a Boolean true.
    /// False covers an unset context, an empty name, an unknown script, a function the type does
    /// not declare, a null return, an exception, and any return whose type does not print as
    /// System.Boolean, even a nonzero number.
    /// </summary>
    public bool CallFunction(string scriptName, string funcName)
    {
        if (m_context == null)
            return false;

        if (scriptName == string.Empty)
            return false;

        InstanceRecord inst = GetInstance(scriptName);
        if (inst == null)
            return false;

        try
        {
            // Functions are checked by name on the object's own type, so a missing function is
            // skipped with no engine call and no log entry.
            if (inst.inst.type.functions.ContainsKey(funcName))
            {
                ErrorReporter.Value ret = inst.type.MemberAccessor.MemberCall(m_context, inst.inst, funcName, null, null);
                if (ret == null)
                    return false;

                // The return type is matched by its string form; only a match leads to unboxing
                // the value as bool.
                if (ret.type.ToString() == "System.Boolean")
                {
                    return (bool)ret.value;
                }
            }
        }
        catch (Exception ex)
        {
            string dump = m_context.CustomDump();
            Debug.Log("ScriptSystem Exception:\n" + dump + "  " + scriptName + "  " + funcName);
        }

        return false;
    }

    /// <summary>
    /// One-argument call with an explicit parameter type. Unlike the other variants, any non-null
    /// return that is not Boolean yields true. False means no context, no script, no such function,
    /// a null return or an exception.
    /// </summary>
    public bool CallFunction(string scriptName, string funcName, ScriptParamType paramType, object proc)
    {
        if (m_context == null)
            return false;

        InstanceRecord inst = GetInstance(scriptName);
        if (inst == null)
            return false;

        if (inst.inst.type.functions.ContainsKey(funcName))
        {
            List<ErrorReporter.Value> paramList = new List<ErrorReporter.Value>();
            // The argument holder comes from a pool and goes back once the call returns; paramList
            // holds the same reference, so setting its type and value fills the pooled holder.
            ErrorReporter.Value pro = CLS_ValueObjectPool.GetValue();
            paramList.Add(pro);
            paramList[0].type = paramType;
            paramList[0].value = proc;

            try
            {
                ErrorReporter.Value ret = inst.type.MemberAccessor.MemberCall(m_context, inst.inst, funcName, paramList, null);
                CLS_ValueObjectPool.ReleaseValue(pro);

                if (ret == null)
                    return false;

                if (ret.type.ToString() == "System.Boolean")
                {
                    return (bool)ret.value;
                }

                return true;
            }
            catch (Exception ex)
            {
                // On the exception path the content pool is released before the context is dumped
                // and logged.
                CLS_ContentObjectPool.Release();
                CLS_ValueObjectPool.ReleaseValue(pro);

                string dump = m_context.CustomDump();
                Debug.Log("ScriptSystem Exception:\n" + dump + "  " + scriptName + "  " + funcName);
            }
        }

        return false;
    }

    /// <summary>
    /// Two-argument call with explicit parameter types, each held in a newly created value rather
    /// than a pooled one. Returns true only for a Boolean true. It has no context check, so Init
    /// must already have run.
    /// </summary>
    public bool CallFunction2(string scriptName, string funcName, ScriptParamType paramType, object proc, ScriptParamType paramType2, object proc2)
    {
        InstanceRecord inst = GetInstance(scriptName);
        if (inst == null)
            return false;

        if (inst.inst.type.functions.ContainsKey(funcName))
        {
            List<ErrorReporter.Value> paramList = new List<ErrorReporter.Value>();
            paramList.Add(new ErrorReporter.Value());
            paramList[0].type = paramType;
            paramList[0].value = proc;
            paramList.Add(new ErrorReporter.Value());
            paramList[1].type = paramType2;
            paramList[1].value = proc2;

            try
            {
                ErrorReporter.Value ret = inst.type.MemberAccessor.MemberCall(m_context, inst.inst, funcName, paramList, null);
                if (ret == null)
                    return false;

                if (ret.type.ToString() == "System.Boolean")
                {
                    return (bool)ret.value;
                }
            }
            catch (Exception ex)
            {
                string dump = m_context.CustomDump();
                Debug.Log("ScriptSystem Exception:\n" + dump + "  " + scriptName + "  " + funcName);
            }
        }

        return false;
    }

    /// <summary>
    /// Two-argument call that takes each parameter type from the argument's runtime type, so
    /// neither argument may be null. GetType on null throws before the try block, and this method
    /// does not catch that.
    /// </summary>
    public bool CallFunction2(string scriptName, string funcName, object proc, object proc2)
    {
        InstanceRecord inst = GetInstance(scriptName);
        if (inst == null)
            return false;

        if (inst.inst.type.functions.ContainsKey(funcName))
        {
            List<ErrorReporter.Value> paramList = new List<ErrorReporter.Value>();
            paramList.Add(new ErrorReporter.Value());
            paramList[0].type = (ScriptParamType)proc.GetType();
            paramList[0].value = proc;
            paramList.Add(new ErrorReporter.Value());
            paramList[1].type = (ScriptParamType)proc2.GetType();
            paramList[1].value = proc2;

            try
            {
                ErrorReporter.Value ret = inst.type.MemberAccessor.MemberCall(m_context, inst.inst, funcName, paramList, null);
                if (ret == null)
                    return false;

                if (ret.type.ToString() == "System.Boolean")
                {
                    return (bool)ret.value;
                }
            }
            catch (Exception ex)
            {
                string dump = m_context.CustomDump();
                Debug.Log("ScriptSystem Exception:\n" + dump + "  " + scriptName + "  " + funcName);
            }
        }

        return false;
    }

    /// <summary>
    /// Three-argument form of the same pattern: arguments are passed in order, their types come
    /// from GetType, and only a Boolean true returns true.
    /// </summary>
    public bool CallFunction3(string scriptName, string funcName, object proc, object proc2, object obj2)
    {
        InstanceRecord inst = GetInstance(scriptName);
        if (inst == null)
            return false;

        if (inst.inst.type.functions.ContainsKey(funcName))
        {
            List<ErrorReporter.Value> paramList = new List<ErrorReporter.Value>();
            paramList.Add(new ErrorReporter.Value());
            paramList[0].type = (ScriptParamType)proc.GetType();
            paramList[0].value = proc;
            paramList.Add(new ErrorReporter.Value());
            paramList[1].type = (ScriptParamType)proc2.GetType();
            paramList[1].value = proc2;
            paramList.Add(new ErrorReporter.Value());
            paramList[2].type = (ScriptParamType)obj2.GetType();
            paramList[2].value = obj2;

            try
            {
                ErrorReporter.Value ret = inst.type.MemberAccessor.MemberCall(m_context, inst.inst, funcName, paramList, null);
                if (ret == null)
                    return false;

                if (ret.type.ToString() == "System.Boolean")
                {
                    return (bool)ret.value;
                }
            }
            catch (Exception ex)
            {
                string dump = m_context.CustomDump();
                Debug.Log("ScriptSystem Exception:\n" + dump + "  " + scriptName + "  " + funcName);
            }
        }

        return false;
    }

    /// <summary>
    /// Four-argument form with the same non-null argument rule and the same Boolean-only result.
    /// </summary>
    public bool CallFunction4(string scriptName, string funcName, object proc, object proc2, object obj2, object obj3)
    {
        InstanceRecord inst = GetInstance(scriptName);
        if (inst == null)
            return false;

        if (inst.inst.type.functions.ContainsKey(funcName))
        {
            List<ErrorReporter.Value> paramList = new List<ErrorReporter.Value>();
            paramList.Add(new ErrorReporter.Value());
            paramList[0].type = (ScriptParamType)proc.GetType();
            paramList[0].value = proc;
            paramList.Add(new ErrorReporter.Value());
            paramList[1].type = (ScriptParamType)proc2.GetType();
            paramList[1].value = proc2;
            paramList.Add(new ErrorReporter.Value());
            paramList[2].type = (ScriptParamType)obj2.GetType();
            paramList[2].value = obj2;
            paramList.Add(new ErrorReporter.Value());
            paramList[3].type = (ScriptParamType)obj3.GetType();
            paramList[3].value = obj3;

            try
            {
                ErrorReporter.Value ret = inst.type.MemberAccessor.MemberCall(m_context, inst.inst, funcName, paramList, null);
                if (ret == null)
                    return false;

                if (ret.type.ToString() == "System.Boolean")
                {
                    return (bool)ret.value;
                }
            }
            catch (Exception ex)
            {
                string dump = m_context.CustomDump();
                Debug.Log("ScriptSystem Exception:\n" + dump + "  " + scriptName + "  " + funcName);
            }
        }

        return false;
    }

    /// <summary>
    /// Five-argument form; each argument fills the next list slot in parameter order.
    /// </summary>
    public bool CallFunction5(string scriptName, string funcName, object proc, object proc2, object obj2, object obj3, object obj4)
    {
        InstanceRecord inst = GetInstance(scriptName);
        if (inst == null)
            return false;

        if (inst.inst.type.functions.ContainsKey(funcName))
        {
            List<ErrorReporter.Value> paramList = new List<ErrorReporter.Value>();
            paramList.Add(new ErrorReporter.Value());
            paramList[0].type = (ScriptParamType)proc.GetType();
            paramList[0].value = proc;
            paramList.Add(new ErrorReporter.Value());
            paramList[1].type = (ScriptParamType)proc2.GetType();
            paramList[1].value = proc2;
            paramList.Add(new ErrorReporter.Value());
            paramList[2].type = (ScriptParamType)obj2.GetType();
            paramList[2].value = obj2;
            paramList.Add(new ErrorReporter.Value());
            paramList[3].type = (ScriptParamType)obj3.GetType();
            paramList[3].value = obj3;
            paramList.Add(new ErrorReporter.Value());
            paramList[4].type = (ScriptParamType)obj4.GetType();
            paramList[4].value = obj4;

            try
            {
                ErrorReporter.Value ret = inst.type.MemberAccessor.MemberCall(m_context, inst.inst, funcName, paramList, null);
                if (ret == null)
                    return false;

                if (ret.type.ToString() == "System.Boolean")
                {
                    return (bool)ret.value;
                }
            }
            catch (Exception ex)
            {
                string dump = m_context.CustomDump();
                Debug.Log("ScriptSystem Exception:\n" + dump + "  " + scriptName + "  " + funcName);
            }
        }

        return false;
    }

    /// <summary>
    /// Six-argument form; a missing function or a failed call returns false just as in the smaller
    /// forms.
    /// </summary>
    public bool CallFunction6(string scriptName, string funcName, object proc, object proc2, object obj2, object obj3, object obj4, object obj5)
    {
        InstanceRecord inst = GetInstance(scriptName);
        if (inst == null)
            return false;

        if (inst.inst.type.functions.ContainsKey(funcName))
        {
            List<ErrorReporter.Value> paramList = new List<ErrorReporter.Value>();
            paramList.Add(new ErrorReporter.Value());
            paramList[0].type = (ScriptParamType)proc.GetType();
            paramList[0].value = proc;
            paramList.Add(new ErrorReporter.Value());
            paramList[1].type = (ScriptParamType)proc2.GetType();
            paramList[1].value = proc2;
            paramList.Add(new ErrorReporter.Value());
            paramList[2].type = (ScriptParamType)obj2.GetType();
            paramList[2].value = obj2;
            paramList.Add(new ErrorReporter.Value());
            paramList[3].type = (ScriptParamType)obj3.GetType();
            paramList[3].value = obj3;
            paramList.Add(new ErrorReporter.Value());
            paramList[4].type = (ScriptParamType)obj4.GetType();
            paramList[4].value = obj4;
            paramList.Add(new ErrorReporter.Value());
            paramList[5].type = (ScriptParamType)obj5.GetType();
            paramList[5].value = obj5;

            try
            {
                ErrorReporter.Value ret = inst.type.MemberAccessor.MemberCall(m_context, inst.inst, funcName, paramList, null);
                if (ret == null)
                    return false;

                if (ret.type.ToString() == "System.Boolean")
                {
                    return (bool)ret.value;
                }
            }
            catch (Exception ex)
            {
                string dump = m_context.CustomDump();
                Debug.Log("ScriptSystem Exception:\n" + dump + "  " + scriptName + "  " + funcName);
            }
        }

        return false;
    }

    /// <summary>
    /// Seven-argument form and the largest arity offered, so a script function needing more
    /// parameters cannot be called through this class.
    /// </summary>
    public bool CallFunction7(string scriptName, string funcName, object proc, object proc2, object obj2, object obj3, object obj4, object obj5, object obj6)
    {
        InstanceRecord inst = GetInstance(scriptName);
        if (inst == null)
            return false;

        if (inst.inst.type.functions.ContainsKey(funcName))
        {
            List<ErrorReporter.Value> paramList = new List<ErrorReporter.Value>();
            paramList.Add(new ErrorReporter.Value());
            paramList[0].type = (ScriptParamType)proc.GetType();
            paramList[0].value = proc;
            paramList.Add(new ErrorReporter.Value());
            paramList[1].type = (ScriptParamType)proc2.GetType();
            paramList[1].value = proc2;
            paramList.Add(new ErrorReporter.Value());
            paramList[2].type = (ScriptParamType)obj2.GetType();
            paramList[2].value = obj2;
            paramList.Add(new ErrorReporter.Value());
            paramList[3].type = (ScriptParamType)obj3.GetType();
            paramList[3].value = obj3;
            paramList.Add(new ErrorReporter.Value());
            paramList[4].type = (ScriptParamType)obj4.GetType();
            paramList[4].value = obj4;
            paramList.Add(new ErrorReporter.Value());
            paramList[5].type = (ScriptParamType)obj5.GetType();
            paramList[5].value = obj5;
            paramList.Add(new ErrorReporter.Value());
            paramList[6].type = (ScriptParamType)obj6.GetType();
            paramList[6].value = obj6;

            try
            {
                ErrorReporter.Value ret = inst.type.MemberAccessor.MemberCall(m_context, inst.inst, funcName, paramList, null);
                if (ret == null)
                    return false;

                if (ret.type.ToString() == "System.Boolean")
                {
                    return (bool)ret.value;
                }
            }
            catch (Exception ex)
            {
                string dump = m_context.CustomDump();
                Debug.Log("ScriptSystem Exception:\n" + dump + "  " + scriptName + "  " + funcName);
            }
        }

        return false;
    }
}

// Stand-in for the Yunva IM voice-chat SDK: only the members the game calls. The native library
// is not available, so no message arrives from it. Reply parsers are handles into a table held
// here; each field keeps a list of values (integers, or strings in native UTF-8 memory).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace YunvaIM
{
    // The SDK's command groups (the first argument of its native callback).
    public enum CmdChannel { IM_LOGIN, IM_FRIEND, IM_GROUP, IM_CHAT, IM_CLOUD, IM_CHANNEL, IM_TOOLS, IM_LBS }

    // The message kinds the game's reply classes queue.
    public enum ProtocolEnum
    {
        IM_THIRD_LOGIN_RESP,
        IM_RECORD_PLAY_PERCENT_NOTIFY,
        IM_LBS_SET_LOCATING_TYPE_RESP,
    }

    // Base of every reply or notice read from a parser.
    public abstract class YunvaMsgBase { }

    // A reply waiting in eventQueue for the main thread.
    public class InvokeEventClass
    {
        public ProtocolEnum eventType;
        public object dataObj;
        public InvokeEventClass(ProtocolEnum eventType, object dataObj) { this.eventType = eventType; this.dataObj = dataObj; }
    }

    public static class YunvaLogPrint
    {
        public static void YvDebugLog(string tag, string message) { Debug.Log("[Yunva] " + tag + ": " + message); }
    }

    public static class YunVaImInterface
    {
        // Replies queued by the parser callbacks (any thread), read on the main thread.
        public static readonly ConcurrentQueue<InvokeEventClass> eventQueue = new ConcurrentQueue<InvokeEventClass>();

        class Parser
        {
            public readonly Dictionary<long, List<int>> ints = new Dictionary<long, List<int>>();
            public readonly Dictionary<long, List<IntPtr>> strings = new Dictionary<long, List<IntPtr>>();
        }
        static readonly Dictionary<uint, Parser> s_parsers = new Dictionary<uint, Parser>();
        static uint s_next;

        public static uint parser_new()
        {
            lock (s_parsers) { s_parsers[++s_next] = new Parser(); return s_next; }
        }

        public static void parser_free(uint parser)
        {
            lock (s_parsers)
            {
                if (!s_parsers.TryGetValue(parser, out Parser p)) return;
                foreach (List<IntPtr> l in p.strings.Values) foreach (IntPtr s in l) Marshal.FreeCoTaskMem(s);
                s_parsers.Remove(parser);
            }
        }

        public static void parser_set_integer(uint parser, long cmdId, int value)
        {
            lock (s_parsers) Add(Get(parser).ints, cmdId, value);
        }

        public static void parser_set_string(uint parser, long cmdId, string value)
        {
            lock (s_parsers) Add(Get(parser).strings, cmdId, Marshal.StringToCoTaskMemUTF8(value ?? ""));
        }

        // The index-th value of a field; 0 when the field or the value is missing.
        public static int parser_get_integer(uint parser, long cmdId, long index)
        {
            lock (s_parsers) return Read(Get(parser).ints, cmdId, index);
        }

        // The index-th string of a field, in native memory owned by the parser; zero when missing.
        public static IntPtr parser_get_string(uint parser, long cmdId, long index)
        {
            lock (s_parsers) return Read(Get(parser).strings, cmdId, index);
        }

        // Native UTF-8 text to a string (zero gives ""). The strings belong to their parser, which
        // frees them, so `free` only says the caller is done with it.
        public static string IntPtrToString(IntPtr ptr, bool free = true)
        {
            return ptr == IntPtr.Zero ? "" : Marshal.PtrToStringUTF8(ptr);
        }

        static Parser Get(uint parser)
        {
            if (!s_parsers.TryGetValue(parser, out Parser p)) throw new ArgumentException("unknown Yunva parser " + parser);
            return p;
        }
        static void Add<T>(Dictionary<long, List<T>> d, long id, T v)
        {
            if (!d.TryGetValue(id, out List<T> l)) d[id] = l = new List<T>();
            l.Add(v);
        }
        static T Read<T>(Dictionary<long, List<T>> d, long id, long index)
        {
            return d.TryGetValue(id, out List<T> l) && index >= 0 && index < l.Count ? l[(int)index] : default(T);
        }
    }
}

// The reply to a login with the game's own account, read from a parser: result code, message,
// Yunva user id, nickname, icon URL, the game's user id and name. Outside the namespace, where
// ScriptBridge (which has no using for YunvaIM) names it.
public class ImThirdLoginResp : YunvaIM.YunvaMsgBase
{
    public int result;
    public string msg;
    public int userId;
    public string nickName;
    public string iconUrl;
    public string thirdUserId;
    public string thirdUserName;

    public ImThirdLoginResp(object Parser)
    {
        uint parser = (uint)Parser;
        result = YunvaIM.YunVaImInterface.parser_get_integer(parser, 1L, 0L);
        msg = YunvaIM.YunVaImInterface.IntPtrToString(YunvaIM.YunVaImInterface.parser_get_string(parser, 2L, 0L));
        userId = YunvaIM.YunVaImInterface.parser_get_integer(parser, 3L, 0L);
        nickName = YunvaIM.YunVaImInterface.IntPtrToString(YunvaIM.YunVaImInterface.parser_get_string(parser, 4L, 0L));
        iconUrl = YunvaIM.YunVaImInterface.IntPtrToString(YunvaIM.YunVaImInterface.parser_get_string(parser, 5L, 0L));
        thirdUserId = YunvaIM.YunVaImInterface.IntPtrToString(YunvaIM.YunVaImInterface.parser_get_string(parser, 6L, 0L));
        thirdUserName = YunvaIM.YunVaImInterface.IntPtrToString(YunvaIM.YunVaImInterface.parser_get_string(parser, 7L, 0L));
        YunvaIM.YunvaLogPrint.YvDebugLog("ImThirdLoginResp", string.Format("result:{0},msg:{1},userId:{2}", result, msg, userId));
        YunvaIM.YunVaImInterface.eventQueue.Enqueue(new YunvaIM.InvokeEventClass(YunvaIM.ProtocolEnum.IM_THIRD_LOGIN_RESP, this));
    }
}

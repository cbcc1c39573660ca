// Stand-in for the Yunva IM voice-chat SDK: only the members the game calls. The native library
// is not available, so no message arrives from it and a reply parser holds no fields.
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using UnityEngine;

namespace YunvaIM
{
    // The SDK's command groups (the first argument of its native callback).
    public enum CmdChannel { IM_LOGIN, IM_FRIEND, IM_GROUP, IM_CHAT, IM_CLOUD, IM_CHANNEL, IM_TOOLS, IM_LBS }

    // The message kinds the game's reply classes queue.
    public enum ProtocolEnum
    {
        IM_RECORD_PLAY_PERCENT_NOTIFY,
        IM_LBS_SET_LOCATING_TYPE_RESP,
    }

    // Base of every reply or notice read from a parser.
    public abstract class YunvaMsgBase { }

    // A reply put in eventQueue (nothing here reads it).
    public class InvokeEventClass
    {
        public InvokeEventClass(ProtocolEnum eventType, object dataObj) { }
    }

    public static class YunvaLogPrint
    {
        public static void YvDebugLog(string tag, string message) { Debug.Log("[Yunva] " + tag + ": " + message); }
    }

    public static class YunVaImInterface
    {
        // Replies queued by the parser callbacks (any thread).
        public static readonly ConcurrentQueue<InvokeEventClass> eventQueue = new ConcurrentQueue<InvokeEventClass>();

        // The index-th value of a field: 0, as every field is missing.
        public static int parser_get_integer(uint parser, long cmdId, long index) { return 0; }

        // The index-th string of a field, in native memory owned by the parser: zero, as every
        // field is missing.
        public static IntPtr parser_get_string(uint parser, long cmdId, long index) { return IntPtr.Zero; }

        // Native UTF-8 text to a string (zero gives ""). The strings belong to their parser, which
        // frees them, so `free` only says the caller is done with it.
        public static string IntPtrToString(IntPtr ptr, bool free = true)
        {
            return ptr == IntPtr.Zero ? "" : Marshal.PtrToStringUTF8(ptr);
        }
    }
}

// The reply to a login with the game's own account. Outside the namespace, where ScriptBridge
// (which has no using for YunvaIM) names it; nothing else uses it here.
public class ImThirdLoginResp : YunvaIM.YunvaMsgBase
{
}

/*
 * Routes incoming packets to handlers keyed by packet type, using one instance built in the static
 * constructor. Dispatch records receive statistics, reinitialises the shared NetMessage from the
 * source, and stores the type in ProcessMsgType. It then calls the matching handler, if one is
 * registered. Handlers are added once per type through RegisterHandler.
 */
using System;
using System.Collections.Generic;
using log4net;
using Game.Startup;
using Game.UI.UICommon;

namespace Game
{
    public class NetMessageDispatcher
    {
        private const int ReservedMsgId = 21;

        //单例实例
        private static readonly NetMessageDispatcher _instance;

        private static readonly ILog logger = LogManager.GetLogger(typeof(NetMessageDispatcher));

        public static NetMessageDispatcher Instance { get { return _instance; } }

        // 派发消息处理 的字典
        private Dictionary<ushort, Action<NetMessage>> handlers = new Dictionary<ushort, Action<NetMessage>>();

        public ushort ProcessMsgType = 0;

        private NetMessageDispatcher()
        {

        }

        // 单例构造函数
        static NetMessageDispatcher()
        {
            _instance = new NetMessageDispatcher();
        }

        public void OnInit()
        { }

        // 派发消息
        public void Dispatch(MessageSource msgSrc)
        {
            PacketStats.Instance.RecordReceive(msgSrc);

            // The same NetMessage.Instance object is passed to every handler and is reinitialised
            // for each packet.
            NetMessage.Instance.Init(msgSrc);

            NetMessage _msg = NetMessage.Instance;

            Action<NetMessage> msgHandler = null;

            // The type is set before the handler runs, so handlers can read it. It keeps the last
            // type received even when no handler matches.
            ProcessMsgType = msgSrc.GetPacketType();

            if (handlers.TryGetValue(msgSrc.GetPacketType(), out msgHandler))
            {
                msgHandler(_msg);
            }
        }

        // 注册msg信息
        public void RegisterHandler(ushort msgType, Action<NetMessage> msgHandler)
        {
            if (handlers.ContainsKey(msgType))
            {
                XDebug.Log("msg XXXXXXXXXXXXXXXXXXXX Error" + msgType.ToString());
            }
            // On a duplicate type, the log line above is written and then Dictionary.Add throws
            // ArgumentException.
            handlers.Add(msgType, msgHandler);
        }
    }
}

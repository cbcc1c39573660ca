/*
 * Counts network traffic per packet type while recording is on and periodically writes a summary
 * to the debug log. RecordReceive and RecordSend add to running byte totals and to a shared
 * dictionary of records keyed by base packet type. Update must be called repeatedly by its owner.
 * Once more than 60 seconds of real time have passed, it logs the totals and every record, then
 * resets them. StartRecording turns counting on and clears the old data, and StopRecording turns
 * counting and reporting off but keeps the counters.
 */
namespace Game
{
    using System.Collections.Generic;
    using log4net;
    using UnityEngine;
    using Game.Startup;

    /// <summary>
    /// 协议统计
    /// </summary>
    sealed class PacketStats
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(PacketStats));
        /// <summary>
        /// 实例
        /// </summary>
        private static readonly PacketStats instance = new PacketStats();

        public static PacketStats Instance
        {
            get
            {
                return instance;
            }
        }
        /// <summary>
        /// 启用状态
        /// </summary>
        private bool enabled = false;
        /// <summary>
        /// 启用状态
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }
        /// <summary>
        /// 统计字典，key为小包类型，value为统计记录
        /// </summary>
        private Dictionary<uint,PacketRecord> records = new Dictionary<uint, PacketRecord>();
        /// <summary>
        /// 生成时间/秒
        /// </summary>
        private float reportInterval=60;
        /// <summary>
        /// 前一次生成时间
        /// </summary>
        private float lastReportTime;
        /// <summary>
        /// 发送总量(包务数据)
        /// </summary>
        private int sentTotal;
        /// <summary>
        /// 接收总量(包务数据)
        /// </summary>
        private int receivedTotal;

        private PacketStats()
        {
            enabled = false;
        }

        /// <summary>
        /// Sends (IsReceived false) sort before receives, and within each direction larger
        /// PacketSum comes first. For example, send 500, receive 2000 and send 900 order as send
        /// 900, send 500, receive 2000.
        /// </summary>
        private static int ComparePackets(PacketRecord first,PacketRecord second)
        {
            if (first.IsReceived != second.IsReceived)
            {
                if (!first.IsReceived)
                {
                    return -1;
                }
                return 1;
            }
            else
            {
                if (first.PacketSum > second.PacketSum)
                {
                    return -1;
                }
                else if (first.PacketSum < second.PacketSum)
                {
                    return 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// 计算接收数据
        /// </summary>
        /// <param name="message"></param>
        public void RecordReceive(Game.Startup.MessageSource message)
        {
            // The object starts disabled, so nothing is counted until StartRecording runs.
            if (!enabled)
            {
                return;
            }
            receivedTotal += message.GetLength();
            // Records are keyed by base type alone. A send and a receive of the same base type
            // share one record, whose IsReceived and SubType come from whichever packet arrived
            // first.
            if (records.ContainsKey((uint)message.GetPacketType()))
            {
                records[(uint)message.GetPacketType()].Count++;
                records[(uint)message.GetPacketType()].PacketSum += (uint)message.GetLength();
            }
            else {
                PacketRecord record = new PacketRecord();
                record.IsReceived = true;
                record.Count = 1;
                record.PacketSum = (uint)message.GetLength();
                record.BaseType = message.GetPacketType();
                record.SubType = message.GetSubType();
                records[(uint)message.GetPacketType()] = record;
            }
        }

        /// <summary>
        /// 计算发送数据
        /// </summary>
        /// <param name="packet"></param>
        /// <param name="payload"></param>
        public void RecordSend(Game.Startup.SentPacket packet, Game.Startup.PacketPayload payload)
        {
            if (!enabled)
            {
                return;
            }
            // The byte total comes from the payload's length, while the record key and subtype
            // come from the packet.
            sentTotal += payload.GetLength();
            if (records.ContainsKey((uint)packet.GetPacketType()))
            {
                records[(uint)packet.GetPacketType()].Count++;
                records[(uint)packet.GetPacketType()].PacketSum += (uint)payload.GetLength();
            }
            else {
                PacketRecord record = new PacketRecord();
                record.IsReceived = false;
                record.Count = 1;
                record.PacketSum = (uint)payload.GetLength();
                record.BaseType = packet.GetPacketType();
                record.SubType = packet.GetSubType();
                records[(uint)packet.GetPacketType()] = record;
            }
        }

        public void StartRecording()
        {
            enabled = true;
            records.Clear();
            // The first report interval is measured from this call.
            lastReportTime = Time.realtimeSinceStartup;
            sentTotal = 0;
            receivedTotal = 0;
        }

        public void StopRecording()
        {
            // Records and totals stay in place, and the next StartRecording clears them.
            enabled = false;
        }


        /// <summary>
        /// 输出计数
        /// </summary>
        public void Update()
        {
            if (!enabled)
            {
                return;
            }
            // Real time since startup is used, so a zero game time scale does not pause the
            // interval. A report fires only after strictly more than 60 seconds.
            if ((Time.realtimeSinceStartup - lastReportTime) > reportInterval)
            {

                // Bytes are multiplied by 0.001 to print as "k": 12345 bytes shows as 12.345k.
                Log.DebugFormat("Send ======SumPacket = {0:f3}k",sentTotal*0.001f);
                Log.DebugFormat("Received ====== SumPacket = {0:f3}k", receivedTotal * 0.001f);

                // The values are copied into a list because dictionary order is unspecified and
                // the log needs the sorted order.
                List<PacketRecord> temp = new List<PacketRecord>(records.Values);
                temp.Sort(ComparePackets);

                foreach (PacketRecord it in temp)
                {
                    if (it.IsReceived)
                    {
                        Log.DebugFormat("Received ======BaseType = {0}; SubType = {1}; Count = {2}; Packet = {3:f3}k;",
                            it.BaseType, it.SubType, it.Count, it.PacketSum * 0.001f);
                    }
                    else {
                        Log.DebugFormat("Send ======BaseType = {0}; SubType = {1}; Count = {2}; Packet = {3:f3}k;",
                        it.BaseType, it.SubType, it.Count, it.PacketSum * 0.001f);
                    }
                    
                }
                // The counters reset here, so each report covers only the interval since the
                // previous one.
                lastReportTime = Time.realtimeSinceStartup;
                sentTotal = 0;
                receivedTotal = 0;

                records.Clear();
            }
        }
    }
}

/*
 * Shared source for reading received messages. Init replaces its content with a MessageSource's
 * payload, copied from index 0 of its Buffer, and rewinds to the start.
 */
using System;
using System.IO;
using Game.Network;

namespace Game.Startup
{
    public class NetMessage : PacketWriterBase
    {
        private static readonly NetMessage instance;

        public static NetMessage Instance
        {
            get
            {
                return instance;
            }
        }

        private NetMessage()
        {
        }

        static NetMessage()
        {
            instance = new NetMessage();
        }
 
  
        public void Init(MessageSource message)
        {
            a4004.SetLength(0);
            a4004.Write(message.Buffer, 0, message.GetPayloadLength());
 
            // Rewinds so that reads begin at the first copied byte.
            a4004.Seek(0, SeekOrigin.Begin);
        }
    }
}

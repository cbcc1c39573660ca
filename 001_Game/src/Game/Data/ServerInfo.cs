/*
 * Describes one parsed server: its id, host, one or more ports, description, state text, and its
 * test and new flags.
 */
namespace Game.Data
{
    using System.Collections.Generic;

    public class ServerInfo
    {
        public ushort Id;
        public string Description;
        public bool IsTest;
        public string Name;
        public string Host;
        public List<int> Ports;
        public string State;
        public bool m_New;
    }
}

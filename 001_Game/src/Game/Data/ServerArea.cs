/*
 * Names one server area and maps its server ids, widened to uint, to the parsed ServerInfo
 * entries.
 */
namespace Game.Data
{
    using System.Collections.Generic;

    public class ServerArea
    {
        public Dictionary<uint, ServerInfo> servers;
        public string Name;
    }
}

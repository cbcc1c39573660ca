/*
 * Groups the parsed notices under one version number, which stays -1 until an announcement element
 * with notices replaces the object.
 */
namespace Game.Data
{
    using System;
    using System.Collections.Generic;

    public class AnnouncementData
    {
        public int Version = -1;
        public Dictionary<uint, NoticeData> m_NoticeLists = new Dictionary<uint, NoticeData>();
    }
}

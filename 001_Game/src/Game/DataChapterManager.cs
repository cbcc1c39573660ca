/*
 * Lazily created singleton that loads chapter rows into a dictionary keyed by ID. It offers a
 * direct lookup by ID and scans by the separate ChapterId field.
 */
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// 章节表管理器
    /// </summary>
    public class DataChapterManager
    {
        static DataChapterManager instance;

        //章节表列表
        public Dictionary<uint, DataChapter> ChaptersById = new Dictionary<uint, DataChapter>();

        public static DataChapterManager GetInstance()
        {
            if (instance == null) instance = new DataChapterManager();
            return instance;
        }


        public void Deserialize(ByteBuffer ms)
        {
            int num = (int)ms.ReadUInt32();
            for (int i = 0; i < num; i++)
            {
                DataChapter data = new DataChapter();
                data.Deserialize(ms);
                // Add throws if two rows share an ID.
                this.ChaptersById.Add(data.ID, data);
            }
        }

        public DataChapter FindById(uint id)
        {
            if (ChaptersById.ContainsKey(id))
            {
                return ChaptersById[id];
            }
            return null;
        }

        /// <summary>
        /// Returns the first row with this ChapterId in dictionary enumeration order, which is not
        /// guaranteed. When several rows share a ChapterId, FindAllByChapterId returns all of them.
        /// </summary>
        public DataChapter FindByChapterId(short chapterid)
        {
            foreach (KeyValuePair<uint, DataChapter> pair in ChaptersById)
            {
                if (pair.Value.ChapterId == chapterid)
                {
                    return pair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Scans every row on each call and returns an empty list, never null, when nothing
        /// matches.
        /// </summary>
        public List<DataChapter> FindAllByChapterId(short chapterid)
        {
            List<DataChapter> result = new List<DataChapter>();
            foreach (KeyValuePair<uint, DataChapter> pair in ChaptersById)
            {
                if (pair.Value.ChapterId == chapterid)
                {
                    result.Add(pair.Value);
                }
            }
            return result;
        }
    }
}

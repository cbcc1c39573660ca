/*
 * List-based pool that counts handed-out objects in allocCount. Get returns the item stored at
 * position allocCount when the list has one, and otherwise creates a new T and appends it. Items
 * are never given back one by one, only cut back with Release. Objects are handed out as they are,
 * with no reset.
 */
using log4net;
using System.Collections.Generic;

namespace Game
{
    sealed class CLS_ObjectPool<T> where T : class, new()
    {
        static ILog Log = LogManager.GetLogger(typeof(QueuedObjectPool<T>));

        int allocCount = 0;	///< 当前分配的数量

        List<T> items = null;///< 列表

        public CLS_ObjectPool()
        {
            items = new List<T>();
        }

        /// <summary>
        /// 释放池子里的所有数据
        /// </summary>
        public void Release()
        {
            allocCount = 0;

            items.Clear();
        }

        /// <summary>
        /// 释放池子里数据，保留nAllocNum个
        /// </summary>
        /// <param name="nAllocNum"></param>
        public void Release(int nAllocNum)
        {
            // nAllocNum must lie between 0 and allocCount or RemoveRange throws; e.g. with 5
            // allocated, Release(2) removes positions 2 to 4 and leaves allocCount at 2.
            items.RemoveRange(nAllocNum, allocCount - nAllocNum);

            allocCount = nAllocNum;
        }

        /// <summary>
        /// 得到控制池子里数据量
        /// </summary>
        /// <returns></returns>
        public int GetAllocNum()
        {
            return allocCount;
        }

        /// <summary>
        /// 得到一个新的缓存部件
        /// </summary>
        /// <returns></returns>
        public T Get()
        {
            T item = null;

            if (items.Count > allocCount)
            {
                item = items[allocCount];
            }

            // A null entry also leads to a new T, appended at the end of the list.
            if (item == null)
            {
                item = new T();
                items.Add(item);
            }

            allocCount++;

            return item;
        }
    }
}

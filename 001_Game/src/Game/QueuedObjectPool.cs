/*
 * Pool that keeps up to maxPoolSize spare objects in a queue. Get hands out the oldest stored
 * object, or a new T when the queue is empty. Return stores an object only while there is room and
 * reports false when it is null or the pool is full. allocCount counts Gets minus Returns and
 * appears only in the error log. Objects are reused as returned, without reset.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    sealed class QueuedObjectPool<T> where T : class, new()
    {
        public QueuedObjectPool(int poolSize)
        {
            // A negative poolSize makes the Queue constructor throw.
            maxPoolSize = poolSize;

            queuePool = new Queue<T>(maxPoolSize);
        }

        public QueuedObjectPool()
        {
            // Field initializers run before this body, so the default pool keeps up to 5 objects.
            queuePool = new Queue<T>(maxPoolSize);
        }

        static ILog Log = LogManager.GetLogger(typeof(QueuedObjectPool<T>));

        int allocCount = 0;
        int maxPoolSize = 5;

        Queue<T> queuePool = null;

        /// <summary>
        /// 释放池子里的所有数据
        /// </summary>
        public void Release()
        {
            // Objects already handed out are unaffected and can still be returned afterwards.
            allocCount = 0;

            queuePool.Clear();
        }
    
        /// <summary>
        /// 得到一个新的缓存部件
        /// </summary>
        /// <returns></returns>
        public T Get()
        {
            allocCount ++;

            if (queuePool.Count > 0)
            {
                T item = queuePool.Dequeue();

                if (item != null)
                {
	                return item;
                }

                // cannot happen
                QueuedObjectPool<T>.Log.ErrorFormat("GetObject but item = null! stats: Allocations={0}, Frees={1}, PoolSize={2}", allocCount, queuePool.Count, maxPoolSize);
            }

            return new T();
        }

        /// <summary>
        /// 释放一个缓存部件
        /// </summary>
        /// <param name="item"></param>
        public bool Return(T item)
        {
            // Decremented even for a null or dropped item, so the count follows calls, not pooled
            // objects.
            allocCount --;

            if (item == null)
            {
                return false;
            }

            // With a full pool, e.g. 5 of 5 stored, the item is not kept and false is returned.
            if (queuePool.Count < maxPoolSize)
            {
                queuePool.Enqueue(item);
                return true;
            }
            return false;
        }
    }
}

/*
 * Keeps a static queue of at most 50 spare 1024-byte arrays so that callers can reuse them instead
 * of allocating new ones. GetBuffer takes an array from the queue or allocates a new one when the
 * queue is empty. ReturnBuffer puts an array back only if it has the standard size and the queue
 * has room. A shared counter goes up on each get and down on each return, and Flush empties the
 * queue without touching that counter.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Game
{
    //buffer队列
    internal sealed class BufferPool
    {
        //缓冲区大小
        internal const int BufferSize = 1024;

        //缓冲区同时存在的上限
        private const int MaxPoolSize = 50;

        //统计计数
        private static int allocationCount = 0;

        //空闲缓冲池
        private static Queue<byte[]> freeBuffers = new Queue<byte[]>(MaxPoolSize);

        //日志打印
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(BufferPool));

        private BufferPool()
        {
            // 防制new对象
        }

        internal static void Flush()
        {
            freeBuffers.Clear();
        }

        /// <summary>
        /// 获取Buffer
        /// </summary>
        internal static byte[] GetBuffer()
        {
            //计数
            ++allocationCount;
            //pool has allocated buffer?
            if (freeBuffers.Count > 0)
            {
                byte[] buf = freeBuffers.Dequeue();
                // A null taken from the queue is logged and replaced by a new array, so the caller
                // never receives null.
                if (buf != null)
                {
                    return buf;
                }
                else
                {
                    Log.ErrorFormat("GetBuffer but buffer = null! stats: Allocations={0}, Frees={1}, PoolSize={2}", allocationCount, freeBuffers.Count, MaxPoolSize);
                    return new byte[BufferSize];
                }
            }
            else
            {
                return new byte[BufferSize];
            }
        }

        /// <summary>
        /// 释放Buffer
        /// </summary>
        internal static bool ReturnBuffer(ref byte[] buf)
        {
            //计数
            allocationCount--;
            if (null == buf)
            {
                return false;
            }
            
            // Arrays of another length, or any array returned once 50 are already queued, are not
            // kept. In that case the caller's reference is set to null through the ref parameter.
            if (buf.Length == BufferSize && freeBuffers.Count < MaxPoolSize)
            {
                freeBuffers.Enqueue(buf);
                return true;
            }
            buf = null;
            return false;
        }
    }
}

/*
 * Fixed ring of received messages, where head is the next read and tail is the next write. One
 * slot always stays empty so that full and empty can be told apart, which leaves room for 999
 * messages.
 */
using System.Runtime.CompilerServices;
using Game.Startup;

namespace Game.Network
{
    public class PacketQueue
    {
        public const int Capacity = 1000;

        private MessageSource[] items = new MessageSource[Capacity];

        private int tail = 0;
        private int head = 0;

        public int Count()
        {
            // Adding Capacity keeps the result non-negative after wraparound: with tail 2 and head
            // 998 the count is 4.
            return (tail + Capacity - head) % Capacity;
        }

        public MessageSource Pop()
        {
            if (head == tail)
            {
                return null;
            }

            int index = head;
            head = (head + 1) % Capacity;
            return items[index];
        }

        public bool Push(MessageSource message)
        {
            int newIndex = (tail + 1) % Capacity;
            if (newIndex == head)
            {
                return false;
            }
            items[tail] = message;
            tail = newIndex;
            return true;
        }
    }
}

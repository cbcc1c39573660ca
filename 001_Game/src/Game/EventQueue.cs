/*
 * Collects events in push order and runs them as a batch: Update executes each queued event,
 * including any pushed during the loop, then empties the list.
 */
using System.Collections;
using System.Collections.Generic;

namespace Game
{
	public class EventQueue : IEnumerable<Event>, IEnumerable
	{
		public List<Event> events = new List<Event>();
		public int Count
		{
			get
			{
				return this.events.Count;
			}
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
		public IEnumerator<Event> GetEnumerator()
		{
			return this.events.GetEnumerator();
		}
		public void Clear()
		{
			this.events.Clear();
		}
		public void Push(Event e)
		{
			this.events.Add(e);
		}
		public void Update()
		{
			for (int i = 0; i < this.events.Count; i++)
			{
				this.events[i].Execute();
			}
			this.events.Clear();
		}
	}
}

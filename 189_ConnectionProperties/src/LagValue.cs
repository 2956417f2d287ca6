/*
 * Gives the value shifted by an offset from earlier rows, either through a queue of pending values
 * or through an indexed history. Copies share both stores, and vn empties them.
 */
using cfv;
using System.Collections.Generic;
using UjW;
namespace ConnectionProperties
{
	internal sealed class LagValue : UHU
	{
		private Queue<object> queue = new Queue<object>();
		private ElementList<object> history = new ElementList<object>();
		public LagValue(object initial) : base(initial)
		{
		}
		/// <summary>
		/// Example with offset 2 fed a, b, c: the first two calls find 0 and then 1 item queued and
		/// set the default. The third finds 2 queued, sets a and queues c.
		/// </summary>
		public void ShiftQueued(object value, int offset, object defaultValue)
		{
			bool flag = offset == 0;
			if (flag)
			{
				this.SetValue(value);
			}
			else
			{
				flag = (this.queue.Count == offset);
				if (flag)
				{
					this.SetValue(this.queue.Dequeue());
				}
				else
				{
					this.SetValue(defaultValue);
				}
				this.queue.Enqueue(value);
			}
		}
		public void ShiftIndexed(object value, int offset, object defaultValue)
		{
			// With fs() at 5 and offset 2, num is 3, which is in range, so Kf(3) is set. Any num
			// outside 0 to fs() - 1 gives the default.
			int num = this.history.fs() - offset;
			bool flag = num < 0 || num >= this.history.fs();
			if (flag)
			{
				this.SetValue(defaultValue);
			}
			else
			{
				this.SetValue(this.history.Kf(num));
			}
			this.history.Add(value);
		}
		protected override UHU vE()
		{
			LagValue copy = new LagValue(this.Value());
			copy.queue = this.queue;
			copy.history = this.history;
			UHU result = copy;
			return result;
		}
		protected override void vn()
		{
			this.queue.Clear();
			this.history.Clear();
		}
	}
}

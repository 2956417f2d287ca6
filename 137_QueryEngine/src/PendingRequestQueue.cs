/*
 * Buffers key/value pairs under a lock and writes them to SettingsStore in one Flush. Keys and
 * values are parallel lists matched by index, and state is 1 while pairs are waiting to be
 * written.
 */
using System.Threading;

namespace QueryEngine
{
	internal sealed class PendingRequestQueue
	{
		internal void Flush() {
			object lockObject = this.syncRoot;
			int previous;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(lockObject, ref lockTaken);
				previous = this.state;
				this.state = 0;
				// Writes only if something was enqueued since the last flush; the lists are
				// cleared under the lock, so a concurrent Enqueue waits.
				if (previous == 1)
				{
					for (int i = 0; i < this.values.Count; i++)
					{
						SettingsStore.SetValue(this.keys[i].ToString(), this.values[i].ToString());
					}
					this.values.Clear();
					this.keys.Clear();
				}
				SystemUtils.PulseAll(this.syncRoot);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}
		internal void Enqueue(string key, string value) {
			lock (this.syncRoot)
			{
				this.state = 1;
				this.keys.Add(key);
				this.values.Add(value);
			}
		}
		internal bool IsIdle() {
			return this.state == 0;
		}
		private object syncRoot = new object();
		private int state;
		private ExtensionList keys = new ExtensionList();
		private ExtensionList values = new ExtensionList();
	}
}

/*
 * A string queue shared between threads, with a stop flag. t enqueues under syncRoot, and K holds
 * the same lock while waiting up to timeout for a message, returning null if none arrived. s and Y
 * set and read the flag, which is volatile so other threads see the change without taking the
 * lock.
 */
namespace zenrovik
{
	internal sealed class COX
	{
		private readonly object syncRoot = new object();

		private System.Collections.Queue messages = new System.Collections.Queue();

		private volatile bool stopped;

		public void s()
		{
			this.stopped = true;
		}

		public bool Y()
		{
			bool result = this.stopped;
			return result;
		}

		public void t(string message)
		{
			bool lockTaken = false;
			object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref lockTaken);
				this.messages.Enqueue(message);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		public string K(long timeout)
		{
			object lockObject = null;
			long deadline = Xbd.D() + timeout;
			bool lockTaken = false;
			string result;
			try
			{
				System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref lockTaken);
				// Each pass calls fb.c with syncRoot and 50. A dM thrown there is swallowed, so
				// the wait continues until a message arrives or the deadline passes.
				while (Xbd.D() <= deadline && this.messages.Count == 0)
				{
					try
					{
						fb.c(this.syncRoot, 50, true);
					}
					catch (dM)
					{
					}
				}
				if (this.messages.Count == 0)
				{
					result = null;
					return result;
				}
				result = (string)this.messages.Dequeue();
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			return result;
		}
	}
}

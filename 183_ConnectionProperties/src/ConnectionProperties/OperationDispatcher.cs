/*
 * Keeps one pending operation and its arguments for a BaseClient and runs it later under the
 * client's SyncRoot lock. Each Queue method overwrites the code and its arguments, so queuing
 * twice before Dispatch replaces the first. Dispatch reads and clears the code and calls the
 * client method that matches it. It then calls SystemUtil.PulseAll on the lock object before
 * releasing it. IsIdle reports whether a code is still waiting.
 */
namespace ConnectionProperties
{
	internal sealed class OperationDispatcher
	{
		internal OperationDispatcher(BaseClient client)
		{
			this.client = client;
			this.syncRoot = client.SyncRoot;
		}

		internal void QueueConnect(PgpException error)
		{
			this.pendingOperation = 4;
			this.error = error;
		}

		internal void QueueRedirect(string target, PgpException error)
		{
			this.pendingOperation = 7;
			this.target = target;
			this.error = error;
		}

		internal void QueueDisconnect(PgpException error)
		{
			this.pendingOperation = 5;
			this.error = error;
		}

		internal void QueueRequest(byte[] data, string name, string value, string text, bool[] flags)
		{
			this.pendingOperation = 3;
			this.requestData = data;
			this.requestName = name;
			this.requestValue = value;
			this.messageText = text;
			this.requestFlags = flags;
		}

		internal void QueueMessage(string text)
		{
			this.pendingOperation = 2;
			this.messageText = text;
		}

		/// <summary>
		/// Also clears the two state objects that code 6 hands to the client.
		/// </summary>
		internal void QueueClose(PgpException error)
		{
			this.pendingOperation = 8;
			this.error = error;
			this.firstState = null;
			this.secondState = null;
		}

		internal void Dispatch()
		{
			bool flag = false;
			object obj = default(object);
			int operation;
			try
			{
				// The lockTaken overload of Monitor.Enter lets the finally block exit only when
				// the lock was acquired.
				System.Threading.Monitor.Enter(obj = this.syncRoot, ref flag);
				operation = this.pendingOperation;
				// The code is cleared before the client call, so IsIdle is already true while it
				// runs. A code with no case, such as 0, only pulses.
				this.pendingOperation = 0;
				int num = operation;
				switch (num)
				{
				case 2:
					this.client.wE(this.messageText);
					break;
				case 3:
					this.client.g(this.requestData, this.requestName, this.requestValue, this.messageText, this.requestFlags);
					break;
				case 4:
					this.client.wF(this.error);
					break;
				case 5:
					this.client.wT(this.error);
					break;
				case 6:
					this.client.L(this.error, this.firstState, this.secondState);
					break;
				case 7:
					this.client.Kw(this.target, this.error);
					break;
				case 8:
					this.client.ee(this.error);
					break;
				}
				SystemUtil.PulseAll(this.syncRoot);
			}
			finally
			{
				if (flag)
				{
					System.Threading.Monitor.Exit(obj);
				}
			}
		}

		internal bool IsIdle()
		{
			return this.pendingOperation == 0;
		}

		private BaseClient client;

		private string target;

		private byte[] requestData;

		private string requestName;

		private string requestValue;

		private string messageText;

		private bool[] requestFlags;

		private object syncRoot;

		private int pendingOperation;

		private PgpException error;

		private object firstState;

		private object secondState;
	}
}

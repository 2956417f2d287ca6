/*
 * Holds one pending callback for a ResultTarget. Each Queue method stores a command code and its
 * arguments, replacing whatever was pending, and Dispatch later runs it while holding the owner's
 * asy lock.
 */
namespace QueryEngine
{
	internal sealed class CommandDispatcher
	{
		private int pendingCommand;
		private CodecException exception;
		private string name;
		private object syncRoot;
		private object argument;
		private object context;
		private byte[] data;
		private string writeName;
		private string writeType;
		private string text;
		private bool[] flags;
		private ResultTarget target;
		internal CommandDispatcher(ResultTarget owner)
		{
			target = owner;
			syncRoot = owner.asy;
		}

		internal void QueueCompletion(CodecException error)
		{
			pendingCommand = 4;
			exception = error;
		}

		internal void QueueNamedCallback(string callbackName, CodecException error)
		{
			pendingCommand = 7;
			name = callbackName;
			exception = error;
		}

		internal void QueueStatusCallback(CodecException error)
		{
			pendingCommand = 5;
			exception = error;
		}

		internal void QueueWrite(byte[] bytes, string first, string second, string value, bool[] options)
		{
			pendingCommand = 3;
			data = bytes;
			writeName = first;
			writeType = second;
			text = value;
			flags = options;
		}

		internal void QueueText(string value)
		{
			pendingCommand = 2;
			text = value;
		}

		internal void QueueDisposeCallback(CodecException error)
		{
			pendingCommand = 8;
			exception = error;
			// Argument and context are cleared here; command 6 is the only reader of them.
			argument = null;
			context = null;
		}

		internal void Dispatch()
		{
			int command;
			lock (syncRoot)
			{
				// The code is read and reset to 0 under the lock, so a second Dispatch with no new
				// Queue call invokes nothing.
				command = pendingCommand;
				pendingCommand = 0;

				switch (command)
				{
					case 2:
						target.ca(text);
						break;
					case 3:
						target.x(data, writeName, writeType, text, flags);
						break;
					case 6:
						target.s(exception, argument, context);
						break;
					case 8:
						target.cd(exception);
						break;
					case 4:
						target.cS(exception);
						break;
					case 7:
						target.Z(name, exception);
						break;
					case 5:
						target.cU(exception);
						break;
					default:
						break;
				}

				StreamUtil.M(syncRoot);
			}
		}

		/// <summary>
		/// True when nothing has been queued since construction or the last Dispatch.
		/// </summary>
		internal bool IsIdle()
		{
			bool result = pendingCommand == 0;
			return result;
		}
	}
}

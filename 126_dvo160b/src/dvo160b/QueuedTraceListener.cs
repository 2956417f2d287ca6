/*
 * Captures trace output as strings in an in-memory queue guarded by a lock, so messages written
 * from any thread can later be collected in arrival order through DrainMessages.
 */
namespace dvo160b {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Text;

	/// <summary>
	/// TraceListener that dumps trace messages into a queue
	/// that can be accessed through QueuedTraceListener's instance.
	/// 
	/// </summary>
	internal sealed class QueuedTraceListener : TraceListener
	{
		private Queue<string> messages = new Queue<string>();
		private object syncRoot = new object();

		public QueuedTraceListener() : base()
		{
			// No extra trace output options are requested.
			TraceOutputOptions = TraceOptions.None;
		}

		/// <summary>
		/// Empties only the first QueuedTraceListener found in Trace.Listeners and returns its
		/// messages oldest first, or an empty list if none is registered.
		/// </summary>
		public static IList<string> DrainMessages()
		{
			IList<string> result = new List<string>();
			foreach (TraceListener listener in Trace.Listeners)
			{
				if (listener is QueuedTraceListener)
				{
					QueuedTraceListener queued = (QueuedTraceListener)listener;
					lock (queued.syncRoot)
					{
						while (queued.messages.Count > 0)
						{
							result.Add(queued.messages.Dequeue());
						}
					}
					break;
				}
			}
			return result;
		}

		public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
		{
			Write(Convert.ToString(data));
		}

		/// <summary>
		/// Items are joined with ", ", so data 1 and "a" queue the single string "1, a".
		/// </summary>
		public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data)
		{
			StringBuilder text = new StringBuilder();
			foreach (object item in data)
			{
				if (text.Length > 0)
				{
					text.Append(", ");
				}
				text.Append(Convert.ToString(item));
			}
			Write(text.ToString());
		}

		/// <summary>
		/// An event with no message queues nothing.
		/// </summary>
		public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
		{
		}

		public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
		{
			Write(String.Format(format, args));
		}

		public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
		{
			Write(message);
		}

		public override void Write(string message)
		{
			lock (this.syncRoot)
			{
				this.messages.Enqueue(message);
			}
		}

		/// <summary>
		/// No line break is added; each call adds one queue entry.
		/// </summary>
		public override void WriteLine(string message)
		{
			Write(message);
		}
	}

}

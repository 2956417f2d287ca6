/*
 * Per-target log sink that formats lines and passes them to a background worker through a shared
 * queue. WriteFormatted adds the prefix and timestamp and echoes the line to an optional listener.
 * It then queues the line unless the sink type is 3. Enqueue starts or restarts the worker thread
 * as needed and pulses it, and the queue object is the monitor that both sides lock and wait on.
 * Reference counts let several loggers share one sink until the last one releases it.
 */
using System;
using System.Threading;

namespace DataProvider
{
	internal sealed class LogSink3
	{
		private TypeMappingList queue;
		private string name;
		private string targetPath;
		private string[] filters;
		private int references;
		private long maxSize;
		private int maxFiles;
		private LogWorker worker;
		private Thread workerThread;
		private ILengthWriter listener;
		private CustomLogSink customHandler;
		private string linePrefix;
		private int sinkType;
		private string sourceName;
		private long droppedMessages = 0L;

		public LogSink3(string name, string targetPath, int sinkType)
		{
			queue = new TypeMappingList();
			this.name = name;
			this.targetPath = targetPath;
			filters = new string[0];
			maxSize = 0L;
			references = 0;
			worker = null;
			workerThread = null;
			this.sinkType = sinkType;
		}

		public int AddReference()
		{
			// The counts are not locked here; Logger2 changes them while holding its registry
			// lock.
			references = references + 1;
			return references;
		}

		public int ReleaseReference()
		{
			references = references - 1;
			return references;
		}

		public void SetMaxSize(long size)
		{
			maxSize = size;
		}

		public void SetMaxFiles(int count)
		{
			maxFiles = count;
		}

		public void SetSourceName(string source)
		{
			sourceName = source;
		}

		public void SetListener(ILengthWriter writer)
		{
			listener = writer;
		}

		public void SetCustomHandler(CustomLogSink handler)
		{
			customHandler = handler;
		}

		public string GetName()
		{
			return name;
		}

		public void SetLinePrefix(string prefix)
		{
			linePrefix = prefix;
		}

		public void SetFilters(string filterList)
		{
			if (!StringUtil.IsNullOrEmpty(filterList))
			{
				filters = StringUtil.Split(filterList, ';');
			}
			else
			{
				filters = new string[0];
			}
		}

		public bool HasTarget()
		{
			return !StringUtil.IsNullOrEmpty(targetPath);
		}

		public void WaitForWorker()
		{
			if (workerThread != null)
			{
				// Spins without sleeping until the worker thread ends.
				while (workerThread.IsAlive)
				{
				}
			}
		}

		public void WriteMessage(int level, string message)
		{
			WriteFormatted(level, message, null, true);
		}

		public void WriteFormatted(int level, string message, string[] args, bool addTimestamp)
		{
			if (message == null)
			{
				return;
			}
			string text = message;
			if (args != null && args.Length > 0)
			{
				text = StringUtil.FormatArray(message, args);
			}
			SqlBuilder line = new SqlBuilder();
			if (!StringUtil.IsNullOrEmpty(linePrefix))
			{
				line.Append(linePrefix);
			}
			// The timestamp is left out when a listener is set or for sink type 4. Leading CR, LF
			// and tab characters stay ahead of the local time with offset, so a message starting
			// with a newline and a tab at level 2 becomes newline, tab, timestamp, tab, 2, tab,
			// text.
			if (addTimestamp && listener == null && sinkType != 4)
			{
				string timestamp = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzzz");
				int start = 0;
				while (start < text.Length)
				{
					char ch = text[start];
					if (ch != '\r' && ch != '\n' && ch != '\t')
					{
						break;
					}
					line.Append(ch);
					start++;
				}
				line.Append(timestamp).Append("\t").Append(level).Append("\t").Append(StringSlicer.From(text, start));
			}
			else
			{
				line.Append(text);
			}
			if (listener != null)
			{
				listener.Write(line.ToString(), level);
			}
			// Type 3 lines reach only the listener; all other types are queued.
			if (sinkType != 3)
			{
				// The queue is capped at 25000 entries. Lines beyond the cap are counted instead
				// of stored, and once there is room again a notice with that count is queued
				// before the next line.
				if (queue.Count() < 25000)
				{
					if (droppedMessages > 0L)
					{
						string notice = "Dropped " + droppedMessages + " messages due to exceeding the maximum log messages size.";
						// The counter is reset before the recursive WriteMessage so that call does
						// not queue the notice a second time.
						droppedMessages = 0L;
						WriteMessage(level, notice);
					}
					Enqueue(level, line.ToString());
				}
				else
				{
					droppedMessages++;
				}
			}
		}

		public void StopWorker()
		{
			if (worker != null)
			{
				// The flag is set under the queue lock, the same lock the worker holds when it
				// checks for a stop.
				lock (queue)
				{
					worker.RequestStop();
				}
			}
		}

		private void Enqueue(int level, string text)
		{
			lock (queue)
			{
				queue.Add(new LogMessage(level, text));
				EnsureWorker();
				Notify(queue);
			}
		}

		private void EnsureWorker()
		{
			// The worker type is chosen once per sink: 2 is console, 5 is the custom handler, and
			// anything else is a file.
			if (worker == null)
			{
				if (sinkType == 2)
				{
					worker = new ConsoleLogWorker(sourceName, targetPath, queue);
				}
				else if (sinkType == 5)
				{
					worker = new CustomLogWorker(sourceName, targetPath, queue, customHandler);
				}
				else
				{
					worker = new FileLogWorker(sourceName, targetPath, maxSize, maxFiles, queue);
				}
			}
			// A thread that set idleExit is about to end, so it is joined and replaced by a fresh
			// thread running the same worker object.
			if (workerThread != null && workerThread.IsAlive && worker.idleExit)
			{
				workerThread.Join();
			}
			if (!(workerThread != null && workerThread.IsAlive))
			{
				worker.idleExit = false;
				workerThread = new Thread(new ThreadStart(worker.Run));
				workerThread.Start();
			}
		}

		private static void Notify(object target)
		{
			// Must run while the lock on target is held, as in Enqueue. It wakes a worker in its
			// 100 ms wait so the new entry is written at once.
			Monitor.PulseAll(target);
		}
	}
}

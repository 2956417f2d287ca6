/*
 * Keeps one shared, reference-counted log sink per normalized path and formats messages for it.
 * Open and Get look up a static table under its lock, keyed by the upper-cased result of
 * XmH(path).y(). Close counts a reference down and, at zero, stops and waits for the writer thread
 * before dropping the entry. Write filters by verbosity and adds a timestamp and level. It then
 * either hands the line to a listener or adds it to the pending list, which a LogFileWriter drains
 * on its own thread, started on demand by Enqueue.
 */
using System;
using System.Threading;

namespace rjo150g
{
	internal class FileLogger
	{
		private FileLogger(string key, string path)
		{
			this.pending = new Xms();
			this.key = key;
			this.path = path;
			this.verbosity = 0;
			this.maxFileSize = 0L;
			this.referenceCount = 0;
			this.writer = null;
			this.writerThread = null;
		}

		public void SetListener(XFj listener)
		{
			this.listener = listener;
		}

		public string GetKey()
		{
			string key = this.key;
			return key;
		}

		/// <summary>
		/// A repeat Open of the same path raises verbosity to the highest requested but keeps the
		/// first maxFileSize; each Open needs a matching Close.
		/// </summary>
		public static FileLogger Open(string path, int verbosity, string maxFileSize)
		{
			FileLogger result;
			lock (FileLogger.loggers)
			{
				result = null;
				string text = new XmH(path).y();
				bool flag = text != null && text.Length > 0;
				if (flag)
				{
					string key = text.ToUpper();
					flag = FileLogger.loggers.ContainsKey(key);
					if (flag)
					{
						result = (FileLogger)FileLogger.loggers.g(key);
						result.referenceCount++;
						flag = (verbosity > result.verbosity);
						if (flag)
						{
							result.verbosity = verbosity;
						}
					}
					else
					{
						result = new FileLogger(key, text);
						result.verbosity = verbosity;
						result.maxFileSize = Xor.C(maxFileSize);
						result.referenceCount = 1;
						FileLogger.loggers.g(key, result);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Unlike Open, a path not in the table yields a new logger that is not stored and has
		/// verbosity 0, so only levels of 0 or less reach it unless a listener is set.
		/// </summary>
		public static FileLogger Get(string path)
		{
			FileLogger result;
			lock (FileLogger.loggers)
			{
				result = null;
				string text = new XmH(path).y();
				bool flag = text != null && text.Length > 0;
				if (flag)
				{
					string key = text.ToUpper();
					flag = FileLogger.loggers.ContainsKey(key);
					if (flag)
					{
						result = (FileLogger)FileLogger.loggers.g(key);
					}
					else
					{
						result = new FileLogger(key, text);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// key must be the upper-cased key from GetKey, not the raw path, because it is looked up
		/// directly.
		/// </summary>
		public static void Close(string key)
		{
			lock (FileLogger.loggers)
			{
				bool flag = Xor.Xk(key) || !FileLogger.loggers.ContainsKey(key);
				if (!flag)
				{
					FileLogger logger = (FileLogger)FileLogger.loggers.g(key);
					logger.referenceCount--;
					flag = (logger == null || logger.referenceCount != 0);
					if (!flag)
					{
						logger.StopWriter();
						// This runs while the table's lock is held, so other Open, Get and Close
						// calls block until the writer thread ends.
						logger.WaitForWriter();
						flag = !FileLogger.loggers.ContainsKey(key);
						if (!flag)
						{
							FileLogger.loggers.f(key);
						}
					}
				}
			}
		}

		public void WaitForWriter()
		{
			bool flag = this.writerThread != null;
			if (flag)
			{
				// Spins without sleeping until the thread finishes.
				while (this.writerThread.IsAlive)
				{
				}
			}
		}

		public void Log(int level, string message)
		{
			this.Write(level, message, null, true);
		}

		public void Log(int level, string message, string[] args)
		{
			this.Write(level, message, args, true);
		}

		public void Write(int level, string message, string[] args, bool addTimestamp)
		{
			bool flag = Xor.Xk(this.path) || message == null;
			if (!flag)
			{
				// Level -1 always passes, and with a listener every level passes.
				flag = (level == -1 || level <= this.verbosity || null != this.listener);
				if (flag)
				{
					string text = message;
					flag = (args != null && args.Length > 0);
					if (flag)
					{
						text = Xor.At(message, args);
					}
					Xra builder = new Xra();
					// A timestamp is added only when requested and no listener is set.
					flag = (addTimestamp && null == this.listener);
					if (!flag)
					{
						builder.pW(text);
					}
					else
					{
						string timestamp = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzzz");
						// Leading carriage returns, newlines and tabs stay ahead of the timestamp:
						// "\n\tStarted" at level 2 becomes newline, tab, timestamp, tab, 2, tab,
						// then Xry.a's result from index 2.
						int i = 0;
						while (i < text.Length)
						{
							char c = text[i];
							flag = (c != '\r' && c != '\n' && c != '\t');
							if (flag)
							{
								break;
							}
							builder.pW(c);
							i++;
						}
						builder.pW(timestamp).pW("\t").pW((object)level).pW("\t").pW(Xry.a(text, i));
					}
					flag = (this.listener != null);
					if (flag)
					{
						this.listener.X(builder.ToString(), level);
					}
					else
					{
						this.Enqueue(builder.ToString());
					}
				}
			}
		}

		private void StopWriter()
		{
			bool flag = this.writer != null;
			if (flag)
			{
				lock (this.pending)
				{
					this.writer.Stop();
				}
			}
		}

		private void Enqueue(string line)
		{
			// Adding, starting the writer and pulsing all happen under the pending lock;
			// Monitor.PulseAll requires that lock, and the pulse wakes a writer blocked in
			// Monitor.Wait.
			lock (this.pending)
			{
				this.pending.Add(line);
				this.StartWriter();
				FileLogger.Notify(this.pending);
			}
		}

		private void StartWriter()
		{
			bool flag = this.writer == null;
			if (flag)
			{
				// One LogFileWriter is made per logger, shares the pending list, and is reused
				// across thread restarts.
				this.writer = new LogFileWriter(this.path, this.maxFileSize, this.pending);
			}
			// A thread that has set idleExit is leaving its loop without taking more lines, so it
			// is joined and a new one is started to pick up the line just added.
			if (this.writerThread != null && this.writerThread.IsAlive && this.writer.idleExit)
			{
				this.writerThread.Join();
			}
			flag = (this.writerThread == null || !this.writerThread.IsAlive);
			if (flag)
			{
				// idleExit is cleared before the new thread starts, so the join test above does
				// not fire against the new thread.
				this.writer.idleExit = false;
				this.writerThread = new Thread(new ThreadStart(this.writer.Run));
				this.writerThread.Start();
			}
		}

		private static void Notify(object target)
		{
			Monitor.PulseAll(target);
		}

		private Xms pending;

		private string key;

		private string path;

		private int verbosity;

		private int referenceCount;

		private long maxFileSize;

		private LogFileWriter writer;

		private Thread writerThread;

		private XFj listener;

		private static Xmn loggers = new Xmn();
	}
}

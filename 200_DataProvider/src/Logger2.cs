/*
 * Registry and front end for shared log sinks. GetOrCreate finds or creates a sink in a static
 * table keyed by the upper-cased prefix plus target, takes a reference and wraps the sink with a
 * per-logger level. Release drops a reference; at zero it stops the sink's worker, waits for the
 * thread to end and removes the entry. Log calls pass a level check before reaching the sink, and
 * all registry access happens under the table's lock.
 */
namespace DataProvider
{
	internal class Logger2
	{
		private static CookieJar sinks = new CookieJar();

		private LogSink3 sink;
		private int level;

		private Logger2(LogSink3 sink, int level)
		{
			this.sink = sink;
			this.level = level;
		}

		public void SetSourceName(string source)
		{
			sink.SetSourceName(source);
		}

		public void SetListener(ILengthWriter writer)
		{
			sink.SetListener(writer);
		}

		public void SetCustomHandler(CustomLogSink handler)
		{
			sink.SetCustomHandler(handler);
		}

		public string GetName()
		{
			return sink.GetName();
		}

		public int GetLevel()
		{
			return level;
		}

		public void SetLinePrefix(string prefix)
		{
			sink.SetLinePrefix(prefix);
		}

		public void SetFilters(string filters)
		{
			sink.SetFilters(filters);
		}

		public static Logger2 GetOrCreate(string prefix, string target, int level, string maxSize, int maxFiles)
		{
			lock (sinks)
			{
				LogSink3 sink = null;
				int sinkType = GetSinkType(target);
				string path = ResolvePath(target, sinkType);
				// A null or empty target leaves the logger without a sink, so its Log calls do
				// nothing.
				if (path != null && path.Length > 0)
				{
					// Example: prefix "svc" and target "app.log" give the key "SVCAPP.LOG", while
					// the resolved full path becomes the sink's target.
					string key = prefix != null ? prefix + target : target;
					key = key.ToUpper();
					if (sinks.ContainsKey(key))
					{
						sink = (LogSink3)sinks.Get(key);
						sink.AddReference();
					}
					else
					{
						sink = new LogSink3(key, path, sinkType);
						// The size and file limits apply only when the sink is created; later
						// callers with the same key keep the original limits.
						sink.SetMaxSize(StringUtil.ParseSize(maxSize));
						sink.SetMaxFiles(maxFiles);
						sink.AddReference();
						sinks.Put(key, sink);
					}
				}
				return new Logger2(sink, level);
			}
		}

		private static string ResolvePath(string target, int sinkType)
		{
			string path = target;
			if (path != null && sinkType == 1)
			{
				PathSeparators file = new PathSeparators(path);
				path = file.GetFullPath();
			}
			return path;
		}

		public static Logger2 GetExisting(string target)
		{
			lock (sinks)
			{
				LogSink3 sink = null;
				int sinkType = GetSinkType(target);
				string path = ResolvePath(target, sinkType);
				if (path != null && path.Length > 0)
				{
					// The key here is the upper-cased path with no prefix, and a miss builds a
					// sink that is neither registered nor referenced.
					string key = path.ToUpper();
					if (sinks.ContainsKey(key))
					{
						sink = (LogSink3)sinks.Get(key);
					}
					else
					{
						sink = new LogSink3(key, path, sinkType);
					}
				}
				return new Logger2(sink, 0);
			}
		}

		public static void Release(string key)
		{
			lock (sinks)
			{
				if (!StringUtil.IsNullOrEmpty(key) && sinks.ContainsKey(key))
				{
					LogSink3 sink = (LogSink3)sinks.Get(key);
					int remaining = sink.ReleaseReference();
					// Stopping and waiting happen while the registry lock is held, so other
					// registry calls block until the worker thread has ended.
					if (remaining == 0)
					{
						sink.StopWorker();
						sink.WaitForWorker();
						if (sinks.ContainsKey(key))
						{
							sinks.Remove(key);
						}
					}
				}
			}
		}

		public void Log(int messageLevel, string message)
		{
			LogFormatted(messageLevel, message, null, true);
		}

		public void LogFormatted(int messageLevel, string message, string[] args, bool addTimestamp)
		{
			if (sink != null && sink.HasTarget() && message != null)
			{
				// Level -1 is always written; any other level must not exceed the logger's level.
				if (messageLevel == -1 || messageLevel <= level)
				{
					sink.WriteFormatted(messageLevel, message, args, addTimestamp);
				}
			}
		}

		public static int GetSinkType(string target)
		{
			if (StringUtil.StartsWith(target, "SINKEVENT://", true))
			{
				return 3;
			}
			if (StringUtil.StartsWith(target, "STDOUT://", true))
			{
				return 2;
			}
			if (StringUtil.StartsWith(target, "CUSTOM://", true))
			{
				return 5;
			}
			// Targets without one of the recognised scheme prefixes are file targets.
			return 1;
		}
	}
}

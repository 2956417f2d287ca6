/*
 * Appender that writes through a shared Logger2 and takes its threshold from the logger's level.
 * Configuration calls are forwarded only while a logger is attached. Emit sends finished text to
 * the logger, and ApplyContext adds the current thread id when the context has none. Detach
 * releases the sink reference by name and resets the filters and threshold, after which ShouldLog
 * rejects every message.
 */
namespace DataProvider
{
	internal class LoggerAppender : LogAppenderBase
	{
		protected internal Logger2 Logger2;

		public LoggerAppender(Logger2 logger, string id) : base(id)
		{
			if (logger != null)
			{
				Logger2 = logger;
				Threshold = logger.GetLevel();
			}
		}

		public virtual void SetCustomHandler(CustomLogSink handler)
		{
			if (Logger2 != null)
			{
				Logger2.SetCustomHandler(handler);
			}
		}

		public virtual void SetListener(ILengthWriter writer)
		{
			if (Logger2 != null)
			{
				Logger2.SetListener(writer);
			}
		}

		public virtual void SetLinePrefix(string prefix)
		{
			if (Logger2 != null)
			{
				Logger2.SetLinePrefix(prefix);
			}
		}

		public virtual void SetSourceName(string source)
		{
			if (Logger2 != null)
			{
				Logger2.SetSourceName(source);
			}
		}

		public override void SetFilters(string filters)
		{
			// The filters are kept here for category checks and are also passed on to the sink.
			base.SetFilters(filters);
			if (Logger2 != null)
			{
				Logger2.SetFilters(filters);
			}
		}

		protected override void Emit(int level, string message)
		{
			// Reached only after ShouldLog has confirmed that a logger is attached.
			Logger2.Log(level, message);
		}

		protected override bool IsAttached()
		{
			return Logger2 != null;
		}

		protected override IStringBuilderChain ApplyContext(IStringBuilderChain context)
		{
			context = base.ApplyContext(context);
			if (context.GetThreadId() == null)
			{
				context = context.WithThreadId(StringUtil.CurrentThreadId());
			}
			return context;
		}

		public virtual void Detach()
		{
			if (Logger2 != null)
			{
				DataProvider.Logger2.Release(Logger2.GetName());
				Logger2 = null;
			}
			Filters = null;
			Threshold = 0;
		}
	}
}

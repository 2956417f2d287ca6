/*
 * Base for appenders that filter and format log messages and then pass them to a subclass's Emit.
 * ShouldLog checks the level threshold and whether the appender is attached; when a context is
 * given, it also checks category filters. Log then builds the prefix, the context text and the
 * formatted message into one string. Hex dumps and exceptions are rendered to text and sent
 * through Log, and formatting exceptions are caught and discarded there.
 */
using System;
using System.Text;

namespace DataProvider
{
	internal abstract class LogAppenderBase : Logger
	{
		protected static char[] HexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

		protected int Threshold;
		protected string[] Filters;
		protected readonly string Id;

		protected abstract void Emit(int level, string message);
		protected abstract bool IsAttached();

		public LogAppenderBase(string id)
		{
			Id = id;
		}

		public virtual void SetFilters(string filters)
		{
			Filters = StringUtil.SplitList(filters, true, ';');
		}

		public virtual int GetThreshold()
		{
			return Threshold;
		}

		public virtual bool ShouldLog(int level, IStringBuilderChain context)
		{
			// Higher numbers are more verbose: a message passes only when its level is at most
			// Threshold.
			if (level > Threshold)
			{
				return false;
			}
			if (!IsAttached())
			{
				return false;
			}
			if (context == null)
			{
				// Without a context there is no category to match, so the filters are not applied.
				return true;
			}
			if (Filters == null || Filters.Length == 0)
			{
				return true;
			}
			return StringUtil.ContainsAny(Filters, context.GetCategory());
		}

		public virtual void Log(int level, IStringBuilderChain context, string format, params object[] args)
		{
			if (!ShouldLog(level, context))
			{
				return;
			}
			try
			{
				bool hasContext = context != null;
				bool hasArgs = args != null && args.Length > 0;
				StringBuilder text = new StringBuilder();
				WritePrefix(text);
				if (hasContext)
				{
					// The context may be replaced by a copy that carries the appender id and, in
					// subclasses, other details before it is written.
					context = ApplyContext(context);
					context.AppendTo(text);
				}
				// With args the format is expanded; otherwise the format text is appended as it
				// is.
				if (hasArgs)
				{
					text.Append(StringUtil.FormatArgs(format, true, args));
				}
				else
				{
					text.Append(format);
				}
				Emit(level, text.ToString());
			}
			catch (Exception)
			{
			}
		}

		public virtual void LogHexDump(int level, IStringBuilderChain context, byte[] data, int offset, int end)
		{
			if (!ShouldLog(level, context))
			{
				return;
			}
			try
			{
				StringBuilder text = new StringBuilder();
				WritePrefix(text);
				text.Append("\r\n");
				bool first = true;
				int position = offset;
				while (position < end)
				{
					// Each chunk covers up to 4096 bytes, written as two uppercase hex digits and
					// a space with a line break every 16 bytes; a 10000-byte range logs chunks of
					// 4096, 4096 and 1808.
					for (int column = 1; position < end && column <= 4096; position++, column++)
					{
						byte value = data[position];
						text.Append(HexDigits[value >> 4 & 15]);
						text.Append(HexDigits[value & 15]);
						text.Append(" ");
						if (column % 16 == 0)
						{
							text.Append("\r\n");
						}
					}
					// The empty args array makes Log append the dump text verbatim.
					Log(level, context, text.ToString(), new object[0]);
					text.Length = 0;
					text.Append("\r\n");
					// The suffix is added only after the first chunk, so later chunks carry a
					// single " (Continued)" rather than a growing chain.
					if (first && context != null)
					{
						context = context.WithMessage(context.GetMessage() + " (Continued)");
					}
					first = false;
				}
			}
			catch (Exception)
			{
			}
		}

		public virtual void LogException(int level, IStringBuilderChain context, Exception error)
		{
			// Level 0 skips this early check, but the Log call below still applies ShouldLog.
			if (!(level == 0 || ShouldLog(level, context)))
			{
				return;
			}
			if (error == null)
			{
				return;
			}
			ErrorChain chain = error as ErrorChain;
			// An ErrorChain logs itself; any other exception is logged as its message, its full
			// type name and its stack traces.
			if (chain != null)
			{
				chain.LogTo(this, context);
			}
			else
			{
				try
				{
					string typeName = error.GetType().FullName;
					Log(level, context, StringUtil.GetMessage(error) + "\r\n" + typeName + "\r\n" + FormatExceptionChain(error), new object[0]);
				}
				catch (Exception)
				{
				}
			}
		}

		protected virtual IStringBuilderChain ApplyContext(IStringBuilderChain context)
		{
			// The appender id becomes the prefix only when the context has none and the id is not
			// "NO_ID".
			if (context.GetPrefix() == null && !Id.Equals("NO_ID"))
			{
				context = context.WithPrefix(Id);
			}
			return context;
		}

		protected virtual void WritePrefix(StringBuilder text)
		{
		}

		protected string FormatExceptionChain(Exception error)
		{
			SqlBuilder trace = new SqlBuilder();
			while (error != null)
			{
				// Each inner exception's trace is inserted at the front, so the innermost trace
				// comes first and the outermost comes last.
				trace.Insert(0, trace.Length() == 0 ? error.StackTrace : error.StackTrace + "\r\n");
				error = error.InnerException;
			}
			return trace.ToString();
		}
	}
}

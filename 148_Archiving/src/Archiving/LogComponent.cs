/*
 * Base for log writers: subclasses supply WriteEntry and IsOpen, and this class filters entries by
 * level, open state and categories, then builds each entry's text. Log assembles the header, the
 * prepared context and the message and hands the result to WriteEntry. LogHexDump and LogError
 * build their own text and route it back through Log, so the same filtering and formatting apply.
 * Exceptions raised while Log or LogHexDump builds or writes an entry are swallowed, so these
 * calls do not throw to the caller.
 */
using System;
using System.Text;

namespace Archiving
{
	internal abstract class LogComponent : ConnectionLogger
	{
		protected int Level;

		protected string[] Categories;

		protected readonly string LogId;

		protected abstract void WriteEntry(int level, string message);

		protected abstract bool IsOpen();

		public LogComponent(string logId)
		{
			this.LogId = logId;
		}

		public virtual void SetCategories(string categories)
		{
			this.Categories = StringUtil.Wk(categories, true, ';');
		}

		public virtual int GetLevel()
		{
			int result = this.Level;
			return result;
		}

		public virtual bool IsEnabled(int level, CertificateInfo context)
		{
			bool result;
			// Example: with Level 3, levels 0 to 3 pass this test and level 4 is rejected.
			bool flag = level > this.Level;
			if (flag)
			{
				result = false;
			}
			else
			{
				flag = !this.IsOpen();
				if (flag)
				{
					result = false;
				}
				else
				{
					flag = (context == null);
					if (flag)
					{
						result = true;
					}
					else
					{
						// When no categories are configured, every context is accepted; otherwise
						// the trimmed dF() value is tested against them with StringUtil.NQ.
						flag = (this.Categories == null || this.Categories.Length == 0);
						if (flag)
						{
							result = true;
						}
						else
						{
							result = StringUtil.NQ(this.Categories, context.dF().Trim());
						}
					}
				}
			}
			return result;
		}

		public virtual void Log(int level, CertificateInfo context, string message, params object[] args)
		{
			bool flag = this.IsEnabled(level, context);
			if (flag)
			{
				try
				{
					bool flag2 = context != null;
					bool flag3 = args != null && args.Length > 0;
					StringBuilder stringBuilder = new StringBuilder();
					this.AppendHeader(stringBuilder);
					flag = flag2;
					if (flag)
					{
						// PrepareContext may return a different instance, so the reassignment
						// keeps the one that Ru then writes into the builder.
						context = this.PrepareContext(context);
						context.Ru(stringBuilder);
					}
					flag = flag3;
					if (flag)
					{
						// The message goes through StringUtil.WY only when args are present;
						// otherwise it is appended verbatim.
						stringBuilder.Append(StringUtil.WY(message, true, args));
					}
					else
					{
						stringBuilder.Append(message);
					}
					this.WriteEntry(level, stringBuilder.ToString());
				}
				catch (Exception)
				{
				}
			}
		}

		public virtual void LogHexDump(int level, CertificateInfo context, byte[] data, int offset, int end)
		{
			bool flag = this.IsEnabled(level, context);
			if (flag)
			{
				try
				{
					StringBuilder stringBuilder = new StringBuilder();
					this.AppendHeader(stringBuilder);
					stringBuilder.Append("\r\n");
					bool flag2 = true;
					int i = offset;
					// Bytes are emitted in chunks of up to 4096, each byte as two hex digits and a
					// space, with a line break after every 16 bytes, and each chunk is sent
					// through Log separately. Example: 5000 bytes give a 4096-byte chunk of 256
					// lines, then a 904-byte chunk.
					while (i < end)
					{
						for (int j = 1; i < end && j <= 4096; j++)
						{
							byte b = data[i];
							stringBuilder.Append(LogComponent.HexDigits[(int)(b >> 4) & 15]);
							stringBuilder.Append(LogComponent.HexDigits[(int)(b & 15)]);
							stringBuilder.Append(" ");
							bool flag3 = (j % 16 == 0);
							if (flag3)
							{
								stringBuilder.Append("\r\n");
							}
							i++;
						}
						// An empty args array makes Log append the chunk verbatim; Log adds the
						// header and context again for every chunk.
						this.Log(level, context, stringBuilder.ToString(), new object[0]);
						stringBuilder.Length = 0;
						stringBuilder.Append("\r\n");
						flag = flag2;
						// The context is renamed with " (Continued)" only after the first chunk;
						// later chunks reuse that renamed context, so the suffix is not repeated.
						if (flag)
						{
							flag = (context != null);
							if (flag)
							{
								context = context.RE(context.@do() + " (Continued)");
							}
						}
						flag2 = false;
					}
				}
				catch (Exception)
				{
				}
			}
		}

		public virtual void LogError(int level, CertificateInfo context, Exception exception)
		{
			// Level 0 skips this pre-check, though Log still applies IsEnabled when writing.
			bool flag = level != 0 && !this.IsEnabled(level, context);
			if (!flag)
			{
				flag = (exception == null);
				if (!flag)
				{
					flag = (exception is NestedErrorException);
					if (flag)
					{
						((NestedErrorException)exception).WriteToLog(this, context);
					}
					else
					{
						try
						{
							string fullName = exception.GetType().FullName;
							// The entry is the StringUtil.Bl text, the exception's type name and
							// the stack traces of the whole inner-exception chain, separated by
							// CRLF.
							this.Log(level, context, StringUtil.Bl(exception) + "\r\n" + fullName + "\r\n" + this.BuildExceptionText(exception), new object[0]);
						}
						catch (Exception)
						{
						}
					}
				}
			}
		}

		protected virtual CertificateInfo PrepareContext(CertificateInfo context)
		{
			// The context receives the LogId only when dx() is null and LogId is not the "NO_ID"
			// marker.
			bool flag = context.dx() == null && !this.LogId.Equals("NO_ID");
			if (flag)
			{
				context = context.RB(this.LogId);
			}
			return context;
		}

		protected virtual void AppendHeader(StringBuilder builder)
		{
		}

		protected string BuildExceptionText(Exception exception)
		{
			HtmlWriter builder = new HtmlWriter();
			// Walks from the exception through each InnerException, adding one StackTrace per
			// level; whether a line break is added depends on whether al() is 0.
			while (true)
			{
				bool flag = exception != null;
				if (!flag)
				{
					break;
				}
				builder.Su(0, (builder.al() == 0) ? exception.StackTrace : (exception.StackTrace + "\r\n"));
				exception = exception.InnerException;
			}
			return builder.ToString();
		}

		protected static char[] HexDigits = new char[]
		{
			'0',
			'1',
			'2',
			'3',
			'4',
			'5',
			'6',
			'7',
			'8',
			'9',
			'A',
			'B',
			'C',
			'D',
			'E',
			'F'
		};
	}
}

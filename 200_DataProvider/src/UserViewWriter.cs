/*
 * Builds view entries in memory and writes them to viewName on Close, holding the file's write
 * lock from Open to Close. Open must run first, because WriteQuery uses buffer without a null
 * check. The lock comes from the same GetView cache the reader uses, so a writer holds off readers
 * of the same file.
 */
using System;

namespace DataProvider
{
	internal sealed class UserViewWriter : ViewBase
	{
		internal SqlBuilder buffer;

		public UserViewWriter(String path, Logger host) : base(path, host)
		{
			
		}

		public void Open()
        {
			SyncLock file;
			file = GetView();

			file.EnterWrite();

			if (buffer == null)
			{
				buffer = new SqlBuilder();
			}
			else
			{
				buffer.W(0);
			}
		}

		public void Close()
		{
			// When buffer.I() is not positive, nothing is written, but the lock is still released
			// below.
			if (buffer != null && buffer.I() > 0)
			{
				buffer.NM(StringUtil.K).NM("}");

				if (StringUtil.Y(viewName))
				{
					StringUtil.SH(viewName);
				}

				try
				{
					SecureFile.WriteAllTextUtf8Settings(FileProtectionSettings.Default, buffer.ToString(), viewName, 2, false);
				}
				catch (DetailedException wr)
				{
					if (logger != null)
					{
						logger.a(1, LogEntry.CoreLog, "[UserDefinedViewWriter] Closing the user defined view failed. Error: {0}", StringUtil.xB(wr));
					}

					// The write lock is released before the error is passed on.
					try
					{
						// The write lock is released here before the error is rethrown, so the
						// ExitWrite below is not reached a second time.
						GetView().ExitWrite();
					}
					catch (DetailedException)
					{
					}
					throw;
				}

				buffer.W(0);
			}
			else
			{
				if (StringUtil.Y(viewName))
				{
					StringUtil.SH(viewName);
				}
			}

			try
			{
				SyncLock file;

				file = GetView();

				file.ExitWrite();
			}
			catch (DetailedException wr)
			{
				if (logger != null)
				{
					logger.a(3, LogEntry.CoreLog, "[UserDefinedViewWriter] Closing the user defined view failed. Error: {0}", StringUtil.xB(wr));
				}
			}
		}

		public void WriteQuery(string viewName, string viewQuery)
		{
			// The first entry opens the text with "{" and each later one is preceded by ","; Close
			// adds the final "}".
			if (buffer.I() == 0)
			{
				buffer.NM("{").NM(StringUtil.K);
			} else
			{
				buffer.NM(",").NM(StringUtil.K);
			}

			buffer.NM("\t").NM(StringUtil.vL(viewName)).NM(":{").NM(StringUtil.K);
			buffer.NM("\t\t\"query\":").NM(StringUtil.vL(viewQuery)).NM(StringUtil.K);
			buffer.NM("\t}");
		}

	}
}

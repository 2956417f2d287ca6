/*
 * Builds a brace-wrapped text of named query entries while holding the file cache's write lock,
 * then writes it to FilePath as protected UTF-8. Initialize takes the lock and prepares the
 * builder, WriteQueryEntry adds one entry per call, and Close finishes the text, writes it and
 * releases the lock. Call Initialize first, because the lock Close releases is the one Initialize
 * takes.
 */
namespace QueryEngine
{
	internal sealed class UserDefinedViewWriter : ResourceBase
	{
		internal TextBuilder writer;

		public UserDefinedViewWriter(string b, ILogSink c) : base(b, c)
		{
		}

		public void Initialize()
		{
			ReaderWriterGuard guard = this.GetFileCache();
			// The lock stays held after Initialize returns and is released only in Close.
			guard.AcquireWrite();
			bool flag = this.writer == null;
			if (flag)
			{
				this.writer = new TextBuilder();
			}
			else
			{
				// An existing builder is reused and passed 0 rather than replaced.
				this.writer.f(0);
			}
		}

		public void Close()
		{
			// If the writer is null or k() is not positive, nothing is written, but the lock is
			// still released.
			bool flag = this.writer != null && this.writer.k() > 0;
			checked
			{
				if (flag)
				{
					this.writer.NV(StringUtil.j).NV("}");
					flag = StringUtil.cc(this.FilePath);
					unchecked
					{
						if (flag)
						{
							StringUtil.cx(this.FilePath);
						}
					}
					try
					{
						ProtectedFileIO.WriteProtectedTextUtf8(EncryptionSettings.Default, this.writer.ToString(), this.FilePath, 2, false);
					}
					catch (SinkException ex)
					{
						flag = (this.Logger != null);
						if (flag)
						{
							this.Logger.LogList(1, "UserDefinedViewWriter", "Closing the user defined view failed. Error: {0}", new string[]
							{
								StringUtil.vb(ex)
							});
						}
						// The write lock is released before the error is passed on.
						try
						{
							this.GetFileCache().ReleaseWrite();
						}
						catch (SinkException)
						{
						}
						throw ex;
					}
					// This runs only after a successful write, and resets the builder as
					// Initialize does.
					this.writer.f(0);
				}
				else
				{
					flag = StringUtil.cc(this.FilePath);
					unchecked
					{
						if (flag)
						{
							StringUtil.cx(this.FilePath);
						}
					}
				}
				// A failed release is logged at level 3 and swallowed, so Close still returns
				// normally.
				try
				{
					ReaderWriterGuard guard = this.GetFileCache();
					guard.ReleaseWrite();
				}
				catch (SinkException ex2)
				{
					flag = (this.Logger != null);
					if (flag)
					{
						this.Logger.LogList(3, "UserDefinedViewWriter", "Closing the user defined view failed. Error: {0}", new string[]
						{
							StringUtil.vb(ex2)
						});
					}
				}
			}
		}

		public void WriteQueryEntry(string b, string c)
		{
			// The writer is null until Initialize runs, so calling this first throws a
			// NullReferenceException.
			bool flag = this.writer.k() == 0;
			unchecked
			{
				if (flag)
				{
					this.writer.NV("{").NV(StringUtil.j);
				}
				else
				{
					this.writer.NV(",").NV(StringUtil.j);
				}
				// Each entry has the shape tab, yn(b), ":{", then tab tab "query": yn(c), then tab
				// and a closing brace.
				this.writer.NV("\t").NV(StringUtil.yn(b)).NV(":{").NV(StringUtil.j);
				this.writer.NV("\t\t\"query\":").NV(StringUtil.yn(c)).NV(StringUtil.j);
				this.writer.NV("\t}");
			}
		}
	}
}

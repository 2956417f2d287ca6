/*
 * Appends queued log lines to one file on a background thread. Under the shared pending list's
 * lock, Run copies the list and clears it, then writes the copy outside the lock. When nothing
 * came in, it waits on the lock for up to 100 ms. After 2000 ms with no lines it sets idleExit and
 * ends, and FileLogger starts a new thread for later lines. All file access goes through one
 * static lock, so writers for different paths also take turns.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace rjo150g
{
	internal sealed class LogFileWriter
	{
		public LogFileWriter(string path, long maxFileSize, Xms pending)
		{
			this.path = path;
			this.maxFileSize = maxFileSize;
			this.pending = pending;
			this.fileSize = 0L;
			this.unflushedBytes = 0L;
			this.stopRequested = false;
		}

		public void Run()
		{
			this.stopRequested = false;
			bool flag = Xor.Xk(this.path);
			if (flag)
			{
				this.stopRequested = true;
			}
			else
			{
				try
				{
					try
					{
						this.OpenFile();
						bool stopSeen = false;
						long deadline = LogFileWriter.CurrentTimeMillis() + 2000L;
						while (true)
						{
							// stopSeen makes a stop take effect only after one more pass, so lines
							// queued before Stop are written before Run returns.
							if (this.stopRequested)
							{
								stopSeen = true;
							}
							Xms batch;
							lock (this.pending)
							{
								batch = (Xms)this.pending.Clone();
								this.pending.Clear();
								if (batch.f() == 0 && LogFileWriter.CurrentTimeMillis() > deadline)
								{
									this.idleExit = true;
								}
							}
							int count = batch.f();
							if (this.idleExit)
							{
								break;
							}
							for (int i = 0; i < count; i++)
							{
								// Only the last line of a batch forces a flush.
								this.WriteLine((string)batch.K(i), i == count - 1);
							}
							lock (this.pending)
							{
								if (this.stopRequested && stopSeen)
								{
									return;
								}
								if (count == 0)
								{
									LogFileWriter.Wait(this.pending, 100);
								}
								else
								{
									deadline = LogFileWriter.CurrentTimeMillis() + 2000L;
								}
							}
						}
					}
					catch (Exception)
					{
					}
				}
				finally
				{
					// The file is closed however the loop ends; exceptions are swallowed, so a
					// write failure ends the thread without a report.
					try
					{
						this.CloseFile();
						this.stopRequested = true;
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public void Stop()
		{
			this.stopRequested = true;
		}

		private void OpenFile()
		{
			lock (LogFileWriter.syncRoot)
			{
				bool flag = this.stream == null;
				if (flag)
				{
					this.stream = new StreamWriter(this.path, true, Encoding.UTF8);
					this.fileSize = new XmH(this.path).H();
					this.unflushedBytes = 0L;
				}
			}
		}

		private void WriteLine(string line, bool flush)
		{
			lock (LogFileWriter.syncRoot)
			{
				bool flag = this.stream != null && line != null;
				if (flag)
				{
					this.RollIfNeeded();
					this.stream.WriteLine(line);
					// The length of Xor.El(line) adds to the unflushed total; crossing 512000
					// forces a flush even in the middle of a batch.
					this.unflushedBytes += (long)Xor.El(line).Length;
					flag = (flush || this.unflushedBytes > 512000L);
					if (flag)
					{
						this.stream.Flush();
						this.unflushedBytes = 0L;
						// fileSize is read back from the file after each flush, so RollIfNeeded
						// compares the real size plus the unflushed bytes.
						this.fileSize = new XmH(this.path).H();
					}
				}
			}
		}

		private void CloseFile()
		{
			lock (LogFileWriter.syncRoot)
			{
				bool flag = this.stream != null;
				if (flag)
				{
					this.stream.Close();
				}
				this.fileSize = new XmH(this.path).H();
				this.unflushedBytes = 0L;
				this.stream = null;
			}
		}

		private void RollIfNeeded()
		{
			bool flag = this.maxFileSize <= 0L;
			if (!flag)
			{
				// Example: maxFileSize 1000000 with fileSize 900000 and 100000 unflushed reaches
				// the limit, so the file is closed, Xor.l runs on the path, and a new file is
				// opened before the line is written; a limit of zero or less disables this.
				flag = (this.unflushedBytes + this.fileSize >= this.maxFileSize);
				if (flag)
				{
					this.CloseFile();
					Xor.l(this.path);
					this.OpenFile();
				}
			}
		}

		private static void Wait(object target, int timeout)
		{
			Monitor.Wait(target, timeout);
		}

		private static long CurrentTimeMillis()
		{
			// Only differences of this value are used, for the 2000 ms idle deadline.
			long result = (DateTime.Now.Ticks - 621355968000000000L) / 10000L;
			return result;
		}

		private Xms pending;

		private string path;

		private long maxFileSize;

		private long fileSize;

		private long unflushedBytes;

		private bool stopRequested;

		internal bool idleExit;

		private TextWriter stream = null;

		private static object syncRoot = new object();
	}
}

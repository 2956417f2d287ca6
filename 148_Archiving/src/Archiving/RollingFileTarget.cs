/*
 * Appends log lines to a UTF-8 file at C and starts a new file when the size reaches a limit.
 * Open, Write and Close all lock LogTarget.e. Write checks rotation before each line, counts the
 * bytes written since the last flush, and flushes past 512000 bytes or on request. Rotation prunes
 * old backups, closes the writer, calls StringUtil.Rp on C and reopens. fileLength is refreshed
 * from a ContentDetector on each open, flush and close, and unflushed bytes are added to it for
 * the size test.
 */
using System;
using System.IO;
using System.Text;

namespace Archiving
{
	internal sealed class RollingFileTarget : LogTarget
	{
		private long maxFileSize;

		private int maxBackups;

		private long fileLength;

		private long bytesSinceFlush;

		private string backupPattern;

		private TextWriter writer = null;

		public RollingFileTarget(string logId, string location, long maxSize, int backups, CookieCollection parameters) : base(logId, location, parameters)
		{
			this.maxFileSize = maxSize;
			// A single backup is raised to two, because DeleteOldBackups keeps maxBackups - 1
			// matches; with a value of 1 it would delete them all.
			this.maxBackups = ((backups == 1) ? 2 : backups);
			this.fileLength = 0L;
			this.bytesSinceFlush = 0L;
		}

		protected internal override void Open()
		{
			bool flag = false;
			object obj = null;
			try
			{
				System.Threading.Monitor.Enter(obj = LogTarget.e, ref flag);
				bool flag2 = this.writer == null;
				if (flag2)
				{
					this.writer = new StreamWriter(this.C, true, Encoding.UTF8);
					this.fileLength = new ContentDetector(this.C).t();
					this.bytesSinceFlush = 0L;
				}
			}
			finally
			{
				bool flag2 = !flag;
				if (!flag2)
				{
					System.Threading.Monitor.Exit(obj);
				}
			}
		}

		protected internal override void Write(int level, string message, bool flush)
		{
			bool flag = false;
			object obj = null;
			try
			{
				System.Threading.Monitor.Enter(obj = LogTarget.e, ref flag);
				bool flag2 = this.writer == null || message == null;
				if (!flag2)
				{
					this.CheckRotation();
					this.writer.WriteLine(message);
					// The flush counter grows by the Length of StringUtil.Bh(message); the line
					// break added by WriteLine is not counted.
					this.bytesSinceFlush += (long)StringUtil.Bh(message).Length;
					// Example: a counter at 511,900 plus a 200-unit message reaches 512,100, which
					// is over 512,000, so the writer flushes and fileLength is refreshed.
					flag2 = (!flush && this.bytesSinceFlush <= 512000L);
					if (!flag2)
					{
						this.writer.Flush();
						this.bytesSinceFlush = 0L;
						this.fileLength = new ContentDetector(this.C).t();
					}
				}
			}
			finally
			{
				bool flag2 = !flag;
				if (!flag2)
				{
					System.Threading.Monitor.Exit(obj);
				}
			}
		}

		protected internal override void Close()
		{
			bool flag = false;
			object obj = null;
			try
			{
				System.Threading.Monitor.Enter(obj = LogTarget.e, ref flag);
				bool flag2 = this.writer != null;
				if (flag2)
				{
					this.writer.Close();
				}
				this.fileLength = new ContentDetector(this.C).t();
				this.bytesSinceFlush = 0L;
				this.writer = null;
			}
			finally
			{
				bool flag2 = !flag;
				if (!flag2)
				{
					System.Threading.Monitor.Exit(obj);
				}
			}
		}

		protected internal void CheckRotation()
		{
			// A maxFileSize of zero or less turns rotation off. Example: with a limit of
			// 1,000,000, a fileLength of 990,000 and 10,000 unflushed bytes, the sum reaches the
			// limit, so the file rotates before the current line is written and that line starts
			// the new file.
			bool flag = this.maxFileSize <= 0L;
			if (!flag)
			{
				flag = (this.bytesSinceFlush + this.fileLength >= this.maxFileSize);
				if (flag)
				{
					flag = (this.maxBackups <= 0);
					if (!flag)
					{
						this.DeleteOldBackups();
					}
					// Close and Open take the same lock that Write already holds; Monitor locks
					// are re-entrant, so these nested calls do not block.
					this.Close();
					StringUtil.Rp(this.C);
					this.Open();
				}
			}
		}

		private void DeleteOldBackups()
		{
			string directory = StringUtil.TJ(this.C);
			string[] array = null;
			DateTime[] array2 = null;
			int num = 0;
			array = StringUtil.NY(directory, this.GetBackupPattern());
			bool flag = array != null;
			if (flag)
			{
				num = array.Length;
				flag = (num < this.maxBackups);
				if (!flag)
				{
					array2 = new DateTime[num];
					for (int i = 0; i < num; i++)
					{
						array2[i] = File.GetLastWriteTime(array[i]);
					}
					// This is an insertion sort by last write time, oldest first, and the names
					// move together with their times.
					for (int i = 1; i < num; i++)
					{
						int j;
						for (j = i; j > 0; j--)
						{
							flag = (array2[j].CompareTo(array2[j - 1]) < 0);
							if (flag)
							{
								DateTime dateTime = array2[j];
								array2[j] = array2[j - 1];
								array2[j - 1] = dateTime;
								string text = array[j];
								array[j] = array[j - 1];
								array[j - 1] = text;
							}
							else
							{
								break;
							}
						}
					}
					// With the files sorted oldest first, indices 0 through num - maxBackups are
					// deleted, which is num - maxBackups + 1 files. Example: maxBackups 3 with 5
					// matches deletes the 3 oldest and keeps 2; fewer matches than maxBackups
					// deletes none.
					for (int i = 0; i <= num - this.maxBackups; i++)
					{
						StringUtil.TB(array[i]);
					}
				}
			}
		}

		private string GetBackupPattern()
		{
			bool flag = this.backupPattern == null;
			if (flag)
			{
				string text = StringUtil.Rx(this.C);
				HtmlWriter builder = new HtmlWriter();
				// Each '.' is written as "*." and every other character as itself, so the text
				// "app.log" gives "app*.log"; the result is cached in backupPattern.
				for (int i = 0; i < text.Length; i++)
				{
					flag = ('.' == text[i]);
					if (flag)
					{
						builder.pF("*.");
					}
					else
					{
						builder.pF(text[i]);
					}
				}
				this.backupPattern = builder.ToString();
			}
			return this.backupPattern;
		}
	}
}

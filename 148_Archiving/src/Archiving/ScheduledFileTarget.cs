/*
 * Appends log lines to a UTF-8 file at C and, when the calendar period changes, moves the finished
 * file aside under a name that carries the previous period key. RotationSchedule turns the current
 * local time into a daily, weekly or monthly key and reports when it differs from the last key
 * seen. Write checks the schedule before each line, all under the LogTarget.e lock, and flushes on
 * request or past 512000 bytes. Rotation closes the writer, archives the file and reopens it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Archiving
{
	internal sealed class ScheduledFileTarget : LogTarget
	{
		internal sealed class RotationSchedule
		{
			private static readonly string DailyFormat = "yyyy_MM_dd";

			private static readonly string WeeklyFormat = "yyyy_";

			private static readonly string MonthlyFormat = "yyyy_MM";

			private string previousKey = null;

			private string currentKey = null;

			private string format = null;

			internal RotationSchedule(string period)
			{
				// When none of the branches matches, format stays null, ComputeKey returns null
				// and AdvanceKey always returns false, so the file never rotates.
				bool flag = StringUtil.lS(period) || StringUtil.Nu("DAILY", period);
				if (flag)
				{
					this.format = ScheduledFileTarget.RotationSchedule.DailyFormat;
				}
				else
				{
					flag = StringUtil.Nu("WEEKLY", period);
					if (flag)
					{
						this.format = ScheduledFileTarget.RotationSchedule.WeeklyFormat;
					}
					else
					{
						flag = StringUtil.Nu("MONTHLY", period);
						if (flag)
						{
							this.format = ScheduledFileTarget.RotationSchedule.MonthlyFormat;
						}
					}
				}
			}

			public string GetPreviousKey()
			{
				return this.previousKey;
			}

			public bool AdvanceKey()
			{
				string text = this.ComputeKey();
				bool flag = text == null;
				bool result;
				if (flag)
				{
					result = false;
				}
				else
				{
					// The first key seen only sets currentKey and returns false, so starting up
					// does not archive the existing file.
					flag = (this.currentKey == null);
					if (flag)
					{
						this.currentKey = text;
						result = false;
					}
					else
					{
						flag = StringUtil.Nu(this.currentKey, text);
						if (flag)
						{
							result = false;
						}
						else
						{
							// Only a change of key causes rotation; previousKey keeps the period
							// just finished for the archive name.
							this.previousKey = this.currentKey;
							this.currentKey = text;
							result = true;
						}
					}
				}
				return result;
			}

			private string ComputeKey()
			{
				bool flag = this.format == null;
				string result;
				if (flag)
				{
					result = null;
				}
				else
				{
					flag = StringUtil.Nu(ScheduledFileTarget.RotationSchedule.WeeklyFormat, this.format);
					if (flag)
					{
						DateTime now = DateTime.Now;
						// Weeks begin on Monday and week 1 is the one containing January 1, so the
						// weekly key is the year, an underscore and a two-digit week number: week
						// 7 gives the suffix "07".
						int weekOfYear = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(now, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
						result = now.ToString(this.format) + weekOfYear.ToString("D2");
					}
					else
					{
						// Keys use local time from DateTime.Now, so a daily key changes at local
						// midnight, and only a Write after that point notices the change.
						result = DateTime.Now.ToString(this.format);
					}
				}
				return result;
			}
		}

		private long bytesSinceFlush;

		private ScheduledFileTarget.RotationSchedule schedule = null;

		private TextWriter writer = null;

		public ScheduledFileTarget(string logId, string location, string period, CookieCollection parameters) : base(logId, location, parameters)
		{
			this.bytesSinceFlush = 0L;
			this.schedule = new ScheduledFileTarget.RotationSchedule(period);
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
					// Rotation is checked before the line is written, so the first line of a new
					// period goes into the new file.
					this.CheckRotation();
					this.writer.WriteLine(message);
					this.bytesSinceFlush += (long)StringUtil.Bh(message).Length;
					flag2 = (!flush && this.bytesSinceFlush <= 512000L);
					if (!flag2)
					{
						this.writer.Flush();
						this.bytesSinceFlush = 0L;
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

		private void CheckRotation()
		{
			bool flag = !this.schedule.AdvanceKey();
			if (!flag)
			{
				this.Close();
				try
				{
					// Open runs in finally, so the writer is reopened even when archiving throws;
					// the exception still propagates out of Write after its lock is released.
					this.ArchiveCurrentFile();
				}
				finally
				{
					this.Open();
				}
			}
		}

		private void ArchiveCurrentFile()
		{
			ContentDetector current = new ContentDetector(this.C);
			string text = this.schedule.GetPreviousKey();
			string text2 = current.q();
			string text3 = "";
			// The previous key is joined with '-' before the first '.': "app.log" with key K gives
			// "app-K.log", "app.tar.gz" gives "app-K.tar.gz", and a name without a '.' gives
			// "app-K".
			int num = text2.IndexOf(".");
			bool flag = num > -1;
			if (flag)
			{
				text3 = StringHelper.e(text2, num + 1);
				text2 = StringHelper.b(text2, 0, num);
			}
			string text4 = text2 + "-" + text;
			flag = (text3.Length > 0);
			if (flag)
			{
				text4 = text4 + "." + text3;
			}
			ContentDetector archived = new ContentDetector(current.j(), text4);
			// current.e(archived) is called only when archived.w() is false.
			flag = !archived.w();
			if (flag)
			{
				current.e(archived);
			}
		}
	}
}

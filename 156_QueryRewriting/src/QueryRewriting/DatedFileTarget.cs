/*
 * Appends entries as UTF-8 lines to the destination file. When the calendar period reported by
 * PeriodTracker changes, it closes the file, renames it with the previous period's suffix and
 * reopens a fresh one. Every open, write and close runs under the shared sink lock. Because C#
 * locks are reentrant, the roll triggered inside WriteEntry can call OnStop and OnStart without
 * deadlocking. A roll is checked only when a line is written, so a period with no entries leaves
 * no file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
namespace QueryRewriting
{
	internal sealed class DatedFileTarget : BatchingLogSink
	{
		/// <summary>
		/// UTF-8 bytes written since the last flush, not the file's length; it only decides when to
		/// flush.
		/// </summary>
		private long m_Size;

		private PeriodTracker m_Rollover = null;

		private TextWriter m_Out = null;

		public DatedFileTarget(string fileName, string prefix, string rollInterval, RowValues providerFS) : base(fileName, prefix, providerFS)
		{
			this.m_Size = 0L;
			this.m_Rollover = new PeriodTracker(rollInterval);
		}

		protected internal override void OnStart()
		{
			// open file for logging

			lock (BatchingLogSink.SyncRoot)
			{
				if (this.m_Out == null)
				{

					this.m_Out = new StreamWriter(Destination, true, Encoding.UTF8);
					// reset file size
					this.m_Size = 0L;
				}
			}
		}

		protected internal override void WriteEntry(int type, string s, bool flush)
		{
			// output to file

			lock (BatchingLogSink.SyncRoot)
			{
				if (this.m_Out != null && s != null)
				{
					// Checked before writing, so the first line of a new period lands in the new
					// file.
					this.RollIfNeeded();
					this.m_Out.WriteLine(s);
					this.m_Size += StringUtil2.GetUtf8Bytes(s).Length;
					// Flush when asked, or once more than 512000 bytes have accumulated unflushed.
					if (flush || this.m_Size > 512000L)
					{
						this.m_Out.Flush();
						this.m_Size = 0L;
					}
				}
			}
		}

		protected internal override void OnStop()
		{
			// close file

			lock (BatchingLogSink.SyncRoot)
			{
				if (this.m_Out != null)
				{
					this.m_Out.Close();
				}
				this.m_Size = 0L;
				this.m_Out = null;
			}
		}

		private void RollIfNeeded()
		{
			if (this.m_Rollover.AdvancePeriod())
			{
				// close file
				this.OnStop();
				try
				{
					// rename the current file with the previous period's suffix
					this.move();
				}
				finally
				{
					// prepare log file, even when the rename failed
					OnStart();
				}
			}
		}

		private void move()
		{
			ConfigPath configPath = new ConfigPath(Destination);

			while (true)
			{
				string text = this.m_Rollover.GetPreviousPeriod();
				string text2 = configPath.GetName();
				string text3 = "";
				// The new name comes from splitting at the first dot: for example "app.log"
				// becomes "app-" plus the previous period plus ".log", and a name with no dot just
				// gets the suffix.
				int num = text2.IndexOf(".");
				if (num > -1)
				{
					text3 = StringHelper.SubstringFrom(text2, num + 1);
					text2 = StringHelper.Substring(text2, 0, num);
				}
				string text4 = text2 + "-" + text;
				if (text3.Length > 0)
				{
					text4 = text4 + "." + text3;
				}
				ConfigPath target = new ConfigPath(configPath.GetParent(), text4);
				// If a file for that period already exists, the current file keeps its name and
				// OnStart reopens it for appending.
				if (!StringUtil2.Exists(target))
				{
					configPath.RenameTo(target);
				}
				break;
			}
		}

		internal sealed class PeriodTracker
		{
			private string oldSuffix = null;

			private string currSuffix = null;

			private string format = null;

			internal PeriodTracker(string interval)
			{
				// An empty interval means daily. Any value other than DAILY, WEEKLY or MONTHLY
				// leaves format null, which turns rolling off.
				if (StringUtil2.IsNullOrEmpty(interval) || StringUtil2.EqualsIgnoreCase("DAILY", interval))
				{
					this.format = "yyyy_MM_dd";
					return;
				}
				if (StringUtil2.EqualsIgnoreCase("WEEKLY", interval))
				{
					this.format = "yyyy_";
					return;
				}
				if (StringUtil2.EqualsIgnoreCase("MONTHLY", interval))
				{
					this.format = "yyyy_MM";
					return;
				}
			}

			public string GetPreviousPeriod()
			{
				return this.oldSuffix;
			}

			public bool AdvancePeriod()
			{
				string text = this.GetCurrentPeriod();
				if (text == null)
				{
					return false;
				}
				// The first call only records the current period, so a roll needs a later call
				// that sees a different one.
				if (this.currSuffix == null)
				{
					this.currSuffix = text;
					return false;
				}
				if (StringUtil2.EqualsIgnoreCase(this.currSuffix, text))
				{
					return false;
				}
				this.oldSuffix = this.currSuffix;
				this.currSuffix = text;
				return true;
			}

			private string GetCurrentPeriod()
			{
				if (this.format == null)
				{
					return null;
				}
				if (StringUtil2.EqualsIgnoreCase("yyyy_", this.format))
				{
					DateTime now = DateTime.Now;
					int weekOfYear = DateTimeFormatInfo.InvariantInfo.Calendar.GetWeekOfYear(now, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
					return now.ToString(this.format) + weekOfYear.ToString("D2");
				}
				return DateTime.Now.ToString(this.format);
			}

		}
	}
}

/*
 * A file log target that starts a new file when the calendar period changes. Before each write,
 * RollingNameResolver works out the period name for the current time and compares it with the
 * stored one. On a change the file is closed, renamed with the name of the period that just ended,
 * and reopened. Writes are buffered and flushed when asked or once enough bytes build up, and all
 * writer access holds the shared LogTargetBase.e lock.
 */
using System;
using System.IO;
using System.Text;

namespace QueryRewriting {
	internal sealed class DateRollingLogTarget : LogTargetBase {
		private long pendingBytes;
		private RollingNameResolver resolver = null;
		private TextWriter writer = null;

		public DateRollingLogTarget(String pathname, String mode, String keeper, StringList2 fileOption) : base(pathname, mode, fileOption) {
			this.pendingBytes = ((long) 0);
			this.resolver = new RollingNameResolver(keeper);
		}

		protected internal override void Open() {
			lock (LogTargetBase.e) {
				if (this.writer == null) {
					this.writer = new StreamWriter(this.c, true, System.Text.Encoding.UTF8);
					this.pendingBytes = ((long) 0);
				}
			}
		}

		protected internal override void Write(int i, String s, bool b) {
			lock (LogTargetBase.e) {
				if (this.writer != null && s != null) {
					RollIfDue();
					this.writer.WriteLine(s);
					this.pendingBytes += (StringUtil.hc(s)).Length;
					// Flushes when the caller asks or when more than 512,000 bytes are pending.
					if (!b && this.pendingBytes <= 1024 * 500) {
						return;
					}
					this.writer.Flush();
					this.pendingBytes = ((long) 0);
				}
			}
		}

		protected internal override void Close() {
			lock (LogTargetBase.e) {
				if (this.writer != null) {
					this.writer.Close();
				}
				this.pendingBytes = ((long) 0);
				this.writer = null;
			}
		}

		internal sealed class RollingNameResolver {
			private String previousName = null;
			private String currentName = null;
			private String pattern = null;
			private static readonly String DailyPattern = "yyyy_MM_dd";
			private static readonly String WeeklyPattern = "yyyy_";
			private static readonly String MonthlyPattern = "yyyy_MM";

			internal RollingNameResolver(String keeper) {
				// A missing keeper or DAILY selects daily names. Any other keeper leaves the
				// pattern null, so ComputeName returns null and the file never rotates.
				if (StringUtil.uu(keeper) || (StringUtil.nk("DAILY", keeper))) {
					this.pattern = DailyPattern;
				} else if (StringUtil.nk("WEEKLY", keeper)) {
					this.pattern = WeeklyPattern;
				} else if (StringUtil.nk("MONTHLY", keeper)) {
					this.pattern = MonthlyPattern;
				}
			}

			/// <summary>
			/// Returns the period that has just ended, which ArchiveCurrentFile puts into the
			/// archive name.
			/// </summary>
			public String GetCurrentName() {
				return this.previousName;
			}

			public bool RotateIfChanged() {
				String value = ComputeName();
				if (value == null) {
					return false;
				}
				// The first call only records the period, so the file that is open at startup is
				// not archived right away.
				if (this.currentName == null) {
					this.currentName = value;
					return false;
				}
				if (StringUtil.nk(this.currentName, value)) {
					return false;
				}
				this.previousName = this.currentName;
				this.currentName = value;
				return true;
			}

			private String ComputeName() {
				if (this.pattern == null) {
					return null;
				}
				if (StringUtil.nk(WeeklyPattern, this.pattern)) {
					DateTime current = DateTime.Now;
					// Weekly names are the year, an underscore and the two-digit week number with
					// weeks starting on Monday, so week 7 ends in "_07".
					int week = System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(current, System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Monday);
					return current.ToString(this.pattern) + week.ToString("D2");
				}
				return DateTime.Now.ToString(this.pattern);
			}
		}

		private void RollIfDue() {
			if (!this.resolver.RotateIfChanged()) {
				return;
			}
			// The file is closed before the rename, and the finally block reopens it even if
			// archiving throws.
			this.Close();
			try {
				this.ArchiveCurrentFile();
			} finally {
				Open();
			}
		}

		private void ArchiveCurrentFile() {
			LogFile file = new LogFile(this.c);

			while (true) {
				String date = this.resolver.GetCurrentName();
				String fname = file.cb();
				String suffix = "";
				// Splits the name at its first dot, so "app.log.txt" with period P becomes
				// "app-P.log.txt".
				int dot = fname.IndexOf(".");
				if (dot > -1) {
					suffix = StringSlice.h(fname, dot + 1);
					fname = StringSlice.s(fname, 0, dot);
				}
				String s = fname + "-" + date;
				if (suffix.Length > 0) {
					s += "." + suffix;
				}
				LogFile file2 = new LogFile(file.cI(), s);

				if (!(StringUtil.x(file2))) {
					file.j(file2);
				}
				break;
			}
		}
	}
}

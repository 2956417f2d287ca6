/*
 * Writes log lines to a file whose name comes from a base path, the current date and a rotation
 * scheme. WriteEntry drops entries above the configured level, prefixes the source in brackets and
 * hands the text to LogFileWriter. WriteBinaryEntry first appends its bytes as hex. GetLogFileName
 * is static and is also called by DaemonStarter.
 */
using System;
using System.Globalization;

namespace App.Keyed
{
	internal class FileLogger : Log
	{
		private string fileName;
		private int level;
		private int rotationScheme;

		public FileLogger(string fileName, int level, int rotationScheme)
		{
			this.fileName = fileName;
			this.level = level;
			this.rotationScheme = rotationScheme;
		}

		public void WriteEntry(int level, string source, string message)
		{
			// Lower numbers pass: with level 1 configured, a level-2 entry is dropped.
			if (level > this.level)
			{
				return;
			}
			string file = GetCurrentFileName();
			TextBuilder builder = new TextBuilder();
			if (!StringSplitter.lt(source))
			{
				builder.eL("[").eL(source).eL("] ");
			}
			builder.eL(message);
			LogFileWriter.a(file, this.level, null).X(level, builder.ToString());
		}

		public void WriteBinaryEntry(int level, string source, string message, byte[] data)
		{
			if (level > this.level)
			{
				return;
			}
			this.WriteEntry(level, source, message + FormatBytes(data));
		}

		private string GetCurrentFileName()
		{
			return GetLogFileName(this.fileName, rotationScheme);
		}

		/// <summary>
		/// Returns an empty string for a path that fails the StringSplitter check. Otherwise it
		/// joins folder and name, then adds date parts and the extension. Scheme 2 gives
		/// base_Week_N with weeks starting on Monday, scheme 3 gives base_Mon, and anything else
		/// gives base_year_month_day with unpadded numbers.
		/// </summary>
		public static string GetLogFileName(string path, int scheme)
		{
			string[] months = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
			string result = "";
			if (StringSplitter.lt(path))
			{
				return result;
			}
			DateFormatter now = DateFormatter.q();
			int year = now.O();
			int month = now.p();
			// month is 1-based, so it indexes the names after subtracting one.
			string monthName = months[month - 1];
			int day = now.T();
			int week = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(now.eN(), CalendarWeekRule.FirstDay, DayOfWeek.Monday);
			PathUtils location = new PathUtils(path);
			string name = "";
			// A failure while extracting the name leaves it empty instead of aborting.
			try
			{
				name = StringSplitter.lv(path);
			}
			catch (Exception)
			{
			}
			string baseName = StringSplitter.lb(location.u()) + PathUtils.X() + name;
			string extension = StringSplitter.O(path);
			if (scheme == 2)
			{
				result = StringSplitter.WR(WeeklyFormat, new string[] { baseName, week.ToString(), extension });
			}
			else if (scheme == 3)
			{
				result = StringSplitter.WR(MonthlyFormat, new string[] { baseName, monthName, extension });
			}
			else
			{
				result = StringSplitter.WR(DailyFormat, new string[] { baseName ?? "", year.ToString(), month.ToString(), day.ToString(), extension });
			}
			return result;
		}

		/// <summary>
		/// Null data yields an empty suffix. Otherwise it yields a leading space and each byte as
		/// 0xNN, joined by commas; for example, {1, 255} gives " 0x01, 0xFF".
		/// </summary>
		private static string FormatBytes(byte[] data)
		{
			TextBuilder result = new TextBuilder();
			if (data == null)
			{
				result.eL("");
			}
			else
			{
				TextBuilder hex = new TextBuilder();
				for (int index = 0; index < data.Length; index++)
				{
					if (index > 0)
					{
						hex.eL(", ");
					}
					hex.eL(string.Format("0x{0:X2}", data[index]));
				}
				result.eL(" ").eL(hex.ToString());
			}
			return result.ToString();
		}

		private static string DailyFormat = "{0}_{1}_{2}_{3}{4}";
		private static string WeeklyFormat = "{0}_Week_{1}{2}";
		private static string MonthlyFormat = "{0}_{1}{2}";
	}
}

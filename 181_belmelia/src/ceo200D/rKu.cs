/*
 * Builds a snoozeReminder call for one event. EventId, dateTime and timeZone are required, and
 * dateTime is parsed by qj.w and rewritten with YE(""). The URL and JSON body are left in h and U.
 */
using System;
using System.Text;

namespace ceo200D
{
	internal class rKu : ruw
	{
		public override void jb()
		{
			string text = this.W.tD("url");
			string text2 = this.W.tD("EventId");
			string text3 = this.W.tD("dateTime");
			string text4 = this.W.tD("timeZone");
			// A missing EventId raises code 500 before the date inputs are checked.
			bool flag = text2.eL();
			if (flag)
			{
				throw rKt.B("500", "Column {0} is required", new object[]
				{
					"EventId"
				});
			}
			// Both dateTime and timeZone must pass; if either satisfies eL, the "Columns {0} are
			// required" error is raised.
			flag = (!text3.eL() && !text4.eL());
			if (!flag)
			{
				throw rKt.B("500", "Columns {0} are required", new object[]
				{
					"DateTime and TimeZone"
				});
			}
			qj reminderTime = qj.w(text3);
			text3 = reminderTime.YE("");
			// The reformatted dateTime and the timeZone are both escaped before being placed
			// inside newReminderTime.
			string post_bin = "{ \n \"newReminderTime\": { \n \"dateTime\": \" " + rKu.EscapeJson(text3) + "\", \n \"timeZone\": \"" + rKu.EscapeJson(text4) + "\" \n }\n}";
			this.h = string.Concat(new string[]
			{
				text,
				this.o,
				"events/",
				text2,
				"/snoozeReminder"
			});
			this.U = post_bin;
		}
		private static string EscapeJson(string value)
		{
			if (value == null)
			{
				return "";
			}
			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ')
						{
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			return sb.ToString();
		}
	}
}

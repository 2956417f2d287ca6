/*
 * Builds an accept or decline call for one event. It reads its inputs through W.tD, checks them,
 * and leaves the request URL in h and the JSON body in U; nothing is sent here.
 */
using System.Text;

namespace ceo200D
{
	internal class rKG : ruw
	{
		public override void jb()
		{
			string text = this.W.tD("url");
			string text2 = this.W.tD("ResponseType");
			string text3 = this.W.tD("EventId");
			bool sendResponse = this.W.tD("SendResponse").rj(true);
			string text4 = this.W.tD("Comment");
			// EventId is checked first, so a call without it fails with code 500 before the
			// response type is looked at.
			bool flag = text3.eL();
			if (flag)
			{
				throw rKt.B("500", "Column {0} is required", new object[]
				{
					"EventId"
				});
			}
			// Only Accept and Decline, as matched by rp, are let through, and each becomes the
			// lowercase last segment of the URL; any other value raises code 500 naming the value.
			flag = text2.rp("Accept");
			if (flag)
			{
				text2 = "accept";
			}
			else
			{
				flag = text2.rp("Decline");
				if (flag)
				{
					text2 = "decline";
				}
				else
				{
					throw rKt.B("500", "This response type is not valid: '{0}'. Allowed responses are: Accept, Decline.", new object[]
					{
						text2
					});
				}
			}
			// For example, SendResponse true and Comment "ok" give {"sendResponse":true, then a
			// newline, then "comment": "ok" }. A Comment that satisfies eL gives just
			// {"sendResponse":true}.
			string post_bin = "{\"sendResponse\":" + (sendResponse ? "true" : "false");
			post_bin += (text4.eL() ? "}" : ", \n \"comment\": \"" + rKG.EscapeJson(text4) + "\" }");
			this.h = string.Concat(new string[]
			{
				text,
				this.o,
				"events/",
				text3,
				"/",
				text2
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

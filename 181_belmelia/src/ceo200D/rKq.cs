/*
 * Builds a reply to one message. The URL is url, o, messages/, MessageId and /reply, with All
 * appended when toAll passes rj(false). U gets {"comment":"..."}, and a null Comment gives an
 * empty comment string.
 */
using System.Text;

namespace ceo200D
{
	internal class rKq : ruw
	{
		public override void jb()
		{
			string text = this.W.tD("url");
			string text2 = this.W.tD("Comment");
			bool replyAll = this.W.tD("toAll").rj(false);
			string text3 = this.W.tD("MessageId");
			// The comment is escaped first, so an input of say "hi" becomes {"comment":"say
			// \"hi\""}.
			string post_bin = "{\"comment\":\"" + rKq.EscapeJson(text2) + "\"}";
			this.h = string.Concat(new string[]
			{
				text,
				this.o,
				"messages/",
				text3,
				"/reply",
				replyAll ? "All" : ""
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

/*
 * Forwards a message by sending a JSON body to Url + "me/messages('MessageId')/forward". The body
 * holds the comment and a single recipient address, and the request carries the bearer token read
 * after d(input). The response goes into text2, while the "result" output is set to the literal
 * string "result".
 */
using System.Data.Common;
using System.Security.Cryptography;
using System.Text;

using evdefen.util;
using evdefen.security;

namespace cx160D
{
	internal class FbK : FNs, cr
	{
		public void vs(Fia input)
		{
			d(input);
			var url = input.se("Url");
			var accessToken = l.GetAttr("oauthaccesstoken");
			var recipients = input.se("ToRecipients");
			var comment = input.se("Comment");
			var messageId = input.se("MessageId");
			var http = new Fso(U);
			string text;
			// ToRecipients is written as one address, with no splitting on separators.
			text = "{\"Comment\":\"" + JsonEscape(comment) + "\", \"ToRecipients\": [{\"EmailAddress\": {\"Address\":\"" + JsonEscape(recipients) + "\"}}]}";
			string text2 = "";
			http.k("Authorization", "Bearer " + accessToken);
			http.k("Accept", "application/json");
			http.z("application/json");
			http.t(text);
			http.U(url + "me/messages('" + messageId + "')/forward");
			text2 = http.J();
			input.uw("result", "result");
		}

		public string iY()
		{
			string text = null;
			return text;
		}

		private static string JsonEscape(string value)
		{
			if (value == null)
			{
				return "";
			}
			var sb = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (c == '"') sb.Append("\\\"");
				else if (c == '\\') sb.Append("\\\\");
				else if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}
}

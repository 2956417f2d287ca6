/*
 * Moves a message by sending {"DestinationId": ...} to Url + "me/messages('MessageId')/move" with
 * the bearer token read after d(input). The response goes into text2, while "result" is set to the
 * literal "result".
 */
using System.Data.Common;
using System.Security.Cryptography;
using System.Text;

using evdefen.util;
using evdefen.security;

namespace cx160D
{
	internal class Fbu : FNs, cr
	{
		public void vs(Fia input)
		{
			d(input);
			var url = input.se("Url");
			var accessToken = l.GetAttr("oauthaccesstoken");
			var destinationId = input.se("DestinationId");
			var messageId = input.se("MessageId");
			var http = new Fso(U);
			string text;
			// Escaping keeps the JSON intact, so the id a"b is written as a\"b.
			text = "{\"DestinationId\":\"" + JsonEscape(destinationId) + "\"}";
			string text2 = "";
			http.k("Authorization", "Bearer " + accessToken);
			http.k("Accept", "application/json");
			http.z("application/json");
			http.t(text);
			http.U(url + "me/messages('" + messageId + "')/move");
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

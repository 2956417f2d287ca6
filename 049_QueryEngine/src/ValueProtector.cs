/*
 * Converts values to and from a wrapped text form, scheme{payload}, where the scheme picks how the
 * payload is transformed. The encoded scheme goes through StringUtil, the encrypted one through
 * Cipher2 with a key, and any other name leaves the payload unchanged. TryUnprotectWithKey
 * transforms a value and wraps it, while TryUnwrapWithKey parses the wrapper and applies the
 * reverse call. Both return false instead of throwing, and an empty scheme counts as the encrypted
 * one.
 */
using System;

namespace QueryEngine
{
	internal sealed class ValueProtector
	{
		private static string DefaultKey = "_melmetro_";
		private static string EncryptedScheme = "encrypted-dp";
		private static string EncodedScheme = "encoded-b64";
        
		public static bool TryUnprotect(string b, string c, out string d)
		{
			return TryUnprotectWithKey(b, ValueProtector.DefaultKey, c, out d);
		}

		public static bool TryUnprotectWithKey(string b, string c, string d, out string e)
		{
			e = string.Empty;
			if (string.IsNullOrEmpty(d))
			{
				d = ValueProtector.EncryptedScheme;
			}
			try
			{
				string text;
				if (string.Equals(ValueProtector.EncodedScheme, d, StringComparison.InvariantCultureIgnoreCase))
				{
					text = StringUtil.Gf(b);
				}
				else if (string.Equals(ValueProtector.EncryptedScheme, d, StringComparison.InvariantCultureIgnoreCase))
				{
					text = Cipher2.t(b, c, true);
				}
				else
				{
					// An unknown scheme leaves the value unchanged, but it is still wrapped under
					// that scheme name.
					text = b;
				}
				e = ValueProtector.WrapValue(text, d);
				return true;
			}
			catch
			{
			}
			return false;
		}

		public static bool TryUnwrap(string b, out string c)
		{
			return ValueProtector.TryUnwrapWithKey(b, ValueProtector.DefaultKey, out c);
		}

		public static bool TryUnwrapWithKey(string b, string c, out string d)
		{
			d = string.Empty;
			string text;
			string text2 = ValueProtector.ParseWrapped(b, out text);
			// A value with no scheme prefix is treated as encrypted, so the whole string goes to
			// Cipher2.p.
			if (string.IsNullOrEmpty(text))
			{
				text = ValueProtector.EncryptedScheme;
			}
			try
			{
				if (string.Equals(ValueProtector.EncodedScheme, text, StringComparison.InvariantCultureIgnoreCase))
				{
					d = StringUtil.Gk(text2);
				}
				else if (string.Equals(ValueProtector.EncryptedScheme, text, StringComparison.InvariantCultureIgnoreCase))
				{
					d = Cipher2.p(text2, c, true);
				}
				else
				{
					// Unknown schemes return the original wrapped string, not the bare payload.
					d = b;
				}
				return true;
			}
			catch
			{
			}
			return false;
		}

		public static bool IsWrapped(string b)
		{
			string text;
			ValueProtector.ParseWrapped(b, out text);
			return !string.IsNullOrEmpty(text);
		}
		
		/// <summary>
		/// Parsing first means an already wrapped value is rewrapped under the new scheme with
		/// braces; for example, old(x) with scheme s gives s{x}.
		/// </summary>
		private static string WrapValue(string b, string c)
		{
			if (string.IsNullOrEmpty(c))
			{
				return b;
			}
			string text;
			string text2 = ValueProtector.ParseWrapped(b, out text);
			return c + "{" + text2 + "}";
		}

		/// <summary>
		/// Works only when the trimmed input ends in ) or } and the matching opening bracket sits
		/// past index 0. In that case c becomes the trimmed text before the bracket and the payload
		/// is returned with surrounding quotes removed; for example, s( "abc" ) gives c = s and
		/// abc. An empty payload returns null with c still set, and any other input returns b with
		/// c null.
		/// </summary>
		private static string ParseWrapped(string b, out string c)
		{
			c = null;
			if (!string.IsNullOrEmpty(b))
			{
				string text = b.Trim();
				string text2 = null;
				string text3 = null;
				if (text.EndsWith(")"))
				{
					text2 = "(";
					text3 = ")";
				}
				if (text.EndsWith("}"))
				{
					text2 = "{";
					text3 = "}";
				}
				if (!string.IsNullOrEmpty(text2) && !string.IsNullOrEmpty(text3))
				{
					int num = text.IndexOf(text2);
					if (num > 0)
					{
						c = text.Substring(0, num).Trim();
						string text4 = text.Substring(num, text.Length - num).TrimStart(text2.ToCharArray()).TrimEnd(text3.ToCharArray()).Trim();
						if (string.IsNullOrEmpty(text4))
						{
							return null;
						}
						if (text4.Length > 2 && text4[0] == '"' && text4[text4.Length - 1] == '"')
						{
							return text4.Substring(1, text4.Length - 2);
						}
						return text4;
					}
				}
			}
			return b;
		}
	}
}

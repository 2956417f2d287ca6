/*
 * Shared helpers for the TLS code: byte labels built once from fixed strings, array concatenation,
 * alert-code names, a record-type range check, and a splitter for comma-separated
 * distinguished-name text that honors quotes and backslash escapes. HasMatchingCommonName builds
 * on that splitter to compare the first "cn=" entry with a given name.
 */
using System;

namespace App.Models
{
	internal sealed class TlsUtilities
	{
		public static byte[] MasterSecretLabel = StringUtilities.ON("master secret");
		public static byte[] ClientFinishedLabel = StringUtilities.ON("client finished");
		public static byte[] ServerFinishedLabel = StringUtilities.ON("server finished");
		public static byte[] KeyExpansionLabel = StringUtilities.ON("key expansion");
		public static byte[] ClientWriteKeyLabel = StringUtilities.ON("client write key");
		public static byte[] ServerWriteKeyLabel = StringUtilities.ON("server write key");
		public static byte[] IvBlockLabel = StringUtilities.ON("IV block");
		public static byte[] ClntTag = StringUtilities.ON("CLNT");
		public static byte[] SrvrTag = StringUtilities.ON("SRVR");

		public static uint ZeroValue = 0u;
		public static uint ErrorBaseA = 2148204801u;
		public static uint ErrorBaseB = 2148204809u;

		public TlsUtilities() {}

		internal static byte[] Concat2(byte[] a, byte[] b)
		{
			// The output holds a followed by b; a null argument throws when its Length is read.
			byte[] c = new byte[a.Length + b.Length];
			ArrayUtilities.e(a, 0, c, 0, a.Length);
			ArrayUtilities.e(b, 0, c, a.Length, b.Length);
			byte[] e = c;
			return e;
		}

		internal static byte[] Concat3(byte[] a, byte[] b, byte[] c)
		{
			byte[] e = new byte[a.Length + b.Length + c.Length];
			ArrayUtilities.e(a, 0, e, 0, a.Length);
			ArrayUtilities.e(b, 0, e, a.Length, b.Length);
			ArrayUtilities.e(c, 0, e, a.Length + b.Length, c.Length);
			byte[] g = e;
			return g;
		}

		/// <summary>
		/// Any code not listed returns the fallback string.
		/// </summary>
		internal static string GetAlertName(int a)
		{
			string b;
			switch (a)
			{
				case 0:
					b = "CLOSE_NOTIFY";
					break;
				case 10:
					b = "UNEXPECTED_MESSAGE";
					break;
				case 20:
					b = "BAD_RECORD_MAC";
					break;
				case 21:
					b = "DECRYPTION_FAILED";
					break;
				case 22:
					b = "RECORD_OVERFLOW";
					break;
				case 30:
					b = "DECOMPRESSION_FAILURE";
					break;
				case 40:
					b = "HANDSHAKE_FAILURE";
					break;
				case 41:
					b = "NO_CERTIFICATE_RESERVED";
					break;
				case 42:
					b = "BAD_CERTIFICATE";
					break;
				case 43:
					b = "UNSUPPORTED_CERTIFICATE";
					break;
				case 44:
					b = "CERTIFICATE_REVOKED";
					break;
				case 45:
					b = "CERTIFICATE_EXPIRED";
					break;
				case 46:
					b = "CERTIFICATE_UNKNOWN";
					break;
				case 47:
					b = "ILLEGAL_PARAMETER";
					break;
				case 48:
					b = "UNKNOWN_CA";
					break;
				case 49:
					b = "ACCESS_DENIED";
					break;
				case 50:
					b = "DECODE_ERROR";
					break;
				case 51:
					b = "DECRYPT_ERROR";
					break;
				case 60:
					b = "EXPORT_RESTRICTION_RESERVED";
					break;
				case 70:
					b = "PROTOCOL_VERSION";
					break;
				case 71:
					b = "INSUFFICIENT_SECURITY";
					break;
				case 80:
					b = "INTERNAL_ERROR";
					break;
				case 90:
					b = "USER_CANCELED";
					break;
				case 100:
					b = "NO_RENEGOTIATION";
					break;
				default:
					b = "UNKOWN_ALERT";
					break;
			}
			return b;
		}

		internal static bool IsValidRecordType(byte a)
		{
			bool b;
			// Accepts 20 through 23, both ends included.
			if ((a >= 20) && (a <= 23))
			{
				b = true;
			}
			else
			{
				b = false;
			}
			return b;
		}

		internal static int ParseHex(string a)
		{
			// Throws FormatException for text that is not hexadecimal.
			int b = Convert.ToInt32(a, 16);
			return b;
		}

		internal static bool IsSpecialChar(char a)
		{
			bool b;
			switch (a)
			{
				case ',':
				case '=':
				case '+':
				case '<':
				case '>':
				case '#':
				case ';':
				case '\\':
				case '"':
				case ':':
					b = true;
					break;
				default:
					b = false;
					break;
			}
			return b;
		}

		/// <summary>
		/// b builds the current item, e marks a pending backslash escape, g marks being inside
		/// double quotes, and j collects hex digits.
		/// </summary>
		internal static ObjectList SplitQuotedList(string a)
		{
			string b = "";
			ObjectList c = new ObjectList();
			bool e = false;
			bool g = false;
			string j = "";
			int m = 0;
			while (m < a.Length)
			{
				char n = a[m];
				if (!g)
				{
					if (e)
					{
						// Outside quotes, an escaped special character is taken literally;
						// otherwise two characters are read as hex, so "\2C" adds a comma.
						if (IsSpecialChar(n))
						{
							b = String.Concat(b, n);
							e = false;
						}
						else if (j.Length == 0)
						{
							j = String.Concat(j, n);
						}
						else
						{
							j = String.Concat(j, n);
							b = String.Concat(b, (char)ParseHex(j));
							e = false;
						}
					}
					else if (n == ',')
					{
						// Items are trimmed, and an empty item between two commas is still added
						// as "".
						c.Add(b.Trim());
						b = "";
					}
					else if (n == '\\')
					{
						e = true;
						j = "";
					}
					else if (n == '"')
					{
						g = true;
					}
					else
					{
						b = String.Concat(b, n);
					}
				}
				else if (!e)
				{
					// Inside quotes, commas stay part of the item and a backslash takes the next
					// character as it is; the quote marks themselves are dropped.
					if (n == '\\')
					{
						e = true;
					}
					else if (n == '"')
					{
						g = false;
					}
					else
					{
						b = String.Concat(b, n);
					}
				}
				else
				{
					b = String.Concat(b, n);
					e = false;
				}
				m++;
			}
			// A trailing empty item, such as after a final comma, is not added.
			if (b.Length > 0)
			{
				c.Add(b.Trim());
			}
			ObjectList ap = c;
			return ap;
		}

		internal static bool HasMatchingCommonName(string a, string b)
		{
			ObjectList c = SplitQuotedList(a);
			for (int e = 0; e < c.Q(); e++)
			{
				// Entries are lower-cased first, so "CN=" also matches, and only the first such
				// entry is ever compared; with no such entry the result is false.
				string g = ((string)c.r(e)).ToLower();
				if (g.StartsWith("cn="))
				{
					bool j = WildcardMatcher.i(b, StringUtilities.iN(g, 3), true);
					return j;
				}
			}
			return false;
		}
	}
}

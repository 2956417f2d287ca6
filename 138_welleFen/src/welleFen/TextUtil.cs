/*
 * String helpers for null defaulting, splitting on a set of delimiter characters with optional
 * trimming, index-range substrings, ordinal case-insensitive comparison and encoding strings to
 * bytes. Encoding falls back to the system default whenever no charset name is given.
 * GetPlainBytes picks the ASCII charset on WinCE and the Latin-1 charset elsewhere.
 */
using System;
using System.Windows.Forms;

namespace welleFen
{
	internal sealed class TextUtil : TextConstants
	{
		internal static string Utf8Charset = "UTF-8";
		internal static string DefaultCharset = TextConstants.Empty;
		internal static string AsciiCharset = "US-ASCII";
		internal static string Latin1Charset = "ISO-8859-1";
		internal static string Iso2022JpCharset = "ISO-2022-JP";
		internal static string ShiftJisCharset = "SJIS";
		internal static string DefaultCharsetAlias = TextUtil.DefaultCharset;
		internal static string AsciiCharsetAlias = TextUtil.AsciiCharset;
		/// <summary>
		/// These need the charset fields above to be set first, since static fields initialize in
		/// textual order.
		/// </summary>
		internal static byte[] CertificateBegin = TextUtil.GetPlainBytes("-----BEGIN CERTIFICATE-----");
		internal static byte[] CertificateEnd = TextUtil.GetPlainBytes("-----END CERTIFICATE-----");

		public static string OrEmpty(string b)
		{
			string c = b == null ? TextConstants.Empty : b;
			return c;
		}

		/// <summary>
		/// Each character of c is a separate delimiter. When e is true, pieces are trimmed of white
		/// space, and when f is false, empty pieces are dropped. For example, Split("a, ,b", ",",
		/// true, false) yields "a" and "b", while f true yields "a", "", "b". A null or empty b
		/// gives an empty array.
		/// </summary>
		public static string[] Split(string b, string c, bool e, bool f)
		{
			char[] h, l;
			Cid m;
			int n, s, v, w, y;
			string[] z;
			bool ab = b != null && b.Length != 0;
			if (!ab)
			{
				z = new string[0];
			}
			else
			{
				h = b.ToCharArray();
				l = c.ToCharArray();
				m = new Cid();
				n = 0;
				s = 0;
				while (s < h.Length)
				{
					v = 0;
					while (v < l.Length)
					{
						ab = !(h[s] == l[v]);
						if (!ab)
						{
							w = n;
							y = s;
							ab = !e;
							if (!ab)
							{
								while (w < y && char.IsWhiteSpace(h[w]))
								{
									w++;
								}
								while (w < y && char.IsWhiteSpace(h[y - 1]))
								{
									y--;
								}
							}
							ab = w == y && !f;
							if (!ab)
							{
								m.Add(SubstringRange(b, w, y));
							}
							// n marks where the next piece starts, just past the delimiter. The
							// break stops checking further delimiters against this character.
							n = s + 1;
							break;
						}
						v++;
					}
					s++;
				}
				// The text after the last delimiter is added only when some remains, so "a," gives
				// just "a" even when f is true.
				ab = n >= b.Length;
				if (!ab)
				{
					w = n;
					y = h.Length;
					ab = !e;
					if (!ab)
					{
						while (w < y && char.IsWhiteSpace(h[w]))
						{
							w++;
						}
						while (w < y && char.IsWhiteSpace(h[y - 1]))
						{
							y--;
						}
					}
					ab = w == y && !f;
					if (!ab)
					{
						m.Add(SubstringRange(b, w, y));
					}
				}
				z = (string[])m.ToArray(typeof(string));
			}
			return z;
		}

		public static string[] Split(string b, string c, bool e)
		{
			string[] f = TextUtil.Split(b, c, e, false);
			return f;
		}

		public static string[] Split(string b, string c)
		{
			string[] e = TextUtil.Split(b, c, false);
			return e;
		}

		public static string Slice(TextBuffer b, int c, int e)
		{
			string f = b.Substring(c, e - c);
			return f;
		}

		public static string Slice(TextBuffer b, int c)
		{
			string e = TextUtil.Slice(b, c, b.Length);
			return e;
		}

		public static string SubstringFrom(string b, int c)
		{
			string e = b.Substring(c);
			return e;
		}

		/// <summary>
		/// c is the start and e is the exclusive end, so SubstringRange("hello", 1, 3) is "el".
		/// </summary>
		public static string SubstringRange(string b, int c, int e)
		{
			string f = b.Substring(c, e - c);
			return f;
		}

		public static bool EqualsIgnoreCase(string b, string c)
		{
			bool e = TextUtil.CompareIgnoreCase(b, c) == 0;
			return e;
		}

		/// <summary>
		/// Uses an ordinal comparison, so culture does not affect the result. A null sorts before
		/// any string, and two nulls compare equal.
		/// </summary>
		public static int CompareIgnoreCase(string b, string c)
		{
			int e = string.Compare(b, c, System.StringComparison.OrdinalIgnoreCase);
			return e;
		}
		
		internal static System.Text.Encoding DefaultEncoding()
		{
			System.Text.Encoding b = System.Text.Encoding.Default;
			return b;
		}

		/// <summary>
		/// A null or empty charset name selects the system default encoding, and passing
		/// DefaultCharset gives that case.
		/// </summary>
		internal static byte[] GetBytes(string b, string c)
		{
			byte[] e;
			bool f = c != null && c.Length != 0;
			if (!f)
			{
				e = TextUtil.GetBytes(b);
			}
			else
			{
				e = System.Text.Encoding.GetEncoding(c).GetBytes(b);
			}
			return e;
		}

		internal static byte[] GetBytes(string b)
		{
			byte[] c = TextUtil.DefaultEncoding().GetBytes(b);
			return c;
		}

		internal static byte[] GetPlainBytes(string b)
		{
			byte[] c;
			bool e = !(System.Environment.OSVersion.Platform == System.PlatformID.WinCE);
			if (!e)
			{
				c = TextUtil.GetBytes(b, TextUtil.AsciiCharset);
			}
			else
			{
				c = TextUtil.GetBytes(b, TextUtil.Latin1Charset);
			}
			return c;
		}
	}
}

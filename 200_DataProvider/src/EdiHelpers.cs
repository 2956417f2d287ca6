/*
 * Static helpers for null-tolerant string comparison, splitting, padding and identifier cleanup,
 * for mapping type codes and hash names to fixed values, and for building ArchiveException
 * instances with fixed error codes. Two nulls compare equal, and a null never equals a non-null.
 * Case-insensitive comparison checks lengths first and then uses either the given culture's
 * CompareInfo or StringHelper.sj. NextUniqueKey keeps per-name counters in a caller-supplied
 * Hashtable, so repeated names get distinct suffixes across calls.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace DataProvider
{
	internal sealed class EdiHelpers
	{
		private static CultureInfo invariantCulture = CultureInfo.InvariantCulture;

		public static bool IsEmpty(string a)
		{
			bool c;
			// Only null or zero length counts as empty; a string of spaces is not empty.
			c = a == null || !(a.Length > 0);
			return c;
		}

		public static bool AreEqual(string a, string c)
		{
			bool f;
			bool g;
			// Null-safe ordinal equality: a null first argument equals only a null second one.
			g = !(a == null);
			if (!g)
			{
				f = c == null;
			}
			else
			{
				f = a.Equals(c);
			}
			return f;
		}

		public static bool EqualsIgnoreCase(string a, string c)
		{
			bool f;
			// A null culture selects the StringHelper.sj branch in EqualsIgnoreCaseCulture instead
			// of a CompareInfo comparison.
			f = EqualsIgnoreCaseCulture(a, c, (CultureInfo) null);
			return f;
		}

		public static bool EqualsIgnoreCaseInvariant(string a, string c)
		{
			bool f;
			f = EqualsIgnoreCaseCulture(a, c, invariantCulture);
			return f;
		}

		public static bool EqualsIgnoreCaseCulture(string a, string c, CultureInfo f)
		{
			bool g;
			bool i;
			// If either side is null, the result is true only when both are null.
			i = a != null && c != null;
			if (!i)
			{
				g = a == c;
			}
			else
			{
				// Strings of different length are never equal here, even if a culture's comparison
				// would treat them as equal.
				i = a.Length == c.Length;
				if (!i)
				{
					g = false;
				}
				else
				{
					i = !(f == null);
					if (!i)
					{
						g = StringHelper.sj(a, c);
					}
					else
					{
						g = f.CompareInfo.Compare(a, c, CompareOptions.IgnoreCase) == 0;
					}
				}
			}
			return g;
		}

		public static string ToLowerInvariant(string a)
		{
			string c;
			bool f;
			f = a == null;
			if (!f)
			{
				c = a.ToLower(invariantCulture);
			}
			else
			{
				c = null;
			}
			return c;
		}

		public static int ParseInt(string a)
		{
			int c;
			// Convert.ToInt32 returns 0 for null, throws FormatException on non-numeric text and
			// throws OverflowException outside the int range.
			c = Convert.ToInt32(a);
			return c;
		}

		public static string IntToString(int a)
		{
			string c;
			c = a.ToString();
			return c;
		}

		/// <summary>
		/// Case-insensitive map of a data type code to a number: DT 5, TM 6, R 7, ID 1, AN 3, A 2,
		/// B 8, any code starting with N (such as "N", "N2") 4, and anything else 0.
		/// </summary>
		public static int GetFieldTypeCode(string a)
		{
			int c;
			bool f;
			a = a.ToUpper(CultureInfo.InvariantCulture);
			f = !a.Equals("DT");
			if (!f)
			{
				c = 5;
			}
			else
			{
				f = !a.Equals("TM");
				if (!f)
				{
					c = 6;
				}
				else
				{
					f = !a.Equals("R");
					if (!f)
					{
						c = 7;
					}
					else
					{
						f = !a.Equals("ID");
						if (!f)
						{
							c = 1;
						}
						else
						{
							f = !a.Equals("AN");
							if (!f)
							{
								c = 3;
							}
							else
							{
								f = !a.Equals("A");
								if (!f)
								{
									c = 2;
								}
								else
								{
									f = !a.Equals("B");
									if (!f)
									{
										c = 8;
									}
									else
									{
										f = !a.StartsWith("N", StringComparison.Ordinal);
										if (!f)
										{
											c = 4;
										}
										else
										{
											c = 0;
										}
									}
								}
							}
						}
					}
				}
			}
			return c;
		}

		/// <summary>
		/// Null is treated as empty and returns "". Any other input is lower-cased and its name or
		/// dotted identifier is mapped to a canonical spelling, else ArchiveException 1099 is
		/// thrown. For example, "SHA256" becomes "sha256" and returns "sha-256". Note that "sha1"
		/// has no hyphen while the SHA-2 names keep one.
		/// </summary>
		public static string NormalizeHashName(string a)
		{
			bool g;
			string c;
			string f;
			c = null;
			g = !(a == null);
			if (!g)
			{
				a = "";
			}
			a = ToLowerInvariant(a);
			g = !a.Equals("");
			if (!g)
			{
				c = "";
			}
			else
			{
				g = !a.Equals("sha1") && !a.Equals("sha-1") && !a.Equals("1.3.14.3.2.26");
				if (!g)
				{
					c = "sha1";
				}
				else
				{
					g = !a.Equals("md5") && !a.Equals("1.2.840.113549.2.5");
					if (!g)
					{
						c = "md5";
					}
					else
					{
						g = !a.Equals("sha-256") && !a.Equals("sha256") && !a.Equals("2.16.840.1.101.3.4.2.1");
						if (!g)
						{
							c = "sha-256";
						}
						else
						{
							g = !a.Equals("sha-384") && !a.Equals("sha384") && !a.Equals("2.16.840.1.101.3.4.2.2");
							if (!g)
							{
								c = "sha-384";
							}
							else
							{
								g = !a.Equals("sha-512") && !a.Equals("sha512") && !a.Equals("2.16.840.1.101.3.4.2.3");
								if (!g)
								{
									c = "sha-512";
								}
								else
								{
									g = !a.Equals("sha-224") && !a.Equals("sha224") && !a.Equals("2.16.840.1.101.3.4.2.4");
									if (!g)
									{
										c = "sha-224";
									}
									else
									{
										throw new ArchiveException(1099, "Unsupported hash algorithm.");
									}
								}
							}
						}
					}
				}
			}
			f = c;
			return f;
		}

		/// <summary>
		/// Empty input returns an empty array. Each separator at index n adds StringHelper.yN(a, l,
		/// n) and moves l past it. After the loop, one more call covers the remainder only when l
		/// is below the length, so "A*B*" gives two entries, not three.
		/// </summary>
		public static string[] SplitOn(string a, char c)
		{
			ArrayList i;
			string[] f;
			int g;
			int l;
			int n;
			char o;
			string[] t;
			f = new string[0];
			g = a.Length;
			bool u;
			u = g > 0;
			if (!u)
			{
				t = f;
			}
			else
			{
				i = new ArrayList();
				l = 0;
				n = 0;
				while (n < g)
				{
					o = a[n];
					u = !(o == c);
					if (!u)
					{
						i.Add(StringHelper.yN(a, l, n));
						l = n + 1;
					}
					n += 1;
				}
				u = l >= g;
				if (!u)
				{
					i.Add(StringHelper.yN(a, l, g));
				}
				t = (string[]) i.ToArray(typeof (string));
			}
			return t;
		}

		/// <summary>
		/// Adds one leading zero when the number's text is a single character: ("X", 5) gives "X05"
		/// and ("X", 12) gives "X12", while -5 is two characters and gives "X-5".
		/// </summary>
		public static string ConcatTwoDigitNumber(string a, int c)
		{
			string f;
			string g;
			bool i;
			f = IntToString(c);
			i = !(f.Length == 1);
			if (!i)
			{
				f = "0" + f;
			}
			g = a + f;
			return g;
		}

		public static bool IsAsciiDigit(char a)
		{
			bool c;
			// ASCII range only, unlike IsDigitChar, which uses char.IsDigit and also accepts other
			// Unicode decimal digits.
			c = a >= '0' && !(a > '9');
			return c;
		}

		/// <summary>
		/// An empty string has no non-digit, so it returns true.
		/// </summary>
		public static bool IsDigits(string a)
		{
			bool f;
			bool g;
			int c;
			c = 0;
			f = true;
			while (c < a.Length)
			{
				g = IsAsciiDigit(a[c]);
				if (!g)
				{
					f = false;
					break;
				}
				c += 1;
			}
			return f;
		}

		public static bool IsWhitespace(char a)
		{
			bool c;
			c = char.IsWhiteSpace(a);
			return c;
		}

		/// <summary>
		/// The table maps a base name to a stored int counter. With f true, the counter is
		/// incremented and appended directly: "N1", then "N2". With f false, the first call returns
		/// the name unchanged and stores 2, and later calls return "N_2", "N_3" and so on.
		/// </summary>
		public static string NextUniqueKey(Hashtable a, string c, bool f)
		{
			object l;
			int g;
			string i;
			string n;
			bool o;
			g = 0;
			i = c;
			l = SystemUtils.SyncGet((IDictionary) a, (object) c);
			o = l == null;
			if (!o)
			{
				g = (int) l;
			}
			o = !f;
			if (!o)
			{
				g += 1;
				i = c + g;
			}
			else
			{
				o = g == 0;
				if (!o)
				{
					i = c + "_" + g;
				}
				else
				{
					g = 1;
				}
				g += 1;
			}
			l = g;
			SystemUtils.SyncSet((IDictionary) a, (object) c, l);
			n = i;
			return n;
		}

		public static string PadNumber(int a, char c, int f)
		{
			string g;
			g = PadLeft(a.ToString(), c, f);
			return g;
		}

		/// <summary>
		/// Left-pads to total width f; input already at or beyond f is returned unchanged, never
		/// cut. PadLeft("7", '0', 3) gives "007".
		/// </summary>
		public static string PadLeft(string a, char c, int f)
		{
			int g;
			int l;
			string i;
			int n;
			string o;
			g = a.Length;
			bool t;
			t = g < f;
			if (!t)
			{
				o = a;
			}
			else
			{
				i = "";
				l = 0;
				n = f - g;
				while (l < n)
				{
					i += c;
					l += 1;
				}
				o = i + a;
			}
			return o;
		}

		public static string ConcatZeroPadded(string a, int c)
		{
			string f;
			f = a + PadNumber(c, '0', 2);
			return f;
		}

		public static string ToIdentifier(string a)
		{
			string c;
			c = SanitizeIdentifier(a, '_');
			return c;
		}

		/// <summary>
		/// Null or empty input gives "". When the first character is neither '_' nor a letter, c is
		/// written first. Every character, the first included, is then kept if it is a letter,
		/// digit, '-', '_' or '.', and otherwise becomes '_' regardless of c. Example with '_': "9
		/// a" gives "_9_a".
		/// </summary>
		public static string SanitizeIdentifier(string a, char c)
		{
			bool o;
			char g;
			int i;
			int l;
			string n;
			o = !IsEmpty(a);
			if (!o)
			{
				n = "";
			}
			else
			{
				StringBuilder f1;
				f1 = new StringBuilder();
				g = a[0];
				o = g == '_' || IsLetter(g);
				if (!o)
				{
					f1.Append(c);
				}
				o = !IsLetter(g) && !IsDigitChar(g) && g != '-' && g != '_' && !(g == '.');
				f1.Append(o ? '_' : g);
				i = a.Length;
				l = 1;
				while (l < i)
				{
					g = a[l];
					o = !IsLetter(g) && !IsDigitChar(g) && g != '-' && g != '_' && !(g == '.');
					if (!o)
					{
						f1.Append(g);
					}
					else
					{
						f1.Append('_');
					}
					l += 1;
				}
				n = f1.ToString();
			}
			return n;
		}

		public static bool IsValidDate(string a, string c)
		{
			try
			{
				// A null provider means the current culture; any exception, including one for null
				// arguments, yields false.
				DateTime.ParseExact(a, c, null);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// These factories only build the exception, and the caller throws it. Codes are shared:
		/// 1011 for a missing element, component or field value, and 1020 for both composite
		/// mismatches.
		/// </summary>
		public static ArchiveException SegmentNotDefinedError(string a)
		{
			ArchiveException c;
			c = new ArchiveException(1004, "The segment with tag " + a + " is not defined in the specified schema.");
			return c;
		}

		public static ArchiveException ErrorFromMessage(string a)
		{
			ArchiveException c;
			c = new ArchiveException(1010, a);
			return c;
		}

		public static ArchiveException MissingElementError(string a, int c)
		{
			int i;
			ArchiveException f;
			i = 1011;
			f = new ArchiveException(i, "Segment " + a + " does not have an element at position " + c);
			return f;
		}

		public static ArchiveException CompositeElementError(string a, int c)
		{
			int i;
			ArchiveException f;
			i = 1020;
			f = new ArchiveException(i, "Element at position " + c + " in segment " + a + " is a composite structure.");
			return f;
		}

		public static ArchiveException NonCompositeElementError(string a, int c)
		{
			int i;
			ArchiveException f;
			i = 1020;
			f = new ArchiveException(i, "Element at position " + c + " in segment " + a + " is not a composite structure.");
			return f;
		}

		public static ArchiveException MissingComponentError(string a, int c)
		{
			int i;
			ArchiveException f;
			i = 1011;
			f = new ArchiveException(i, "Element " + a + " does not have a component at position " + c);
			return f;
		}

		public static ArchiveException MissingFieldValueError(string a, string c)
		{
			ArchiveException f;
			f = new ArchiveException(1011, "Segment " + a + " does not have a value for field " + c);
			return f;
		}

		public static ArchiveException ValidationError(string a)
		{
			ArchiveException c;
			c = new ArchiveException(1044, a);
			return c;
		}

		public static bool IsValidUom(string a)
		{
			bool c;
			c = new FileHandle(a).H();
			return c;
		}

		public static bool IsLetter(char a)
		{
			bool c;
			c = char.IsLetter(a);
			return c;
		}

		public static bool IsDigitChar(char a)
		{
			bool c;
			c = char.IsDigit(a);
			return c;
		}

		/// <summary>
		/// Never returns: an IOException becomes code 1000 and anything else becomes 1099, both
		/// keeping the original as the inner exception and reusing its message.
		/// </summary>
		public static ArchiveException WrapException(Exception a)
		{
			bool c;
			c = !(a is System.IO.IOException);
			if (!c)
			{
				throw new ArchiveException(a, 1000, a.Message);
			}
			else
			{
				throw new ArchiveException(a, 1099, a.Message);
			}
		}

		public static void TruncateBuilder(StringBuilder a, int c)
		{
			// Setting Length truncates; ParserBase passes 0 to clear its buffer without allocating
			// a new one.
			a.Length = c;
		}
	}
}

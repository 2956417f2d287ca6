/*
 * Static helpers shared across the namespace: null-safe and case-insensitive string comparison,
 * number and padding conversions, splitting, name sanitizing, counter-based name generation, and
 * hash algorithm name normalization. It also maps type codes to numeric categories and builds IUF
 * exceptions with fixed error codes and standard messages. Every member is static and the only
 * state is a cached invariant culture, so calls need no particular order.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace fi240Q
{
	sealed class IsK
	{
		public static bool F(string value)
		{
			return (value == null) || (value.Length <= 0);
		}

		/// <summary>
		/// Null-safe ordinal equality: two nulls are equal, and a null never equals a non-null.
		/// </summary>
		public static bool v(string first, string second)
		{
			return (first == null) ? (second == null) : (first.Equals(second));
		}

		// Case-insensitive comparison.
		public static bool o(string first, string second)
		{
			return F(first, second, null);
		}

		// Case-insensitive comparison.
		public static bool m(string first, string second)
		{
			return F(first, second, invariantCulture);
		}

		/// <summary>
		/// Strings of different lengths are reported unequal before any culture rule is applied. A
		/// null culture uses KWe.FY instead of CompareInfo, which is what the overload o relies on.
		/// </summary>
		public static bool F(string first, string second, CultureInfo culture)
		{
			if ((first == null) || (second == null))
			{
				return (first == second);
			}
			if (!(first.Length == second.Length))
			{
				return false;
			}
			if (culture == null)
			{
				return KWe.FY(first, second);
			}
			return (0 == culture.CompareInfo.Compare(first, second, CompareOptions.IgnoreCase));
		}

		// Convert the string to lowercase using the invariant culture.
		public static string k(string value)
		{
			return value == null ? null : value.ToLower(invariantCulture);
		}

		// Convert a decimal string to an integer.
		public static int v(string value)
		{
			return Convert.ToInt32(value);
		}

		public static string h(int value)
		{
			return value.ToString();
		}

		/// <summary>
		/// The code is upper-cased with the invariant culture first, so "nm" becomes "NM" and
		/// returns 4. Exact codes are checked before the "N" prefix test, and any other code
		/// returns 0. A null argument throws when ToUpper is called.
		/// </summary>
		public static int B(string type)
		{
			type = type.ToUpper(CultureInfo.InvariantCulture);
			if (type.Equals("DT"))
			{
				return 5;
			}
			if (type.Equals("TM"))
			{
				return 6;
			}
			if (type.Equals("R"))
			{
				return 7;
			}
			if (type.Equals("ID"))
			{
				return 1;
			}
			if (type.Equals("AN"))
			{
				return 3;
			}
			if (type.Equals("A"))
			{
				return 2;
			}
			if (type.Equals("B"))
			{
				return 8;
			}
			if (type.StartsWith("N", StringComparison.Ordinal))
			{
				// "N", "NM", "N+" etc. all fall under this category.
				return 4;
			}
			return 0;
		}

		/// <summary>
		/// Accepts a name or OID in any case and returns one canonical lowercase name. For example,
		/// "SHA256" lowercases to "sha256" and returns "sha-256". Null and empty both return an
		/// empty string, and anything unrecognised throws IUF 1099.
		/// </summary>
		public static string A(string name)
		{
			String result = null;
			if (name == null)
			{
				name = "";
			}
			name = k(name);
			if (name.Equals(""))
			{
				result = "";
			}
			else if (name.Equals("sha1") || name.Equals("sha-1") || name.Equals("1.3.14.3.2.26"))
			{
				result = "sha1";
			}
			else if (name.Equals("md5") || name.Equals("1.2.840.113549.2.5"))
			{
				result = "md5";
			}
			else if (name.Equals("sha-256") || name.Equals("sha256") || name.Equals("2.16.840.1.101.3.4.2.1"))
			{
				result = "sha-256";
			}
			else if (name.Equals("sha-384") || name.Equals("sha384") || name.Equals("2.16.840.1.101.3.4.2.2"))
			{
				result = "sha-384";
			}
			else if (name.Equals("sha-512") || name.Equals("sha512") || name.Equals("2.16.840.1.101.3.4.2.3"))
			{
				result = "sha-512";
			}
			else if (name.Equals("sha-224") || name.Equals("sha224") || name.Equals("2.16.840.1.101.3.4.2.4"))
			{
				result = "sha-224";
			}
			else
			{
				throw new IUF(1099, "Unsupported hash algorithm.");
			}
			return result;
		}

		/// <summary>
		/// Each separator adds one part, and the text after the last separator is added only when
		/// some remains. So "a,b," gives two parts and "a,,b" gives three. An empty input returns
		/// an empty array, and a null input throws.
		/// </summary>
		public static string[] y(string value, char separator)
		{
			string[] empty = new string[0];
			int length = value.Length;
			if (length <= 0)
			{
				return empty;
			}
			System.Collections.ArrayList parts = new System.Collections.ArrayList();
			int start = 0;
			for (int index = 0; index < length; index++)
			{
				char ch;
				if ((ch = value[index]) == separator)
				{
					parts.Add(KWe.OO(value, start, index));
					start = index + 1;
				}
			}
			if (start < length)
			{
				parts.Add(KWe.OO(value, start, length));
			}
			return (string[])parts.ToArray(typeof(string));
		}

		/// <summary>
		/// Zero-pads only a one-character number, so ("X", 5) gives "X05" while ("X", 12) gives
		/// "X12". Because "-5" is already two characters, a negative number is never padded.
		/// </summary>
		public static string j(string prefix, int number)
		{
			string text = h(number);
			if (text.Length == 1)
			{
				text = '0' + text;
			}
			return prefix + text;
		}

		// Determines if the character is an ASCII numeric digit.
		public static bool T(char ch)
		{
			return ((ch >= '0') && (ch <= '9'));
		}

		// Check if a string consists of only numbers.
		public static bool o(string value)
		{
			for (int index = 0; index < value.Length; index++)
			{
				if (!T(value[index]))
				{
					return false;
				}
			}
			return true;
		}

		// Determines if the character is a white space character.
		public static bool n(char ch)
		{
			return (Char.IsWhiteSpace(ch));
		}

		/// <summary>
		/// The counter for each name lives in the table, read through KWN.C and written back
		/// through KWN.v. With alwaysNumber, repeated calls give name1, name2, and so on. Otherwise
		/// the first call returns the bare name and stores 2, so the next call returns name_2 and
		/// stores 3.
		/// </summary>
		public static string k(Hashtable counters, string name, bool alwaysNumber)
		{
			string result;
			int count = 0;
			result = name;
			object stored = KWN.C(counters, name);
			if (stored != null)
			{
				count = ((int)stored);
			}
			if (alwaysNumber)
			{
				count++;
				result = name + count;
			}
			else
			{
				if (count != 0)
				{
					result = name + "_" + count;
				}
				else
				{
					count = 1;
				}
				count++;
			}
			stored = count;
			KWN.v(counters, name, stored);
			return result;
		}

		public static string v(int number, char pad, int width)
		{
			return IsK.h(number + "", pad, width);
		}

		/// <summary>
		/// Left-pads to the width, so (7 as "7", '0', 3) gives "007". Values already at or over the
		/// width are returned unchanged.
		/// </summary>
		public static string h(string value, char pad, int width)
		{
			int length = value.Length;
			if (length >= width)
			{
				return value;
			}
			string padding = "";
			for (int i = 0; i < width - length; i++)
			{
				padding = padding + pad;
			}
			return padding + value;
		}

		public static string p(string prefix, int number)
		{
			return prefix + v(number, '0', 2);
		}

		// Replace characters other than letters, digits, '-', '_' and '.' with underscore ('_') characters. If the first character is neither a letter nor an underscore, an underscore is prepended.

		public static string x(string value)
		{
			return Q(value, '_');
		}

		/// <summary>
		/// The prefix argument is used only for the character inserted before a leading non-letter;
		/// invalid characters later in the string always become '_'. For example, "1a b" gives
		/// "_1a_b", and null or empty input returns "".
		/// </summary>
		public static string Q(string value, char prefix)
		{
			if (F(value))
			{
				return "";
			}
			StringBuilder sb = new StringBuilder();
			char ch = value[0];
			if ((ch != '_') && !e(ch))
			{
				sb.Append(prefix);
			}
			sb.Append(ch);
			int length = value.Length;
			for (int i = 1; i < length; i++)
			{
				ch = value[i];
				if (e(ch) || Q(ch) || (ch == '-') || (ch == '_') || (ch == '.'))
				{
					sb.Append(ch);
				}
				else
				{
					sb.Append('_');
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// A null format provider means the current culture applies. Any exception, including one
		/// for a null value, is turned into false.
		/// </summary>
		public static bool x(string value, string format)
		{
			try
			{
				DateTime.ParseExact(value, format, null);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		// Get a segment not found exception with standard message.
		public static IUF y(string tag)
		{
			return new IUF(1004, "The segment with tag " + tag + " is not defined in the specified schema.");
		}

		// Get an element not found exception with the given message.
		public static IUF C(string message)
		{
			return new IUF(1010, message);
		}

		// Get an element not found exception with a standard message.
		public static IUF C(string tag, int position)
		{
			return new IUF(1011, "Segment " + tag + " does not have an element at position " + position);
		}

		// Get a use of composite structure exception.
		public static IUF n(string tag, int position)
		{
			return new IUF(1020, "Element at position " + position + " in segment " + tag + " is a composite structure.");
		}

		/// <summary>
		/// Uses the same code, 1020, as n; only the message wording differs.
		/// </summary>
		public static IUF Wv(string tag, int position)
		{
			return new IUF(1020, "Element at position " + position + " in segment " + tag + " is not a composite structure.");
		}

		public static IUF Wo(string element, int position)
		{
			return new IUF(1011, "Element " + element + " does not have a component at position " + position);
		}

		public static IUF Wm(string tag, string field)
		{
			return new IUF(1011, "Segment " + tag + " does not have a value for field " + field);
		}

		public static IUF m(string message)
		{
			return new IUF(1044, message);
		}

		public static bool g(string value)
		{
			return new KUd(value).I();
		}

		// Determines if the character is a letter.
		public static bool e(char ch)
		{
			return Char.IsLetter(ch);
		}

		// Determines if the character is a digit.
		public static bool Q(char ch)
		{
			return Char.IsDigit(ch);
		}

		// Wraps an exception in an IUF and throws it.
		public static IUF z(Exception ex)
		{
			if (ex is IOException)
			{
				throw new IUF(ex, 1000, ex.Message);
			}
			throw new IUF(ex, 1099, ex.Message);
		}


		/// <summary>
		/// Setting Length truncates the builder in place; Ist calls this with 0 to empty its parse
		/// buffer.
		/// </summary>
		public static void Wy(StringBuilder sb, int length)
		{
			sb.Length = length;
		}

		private static CultureInfo invariantCulture = CultureInfo.InvariantCulture;


	}
}

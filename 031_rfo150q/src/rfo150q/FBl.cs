/*
 * Provides string helpers for the CSV code: literal replace-all, null-or-empty tests, boxed-int
 * unboxing, sanitizing names and quoting fields. Its typed comparison converts each string to a
 * double, else a DateTime, else keeps it as text. Conversions are memoized in a cache the caller
 * owns, so repeated filter and sort comparisons over the same values parse each distinct string
 * once.
 */
namespace rfo150q
{
	using System;
	using System.Text;

	internal class FBl
	{
		// A replace all
		public static string Q(string source, string oldValue, string newValue)
		{
			string result = source.Replace(oldValue, newValue) ;
			return result ;
		}

		public static int U(object value)
		{
			// Throws InvalidCastException unless value is a boxed int, which is how column indexes
			// and counts are stored.
			int number = (int) value ;
			int result = number ;
			return result ;
		}

		public static bool V(string value)
		{
			bool result = value == null || !(value.Length > 0) ;
			return result ;
		}

		// Replace characters not allowed in names with underscores
		public static string M(string name)
		{
			FwY buffer = new FwY() ;
			bool started = false ;
			char last = '.' ;
			char[] chars = name.ToCharArray() ;

			for (int index = 0 ; index < chars.Length ; index++)
			{
				char current = chars[index] ;

				// For example, "a b:c" becomes "a_b_c": both the space and the colon after a
				// letter turn into underscores. A leading colon, or one right after an underscore,
				// is kept.
				bool cond = char.IsLetterOrDigit(current) || current == '-' || current == '_' || current == ':' ;
				if (cond)
				{
					cond = !(current == ':' && started && last != '_') ;
					if (!cond)
					{
						buffer.vf('_') ;
						last = '_' ;
					}
					else
					{
						started = true;
						last = current ;
						buffer.vf(current) ;
					}
				}
				else
				{
					// A run of disallowed characters yields a single underscore.
					cond = last == '_' ;
					if (!cond)
					{
						buffer.vf('_') ;
						last = '_' ;
					}
				}
			}

			// Collapses doubled underscores left by literal underscores in the input.
			string result = FBl.Q(buffer.ToString(), "__", "_");
			return result;
		}

		private static object N(string value)
		{
			// Attempt to automatically create a double
			try
			{
				// The order matters: "5" becomes a double before any date parse is tried, and both
				// parses use the current culture.
				return double.Parse(value) ;
			}
			catch (System.Exception)
			{
				// Attempt to automatically create a date
				try
				{
					return System.DateTime.Parse(value);
				}
				catch (System.Exception)
				{
					// Plain old string
					return value ;
				}
			}
		}

		public static int N(string left, string right, FJw cache)
		{
			int result = 0;
			// A null left sorts first: -1 against a non-null right, and 0 when both are null.
			if (left == null)
			{
				if (right != null)
					result = - 1;
			}
			else
			{
				// Avoid type conversions if possible
				object leftValue = cache.ContainsKey(left) ? cache.B(left) : FBl.N(left);
				object rightValue = cache.ContainsKey(right) ? cache.B(right) : FBl.N(right);

				// Numeric?
				bool cond = leftValue is double && rightValue is double;
				if (cond)
					result = ((double) leftValue).CompareTo((double) rightValue) ;

				// Date?
				else
				{
					cond = leftValue is System.DateTime && rightValue is System.DateTime ;
					if (cond)
						result = ((System.DateTime) leftValue).CompareTo((System.DateTime) rightValue) ;

					// String.
					else
						result = left.CompareTo(right);
				}

				// Cache objects.
				cond = cache.ContainsKey(left) ;
				// The cache is keyed by the raw string, so later comparisons skip parsing.
				if (!cond)
					cache.V(left, leftValue) ;

				cond = cache.ContainsKey(right) ;
				if (!cond)
					cache.V(right, rightValue) ;
			}

			return result ;
		}

		public static string D(string value)
		{
			string result = FBl.A(value, ",") ;
			return result ;
		}

		public static string A(string value, string delimiter)
		{
			string toEscape = value;
			string[] delimiters = new string[1] {delimiter};
			string result = FBl.h(toEscape, delimiters);
			return result;
		}

		public static string h(string value, string[] delimiters)
		{
			string toEscape = value;

			for (int index = 0; index < delimiters.Length; index++)
			{
				string delimiter = delimiters[index];

				// Only the first delimiter found triggers quoting. A value that holds a quote but
				// no delimiter is returned unchanged.
				bool cond = FvE.Bj(toEscape) || !(toEscape.IndexOf(delimiter) >= 0);
				if (!cond)
				{
					FwY buffer = new FwY(toEscape.Length);
					buffer.vf("\"");
					for (int i = 0; i < toEscape.Length; ++i)
					{
						char c = toEscape[i];

						// Embedded quotes are doubled, so a,"b becomes "a,""b".
						cond = !(c == '"');
						if (!cond)
							buffer.vf("\"\"");
						else
							buffer.vf(c);
					}
					buffer.vf("\"");

					toEscape = buffer.ToString();
					break;
				}
				else
				{
					// An empty value becomes two quote characters.
					cond = !"".Equals(toEscape);
					if (!cond)
						toEscape = "\"\"";
				}
			}

			return toEscape;
		}

		private static readonly System.Text.Encoding t = System.Text.Encoding.ASCII ;
	}
}

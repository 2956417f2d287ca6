/*
 * Helpers for the CSV classes, chiefly Compare, which orders two strings as numbers, then as
 * dates, then as text, and caches each parsed form under its string.
 */
namespace dzo150j
{
	internal class CsvUtil
	{
		private static readonly System.Text.Encoding Ascii = System.Text.Encoding.ASCII;

		public static string Replace(string text, string oldValue, string newValue)
		{
			string e = text.Replace(oldValue, newValue);
			return e;
		}

		public static int ToInt(object value)
		{
			int c = (int)value;
			int d = c;
			return d;
		}

		public static bool IsNullOrEmpty(string value)
		{
			bool c = value == null || !(value.Length > 0);
			return c;
		}

		/// <summary>
		/// Tries double, then DateTime, both with the current culture, and falls back to the string
		/// itself.
		/// </summary>
		private static object ParseValue(string value)
		{
			try
			{
				return double.Parse(value);
			}
			catch (System.Exception)
			{
				try
				{
					return System.DateTime.Parse(value);
				}
				catch (System.Exception)
				{
					return value;
				}
			}
		}

		public static int Compare(string left, string right, Gaq cache)
		{
			int e = 0;
			// A null left sorts before a non-null right and equals a null right.
			if (left == null)
			{
				if (right != null)
				{
					e = -1;
				}
			}
			else
			{
				object f = cache.ContainsKey((object)left) ? cache.A(left) : ParseValue(left);
				object g = cache.ContainsKey((object)right) ? cache.A(right) : ParseValue(right);
				// Numeric comparison puts 9 before 10, which string comparison would reverse;
				// mixed kinds, such as 10 against abc, fall back to string comparison.
				if (f is double && g is double)
				{
					e = ((double)f).CompareTo((double)g);
				}
				else if (f is System.DateTime && g is System.DateTime)
				{
					e = ((System.DateTime)f).CompareTo((System.DateTime)g);
				}
				else
				{
					e = left.CompareTo(right);
				}
				if (!cache.ContainsKey((object)left))
				{
					cache.E(left, f);
				}
				if (!cache.ContainsKey((object)right))
				{
					cache.E(right, g);
				}
			}
			int i = e;
			return i;
		}
	}
}

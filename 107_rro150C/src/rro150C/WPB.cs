/*
 * Lowercases the attribute value, choosing the casing rules from the current thread's culture.
 */
namespace rro150C
{
	using System;
	using rro150k;
	using rro150V;
	using rro150s;
	using System.Globalization;
	using System.Threading;

	internal class WPB : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | tolower()]' desc='Returns the string represented by the attribute value with all characters converted to lowercase.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='A lowercase version of the attribute value.'/></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] WiParams)
		{
			// Under Turkish culture, culture-aware lowercasing maps 'I' to dotless 'ı'. Invariant
			// rules map 'I' to 'i', so 'ID' becomes 'id' here.
			if (Thread.CurrentThread.CurrentCulture.Equals(new CultureInfo("tr-TR")))
			{
				return WiString.ToLowerInvariant();
			}
			else
			{
				return WiString.ToLower();
			}
		}
	}
}

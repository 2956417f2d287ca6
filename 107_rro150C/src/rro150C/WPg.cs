namespace rro150C
{
	using rro150k;
	using rro150V;
	using rro150s;
	using System;
	using System.Globalization;
	using System.Threading;

	/// <summary>
	/// Uppercases the attribute value, choosing the casing rules from the current thread's culture.
	/// </summary>
	internal class WPg : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | toupper()]' desc='Returns the string represented by the attribute value with all characters converted to uppercase.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='An uppercase version of the attribute value.'/></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] WiParams)
		{
			// Under Turkish culture, culture-aware uppercasing maps 'i' to dotted 'İ'. Invariant
			// rules map 'i' to 'I', so 'id' becomes 'ID' here.
			if (Thread.CurrentThread.CurrentCulture.Equals(new CultureInfo("tr-TR")))
			{
				return WiString.ToUpperInvariant();
			}
			else
			{
				return WiString.ToUpper();
			}

		}
	}
}

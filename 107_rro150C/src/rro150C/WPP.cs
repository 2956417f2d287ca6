/*
 * Parses the attribute value as a date, with an optional input format in args[0], and returns
 * WiDate.v() converted to a string by WIS.dm.
 */
namespace rro150C
{
	using System;
	using rro150k;
	using rro150V;
	using rro150Q;
	using rro150s;
	using rro150F;

	internal class WPP : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "()]' desc='Returns the year component of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The year.'/></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] args)
		{

			try
			{
				string WiInputFormat = null;
				if (args != null && args.Length > 0)
				{

					WiInputFormat = args[0];

				}

				WIB WiDate = WIS.c(WiString, WIB.h(), WiInputFormat);

				return WIS.dm(WiDate.v());
			}
			catch (Exception e)
			{
				throw new CodedException(WIS.Px(this), WIS.Pl(e));
			}
		}
	}
}

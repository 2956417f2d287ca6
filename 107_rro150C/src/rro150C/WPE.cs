/*
 * Parses the attribute value as a date, with an optional input format from args[0]. It returns a
 * weekday number renumbered from WiDate.s() and turned into a string by WIS.dm.
 */
namespace rro150C
{
	using System;
	using rro150k;
	using rro150V;
	using rro150Q;
	using rro150s;
	using rro150F;

	internal class WPE : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "([inputformat])]' desc='Returns the day of the week as an integer where Monday is 0 and Sunday is 6.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week as an integer.' /></rsb:info>";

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

				// Shifts s() down by one and wraps -1 to 6. So an s() of 0 gives 6, 1 gives 0 and
				// 6 gives 5, which matches the descriptor's Monday 0 to Sunday 6.
				int WiDay = WiDate.s() - 1;

				if (WiDay < 0)
				{
					WiDay = 6;

				}

				return WIS.dm(WiDay);
			}
			catch (Exception e)
			{
				throw new CodedException(WIS.Px(this), WIS.Pl(e));
			}
		}
	}
}

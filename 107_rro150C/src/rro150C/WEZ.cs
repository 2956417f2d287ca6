/*
 * Parses the attribute value as a date, with an optional input format from args[0], and renders it
 * with xC using the 'file' specifier, which the descriptor calls a file time.
 */
namespace rro150C
{
	using rro150k;
	using rro150V;
	using rro150Q;
	using rro150s;
	using rro150F;
	using System;

	internal class WEZ : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | tofiletime([inputformat])]' desc='Converts a valid datetime to a valid file time value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The datetime string converted to a valid file-time string.'/></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] args)
		{

			try
			{
				string WiInputFormat = null;
				// Without arguments the input format stays null and is passed to WIS.c as null.
				if (args != null && args.Length > 0)
				{

					WiInputFormat = args[0];

				}

				WIB WiDate = WIS.c(WiString, WIB.h(), WiInputFormat);

				return WiDate.xC("file");
			}
			catch (Exception e)
			{
				throw new CodedException(WIS.Px(this), WIS.Pl(e));
			}
		}
	}
}

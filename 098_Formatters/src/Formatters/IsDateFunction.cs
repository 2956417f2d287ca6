/*
 * Implements ISDATE by trying to parse the value, with ValueNormalizer.Y when a format is supplied
 * and ValueNormalizer.s otherwise. It returns "1" if that call completes and "0" if it throws.
 */
using System;

namespace Formatters
{
	internal class IsDateFunction : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='ISDATE(date, [date_format])' desc='Returns 1 if the value is a valid date, time, or datetime value; otherwise, 0.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='date' desc='The datetime string.' req='true'/><input name='date_format' desc='The optional datetime format.' /><output desc='Returns 1 if the value is a valid date. Otherwise, 0.' xs:type='int'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 1)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "At least one parameter is required.");
			}
			if (args.Length > 2)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "You must set two parameters.");
			}
			string dateString = args[0];
			string formatString = "";
			if (args.Length > 1)
			{
				formatString = args[1];
			}
			// Null or empty text yields "0" without any parsing attempt.
			if ((dateString == null) || (dateString.Length <= 0))
			{
				return "0";
			}
			string result = "0";
			try
			{
				// The parsed results are discarded, and only whether the call throws matters; an
				// empty or null format is treated the same as no format.
				if ((formatString != null) && (formatString.Length > 0))
				{
					ValueNormalizer.Y(dateString, formatString);
				}
				else
				{
					ValueNormalizer.s(dateString);
				}
				result = "1";
			}
			catch (Exception)
			{
				result = "0";
			}
			return result;
		}
	}
}

/*
 * Implements FORMAT by first treating the value as a date, then falling back to a decimal number,
 * and finally returning the input unchanged.
 */
using System;
using System.Globalization;

namespace Formatters
{
	internal class FormatFunction : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='FORMAT(value, format)' desc='Returns the value formatted with the specified format.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='value' desc='The string to format.' req='true' /><input name='format' desc='The string specifying the syntax of the date or numeric format.' req='true'/><output desc='The formatted string.'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if ((args == null) || (args.Length != 2))
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Two parameters are required.");
			}
			string val = args[0];
			string format = args[1];
			string res;
			try
			{
				// Any exception, whether from parsing the date or from rendering it with the given
				// format, triggers the numeric fallback, so an unusable date format also lands
				// there.
				ValueNormalizer date = ValueNormalizer.s(val);
				res = date.sT(format);
			}
			catch (Exception ex)
			{
				decimal result;
				// Parsing is culture-invariant with NumberStyles.Any, but decimal.ToString(format)
				// uses the current culture, so "12.5" with "0.00" gives "12.50" only where the
				// decimal separator is a dot.
				if (decimal.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				{
					res = result.ToString(format);
				}
				else
				{
					// Text that is neither a date nor a number comes back as given, with no error.
					res = val;
				}
			}
			return res;
		}
	}
}

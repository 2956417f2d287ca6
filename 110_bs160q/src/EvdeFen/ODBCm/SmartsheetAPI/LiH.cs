/*
 * Parses the attribute value as a date and formats it again. sQ reads an optional output format
 * and an optional input format from args, passes value, Lpt.Y() and the input format to LBL.D, and
 * formats the resulting Lpt with z. Any exception along the way is rethrown as an Lva built from
 * LBL.gV(this) and LBL.gM(ex).
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class LiH : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | todate([outputformat][,inputformat])]' desc='Returns" +
				" the date specified by the attribute value formatted as specified by the par" +
				"ameter if one was provided.'><ns prefix='Date'           name=http://www" +
				".vendor.example/formatters/date /><input name='outputformat' desc='The o" +
				"ptional output format specifier. Valid specifiers include d (short da" +
				"te pattern), D (long date pattern), f (long date/short time pattern)," +
				" F (long date/time pattern), g (general short date/time pattern), G (" +
				"general short date/long time pattern), r or R (RFC1123 pattern), s (s" +
				"ortable date/time pattern), t (short time pattern), T (long time patt" +
				"ern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><input " +
				"name='inputformat' desc='The optional input format specifier. Defaul" +
				"t is autodetected.'/><output desc='The current system date formatted as specified.'/></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			String outputFormat, inputFormat;
			Lpt date;
			String result;
			try
			{
				outputFormat = null;
				inputFormat = null;
				// A null args is allowed here and leaves both formats null; args[0] is the output
				// format and args[1] the input format.
				bool skip = args == null;
				if (!skip)
				{
					skip = args.Length <= 0;
					if (!skip)
					{
						outputFormat = args[0];
					}
					skip = args.Length <= 1;
					if (!skip)
					{
						inputFormat = args[1];
					}
					// When LBL.BH(outputFormat) is true, the output format is replaced by the
					// input format, so a call with args { "", "yyyy-MM-dd" } formats with
					// "yyyy-MM-dd".
					skip = !LBL.BH(outputFormat);
					if (!skip)
					{
						outputFormat = inputFormat;
					}
				}
				// Both the parse and the format sit inside the try, so a failure in either
				// surfaces as an Lva and never as the raw exception.
				date = LBL.D(value, Lpt.Y(), inputFormat);
				result = date.z(outputFormat);
			}
			catch (Exception ex)
			{
				throw new Lva(LBL.gV(this), LBL.gM(ex));
			}
			return result;
		}
	}
}

/*
 * Implements a DATETIME2FROMPARTS-style function. Execute requires exactly eight integer strings
 * and parses each one separately, so the error names the failing field. It builds an MDateTime
 * from the first six and formats it as yyyy-MM-dd HH:mm:ss. The fraction and precision never reach
 * MDateTime; they only control a decimal suffix that is appended as text.
 */
using System;

namespace fn240G
{
	internal class DateTime2FromParts : FunctionBase, IDynamic {
		public string Info() {
			string str = "<rsb:info title='DATETIME2FROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the datetime value for the specified year, month, and day.'><ns prefix=SqlDate         name=http://www.vendor.example/formatters/string /><input name='year' desc='The integer expression specifying the year.' req=true/><input name='month' desc='The integer expression specifying the month.' req=true/><input name='day' desc='The integer expression specifying the day.' req=true/><input name='hour' desc='The integer expression specifying the hour.' req=true/><input name='minute' desc='The integer expression specifying the minute.' req=true/><input name='seconds' desc='The integer expression specifying the seconds.' req=true/><input name='fractions' desc='The integer expression specifying the fractions of the second.' req=true/><input name='precision' desc='The integer expression specifying the precision of the fraction.' req=true/><output desc='The datetime value for the specified date and time and with the specified precision.' xs:type='datetime'/></rsb:info>";
			return str;
		}

		public override string Execute(string[] parameters) {
			if (parameters.Length != 8) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "Eight parameters are required.");
			}

			// All eight values are plain Int32 text. A value that is empty, non-numeric or outside
			// the int range throws inside its own try block and is reported with that field's
			// message.
			int year, month, day, hour, minute, seconds, fraction, precision;
			try {
				year = Int32.Parse(parameters[0]);
			}
			catch (Exception) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "Year is not a valid value.");
			}
			try {
				month = Int32.Parse(parameters[1]);
			}
			catch (Exception) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "Month is not a valid value.");
			}
			try {
				day = Int32.Parse(parameters[2]);
			}
			catch (Exception) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "Day is not a valid value.");
			}
			try {
				hour = Int32.Parse(parameters[3]);
			}
			catch (Exception) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "Hour is not a valid value.");
			}
			try {
				minute = Int32.Parse(parameters[4]);
			}
			catch (Exception) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "Minutes is not a valid value.");
			}
			try {
				seconds = Int32.Parse(parameters[5]);
			}
			catch (Exception) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "Seconds is not a valid value.");
			}
			try {
				fraction = Int32.Parse(parameters[6]);
			}
			catch (Exception) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "Fraction is not valid.");
			}
			try {
				precision = Int32.Parse(parameters[7]);
			}
			catch (Exception) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "Precision parameter is not valid.");
			}
			// Range checks on month, day and the time fields are left to the MDateTime
			// constructor, and no exception from it is caught here.
			MDateTime d = new MDateTime(year, month, day, hour, minute, seconds);
			String ret = d.ToString("yyyy-MM-dd HH:mm:ss");
			// The fraction digits are fitted to the precision. Fraction 5 with precision 3 is
			// padded to 500, giving .500. Fraction 12345 with precision 3 is cut to 123. A
			// precision of 0 or below drops the suffix.
			String f = "" + fraction;
			if (precision > f.Length) {
				for (int i = precision - f.Length; i > 0; i--) {
					f = f + "0";
				}
			} else {
				if (precision <= 0) {
					f = "";
				} else {
					// Keeps the leading digits, so the cut truncates rather than rounds: 129 with
					// precision 2 gives 12.
					f = f.Substring(0, precision);
				}
			}

			// Without a suffix the result has no decimal point, e.g. 2024-03-05 10:20:30.
			if (f.Length > 0) {
				ret = ret + "." + f;
			}

			return ret;
		}
	}
}

/*
 * Implements a DATETIMEFROMPARTS-style function. Execute needs exactly seven integer strings, for
 * year through millisecond. It parses each one in its own try block so the error names the field,
 * builds an MDateTime from all seven values, and formats the result with three millisecond digits.
 */
using System;

namespace fn240G
{
	internal class DateTimeFromParts : FunctionBase, IDynamic {
		public string Info() {
			string str = "<rsb:info title='DATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute, integer_seconds, integer_milliseconds)' desc='Returns the datetime value for the specified year, month, and day.'><ns prefix=SqlDate         name=http://www.vendor.example/formatters/string /><input name='year' desc='The integer expression specifying the year.' req=true/><input name='month' desc='The integer expression specifying the month.' req=true/><input name='day' desc='The integer expression specifying the day.' req=true/><input name='hour' desc='The integer expression specifying the hour.' req=true/><input name='minute' desc='The integer expression specifying the minute.' req=true/><input name='seconds' desc='The integer expression specifying the seconds.' req=true/><input name='milliseconds' desc='The integer expression specifying the milliseconds.' req=true/><output desc='The datetime value for the specified date and time.' xs:type='datetime'/></rsb:info>";
			return str;
		}

		public override string Execute(string[] parameters) {
			// The count is checked before any parsing, so a wrong count is reported even when all
			// the values are valid.
			if (parameters.Length != 7) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "You must set seven parameters.");
			}

			// Parse failures cover empty, non-numeric and out-of-int-range text. Ranges such as
			// month 13 are not checked here and are left to the MDateTime constructor.
			int year, month, day, hour, minute, seconds, millisecond;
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
				millisecond = Int32.Parse(parameters[6]);
			}
			catch (Exception) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "Milliseconds are not a valid value.");
			}

			MDateTime d = new MDateTime(year, month, day, hour, minute, seconds, millisecond);
			// The fff pattern gives three digits, so 7 milliseconds appears as .007, e.g.
			// 2024-03-05 10:20:30.007.
			return d.ToString("yyyy-MM-dd HH:mm:ss.fff");
		}
	}
}

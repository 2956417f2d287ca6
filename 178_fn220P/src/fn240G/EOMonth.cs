/*
 * Implements an EOMONTH-style function. Execute takes a start date and an optional month offset,
 * parses both, and returns the last day of the offset month as yyyy-MM-dd.
 */
using System;

namespace fn240G
{
	internal class EOMonth : FunctionBase, IDynamic {
		public string Info() {
			string str = "<rsb:info title='EOMONTH(start_date [, integer_month_to_add ])' desc='Returns the last day of the month that contains the specified date with an optional offset.'><ns prefix=SqlDate         name=http://www.vendor.example/formatters/string /><input name='start_date' desc='The datetime expression specifying the date for which to return the last day of the month.' req=true /><input name='month_to_add' desc='The optional integer expression specifying the number of months to add to start_date.' /><output desc='The date of the last day of the month.' xs:type='date'/></rsb:info>";
			return str;
		}

		public override string Execute(string[] parameters) {
			if (parameters.Length < 1) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "At least one parameter is required.");
			}
			if (parameters.Length > 2) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "You must set two parameters.");
			}

			String startDate = parameters[0];
			String monthToAdd = "";
			if (parameters.Length > 1) {
				monthToAdd = parameters[1];
			}

			// An offset that is missing or empty stays 0, which means the month of start_date
			// itself.
			int add = 0;
			if (startDate == null || startDate.Length <= 0) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "The value for start_date is not a valid date.");
			}
			MDateTime date;
			try {
				date = MDateTime.Parse(startDate);
			}
			catch (Exception) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "The value for start_date is not a valid date.");
			}
			try {
				if (monthToAdd != null && monthToAdd.Length > 0) {
					add = Int32.Parse(monthToAdd);
				}
			}
			catch (Exception) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "The value for month_to_add must be an integer.");
			}
			// Moves one month past the target, takes day 1 of that month and steps back one day.
			// For example, 2024-01-15 with offset 1 goes to March, and 2024-03-01 minus one day
			// gives 2024-02-29. This relies on AddMonths and AddDays changing the instance, since
			// their results are not kept.
			date.AddMonths(add + 1);
			MDateTime first = new MDateTime(date.GetYear(), date.GetMonth(), 1);
			first.AddDays(-1);
			String ret = first.ToString("yyyy-MM-dd");
			return ret;
		}
	}
}

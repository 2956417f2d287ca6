/*
 * Implements a DAY function. It checks for exactly one argument, then hands the raw date string
 * and an empty option array to a shared DateConvertor and returns that converter's result
 * unchanged.
 */
using System;

namespace fn240G
{
	internal class Day : FunctionBase, IDynamic {
		/// <summary>
		/// One static converter is shared by every call and every instance.
		/// </summary>
		static DateConvertor converter = new DateConvertor();

		public string Info() {
			string str = "<rsb:info title='DAY(date)' desc='Returns the integer that specifies the day component of the specified date.'><ns prefix=SqlDate         name=http://www.vendor.example/formatters/string /><input name='date' desc='The datetime string that specifies the date.' req=true/><output desc='The integer that specifies the day of the specified date.' xs:type='int'/></rsb:info>";
			return str;
		}

		public override string Execute(string[] parameters) {
			if (parameters.Length != 1) {
				throw FnTextAlert.CreateError("DAY", "You must set one parameter.");
			}
			String val = converter.Format(parameters[0], new string[0]);
			return val;
		}
	}
}

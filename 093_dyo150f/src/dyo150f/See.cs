/*
 * Implements an end-of-month date function. aV returns XML metadata describing the call. qJ takes
 * one or two string arguments: the first becomes an Scn and the optional second becomes an integer
 * offset. It then derives a new date and formats it as yyyy-MM-dd.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace dyo150f {
	class See: YZ , Ze {
		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='EOMONTH(start_date [, integer_month_to_add ])' desc='Returns the last day of the month that contains the specified date with an optional offset.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='start_date' desc='The datetime expression specifying the date for which to return the last day of the month.' req=true /><input name='month_to_add' desc='The optional integer expression specifying the number of months to add to start_date.' /><output desc='The date of the last day of the month.' xs:type='date'/></rsb:info>";
						return params_xml;
		}

		/// <summary>Executes the function and returns the result.</summary>
		/// <param name='args'>The function's arguments.</param>
		/// <returns>The function's return value.</returns>
		public override string qJ(string[] args) {
			if(args.Length<1) {
				throw AM.B(Scj.HE(this), "At least one parameter is required.", new object[0]);
			}
			if(args.Length>2) {
				throw AM.B(Scj.HE(this), "You must set two parameters.", new object[0]);
			}
			string text = args[0];
			string value = "";
			if (args.Length > 1) {
				value = args[1];
			}
			// The offset stays 0 when the second argument is missing, null or empty, so a single
			// argument behaves like an offset of zero.
			int num = 0;
			if(text==null || text.Length<=0) {
				throw AM.B(Scj.HE(this), "The value for start_date is not a valid date.", new object[0]);
			}
			Scn time;
			try {
				time=Scn.A(text);
			}
			catch(Exception) {
				throw AM.B(Scj.HE(this), "The value for start_date is not a valid date.", new object[0]);
			}
			// int.Parse failures, including text such as 1.5 or values beyond the Int32 range, are
			// all reported as a non-integer month_to_add.
			try {
				if(value!=null && value.Length>0) {
					num = int.Parse(value);
				}
			}
			catch(Exception) {
				throw AM.B(Scj.HE(this), "The value for month_to_add must be an integer.", new object[0]);
			}
			// The offset is raised by one before o is called, so an offset of 2 passes 3. A fresh
			// Scn is then built from A(), B() and 1, and l(-1) is applied to it before formatting.
			time.o(num+1);
			Scn time2 = new Scn(time.A(), time.B(), 1);
			time2.l(-1);
			string ret=time2.AS("yyyy-MM-dd");
			return ret;
		}
	}
}

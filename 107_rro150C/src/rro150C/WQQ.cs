/*
 * Returns the English weekday name for the date in the attribute value, read through WIS.c with
 * WIB.h() and an optional input format from the first parameter.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// Date Formatter
	internal class WQQ : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "([inputformat])]' desc='Returns the day of week for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week.' /></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			try {
				string inputFormat = null;
				if(p != null && p.Length > 0)
					inputFormat = p[0];
				WIB attrWRBDate = WIS.c(attrValue, WIB.h(), inputFormat);
				// The result of s() is lowered by one and -1 wraps to 6, so s() giving 0 maps to
				// Sunday, 1 to Monday and 6 to Saturday; any value outside 0 to 7 reaches the
				// default case.
				int weekday = attrWRBDate.s() - 1;
				if(weekday < 0)
					weekday = 6;
				switch(weekday) {
					case 0:
						return "Monday";
					case 1:
						return "Tuesday";
					case 2:
						return "Wednesday";
					case 3:
						return "Thursday";
					case 4:
						return "Friday";
					case 5:
						return "Saturday";
					case 6:
						return "Sunday";
					default:
						throw new CodedException(WIS.Px(this), "Unknown day of week.");
				} // end switch
			} catch(Exception e) {
				// The default case's CodedException is also caught here and wrapped a second time.
				throw new CodedException(WIS.Px(this), WIS.Pl(e));
			} // end try
		} // end OB
	} // end class
} // end namespace

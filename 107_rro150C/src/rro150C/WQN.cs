/*
 * Returns the day of the year of the date in the attribute value as text, using Q() on the WIB
 * that WIS.c reads with WIB.h() and an optional input format.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// Date Formatter
	internal class WQN : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "([inputformat])]' desc='Returns the day of year expressed as a value between 1 and 366 for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the year.' /></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			try {
				string inputFormat = null;
				if(p != null && p.Length > 0)
					inputFormat = p[0];
				WIB attrWRBDate = WIS.c(attrValue, WIB.h(), inputFormat);
				return WIS.dm(attrWRBDate.Q());	
			} catch(Exception e) {
				// Any error while parsing or reading the day is wrapped in a CodedException with
				// the WIS.Px name and the WIS.Pl message, so callers see a single exception type.
				throw new CodedException(WIS.Px(this), WIS.Pl(e));
			} // end try
		} // end OB
	} // end class
} // end namespace

/*
 * Returns the day of the month of the date in the attribute value as text, reading the date
 * through WIS.c with WIB.h() and an optional input format from the first parameter.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// Date Formatter
	internal class WQI : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "([inputformat])]' desc='Returns the day component, expressed as a value between 1 and 31, of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the month.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			try {
				string inputFormat = null;
				if(p != null && p.Length > 0)
					inputFormat = p[0];
				WIB attrWRBDate = WIS.c(attrValue, WIB.h(), inputFormat);
				return WIS.dm(attrWRBDate.d());
			} catch(Exception e) {
				throw new CodedException(WIS.Px(this), WIS.Pl(e));
			} // end try
		} // end OB
	} // end class
} // end namespace

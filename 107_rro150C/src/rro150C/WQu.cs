/*
 * Returns the difference between the date in the attribute value and a comparison date in a chosen
 * unit. The comparison date defaults to WIB.h(). The parameters are the unit (Minute by default),
 * the comparison date and the input format, and that one format reads both dates.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// Date Formatter
	internal class WQu : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "([interval][, value][, inputformat])]' desc='Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='interval' desc='The optional interval you want the result in. Specify day, hour, minute, second, or millisecond.' default='Minute' values='Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional string representation of the date to compare with attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The difference between the two dates.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			try {
				string dt = "Minute";
				string inputFormat = null;
				WIB importDate = WIB.h();
				if(p != null) {
					if(p.Length > 0)
						dt = WIS.z(p[0], "Minute");
					// The input format is read before the comparison date so that WIB.o can use
					// it; in the reverse order the second parameter would be parsed with a null
					// format.
					if(p.Length > 2)
						inputFormat = p[2];
					if(p.Length > 1) 
						importDate = WIB.o(p[1], inputFormat);
				} // end if
				dt = dt.ToLower();
				int interval = -1;
				// The unit names map to codes 0 to 4, from day to millisecond. An unknown name
				// leaves -1, which is passed on to s() without any error being raised here.
				if(dt.Equals("day")) {
					interval = 0;
				} else if(dt.Equals("hour")) {
					interval = 1;
				} else if(dt.Equals("minute")) {
					interval = 2;
				} else if(dt.Equals("second")) {
					interval = 3;
				} else if(dt.Equals("millisecond")) {
					interval = 4;
				} // end if
				WIB attrWRBDate = WIS.c(attrValue, WIB.h(), inputFormat);
				// The result of s() on the attribute date, given the comparison date and the unit
				// code, is turned into text through WIS.@do.
				return WIS.@do(attrWRBDate.s(importDate, interval));
			} catch(Exception e) {
				throw new CodedException(WIS.Px(this), WIS.Pl(e));
			} // end try
		} // end OB
	} // end class
} // end namespace

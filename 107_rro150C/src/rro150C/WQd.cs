/*
 * Compares the date in the attribute value with a second date and returns the result of WIB.J as
 * text through WIS.dm. The second date is the first parameter read by WIB.o, used when it is
 * present and WIS.dl does not hold for it; otherwise it is WIB.h().
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// Date Formatter
	internal class WQd : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "([value][, inputformat])]' desc='Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='value' desc='The optional string representation of the date that will be compared with the attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='A signed number that will be less than 0 if date represented by attribute value is after the date represented by parameter value, 0 if they are they same, greater than 0 if  if date represented by attribute value is before the date represented by parameter value.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			try {
				WIB wRBDate = WIB.h();
				string fmt = null;
				if(p != null) {
					// One optional input format, taken from the second parameter, is passed both
					// to WIB.o and to WIS.c, so both dates are read with the same format.
					if(p.Length > 1)
						fmt = p[1];
					if(p.Length > 0 && !WIS.dl(p[0]))
						wRBDate = WIB.o(p[0], fmt);
				} // end if
				WIB attrWRBDate = WIS.c(attrValue, WIB.h(), fmt);
				return WIS.dm(attrWRBDate.J(wRBDate));
			} catch(Exception e) {
				throw new CodedException(WIS.Px(this), WIS.Pl(e));
			} // end try
		} // end OB
	} // end class
} // end namespace

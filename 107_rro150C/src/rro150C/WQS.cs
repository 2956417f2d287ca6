/*
 * Adds a signed count of one date unit to the date in the attribute value and returns the result
 * as text. The parameters are positional: the unit (Minute by default), the count (1 by default),
 * the output format and the input format. The date is read through WIS.c, changed by one WIB
 * method chosen by the unit, and then written through xC.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// Date Formatter
	internal class WQS : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "([interval][, integer_value][, outputformat][, inputformat])]' desc='Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='interval' desc='The optional interval you want to add.  Specify year, month, day, hour, minute, second, or millisecond.' default='Minute' values='Year,Month,Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional number of intervals you want to add. Can either be positive for dates in the future or negative for dates in the past.' default='1'/><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d(short date pattern), D(long date pattern), f(long date/short time pattern), F(long date/time pattern), g(general short date/time pattern), G(general short date/long time pattern), r or R(RFC1123 pattern), s(sortable date/time pattern), t(short time pattern), T(long time pattern), file(Windows file time), MM/dd/yy, etc.' /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='String representation of the modified date and time.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			try {
				string interval = "Minute";
				int value = 1;
				string outFormat = null;
				string inFormat = null;
				if(p != null) {
					if(p.Length > 0)
						interval = WIS.z(p[0], "Minute");
					if(p.Length > 1) 
						value = WIS.r(p[1], 1);
					if(p.Length > 2) 
						outFormat = p[2];
					if(p.Length > 3) 
						inFormat = p[3];
					// When WIS.dl holds for the output format, the input format is reused for
					// output. This runs only when p is not null, so with null p both formats stay
					// null.
					if(WIS.dl(outFormat))
						outFormat = inFormat;

				} // end if
				WIB wRBDate = WIS.c(attrValue, WIB.h(), inFormat);
				// Lowercasing makes the unit names case-insensitive, so "DAY" and "Day" choose the
				// same branch; an unknown name throws, and the catch below wraps that exception as
				// well.
				interval = interval.ToLower();
				if(interval.Equals("year")) {
					// The return values of these calls are discarded, and the result is read from
					// wRBDate afterwards.
					wRBDate.n(value);
				} else if(interval.Equals("month")) {
					wRBDate.i(value);
				} else if(interval.Equals("day")) {
					wRBDate.p(value);
				} else if(interval.Equals("hour")) {
					wRBDate.T(value);
				} else if(interval.Equals("minute")) {
					wRBDate.h(value);
				} else if(interval.Equals("second")) {
					wRBDate.Y(value);
				} else if(interval.Equals("millisecond")) {
					wRBDate.o(value);
				} else {
					throw new CodedException(WIS.Px(this), "Wrong interval specified.");
				} // end if
				return wRBDate.xC(outFormat);
			} catch(Exception e) {
				throw new CodedException(WIS.Px(this), WIS.Pl(e));
			} // end try
		} // end OB
	} // end class
} // end namespace

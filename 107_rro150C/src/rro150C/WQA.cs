/*
 * Formats the numeric attribute value as a grouped decimal number, with the count of digits after
 * the point taken from the first parameter, two by default.
 */
using System;
using rro150C;
using System.Globalization;
using WanEA;

namespace rro150C {
	// String Formatter
	internal class WQA : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | decimal([integer_count])]' desc='Returns the numeric value formatted as a decimal number.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed. Default is 2.' default='2'/><output desc='The original value formated as decimal.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			int count = 2;
			if(p != null && p.Length > 0)
				count = WIS.r(p[0], 2);
			double val = WIS.M(attrValue, 0);
			// A new en-US NumberFormatInfo is built on each call, so the output ignores the thread
			// culture: 1234.567 with count 2 gives "1,234.57".
			NumberFormatInfo numInfo = new CultureInfo("en-US", false).NumberFormat;
			// A negative count leaves the en-US default digit count in place.
			if(count >= 0)
				numInfo.NumberDecimalDigits = count;
			return val.ToString("N", numInfo);
		} // end OB
	} // end class
} // end namespace

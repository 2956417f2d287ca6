/*
 * Formats the numeric attribute value as currency, with the number of decimal places from the
 * first parameter, two by default.
 */
using System;
using rro150C;
using System.Globalization;
using WanEA;

namespace rro150C {
	// String Formatter
	internal class WQx : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | currency([integer_count])]' desc='Returns the numeric value formatted as currency.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The optional number specifying how many places to the right of the decimal are displayed. The default is 2.' default='2'/><output desc='The original value, formatted as currency.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			int count = 2;
			if(p != null && p.Length > 0)
				count = WIS.r(p[0], 2);
			double val = WIS.M(attrValue, 0);
			// A new en-US culture is built on each call, so the dollar sign and comma grouping
			// hold whatever the thread culture is: 1234.56 with count 1 gives "$1,234.6".
			NumberFormatInfo numInfo = new CultureInfo("en-US", false).NumberFormat;
			// A negative count keeps the en-US default of two currency decimals.
			if(count >= 0)
				numInfo.CurrencyDecimalDigits = count;
			return val.ToString("C", numInfo);
		} // end OB
	} // end class
} // end namespace

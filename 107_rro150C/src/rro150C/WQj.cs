/*
 * Divides the numeric attribute value by the first parameter, 2 by default, and returns the
 * quotient as text through WIS.dk.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// Math Formatter
	internal class WQj : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "([value])]' desc='Returns the result of dividing the numeric attribute value by the specified value of the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to divide the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of dividing the numeric attribute value with the specified parameter value.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			double val = WIS.M(attrValue, 0);
			double by = 2;
			if(p != null && p.Length > 0)
				by = WIS.M(p[0], 2);
			// The division is done in double, so a zero divisor gives infinity or NaN instead of
			// throwing; a value of 7 with no parameter gives 3.5 before WIS.dk.
			return WIS.dk(val/by);
		} // end OB
	} // end class
} // end namespace

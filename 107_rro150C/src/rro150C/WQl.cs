/*
 * Returns the first parameter when the attribute value is empty, and the value unchanged
 * otherwise.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// String Formatter
	internal class WQl : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | empty(value)]' desc='Returns the specified value if the attribute value is empty, otherwise the original attribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value'      desc='The value that will be used if the attribute is empty.' required='true' /><output desc='The result of the empty comparison.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			if(p.Length < 1)
				throw new CodedException(WIS.Px(this), "You must set one parameter.");
			// Only zero length counts as empty, so a value of one space is returned as it is.
			return (attrValue.Length <= 0 ? p[0] : attrValue);
		} // end OB
	} // end class
} // end namespace

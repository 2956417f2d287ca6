/*
 * Chooses the result by whether the attribute value is null, not whether it is empty: null gives
 * the first parameter or "", and any other value gives the second parameter or the value itself.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// String Formatter
	internal class WQo : WIj, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | def([notexists][, exists])]' desc='Checks for the existence of an attribute and returns the specified parameter value if it does not.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='notexists'    desc='The optional value to return if the attribute value does not exist.' default=''/><input name='exists' desc='The optional value to return if the original attribute exists. If not specified, the original value of the attribute is returned.'/><output desc='Returns the first parameter if the attribute does not exist, the second parameter if it does.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			// def is chosen before the null test: def(none) on "x" returns "x", and def(none, set)
			// on "x" returns "set".
			string def = p.Length < 2 ? attrValue : p[1];
			return (attrValue == null ? (p.Length < 1 ? "" : p[0]) : def);
		} // end OB
	} // end class
} // end namespace

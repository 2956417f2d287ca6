/*
 * Compares the attribute value with the first parameter and returns "true" or "false", or the
 * caller's second and third parameters in their place.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// String Formatter
	internal class WQY : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "(value[, ifequals][, ifnotequals])]' desc='Compares the attribute value with the first parameter value and returns true (or ifequals) if they are equal and false (or ifnotequals) if they are not.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='ifequals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'true' /><input name='ifnotequals' desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			string iftrue = "true";
			string iffalse = "false";
			// The comparison value is required; a call with no parameters throws a CodedException
			// with this formatter's WIS.Px name.
			if(p.Length < 1)
				throw new CodedException(WIS.Px(this), "You must set at least one parameter.");
			// Missing optional parameters keep their defaults, so equals(x, yes) returns "yes" or
			// "false".
			if(p.Length > 1)
				iftrue = p[1];
			if(p.Length > 2)
				iffalse = p[2];
			// String.Equals is ordinal and case-sensitive, so "Abc" against "abc" selects iffalse.
			return (attrValue.Equals(p[0]) ? iftrue : iffalse);
		} // end OB
	} // end class
} // end namespace

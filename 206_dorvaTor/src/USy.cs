/*
 * Formats the attribute value, after Uni.W, as an en-US grouped number with an optional count of
 * decimal places that defaults to 2.
 */
namespace dorvaTor 
{
using System;

internal class USy : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ "decimal([integer_count])]' desc='Returns the numeric value formatted as a decimal number.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed. Default is 2.' default='2'/><output desc='The original value formated as decimal.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		int ncount = 2;
		if (args != null && args.Length > 0) {
			ncount=Uni.u(args[0], 2);
		}

		double val = Uni.W(value, 0.0);

		// A fresh en-US CultureInfo without user overrides gives a writable NumberFormat that is
		// local to this call.
		System.Globalization.NumberFormatInfo m = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
		
		// A negative count keeps the culture's digits. With a count of 2, 1234.567 formats as
		// "1,234.57".
		if (ncount >= 0) {
			m.NumberDecimalDigits=ncount;
		}

		return val.ToString("N", m);
	}
}
}

/*
 * Formats the attribute value, after Uni.W, as en-US currency with an optional count of decimal
 * places that defaults to 2.
 */
namespace dorvaTor 
{
using System;

internal class USV : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ "currency([integer_count])]' desc='Returns the numeric value formatted as currency.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The optional number specifying how many places to the right of the decimal are displayed. The default is 2.' default='2'/><output desc='The original value, formatted as currency.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		int ncount = 2;
		if (args != null && args.Length > 0) {
			ncount=Uni.u(args[0], 2);
		}

		double val = Uni.W(value, 0.0);

		// A fresh en-US CultureInfo without user overrides gives a writable NumberFormat, so
		// changing its digits affects only this call.
		System.Globalization.NumberFormatInfo m = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
		
		// A negative count keeps the culture's own digits. A count of 1 turns 1234.56 into
		// "$1,234.6". Counts above 99 make this setter throw.
		if (ncount >= 0) {
			m.CurrencyDecimalDigits=ncount;
		}

		return val.ToString("C", m);
	}
}
}

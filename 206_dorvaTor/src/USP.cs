/*
 * Divides the attribute value, after Uni.W, by an optional divisor and formats the quotient
 * through Uni.MV. USk reuses this class.
 */
namespace dorvaTor 
{
using System;

internal class USP : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ Uni.fM(this) + 
			"([value])]' desc='Returns the result of dividing the numeric attribute value by the specified value of the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to divide the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of dividing the numeric attribute value with the specified parameter value.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		// Uni.W is given 0.0 for the value and 2.0 for the divisor, which matches the default of 2
		// in the help text.
		double actval = Uni.W(value, 0.0);
		double valdivider = 2.0;

		if (args != null && args.Length > 0) {
			valdivider=Uni.W(args[0], 2.0);
		}

		// Double division never throws: "9" with divisor "0" gives positive infinity, and "0" over
		// "0" gives NaN, which Uni.MV then formats.
		return Uni.MV(actval/valdivider);
	}
}
}

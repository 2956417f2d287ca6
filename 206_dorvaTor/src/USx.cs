/*
 * Centers the attribute value in a field whose width comes from args[0] through Uni.u. It pads
 * with the first character of args[1], or with a space.
 */
namespace dorvaTor 
{
using System;

internal class USx : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | center(integer_width[, character])]' desc='Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. If not specified this defaults to a space.' default=' ' /><output desc='The centered string.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		if (args.Length < 1) {
			throw new UgQ(Uni.fM(this), "You must set one parameter.");
		}

		char cPad =' ';
		if (args.Length > 1) {
			// Only the first character of args[1] is used, and an empty args[1] throws here.
			cPad = args[1][0];
		}

		// A width no greater than the value's length leaves the value unchanged.
		long w = Uni.u(args[0], 0);

		if (value.Length < w) {
			long cp = w - value.Length;

			string sPad = "";
			for (int i=0; i<(cp/2); i++) {
				sPad = sPad + cPad;
			}
			

			// sPad holds half the padding, rounded down, and an odd remainder adds one extra pad
			// on the left. "ab" with width 5 and '*' gives "**ab*", and with width 4 gives "*ab*".
			value = sPad + ((cp-(cp/2)==cp/2)?"":"" + cPad) + value + sPad;
		}

		return value;
	}
}
}

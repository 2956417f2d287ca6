/*
 * Replaces every tab in the attribute value with a fixed run of spaces, with the width taken from
 * args[0] through Uni.u and 8 otherwise.
 */
namespace dorvaTor 
{
using System;

internal class UrJ : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ "extendtabs([integer_width])]' desc='Replaces all tab characters found in the attribute value with spaces. If the tab size specified by the parameter is not given, a default tab size of 8 characters is used.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width' desc='The optional tab width, defaults to 8 if not specified.' default='8' /><output desc='The original string value with tabs replaced by space characters.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		int n = 8;

		if (args != null && args.Length > 0) {
			n = Uni.u(args[0], 8);
		}

		string newTabSpace = "";
		// Each tab becomes exactly n spaces whatever its column, so "a\tb" with 4 gives "a    b".
		// An n of zero or less simply removes the tabs.
		for (int i=0; i<n; i++) {
			newTabSpace+=" ";
		}
		
		return value.Replace("\t", newTabSpace);
	}
}
}

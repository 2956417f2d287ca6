/*
 * Tests whether the attribute value ends with the required first argument and returns one of two
 * strings the caller can choose.
 */
namespace dorvaTor 
{
using System;

internal class USt : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ "endswith(substring[, iftrue][, iffalse])]' desc='Determines whether the attribute value ends with the specified parameter. Returns true (or iftrue) if the attribute ends with the value and false (or iffalse) if not.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string expected at the end.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value ends with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not end with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		// args.Length is read first, so a null args array throws a NullReferenceException on this
		// line.
		if (args.Length < 1) {
			throw new UgQ(Uni.fM(this), "You must set at least one parameter.");
		}

		string strTrue = (args != null && args.Length > 1 ? args[1] : "true");
		string strFalse = (args != null && args.Length > 2 ? args[2] : "false");

		// String.EndsWith with a single string argument uses the current culture. An empty args[0]
		// always matches, giving strTrue.
		return (value.EndsWith(args[0]) ? strTrue : strFalse);
	}
}
}

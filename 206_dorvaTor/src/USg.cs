/*
 * Tests whether the attribute value contains the required first argument and returns one of two
 * strings the caller can choose.
 */
namespace dorvaTor 
{
using System;

internal class USg : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ Uni.fM(this) + 
			"(value[, ifcontains][, ifnotcontains])]' desc='Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to find from the attribute value.' required='true' /><input name='ifcontains'    desc='The optional value returned if the attribute value contains the parameter value.' default='true'  /><input name='ifnotcontains' desc='The optional value returned if the attribute value does not contain the parameter value.' default='false' /><output desc='The string true/false or ifcontains/ifnotcontains as described.'/></rsb:info>";
		return instruction;
	}

	/// <summary>
	/// args[1] and args[2] override "true" and "false". A null args array throws at args.Length
	/// before the UgQ check can report anything.
	/// </summary>
	public override string Ge(string value, string[] args) {
		string sTrue = "true";
		string sFalse = "false";

		if (args.Length < 1) {
			throw new UgQ(Uni.fM(this), "You must set at least one parameter.");
		}

		if (args.Length > 1) {
			sTrue = args[1];
		}

		if (args.Length > 2) {
			sFalse = args[2];
		}

		// String.IndexOf with a single string argument compares using the current culture. An
		// empty args[0] is found at index 0, so it always yields sTrue.
		string outvalue = ( value.IndexOf(args[0]) >= 0 ? sTrue : sFalse );
		
		return outvalue;
	}
}
}

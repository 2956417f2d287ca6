/*
 * Compares the attribute value with the first argument and returns one of two strings the caller
 * can choose. YB builds the help markup and Ge does the comparison.
 */
namespace dorvaTor 
{
using System;

internal class USA : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ Uni.fM(this) + 
			"(value[, ifequals][, ifnotequals])]' desc='Compares the attribute value with the first parameter value and returns true (or ifequals) if they are equal and false (or ifnotequals) if they are not.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='ifequals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'true' /><input name='ifnotequals' desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></rsb:info>";
		return instruction;
	}

	/// <summary>
	/// args[0] is required. When present, args[1] replaces the "true" result and args[2] replaces
	/// "false". Any further arguments are ignored.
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

		// String.Equals is ordinal and case-sensitive, so "abc" against "ABC" yields sFalse. A
		// null value throws here, while a null args[0] simply yields sFalse.
		string outvalue = ( value.Equals(args[0]) ? sTrue : sFalse );
		
		return outvalue;
	}
}
}

/*
 * Supplies replacement values for an attribute, treating only a null value as absent.
 */
namespace dorvaTor 
{
using System;

internal class USh : UnP, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | def([notexists][, exists])]' desc='Checks for the existence of an attribute and returns the specified parameter value if it does not.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='notexists'    desc='The optional value to return if the attribute value does not exist.' default=''/><input name='exists' desc='The optional value to return if the original attribute exists. If not specified, the original value of the attribute is returned.'/><output desc='Returns the first parameter if the attribute does not exist, the second parameter if it does.'/></rsb:info>";
		return instruction;
	}
	public override string Ge(string value, string[] args) {
		// Value "x" with args ("d") gives "x", with ("d","y") gives "y", and a null value with no
		// args gives "". An empty string counts as present.
		string second = args.Length < 2 ? value: args[1];

		return value == null ? (args.Length < 1 ? "" : args[0]) : second ;
	}
}
}

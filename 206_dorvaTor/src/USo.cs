/*
 * Replaces an empty attribute value with the required first argument. A non-empty value passes
 * through unchanged.
 */
namespace dorvaTor 
{
using System;

internal class USo : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | empty(value)]' desc='Returns the specified value if the attribute value is empty, otherwise the original attribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value'      desc='The value that will be used if the attribute is empty.' required='true' /><output desc='The result of the empty comparison.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		if (args.Length < 1) {
			throw new UgQ(Uni.fM(this), "You must set one parameter.");
		}

		// Only the length decides: a single space counts as non-empty and is kept, while a null
		// value throws.
		return (value.Length>0?value:args[0]);
	}
}
}

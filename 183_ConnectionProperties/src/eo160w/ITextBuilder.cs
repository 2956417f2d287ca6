/*
 * Contract that builds a string from arrays of names and values and returns the text it currently
 * holds.
 */
namespace eo160w
{
	internal interface ITextBuilder
	{
		string Build(string[] names, string[] values);

		string GetText();
	}
}

/*
 * Takes a key and default text and returns a string.
 */
namespace QueryRewriting {
	internal interface IStringTransform
	{
		string Localize(string key, string defaultText);
	}
}

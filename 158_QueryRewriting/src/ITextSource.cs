/*
 * Single accessor that returns text.
 */
namespace QueryRewriting {
	internal interface ITextSource
	{
		string GetText();
	}
}

/*
 * Splits text on a separator string, with a quote string.
 */
namespace QueryRewriting {
	internal interface IStringSplitter
	{
		string[] Split(string text, string separator, string quote);
	}
}

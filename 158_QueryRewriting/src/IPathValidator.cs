/*
 * Single boolean test of a string value.
 */
namespace QueryRewriting {
	internal interface IPathValidator
	{
		bool MatchesTime(string value);
	}
}

/*
 * Tests a LogFile against a string pattern.
 */
namespace QueryRewriting {
	internal interface IFileFilter
	{
		bool Matches(LogFile file, string pattern);
	}
}

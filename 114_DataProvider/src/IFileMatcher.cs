/*
 * Tests a FileEntry against a string pattern and returns a bool.
 */
namespace DataProvider
{
	internal interface IFileMatcher
	{
		bool IsMatch(FileEntry entry, string pattern);
	}
}

/*
 * Returns an int size.
 */
namespace DataProvider
{
	internal interface ISizeProvider
	{
		int GetSize();
	}
}

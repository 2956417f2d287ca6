/*
 * Holds a static byte array field, which stays null until some code assigns it.
 */
namespace DataProvider
{
	internal class Resources
	{
		internal static byte[] Data;
	}
}

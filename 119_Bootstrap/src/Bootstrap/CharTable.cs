/*
 * Holds a static character array, which is null until it is assigned.
 */
namespace Bootstrap
{
	internal sealed class CharTable
	{
		internal static char[] Chars;
	}
}

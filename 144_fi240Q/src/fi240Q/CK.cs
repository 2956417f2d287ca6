/*
 * Declares an empty abstract internal class with no members.
 */
namespace fi240Q
{
	internal abstract class CK
	{
	}
}

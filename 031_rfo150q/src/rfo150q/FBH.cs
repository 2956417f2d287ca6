/*
 * Declares an empty internal class with no members or behavior.
 */
namespace rfo150q
{
	internal class FBH
	{
	}
}

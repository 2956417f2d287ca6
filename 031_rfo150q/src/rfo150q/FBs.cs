/*
 * Empty internal class with no members, state or behavior defined.
 */
namespace rfo150q
{
	internal class FBs
	{
	}
}

/*
 * Declares an empty internal class that carries no state or logic.
 */
namespace rfo150q
{
	internal class FBr
	{
	}
}

/*
 * Empty internal class; it declares no fields, methods or behavior.
 */
namespace rfo150q
{
	internal class FBT
	{
	}
}

/*
 * Declares an empty internal class that has no fields, members or behaviour of its own.
 */
namespace jwo230I
{
	internal class DlD
	{
	}
}

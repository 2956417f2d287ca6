/*
 * Declares an empty class with no fields or methods.
 */
namespace QueryEngine
{
	class PlaceholderHelpers
	{
	}

}

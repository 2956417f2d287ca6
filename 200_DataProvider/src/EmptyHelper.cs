/*
 * Declares an empty class with no members and no behavior.
 */
namespace DataProvider
{
	class EmptyHelper
	{

	}

}

/*
 * Declares an empty class with no members or behaviour.
 */
namespace Archiving
{
	class Empty{}
}

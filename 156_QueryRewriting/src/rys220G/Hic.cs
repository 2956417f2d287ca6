/*
 * Empty class with no members.
 */
namespace rys220G
{
	class Hic
    {
    }
}

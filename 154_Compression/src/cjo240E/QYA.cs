/*
 * Declares an empty internal class with no members or behavior.
 */
namespace cjo240E
{
    internal class QYA
    {
    }
}

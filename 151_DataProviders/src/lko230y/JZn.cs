/*
 * Declares an empty class with no members.
 */
namespace lko230y
{
    internal class JZn
    {
    }
}

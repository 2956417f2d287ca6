/*
 * A class with no members except a private constructor, which stops other classes from creating
 * instances.
 */
namespace QueryRewriting
{
    internal class StaticHelpers
    {
        private StaticHelpers()
        {
        }
    }
}

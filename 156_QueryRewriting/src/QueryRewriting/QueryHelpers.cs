/*
 * Declares QueryHelpers as an internal class with no members.
 */
namespace QueryRewriting
{
    internal class QueryHelpers
    {
    }
}

/*
 * Declares an internal class NullHelper that has no members.
 */
namespace DataProvider
{
    internal class NullHelper
    {
    }
}

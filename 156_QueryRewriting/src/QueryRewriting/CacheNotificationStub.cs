/*
 * Declares an internal class that has no members of its own.
 */
namespace QueryRewriting
{
    internal class CacheNotificationStub
    {
    }
}

/*
 * An empty internal class with no members, base type or interfaces.
 */
namespace CodeMessages
{
    internal class UnusedFormatter
    {
    }
}

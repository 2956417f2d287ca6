/*
 * Placeholder type with no members or behaviour.
 */
namespace fn220P
{
    internal class EmptyModel
    {
    }
}

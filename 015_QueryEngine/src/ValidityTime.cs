/*
 * A sealed subclass of CGM with no members of its own.
 */
namespace QueryEngine
{
    internal sealed class ValidityTime : CGM
    {
    }
}

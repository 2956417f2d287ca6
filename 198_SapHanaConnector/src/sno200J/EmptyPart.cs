/*
 * Declares EmptyPart, a memberless sealed class that names no base type.
 */
namespace sno200J
{
    internal sealed class EmptyPart
    {
    }
}

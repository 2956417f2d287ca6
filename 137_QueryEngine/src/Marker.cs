/*
 * Declares an empty internal class that has no members or behavior.
 */
namespace QueryEngine
{
    internal class Marker
    {
    }
}

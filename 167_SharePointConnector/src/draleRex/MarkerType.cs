/*
 * Declares an empty internal class with no members of its own.
 */
namespace draleRex {

    internal class MarkerType
    {
    }

}

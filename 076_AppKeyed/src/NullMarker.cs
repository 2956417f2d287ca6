/*
 * Declares an empty sealed type with no members or state.
 */
namespace App.Keyed
{
    internal sealed class NullMarker
    {
    }
}

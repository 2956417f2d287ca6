/*
 * Groups two mutable integers as one reference object, visible only within this assembly.
 */
namespace DataProvider.Metadata
{
    internal sealed class Pair
    {
        public int First;

        public int Second;
    }
}

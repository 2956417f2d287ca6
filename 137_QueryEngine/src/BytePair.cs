/*
 * Holds two byte arrays, First and Second, with no behavior of its own.
 */
namespace QueryEngine
{
    internal sealed class BytePair
    {
        public byte[] First;

        public byte[] Second;
    }
}

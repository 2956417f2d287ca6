/*
 * Passes both constructor strings unchanged to the base constructor, adding nothing else.
 */
namespace cl220T
{
    internal sealed class SealedEntry : Hkb
    {
        public SealedEntry(string first, string second) : base(first, second)
        {
        }
    }
}

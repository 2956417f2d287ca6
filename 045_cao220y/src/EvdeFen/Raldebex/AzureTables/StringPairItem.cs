/*
 * Defines a sealed type that hands two strings, in order, to the YDD base constructor.
 */
namespace EvdeFen.Raldebex.AzureTables
{
    internal sealed class StringPairItem : YDD
    {
        public StringPairItem(string first, string second) : base(first, second) { }
    }
}

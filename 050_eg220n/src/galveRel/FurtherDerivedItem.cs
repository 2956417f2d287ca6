/*
 * Adds a level below DerivedItem, passing both strings through it unchanged.
 */
namespace galveRel
{
    internal class FurtherDerivedItem : DerivedItem
    {
        public FurtherDerivedItem(string first, string second) : base(first, second) { }
    }
}

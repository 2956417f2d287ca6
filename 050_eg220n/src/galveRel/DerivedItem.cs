/*
 * Forwards two strings unchanged to the base constructor and adds no members.
 */
namespace galveRel
{
    internal class DerivedItem : JIN
    {
        public DerivedItem(string first, string second) : base(first, second) { }
    }
}

/*
 * Declares a sealed item type whose constructor passes an id and name to its base.
 */
namespace App.Catalog
{
    internal sealed class NamedItem : IdentifiedBase
    {
        public NamedItem(int id, string name) : base(id, name)
        {
        }
    }
}

/*
 * Item constructible only with an id and name, forwarded to ItemBase.
 */
namespace App.Pairs
{
    internal class IdentifiedItem : ItemBase
    {
        public IdentifiedItem(int id, string name) : base(id, name)
        {
        }
    }
}

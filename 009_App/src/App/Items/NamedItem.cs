/*
 * ItemBase subtype whose only constructor requires both an id and a name, forwarded unchanged.
 */
namespace App.Items
{
    internal class NamedItem : ItemBase
    {
        
        public NamedItem(int id, string name) : base(id, name)
        {
        }
    }
}

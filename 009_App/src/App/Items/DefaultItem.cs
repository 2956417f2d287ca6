/*
 * Adds no members; each constructor passes its arguments unchanged to the matching ItemBase
 * constructor.
 */
namespace App.Items
{
    internal class DefaultItem : ItemBase
    {
        
        /// <summary>
        /// Passes the fixed value 0 to ItemBase's single-int constructor.
        /// </summary>
        public DefaultItem() : base(0)
        {
        }
        
        public DefaultItem(int id, string name) : base(id, name)
        {
        }
        
        public DefaultItem(string name) : base(name)
        {
        }
    }
}

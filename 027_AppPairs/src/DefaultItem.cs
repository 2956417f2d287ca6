/*
 * Item whose constructors all delegate to ItemBase.
 */
namespace App.Pairs
{
    internal class DefaultItem : ItemBase
    {
        /// <summary>
        /// Passes zero as the only base argument.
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

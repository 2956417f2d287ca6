/*
 * Holds a list of SqlNode items with an optional default expression. Clone2 copies the list
 * through the list's own Clone2. It clones the default value only when one is set; otherwise the
 * copy's default stays null.
 */
namespace DataProvider
{
    public class ExpressionListItem : IProvider
    {
        private readonly ItemList2<SqlNode> items;
        /// <summary>
        /// This field is not readonly because Clone2 assigns it on the copy after construction.
        /// </summary>
        private Expression defaultValue;

        public ExpressionListItem(ItemList2<SqlNode> items)
            : this(items, (Expression)null)
        {
        }

        public ExpressionListItem(ItemList2<SqlNode> items, Expression defaultValue)
        {
            this.items = items;
            this.defaultValue = defaultValue;
        }

        public ItemList2<SqlNode> GetItems()
        {
            return items;
        }

        public Expression GetDefaultValue()
        {
            return defaultValue;
        }

        public object Clone2()
        {
            ExpressionListItem copy = new ExpressionListItem((ItemList2<SqlNode>)items.Clone2());
            if (defaultValue != null)
            {
                copy.defaultValue = (Expression)defaultValue.Clone();
            }
            return copy;
        }
    }
}

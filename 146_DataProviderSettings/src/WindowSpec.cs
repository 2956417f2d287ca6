/*
 * Holds a window definition made of partition keys, order items and a window context. The
 * constructor copies both arrays into fresh lists in their given order, so later changes to the
 * arrays do not affect the spec, while the getters hand out the stored lists themselves.
 */
namespace DataProviderSettings
{
    public sealed class WindowSpec
    {
        private WindowContext context = null;

        private ColumnList<SortItem> orderItems = new ColumnList<SortItem>();

        private ColumnList<EntityLink> partitionKeys = new ColumnList<EntityLink>();
        public WindowSpec(EntityLink[] partitionKeys, SortItem[] orderItems, WindowContext context)
        {
            // Neither array may be null, since foreach over a null array throws
            // NullReferenceException.
            foreach (SortItem item in orderItems)
            {
                this.orderItems.Add(item);
            }
            foreach (EntityLink key in partitionKeys)
            {
                this.partitionKeys.Add(key);
            }
            this.context = context;
        }
        public ColumnList<SortItem> GetOrderItems()
        {
            ColumnList<SortItem> result = this.orderItems;
            return result;
        }
        public ColumnList<EntityLink> GetPartitionKeys()
        {
            ColumnList<EntityLink> result = this.partitionKeys;
            return result;
        }
        public WindowContext GetContext()
        {
            WindowContext result = this.context;
            return result;
        }
    }
}

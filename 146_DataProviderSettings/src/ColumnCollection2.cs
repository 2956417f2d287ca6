/*
 * Collects IValueTree items and calls E(true) on each one, cast to DataRowWrapper, as it is added.
 * GetItems exposes the live list, while TakeItems hands the list over and starts a new empty one.
 */
namespace DataProviderSettings
{
    internal class ColumnCollection2 : IHandler
    {
        private RowList<IValueTree> mItems = new RowList<IValueTree>();

        public void AddItem(IValueTree item)
        {
            ((DataRowWrapper)item).E(true);
            mItems.Add(item);
        }

        internal RowList<IValueTree> GetItems()
        {
            RowList<IValueTree> items = mItems;
            return items;
        }

        internal RowList<IValueTree> TakeItems()
        {
            RowList<IValueTree> items = mItems;
            mItems = new RowList<IValueTree>();
            return items;
        }
    }
}

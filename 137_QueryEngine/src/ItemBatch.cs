/*
 * Collects rows into a list and marks each one as buffered when it is added. TakeAll hands the
 * collected list to the caller and starts an empty one.
 */
namespace QueryEngine
{
    internal class ItemBatch : IItemAdder {
        // Fields
        private ItemList<IDocumentNode> items = new ItemList<IDocumentNode>();
        private int count = 0;

        // Methods
        public void AddItem(IDocumentNode item)
        {
            ((RowWrapper) item).SetBuffered(true);
            this.items.Add(item);
            this.count++;
        }

        internal ItemList<IDocumentNode> Items()
        {
            return this.items;
        }

        internal ItemList<IDocumentNode> TakeAll()
        {
            ItemList<IDocumentNode> list = this.items;
            this.items = new ItemList<IDocumentNode>();
            return list;
        }
    }
}

/*
 * Collects IStringList items, casting each one to CachedRowSource and calling F(true) on it before
 * storing it. DrainItems hands back the stored list and starts a new empty one.
 */
namespace QueryRewriting
{
    internal class ResponseCollection : IOperationHandler
    {
        public void Add(IStringList item)
        {
            ((CachedRowSource)item).F(true);
            this.items.Add(item);
            this.count++;
        }
        public ValueList<IStringList> GetItems()
        {
            ValueList<IStringList> result = this.items;
            return result;
        }
        /// <summary>
        /// A list obtained from GetItems keeps growing with later Add calls, while a drained list
        /// no longer receives them.
        /// </summary>
        public ValueList<IStringList> DrainItems()
        {
            ValueList<IStringList> drained = this.items;
            this.items = new ValueList<IStringList>();
            ValueList<IStringList> result = drained;
            return result;
        }
        private ValueList<IStringList> items = new ValueList<IStringList>();
        private int count = 0;
    }
}

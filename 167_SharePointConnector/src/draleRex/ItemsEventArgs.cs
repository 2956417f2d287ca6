/*
 * Carries a tL source and its zt items, both fixed at construction, plus Values, ResultItems and
 * ResultValues fields that stay null until set.
 */
namespace draleRex {

    public sealed class ItemsEventArgs : System.EventArgs
    {
        public readonly tL Source;
        public readonly zt[] Items;
        public ValueRow Values;
        public zt[] ResultItems;
        public ValueRow[] ResultValues;

        public ItemsEventArgs(tL source, zt[] items)
        {
            this.Source = source;
            this.Items = items;
        }
    }

}

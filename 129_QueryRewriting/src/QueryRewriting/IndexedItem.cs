namespace QueryRewriting {
    internal class IndexedItem : ItemBase {
        /// <summary>
        /// Defaults to 1, and ToString reads its current value on each call.
        /// </summary>
        internal int Index = 1;
        internal IndexedItem() {
        }
        public override string ToString() {
            // Builds a new formatter from this item and its current Index, so later Index changes
            // show up.
            ItemFormatter formatter = new ItemFormatter((ItemBase)this,Index);
            string text = formatter.ToString();
            return text;
        }
    }}

/*
 * Builds this numbered item's text by passing the item and its Level to an ItemFormatter.
 */
namespace NetSuiteConnector
{
    internal class NumberedItem : ItemBase
    {
        /// <summary>
        /// Starts at 1; each ToString call reads its current value.
        /// </summary>
        internal int Level = 1;

        internal NumberedItem()
        { }
        public override string ToString()
        {
            var ss = new ItemFormatter(this, Level);
            string r = ss.ToString();
            return r;
        }
    }
}

/*
 * Gives an item an ordinal, and builds its text from an ItemFormatter made from the item and that
 * ordinal.
 */
namespace QueryRewriting
{
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;

    internal class NumberedItem : ItemBase
    {
        /// <summary>
        /// Starts at 1 and is read on each ToString call, so later changes show up in the text.
        /// </summary>
        internal int Ordinal = 1;

        internal NumberedItem()
        {
        }

        public override string ToString()
        {
            ItemFormatter formatter = new ItemFormatter(this, this.Ordinal);
            return formatter.ToString();
        }
    }
}

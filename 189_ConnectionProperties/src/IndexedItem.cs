/*
 * Gives an item a position number and builds its text by passing both to ItemFormatter.
 */
using System;

namespace ConnectionProperties
{
    internal class IndexedItem : ItemBase
    {
        /// <summary>
        /// Numbering starts at 1, not 0.
        /// </summary>
        internal int Index = 1;
        internal IndexedItem() : base()
        {
        }
        public override string ToString()
        {
            ItemFormatter c = new ItemFormatter(this, Index);
            string f = c.ToString();
            return f;
        }
    }

}

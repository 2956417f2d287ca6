/*
 * Row of values built on EntryList that flattens nested rows as they are added and tracks a width
 * and a row limit. Snapshot copies through the virtual CreateCopy, which subclasses can override,
 * and each instance takes a sequential id from a static counter.
 */
namespace JiraConnector
{
    internal class ValueVector : EntryList<IValue>, IValueRow
    {
        private static int nextInstanceId = 0;

        private static long Prime = 4294967291L;

        private int width;

        private int maxRows = 0;

        private int instanceId = nextInstanceId++;

        /// <summary>
        /// The row limit starts equal to the width.
        /// </summary>
        public ValueVector(int width)
        {
            this.width = width;
            maxRows = width;
        }

        /// <summary>
        /// Copies the source's items, flattening any nested rows, then its width and row limit.
        /// </summary>
        protected ValueVector(IValueRow source)
        {
            foreach (IValue item in source)
            {
                AddItems(item);
            }

            width = source.GetWidth();
            maxRows = source.GetMaxRows();
        }

        public int GetWidth()
        {
            return width;
        }

        public int GetMaxRows()
        {
            return maxRows;
        }

        public void SetMaxRows(int value)
        {
            maxRows = value;
        }

        protected virtual ValueVector CreateCopy()
        {
            return new ValueVector((IValueRow)this);
        }

        public IValueRow Snapshot()
        {
            return CreateCopy();
        }

        /// <summary>
        /// An item that is itself a row contributes its values one by one instead of being added as
        /// a single item.
        /// </summary>
        public virtual void AddItems(IValue item)
        {
            IValueRow row = item as IValueRow;
            if (row != null)
            {
                foreach (IValue value in row)
                {
                    Add(value);
                }
            }
            else
            {
                Add(item);
            }
        }

        public void InsertFirst(IValue item)
        {
            InsertAt(0, item);
        }

        /// <summary>
        /// Combines item hashes with factor 31, starting from 1 and counting null as 0; items
        /// hashing to 2 and 3 give 31*(31+2)+3 = 1026.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 1;
            using (ItemEnumerator<IValue> items = GetIterator())
            {
                while (items.MoveNext())
                {
                    object item = items.Current;
                    hash = 31 * hash + (item == null ? 0 : item.GetHashCode());
                }
            }

            return hash;
        }

        /// <summary>
        /// Values at or above Prime come back unchanged; smaller ones are squared modulo Prime, and
        /// those above half of Prime return Prime minus that residue.
        /// </summary>
        private long Permute(long value)
        {
            if (value >= Prime)
            {
                return value;
            }

            long residue = value * value % Prime;
            return value <= Prime / 2L ? residue : Prime - residue;
        }

        public void AppendRows(IValueRow rows)
        {
            foreach (IValue item in rows)
            {
                AddItems(item);
            }

            width += (int)Permute(Permute(rows.GetWidth()) + 1000000L);
        }

        /// <summary>
        /// Returns the hash code of the contents, boxed as an object.
        /// </summary>
        public object GetRawValue()
        {
            return GetHashCode();
        }

        public int GetInstanceId()
        {
            return instanceId;
        }
    }
}

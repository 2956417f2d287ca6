/*
 * Wraps an IItemCollection and forwards item and metadata calls unchanged, while keeping a
 * position counter bounded by a limit. IsReadOnly and ContainsIndex first move that counter and
 * return false once the limit is reached, and IsEmpty steps it back only when the wrapped
 * collection is empty.
 */
using QueryRewriting;

namespace QueryRewriting
{
    /// <summary>
    /// <p>This class slims down a result set, as it were, without changing the
    /// meta data.</p>
    /// </summary>

    internal class LimitedCursor : IItemCollection
    {
        // Rowset to wrap
        private IItemCollection inner;
        // Max enumeration
        private int limit;
        // Iterated count
        private int position;

        public LimitedCursor(IItemCollection source, int maximum)
        {
            // A negative maximum is clamped to zero, so every forward step and every MoveTo with a
            // non-negative index then fail.
            if (maximum < 0)
                maximum = 0;
            this.inner = source;
            this.limit = maximum;
            position = 0;
        }

		/// <summary>
		/// <p>Reduces the count, never below zero.</p>
		/// </summary>
		/// <returns>true</returns>

		private bool StepBack() {
			position--;
			if (position < 0)
				position = 0;
			return true;
		}

		private bool StepForward() {
			if (position >= this.limit)
				return false;

			position++;
			return true;
		}

		private bool MoveTo(int index) {
			// A negative index is treated as -1, which sets the position to 0; with a limit of 3,
			// MoveTo(2) sets the position to 3 and succeeds, while MoveTo(3) fails and leaves the
			// position unchanged.
			if (index < 0)
				index = -1;
			if (index >= this.limit)
				return false;

			position = index + 1;
			return true;
		}

        public bool IsEmpty()
        {
            return this.inner.IsEmpty() && StepBack();
        }

        public bool IsReadOnly()
        {
            return StepForward() && this.inner.IsReadOnly();
        }

        public bool ContainsIndex(int index)
        {
            return MoveTo(index) && this.inner.ContainsIndex(index);
        }

        public void ClearItems()
        {
            this.inner.ClearItems();
        }

        public ColumnInfo2[] GetAllItems()
        {
            return this.inner.GetAllItems();
        }

        public object GetItemAt(int index)
        {
            return this.inner.GetItemAt(index);
        }

        public object GetItemPair(int first, int second)
        {
            return this.inner.GetItemPair(first, second);
        }

        public int GetItemCount()
        {
            return this.inner.GetItemCount();
        }

        public int GetItemCapacity()
        {
            return this.inner.GetItemCapacity();
        }

        public void AddItem(IMessageSink sink)
        {
            this.inner.AddItem(sink);
        }
    }
}

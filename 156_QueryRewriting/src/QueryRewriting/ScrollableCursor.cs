/*
 * Adds the ICounter members to LimitedCursor by forwarding them to the same source object. That
 * object is passed to the base class cast to IItemCollection, so it must implement both
 * interfaces. IsReset is the only member that does not forward; it always returns true.
 */
using QueryRewriting;

namespace QueryRewriting
{
    /// <summary>
    /// <p>Slims down a result set that also implements the counter interface.</p>
    /// </summary>

    internal sealed class ScrollableCursor : LimitedCursor, ICounter
    {
        private ICounter counter;
        public ScrollableCursor(ICounter source, int maximum)
            : base((IItemCollection)(object)source, maximum)
        {
            counter = source;
        }

        public bool IsAbove(int value)
        {
            return counter.IsAbove(value);
        }

        public int GetValue()
        {
            return counter.GetValue();
        }

        public void SetValue(int value)
        {
            counter.SetValue(value);
        }

        public int GetMax()
        {
            return counter.GetMax();
        }

        public bool IsFull()
        {
            return counter.IsFull();
        }

        public bool IsEmpty2()
        {
            return counter.IsEmpty2();
        }

        public bool IsReset()
        {
            return true;
        }
    }
}

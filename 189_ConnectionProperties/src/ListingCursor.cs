/*
 * Holds one listing's filter, start and end markers, depth, total count and four flags. The
 * constructor calls Reset, which sets the flags false and depth and count to 0.
 */
namespace ConnectionProperties
{
    internal sealed class ListingCursor
    {
        private TextBuilder filter = new TextBuilder();

        private bool isOpen = false;

        private bool isComplete = false;

        private bool isDescending = false;

        private bool isCached = false;

        private int depth = 0;

        private TextBuilder startMarker = new TextBuilder();

        private TextBuilder endMarker = new TextBuilder();

        private int totalCount = 0;

        public ListingCursor()
        {
            Reset();
        }

        public void Reset()
        {
            isOpen = false;
            isComplete = false;
            isDescending = false;
            isCached = false;
            depth = 0;
            totalCount = 0;
            filter.a();
            startMarker.a();
            endMarker.a();
        }

        public string Filter()
        {
            return filter.w();
        }
        public void Filter(string value)
        {
            filter.B(value);
        }
        /// <summary>
        /// The open, complete and cached flags and the total count can be set through this class
        /// but not read through it.
        /// </summary>
        public void IsOpen(bool value)
        {
            isOpen = value;
        }
        public void IsComplete(bool value)
        {
            isComplete = value;
        }
        public bool IsDescending()
        {
            return isDescending;
        }
        public void IsDescending(bool value)
        {
            isDescending = value;
        }
        public void IsCached(bool value)
        {
            isCached = value;
        }
        public int Depth()
        {
            return depth;
        }
        public void Depth(int value)
        {
            depth = value;
        }
        public string StartMarker()
        {
            return startMarker.w();
        }
        public void StartMarker(string value)
        {
            startMarker.B(value);
        }
        public string EndMarker()
        {
            return endMarker.w();
        }
        public void EndMarker(string value)
        {
            endMarker.B(value);
        }
        public void TotalCount(int value)
        {
            totalCount = value;
        }
        /// <summary>
        /// MemberwiseClone leaves clone and original sharing the three TextBuilder objects, so a
        /// filter or marker set through one shows in the other; the flags and counts are copied
        /// independently.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}

/*
 * Holds a count and an optional date string, as read from or written to a limit file.
 */
namespace QueryRewriting
{
    sealed class LimitState
    {
        public int Count;

        public string Date;

        internal LimitState(int count, string date)
        {
            this.Count = count;
            this.Date = date;
        }
    }
}

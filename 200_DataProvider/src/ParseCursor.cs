/*
 * Holds a current expression with its flag and, once SetNext is called, a next expression with two
 * more flags. Until then, next is null and both later flags are false.
 */
namespace DataProvider
{
    public sealed class ParseCursor
    {
        private Expression current;
        private bool currentFlag;
        private Expression next;
        private bool nextFlag;
        private bool endFlag;

        public ParseCursor(Expression current, bool currentFlag)
        {
            this.current = current;
            this.currentFlag = currentFlag;
        }

        /// <summary>
        /// Each call overwrites all three later fields together.
        /// </summary>
        public void SetNext(Expression next, bool nextFlag, bool endFlag)
        {
            this.next = next;
            this.nextFlag = nextFlag;
            this.endFlag = endFlag;
        }

        public bool GetCurrentFlag()
        {
            return currentFlag;
        }

        public bool GetEndFlag()
        {
            return endFlag;
        }

        public Expression GetNext()
        {
            return next;
        }

        public Expression GetCurrent()
        {
            return current;
        }

        public bool GetNextFlag()
        {
            return nextFlag;
        }
    }
}

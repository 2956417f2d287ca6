/*
 * Holds a start and end integer that cannot change after construction; nothing here checks that
 * start is not greater than end.
 */
namespace App.Keyed
{
    internal sealed class IntRange
    {
        private int start;
        private int end;

        public IntRange(int start, int end)
        {
            this.start = start;
            this.end = end;
        }

        public int GetStart()
        {
            return start;
        }

        public int GetEnd()
        {
            return end;
        }
    }
}

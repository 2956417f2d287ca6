/*
 * Holds two integers set once at construction; GetFirst and GetSecond return them unchanged.
 */
namespace rno150J
{
    internal sealed class ValuePair
    {
        private int first;
        private int second;

        public ValuePair(int first, int second)
        {
            this.first = first;
            this.second = second;
        }

        public int GetFirst()
        {
            return first;
        }

        public int GetSecond()
        {
            return second;
        }
    }
}

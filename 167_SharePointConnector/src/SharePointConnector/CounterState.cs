/*
 * Holds a mutable count and limit pair, both starting at zero.
 */
namespace SharePointConnector
{
    internal sealed class CounterState
    {
        public int Count = 0;
        public int Limit = 0;

        public CounterState()
        {
        }
    }
}

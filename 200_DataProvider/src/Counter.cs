/*
 * Holds a mutable count and limit as public fields, unchecked against each other.
 */
namespace DataProvider {
    internal sealed class Counter {
        public int Count;
        public int Limit;
    }
}

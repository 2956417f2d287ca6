/*
 * Holds a volatile stop flag that RequestStop sets and that other threads can see.
 */
namespace QuickBooksAdapter {
    internal class StopSignal {
        public void RequestStop() {
            stopRequested = true;
        }
        private volatile bool stopRequested = false;
    }
}

/*
 * Starts and stops a timer and reads the elapsed time as a long.
 */
namespace QuickBooksAdapter {
    interface ITimer {
        void Start();
        void Stop();
        long GetElapsed();
    }
}

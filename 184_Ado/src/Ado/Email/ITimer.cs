/*
 * Start, Stop, and a long elapsed value.
 */
namespace Ado.Email {
    internal interface ITimer {
        void Start();
        void Stop();
        long GetElapsed();
    }
}

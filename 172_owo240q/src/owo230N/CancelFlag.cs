/*
 * Holds a one-way cancellation flag that Cancel sets; volatile makes that write visible to other
 * threads.
 */
namespace owo230N {
    internal class CancelFlag {
        public void Cancel() {
            cancelled = true;
        }
        private volatile bool cancelled = false;
    }
}

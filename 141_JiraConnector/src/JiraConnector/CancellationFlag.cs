/*
 * Holds a volatile flag that Cancel sets to true.
 */
namespace JiraConnector {
    internal class CancellationFlag {
        public void Cancel() {
            cancelled = true;
        }

        private volatile bool cancelled = false;
    }
}

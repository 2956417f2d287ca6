/*
 * Keeps the settings from the most recent SetRequest call; each call replaces the previous value.
 */
namespace CrmConnector {
    internal sealed class RequestHolder : IOperationCallback {
        public ClientSettings Request;
        public void SetRequest(ClientSettings settings) {
            Request = settings;
        }
        public RequestHolder() {
        }
    }
}

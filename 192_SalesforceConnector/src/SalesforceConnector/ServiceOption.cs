/*
 * Plain holder that pairs an option key and value with an enabled flag.
 */
namespace SalesforceConnector {
    internal sealed class ServiceOption {
        public string Key;
        public string Value;
        public bool IsEnabled;
    }
}

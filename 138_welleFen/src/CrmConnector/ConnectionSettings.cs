/*
 * Plain holder of connection-related strings. Every field starts as "", so none is null until
 * something assigns null to it.
 */
namespace CrmConnector {
    internal sealed class ConnectionSettings {
        public string Caller = "";
        public string Domain = "";
        public string Username = "";
        public string Kind = "";
        public string Secret = "";
        public string FilterText = "";
        public string QueryText = "";
        public string Path = "";
        public string Json = "";
        public string Body = "";
        public string Mode = "";
        public string Window = "";
        public string Header = "";
        public ConnectionSettings() {
        }
    }
}

namespace NetSuiteConnector {
    /// <summary>
    /// One keyword and its value, as read from a connection string.
    /// </summary>
    internal sealed class ConnectionStringNode {
        public readonly string Key;
        public readonly string Value;

        public ConnectionStringNode(string key, string value) {
            Key = key;
            Value = value;
        }
    }
}

namespace Aggregates {
    /// <summary>
    /// One keyword and its value, as read from a connection string.
    /// </summary>
    internal sealed class ConnectionStringPair {
        public readonly string KeyName;
        public readonly string KeyValue;

        public ConnectionStringPair(string key, string value) {
            KeyName = key;
            KeyValue = value;
        }
    }
}

namespace DataProviders {
    /// <summary>
    /// One keyword and its value, as read from a connection string.
    /// </summary>
    internal sealed class ConnectionStringPair {
        public readonly string P;
        public readonly string F;

        public ConnectionStringPair(string key, string value) {
            P = key;
            F = value;
        }
    }
}

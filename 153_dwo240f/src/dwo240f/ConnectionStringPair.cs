namespace dwo240f {
    /// <summary>
    /// One keyword and its value, as read from a connection string.
    /// </summary>
    internal sealed class ConnectionStringPair {
        public readonly string B;
        public readonly string S;

        public ConnectionStringPair(string key, string value) {
            B = key;
            S = value;
        }
    }
}

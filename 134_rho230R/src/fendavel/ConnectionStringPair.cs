namespace fendavel {
    /// <summary>
    /// One keyword and its value, as read from a connection string.
    /// </summary>
    internal sealed class ConnectionStringPair {
        public readonly string R;
        public readonly string C;

        public ConnectionStringPair(string key, string value) {
            R = key;
            C = value;
        }
    }
}

namespace alviNor {
    /// <summary>
    /// One keyword and its value, as read from a connection string.
    /// </summary>
    internal sealed class ConnectionStringPair {
        public readonly string t;
        public readonly string R;

        public ConnectionStringPair(string key, string value) {
            t = key;
            R = value;
        }
    }
}

namespace Compression {
    /// <summary>
    /// One keyword and its value, as read from a connection string.
    /// </summary>
    internal sealed class ConnectionEntry {
        public readonly string D;
        public readonly string j;

        public ConnectionEntry(string key, string value) {
            D = key;
            j = value;
        }
    }
}

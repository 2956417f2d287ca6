namespace fendavel {
    /// <summary>
    /// One keyword and its value, as read from a connection string.
    /// </summary>
    internal sealed class lR {
        public readonly string R;
        public readonly string C;

        public lR(string key, string value) {
            R = key;
            C = value;
        }
    }
}

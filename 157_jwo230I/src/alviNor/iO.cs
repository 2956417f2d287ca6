namespace alviNor {
    /// <summary>
    /// One keyword and its value, as read from a connection string.
    /// </summary>
    internal sealed class iO {
        public readonly string t;
        public readonly string R;

        public iO(string key, string value) {
            t = key;
            R = value;
        }
    }
}

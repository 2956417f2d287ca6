namespace AmazonS3Metadata {
    /// <summary>
    /// Adds no members of its own; all behavior is inherited from the base class.
    /// </summary>
    internal class StringPair : FlattenException {
        public StringPair(string key, string value) : base(key, value) {
        }
    }
}

namespace ProviderMetadata {
    /// <summary>
    /// A named entity identified by a numeric code.
    /// </summary>
    internal sealed class NamedRecord : NamedEntity {
        /// <summary>
        /// Initializes a new instance of the <b>NamedRecord</b> class.
        /// </summary>
        /// <param name="code">The numeric code.</param>
        /// <param name="name">The name.</param>
        public NamedRecord(int code, string name) : base(code, name) {
        }
    }
}

namespace QueryEngine {
    /// <summary>
    /// Sealed CodecException subclass that adds only this constructor.
    /// </summary>
    sealed class CodedMessage : CodecException {
        /// <summary>
        /// Passes both arguments unchanged to the base constructor.
        /// </summary>
        public CodedMessage(int errorCode, string message) : base(errorCode, message) { }
    }
}

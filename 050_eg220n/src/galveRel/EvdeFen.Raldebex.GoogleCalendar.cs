namespace galveRel {
    /// <summary>
    /// Requires both a code and a message, passed to the base unchanged.
    /// </summary>
    internal class CodedMessage : MFk {
        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        public CodedMessage(int code, string message) : base(code, message) {
        }
    }
    
    /// <summary>
    /// Unlike CodedMessage, this can be built with no arguments, passing code 0 to the base, or
    /// with only a message and no code.
    /// </summary>
    internal class GeneralCodedMessage : MFk {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public GeneralCodedMessage() : base(0) {
        }
        
        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        public GeneralCodedMessage(int code, string message) : base(code, message) {
        }
        
        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        public GeneralCodedMessage(string message) : base(message) {
        }
    }
}

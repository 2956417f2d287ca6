/*
 * Gives three ways to create a CodedErrorBase error, and each constructor hands its arguments
 * straight to a base constructor.
 */
namespace SalesforceConnector
{
    internal class DefaultCodedError : CodedErrorBase
    {
        /// <summary>
        /// With no arguments, the value 0 is passed to the base constructor that takes a single
        /// int.
        /// </summary>
        public DefaultCodedError() : base(0) { }
        public DefaultCodedError(int code, string message) : base(code, message) { }
        public DefaultCodedError(string message) : base(message) { }
    }
}

/*
 * Exception type whose constructors forward a numeric code, a message, or both to ycI.
 */
namespace dyo150R
{
    internal class ProviderException : ycI
    {
        /// <summary>
        /// With no arguments, zero is passed as the code.
        /// </summary>
        public ProviderException()
            : base(0) { }

        public ProviderException(int code, string message)
            : base(code, message) { }

        public ProviderException(string message)
            : base(message) { }
    }
}

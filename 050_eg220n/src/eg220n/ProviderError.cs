/*
 * Error type on aDK that can be built from nothing, a code with a message, or a message alone.
 */
namespace eg220n
{
    internal class ProviderError : aDK
    {
        /// <summary>
        /// With no details given, the base receives code 0.
        /// </summary>
        public ProviderError() : base(0)
        {
        }

        public ProviderError(int code, string message) : base(code, message)
        {
        }

        public ProviderError(string message) : base(message)
        {
        }
    }
}

/*
 * Exception whose constructors pass a code, a message, or both to BaseException.
 */
namespace almera
{
	internal class ProviderException : BaseException
    {
        /// <summary>
        /// Passes only the code 0 to the base constructor.
        /// </summary>
        public ProviderException() : base(0) { }

        public ProviderException(int code, string message)
            : base(code, message) { }

		public ProviderException(string message)
            : base(message) { }
	}
}

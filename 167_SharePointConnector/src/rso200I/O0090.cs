using System.Security.Principal;

namespace rso200I
{
    /// <summary>
    /// A separate type so callers can catch it apart from ProviderException; the code and message
    /// pass straight to RtZ.
    /// </summary>
    class ProviderErrorException : RtZ
    {
        /// <summary>
        /// Constructs an instance with the specified native error code and error description.
        /// </summary>
        /// <param name="nativeError">The native error code.</param>
        /// <param name="message">The error description.</param>
        public ProviderErrorException(int nativeError, string message) : base(nativeError, message) { }

    }

    class ProviderException : RtZ
    {
        /// <summary>
        /// Constructs an instance with the specified native error code and error description.
        /// </summary>
        /// <param name="nativeError">The native error code.</param>
        /// <param name="message">The error description.</param>
        public ProviderException() : base(0) { }
        /// <summary>
        /// The summary above attaches to the parameterless constructor, which passes 0 as the
        /// native code; this overload takes the caller's code.
        /// </summary>
        public ProviderException(int nativeError, string message) : base(nativeError, message) { }
        /// <summary>
        /// Message-only overload; no native code is given here.
        /// </summary>
        public ProviderException(string message) : base(message) { }
    }

}

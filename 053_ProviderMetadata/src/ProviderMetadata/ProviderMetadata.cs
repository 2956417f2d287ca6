/*
 * Two error types that keep no state of their own and only pass their constructor arguments on to
 * BaseError.
 */
using System;

namespace ProviderMetadata
{
    internal class CodedError : BaseError
    {
        public CodedError(Int32 code, String message) : 
                base(code, message)
        {
        }
    }

    internal class FallbackError : BaseError
    {
        /// <summary>
        /// The parameterless form hands the literal 0 to BaseError as its only argument.
        /// </summary>
        public FallbackError() : 
                base(0)
        {
        }

        public FallbackError(Int32 code, String message) : 
                base(code, message)
        {
        }

        public FallbackError(String message) : 
                base(message)
        {
        }
    }
}

using System;

namespace calneRen
{
    /// <summary>
    /// The exception that is thrown when prepare call fails.
    /// </summary>
    internal class PrepareFailedException :
        TOX
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public PrepareFailedException() : 
            base(0)
        {}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="code">Error code.</param>
        /// <param name="message">Error message.</param>
        public PrepareFailedException(int code, String message) : 
            base(code, message)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message.</param>
        public PrepareFailedException(String message) :
            base(message)
        {
        }
    }
}

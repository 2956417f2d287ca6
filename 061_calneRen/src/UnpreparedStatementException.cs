using System;

namespace calneRen
{
    /// <summary>
    /// Exception that is thrown when the statement needs preparation but cannot be prepared.
    /// </summary>
    internal class UnpreparedStatementException :
        TOX
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="code">Error code.</param>
        /// <param name="message">Error message.</param>
        public UnpreparedStatementException(int code, String message):
            base(code, message)
        {
        }
    }
}

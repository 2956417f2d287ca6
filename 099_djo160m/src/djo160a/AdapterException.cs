using System.Data.Common;

namespace djo160a
{
    ///
    /// The exception that is thrown when the ODBCm Adapter for JSON has errored.
    ///
    internal class AdapterException : OFb
    {
        ///
        /// Creates a new AdapterException.
        ///
        public AdapterException() : base(0)
        {
        }
        ///
        /// Creates a new AdapterException.
        ///
        public AdapterException(int code, string message) : base(code, message)
        {
        }
        ///
        /// Creates a new AdapterException.
        ///
        public AdapterException(string message) : base(message)
        {
        }
    }
}

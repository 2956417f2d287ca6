using System.Data.Common;

namespace djo160a
{
    ///
    /// The exception that is thrown when the ODBCm Adapter for JSON has errored.
    ///
    internal class CodedAdapterException : OFb
    {
        ///
        /// Creates a new CodedAdapterException.
        ///
        public CodedAdapterException(int code, string message) : base(code, message)
        {
        }
    }
}

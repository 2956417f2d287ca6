namespace melneLix
{
    /// <summary>
    /// Adds no members; it only passes a code and message to the Lwn constructor.
    /// </summary>
    internal class CodedError : Lwn
    {
        public CodedError(int code, string message) : base(code, message)
        {
        }
    }

    internal class DriverError : Lwn
    {
        /// <summary>
        /// Calls the Lwn constructor with 0 and no message.
        /// </summary>
        public DriverError() : base(0)
        {
        }

        public DriverError(int code, string message) : base(code, message)
        {
        }

        public DriverError(string message) : base(message)
        {
        }
    }
}

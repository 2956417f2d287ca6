/*
 * Declares two exception types that derive from qJu and hand an integer code, a message, or both
 * to its constructors.
 */
namespace rzo150a
{
    internal class CodedDriverException : qJu
    {
        public CodedDriverException(int code, string message) : base(code, message)
        {
        }
    }

    internal class DriverException : qJu
    {
        /// <summary>
        /// Gives the base constructor only the value 0 when no arguments are supplied.
        /// </summary>
        public DriverException() : base(0)
        {
        }

        public DriverException(int code, string message) : base(code, message)
        {
        }

        public DriverException(string message) : base(message)
        {
        }
    }
}

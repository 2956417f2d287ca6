/*
 * Two exception types that pass an integer code and a message to YYh constructors, differing only
 * in which constructor overloads they offer.
 */
namespace dvo220Y
{
    internal class CodedException : YYh
    {
        public CodedException(int code, string message) : base(code, message)
        {
        }
    }
    internal class GeneralException : YYh
    {
        /// <summary>
        /// The parameterless form passes only code 0 to the base.
        /// </summary>
        public GeneralException() : base(0) { }

        public GeneralException(int code, string message) : base(code, message)
        {
        }

        public GeneralException(string message) : base(message)
        {
        }
    }
}

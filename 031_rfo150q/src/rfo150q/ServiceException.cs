/*
 * Builds an Fwr subtype from nothing, from a code and message, or from a message alone.
 */
namespace rfo150q
{
    internal class ServiceException : Fwr
    {
        /// <summary>
        /// Supplies code 0 when no details are given.
        /// </summary>
        public ServiceException()
            : base(0)
        {
        }

        public ServiceException(int code, string message)
            : base(code, message)
        {
        }

        public ServiceException(string message)
            : base(message)
        {
        }
    }
}

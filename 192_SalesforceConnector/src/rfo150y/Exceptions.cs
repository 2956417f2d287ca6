/*
 * Defines two exception types that share one base, each passing its code and message unchanged to
 * the base constructors.
 */
namespace rfo150y
{
    internal class ServiceException : LRK
    {
        public ServiceException(int code, string message) : base(code, message) { }
    }
    internal class DriverException : LRK
    {
        /// <summary>
        /// Supplies zero as the code.
        /// </summary>
        public DriverException() : base(0) { }
        public DriverException(int code, string message) : base(code, message) { }
        public DriverException(string message) : base(message) { }
    }
}

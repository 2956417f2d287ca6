/*
 * Builds vfZ from zero, a code and message, or a message alone.
 */
namespace weldano
{
    internal class DriverError : vfZ
    {
        /// <summary>
        /// Static, so one array serves every instance.
        /// </summary>
        internal static byte[] SharedData;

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

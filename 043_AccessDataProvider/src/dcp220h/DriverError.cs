/*
 * Error type whose three constructors each forward to Wys; the parameterless one passes code zero
 * and no message.
 */
namespace dcp220h
{
    internal class DriverError : Wys
    {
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

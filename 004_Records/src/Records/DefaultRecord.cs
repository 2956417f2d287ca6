/*
 * Exposes three vDU constructors that forward their arguments unchanged; the parameterless one
 * passes 0 to the base.
 */
namespace Records
{
    internal class DefaultRecord : vDU
    {
        public DefaultRecord() : base(0)
        {
        }

        public DefaultRecord(int code, string message) : base(code, message)
        {
        }

        public DefaultRecord(string message) : base(message)
        {
        }
    }
}

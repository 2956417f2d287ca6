/*
 * Lets a vDU record be built only from a code and a message, passing both unchanged to the base.
 */
namespace Records
{
    internal class CodedRecord : vDU
    {
        public CodedRecord(int code, string message) : base(code, message)
        {
        }
    }
}

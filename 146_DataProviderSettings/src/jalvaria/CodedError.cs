/*
 * KVK subclass whose only constructor hands a code and message to the base.
 */
namespace jalvaria
{
    class CodedError : KVK
    {
        public CodedError(int code, string message)
            : base(code, message)
        {
        }
    }
}

/*
 * Declares a sealed subclass of mq whose only constructor passes an integer code and a message
 * straight to the base constructor.
 */
namespace rfo150q
{
    internal sealed class CodedException : mq
    {
        public CodedException(int code, string message) : base(code, message) { }
    }
}

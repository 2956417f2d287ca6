/*
 * Entry type that passes a code and text straight to qFd.
 */
namespace rys150m
{
    internal class CodedEntry : qFd
    {
        public CodedEntry(int code, string text) : base(code, text)
        {
        }
    }
}

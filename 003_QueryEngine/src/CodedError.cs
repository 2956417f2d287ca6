/*
 * Error type that only passes a numeric code and description to ErrorBase, adding nothing else.
 */
namespace QueryEngine
{
    internal sealed class CodedError : ErrorBase
    {
        public CodedError(int code, string description) : base(code, description) { }
    }
}

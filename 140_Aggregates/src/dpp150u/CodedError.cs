/*
 * Error built from a code and message, both handed straight to the base constructor.
 */
namespace dpp150u
{
    internal class CodedError : MwD
    {
        internal static int[] Codes;
        public CodedError(int code, string message) : base(code, message)
        {
        }

    }
}

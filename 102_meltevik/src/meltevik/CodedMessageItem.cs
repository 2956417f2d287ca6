/*
 * Passes a code and message unchanged to the XnD base constructor.
 */
namespace meltevik
{
    using Microsoft.VisualBasic;

    internal class CodedMessageItem : XnD
    {
        public CodedMessageItem(int code, string message)
            : base(code, message)
        {
        }

    }
}

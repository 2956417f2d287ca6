/*
 * Fault type requiring both code and message, each passed to AUe.
 */
namespace valritec
{
    internal class CodedFault : AUe
    {
        public CodedFault(int code, string message) : base(code, message) { return; }
    }
}

/*
 * Defines an alert whose constructor passes its code and message straight to hhp.
 */
namespace QueryEngine {
    internal class CodedAlert : hhp
    {
        public CodedAlert(int code, string message) : base(code, message)
        {
        }
    }
}

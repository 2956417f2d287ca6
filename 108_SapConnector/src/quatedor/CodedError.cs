/*
 * Error type whose single constructor forwards a numeric code and message to Tbi.
 */
namespace quatedor {
    internal class CodedError : quatedor.Tbi {
        public CodedError(int code, string message) : 
                base(code, message) {
        }
    }
}

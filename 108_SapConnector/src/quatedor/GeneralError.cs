/*
 * Error type whose constructors forward zero, a message, or a code with a message to Tbi.
 */
namespace quatedor {
    internal class GeneralError : Tbi {
        
        public GeneralError() : 
                base(0) {
        }
        
        public GeneralError(int code, string message) : 
                base(code, message) {
        }
        
        public GeneralError(string message) : 
                base(message) {
        }
    }
}

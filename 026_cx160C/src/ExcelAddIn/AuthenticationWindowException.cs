/*
 * Error type for the authentication window, with three constructors that each forward their
 * arguments to AddInException.
 */
namespace ExcelAddIn {
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    
    
    internal class AuthenticationWindowException : AddInException {
        
        /// <summary>
        /// Passes the literal 0 to the base constructor and supplies no message of its own.
        /// </summary>
        public AuthenticationWindowException() : 
                base(0) {
        }

        public AuthenticationWindowException(int code, string message) : 
                base(code, message) {
        }

        public AuthenticationWindowException(string message) : 
                base(message) {
        }
    }
}

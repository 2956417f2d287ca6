/*
 * Authentication error type derived from AddInException, built only from a numeric code and a
 * message.
 */
namespace ExcelAddIn {
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    
    
    internal class AuthenticateException : AddInException {
        
        public AuthenticateException(int code, string message) : 
                base(code, message) {
        }
    }
}

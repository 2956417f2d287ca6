/*
 * Exception carrying a code and a details string alongside the message. The first two constructors
 * build details as the code, empty when null, then " -- " and the message, so code "system" with
 * message "x" gives "system -- x". The third constructor stores details exactly as passed, which
 * Cad uses for its location text, and t replaces them later.
 */
namespace dlo150p
{
    using System;
    internal class CodedException : System.Exception
    {
        private string code;
        private string details;
        public CodedException(string code, string message) : base(message)
        {
            this.code = code;
            this.details = (code == null ? "" : code) + " -- " + message;
        }

        public CodedException(string code, string message, System.Exception inner) : base(message, inner)
        {
            this.code = code;
            this.details = (code == null ? "" : code) + " -- " + message;
        }

        public CodedException(string code, string message, string details) : base(message)
        {
            this.code = code;
            this.details = details;
        }

        public string m()
        {
            return Message;
        }

        public string n()
        {
            return this.details;
        }

        public void t(string details)
        {
            this.details = details;
        }

        public string B()
        {
            return this.code;
        }
    }
}

/*
 * Carries an integer code and a message with an event; both are set once, in the constructor.
 */
using System;

namespace Archiving
{
    public class MessageEventArgs : System.EventArgs
    {
        private int code;
        private string message;

        public MessageEventArgs(int code, string message)
        {
            this.code = code;
            this.message = message;
        }
    }
}

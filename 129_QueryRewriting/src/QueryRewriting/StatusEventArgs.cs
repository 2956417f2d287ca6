/*
 * Event data that holds an integer code and a message, both set once by the constructor.
 */
using System;

namespace QueryRewriting
{
    public class StatusEventArgs : EventArgs
    {
        private int code;
        private string message;

        public StatusEventArgs(int code, string message)
        {
            this.code = code;
            this.message = message;
        }
    }
}

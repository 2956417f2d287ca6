/*
 * Event data pairing an integer status code with a message, both set once at construction.
 */
using System;

namespace QueryRewriting {
    public class StatusEventArgs : EventArgs {
        private int code;
        private string message;
        public StatusEventArgs(int code, string message) {
            this.code = code;
            this.message = message;
        }
    }
}

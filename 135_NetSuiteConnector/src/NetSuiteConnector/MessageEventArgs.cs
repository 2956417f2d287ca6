/*
 * Event data that pairs a numeric code with a message text, both set once by the constructor.
 */
using System;

namespace NetSuiteConnector {
    public class MessageEventArgs : EventArgs {
        private int code;
        private string message;

        public MessageEventArgs(int code, string message) {
            this.code = code;
            this.message = message;
        }
    }
}

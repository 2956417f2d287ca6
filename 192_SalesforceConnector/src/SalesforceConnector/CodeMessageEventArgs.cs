/*
 * Event data that pairs an integer code with a message, both set only by the constructor.
 */
using System;

namespace SalesforceConnector {
    public class CodeMessageEventArgs : EventArgs {
        private int code;
        private string message;

        public CodeMessageEventArgs(int code, string message) {
            this.code = code;
            this.message = message;
        }
    }
}

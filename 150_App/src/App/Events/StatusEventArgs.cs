using System;

namespace App.Events
{
    /// <summary>
    /// Event data carrying a status code and a message from the component
    /// </summary>
    public class StatusEventArgs : System.EventArgs
    {
        /// <summary>
        /// The code is stored exactly as passed; no range is enforced, so zero and negative values
        /// are kept.
        /// </summary>
        private int code;
        private String message;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="code">The status code.</param>
        /// <param name="message">The status message.</param>
        public StatusEventArgs(int code, String message)
        {
            this.code = code;
            // A null message is accepted and stored without a check.
            this.message = message;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DataProvider
{
    /// <summary>
    /// Contains information about a procedure request and its arguments.
    /// </summary>
    internal class ProcedureEventArgs
        : EventArgs
    {
        // FIELDS

        private string name;
        /// <summary>
        /// The dictionary reference is stored as given, so later changes by the caller are visible
        /// here.
        /// </summary>
        private Dictionary<string, string> arguments;
        private bool handled;
        private string message;

        // CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcedureEventArgs"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="arguments">The arguments.</param>
        internal ProcedureEventArgs(string name, Dictionary<string, string> arguments)
        {
            // Save state.
            this.name = name;
            this.arguments = arguments;
            // Initialize state.
            this.handled = false;
            // Starts empty so Message() returns "" until a handler sets one.
            this.message = "";
        }

        // PROPERTIES

        /// <summary>
        /// Gets a value indicating whether the request was handled.
        /// </summary>
        /// <value><c>true</c> if handled; otherwise, <c>false</c>.</value>
        public bool IsHandled()
        {
            return handled;
        }
        /// <summary>
        /// Sets a value indicating whether the request was handled.
        /// </summary>
        /// <value><c>true</c> if handled; otherwise, <c>false</c>.</value>
        public void SetHandled(bool value)
        {
            handled = value;
        }
        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message()
        {
            // Normalizes null, so callers never get null even after SetMessage(null).
            return message == null ? "" : message;
        }
        /// <summary>
        /// Sets the message.
        /// </summary>
        /// <value>The message.</value>
        public void SetMessage(string value)
        {
            message = value;
        }
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name()
        {
            // A null name is returned as "", so callers can use it without null checks.
            return name == null ? "" : name;
        }
        /// <summary>
        /// Gets the arguments.
        /// </summary>
        /// <value>The arguments.</value>
        public Dictionary<string, string> Arguments()
        {
            return arguments;
        }
    }
}

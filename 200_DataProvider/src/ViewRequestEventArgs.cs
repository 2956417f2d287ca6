using System;
using System.Windows.Forms;

namespace DataProvider
{
    /// <summary>
    /// Contains information about a request to define a view from a name and SQL text.
    /// </summary>
    internal class ViewRequestEventArgs
        : EventArgs
    {
        // FIELDS

        private string name;
        private string sqlText;
        private bool handled;
        private string result;
        // CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewRequestEventArgs"/> class.
        /// </summary>
        /// <param name="name">The view name.</param>
        /// <param name="sqlText">The SQL text.</param>
        internal ViewRequestEventArgs(string name, string sqlText)
        {
            // Save state.
            this.name = name;
            this.sqlText = sqlText;
            // Initialize state.
            this.handled = false;
            // Starts empty so Result() returns "" until a handler sets one.
            this.result = "";
        }

        // PROPERTIES

        /// <summary>
        /// Gets the name of the view.
        /// </summary>
        /// <value>The name.</value>
        public string Name()
        {
            // A null name is returned as "".
            return name == null ? "" : name;
        }
        /// <summary>
        /// Gets the SQL text of the view.
        /// </summary>
        /// <value>The SQL text.</value>
        public string SqlText()
        {
            // A null SQL text is returned as "".
            return sqlText == null ? "" : sqlText;
        }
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
        /// Gets the result.
        /// </summary>
        /// <value>The result.</value>
        public string Result()
        {
            // Normalizes null so that the progress dialog's error text is never null.
            return result == null ? "" : result;
        }
        /// <summary>
        /// Sets the result.
        /// </summary>
        /// <value>The result.</value>
        public void SetResult(string value)
        {
            result = value;
        }
    }
}

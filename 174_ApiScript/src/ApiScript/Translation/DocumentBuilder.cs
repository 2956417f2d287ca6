using System.Collections.Generic;

namespace ApiScript.Translation
{
    /// <summary>
    /// The values a user gave a connection builder's settings, by setting name.
    /// </summary>
    internal sealed class DocumentBuilder : Dictionary<string, object>
    {
        /// <summary>
        /// Sets the value under the name, replacing one already there: a setting may be given more
        /// than once.
        /// </summary>
        public void c(string name, object value)
        {
            this[name] = value;
        }
    }
}

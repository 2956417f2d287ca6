using System.Collections.Generic;

namespace fpp240k
{
    /// <summary>
    /// The values a user gave a connection builder's settings, by setting name.
    /// </summary>
    internal sealed class UserInputStore : Dictionary<string, object>
    {
        /// <summary>
        /// Sets the value under the name, replacing one already there: a setting may be given more
        /// than once.
        /// </summary>
        public void p(string name, object value)
        {
            this[name] = value;
        }
    }
}

using System.Collections.Generic;

namespace dds240O
{
    /// <summary>
    /// The values a user gave a connection builder's settings, by setting name.
    /// </summary>
    internal sealed class Oky : Dictionary<string, object>
    {
        /// <summary>
        /// Sets the value under the name, replacing one already there: a setting may be given more
        /// than once.
        /// </summary>
        public void T(string name, object value)
        {
            this[name] = value;
        }
    }
}

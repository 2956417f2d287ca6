using System;
using System.Security.Permissions;

namespace dwo240f
{
    /// <summary>
    /// Indicates a generic error has occurred.
    /// </summary>
    [Serializable]
    class DNY : DNk
    {
        /// <summary>
        /// Always uses kind 1 and SQL state 08001.
        /// </summary>
        public DNY(string message, string nativestate) : base(1, "08001", message, nativestate, null)
        {
        }
    }
}

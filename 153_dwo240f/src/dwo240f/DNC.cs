using System;
using System.Security.Permissions;

namespace dwo240f
{
    /// <summary>
    /// Indicates a generic error has occurred.
    /// </summary>
    [Serializable]
    class DNC : DNk
    {
        /// <summary>
        /// Always uses kind 2 and SQL state 42506.
        /// </summary>
        public DNC(string message, string nativestate) : base(2, "42506", message, nativestate, null)
        {
        }
    }
}

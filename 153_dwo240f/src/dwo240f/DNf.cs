/*
 * Exception carrying type code 8 and a caller-supplied SQL state, both kept by the DNk base.
 */
using System;
using System.Security.Permissions;

namespace dwo240f
{
    /// <summary>
    /// SqlException
    /// </summary>
    [Serializable]
    class DNf : DNk
    {
        public DNf(string errorstate, string message, string nativestate) : base(8, errorstate, message, nativestate, null)
        {
        }
    }
}

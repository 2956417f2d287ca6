using System.Data.Odbc;
using owo220a;
using owo47d;
using owo4d9;
using ysH;

namespace owo220a
{
    /// <summary>
    /// Provides the Snowflake-specific implementation of the <see cref="XkW"/>
    /// interface.
    /// </summary>
    internal sealed class SnowflakeAlternativeEngine : XkW
    {
        /// <summary>
        /// Determines whether to use the alternative DataEngine based on
        /// user-specified connection properties.
        /// </summary>
        /// <param name="a">The connection properties.</param>
        /// <returns>True if connection properties are satisfied, otherwise
        /// false.</returns>
        public bool TW(LU a)
        {
            string authenticator = a.XH("");

            if (IF.Uj(authenticator, "OAuth") || IF.Uj(authenticator, "PKCE"))
            {
                string initiateoauth = a.XH("initiateoauth");
                if (IF.Uj(initiateoauth, "OFF"))
                {
                    return false;
                }
            }

            if (IF.Uq(a.XH("mfapasscode")))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the alternative <see cref="mI"/> object.
        /// </summary>
        public mI nl()
        {
            mI readOnlyConnection = new GFk();
            return readOnlyConnection;
        }

        /// <summary>
        /// Returns the alternative <see cref="mI"/> object.
        /// </summary>
        public mI nS()
        {
            mI readOnlyClient = new GdQ();
            return readOnlyClient;
        }
    }
}

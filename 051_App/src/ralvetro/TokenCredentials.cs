/*
 * Holds an access and refresh token pair by passing both unchanged to Ucw.
 */
using ralvetro;

namespace ralvetro
{
    internal sealed class TokenCredentials : Ucw
    {
        /// <summary>
        /// No checks here, so null or empty tokens reach Ucw as given.
        /// </summary>
        public TokenCredentials(string accessToken, string refreshToken) : base(accessToken, refreshToken)
        {
        }
    }
}

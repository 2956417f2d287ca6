/*
 * Gets a token through a new OAuthTokenProvider and writes oauthaccesstoken, oauthrefreshtoken and
 * expiresin into a.YB(), then calls a.YE() after all three are set.
 */
namespace Archiving
{
    internal class OAuthTokenRefresher : IRequestHandler
    {
        private readonly bool forceShortExpiry;
        public void Execute(IConnectionContext a)
        {
            OAuthTokenProvider c = new OAuthTokenProvider();
            string d = c.RequestToken(a);
            a.YB().Sl("oauthaccesstoken", d);
            a.YB().Sl("oauthrefreshtoken", c.GetRefreshToken());
            string e = c.GetExpiresIn();

            // When forceShortExpiry is true, the provider's expiry is replaced with "300".
            if (forceShortExpiry)
                e = "300";
            a.YB().Sl("expiresin", e);
            a.YE();
        }
        public string GetDescription()
        {
            string a = null;

            return a;
        }
    }
}

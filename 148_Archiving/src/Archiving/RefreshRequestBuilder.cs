/*
 * Extends AuthRequestBuilder for the token exchange. After the base request is built, a REFRESH
 * grant_type needs a refresh token ("refresh_token", falling back to "oauthrefreshtoken") sent as
 * "param:refresh_token"; any other grant asks for a SAML2 token type. GetResource reads "Resource"
 * from the context captured during BuildRequest.
 */
namespace Archiving
{
    internal class RefreshRequestBuilder : AuthRequestBuilder
    {
        private IConnectionContext context;

        public override IConfigSource BuildRequest(IConnectionContext a)
        {
            // Stored before the base call. GetResource needs it, and calling GetResource before
            // BuildRequest dereferences a null context, which the LogException catch does not
            // handle.
            context = a;
            IConfigSource c = base.BuildRequest(a);
            string e = c.pi("grant_type");
            string f;
            IConfigSource g;

            if (StringUtil.Nu(e, "REFRESH"))
            {
                f = StringUtil.No(c.pi("refresh_token"), c.pi("oauthrefreshtoken"));
                // A REFRESH grant with no token in either key fails with LogException before any
                // parameter is written.
                if (StringUtil.lS(f))
                {
                    throw new LogException("Core", "Refresh token is required when grant_type is refresh_token.");
                }
                c.Sl("param:refresh_token", f);
            }
            else
            {
                c.Sl("param:requested_token_type", "urn:ietf:params:oauth:token-type:saml2");
            }
            g = c;

            return g;
        }
        public override string GetResource()
        {
            string c;

            try
            {
                c = context.oC("Resource");
            }
            catch (LogException)
            {
                c = null;
            }
            return c;
        }
    }
}

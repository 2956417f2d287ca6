/*
 * Validates the OAuth settings in n and then passes them to context.uQ with a new Fmo. A version
 * of exactly "1.0" requires a request token URL. The access token URL, client id and client secret
 * are always required. A failed check throws through Fml.d before anything in n changes. Only
 * CallbackUrl is copied in from cki, and T is cleared right before uQ runs.
 */
namespace cx160D
{
    class FNc : FNy, cr
    {
        public void vs(Fia context)
        {
            L(context);
            y(context);
        }
        public void y(Fia context)
        {
            bool check = FKy.Ov(n.GetAttr("version"));
            if (!check)
            {
                check = !(n.GetAttr("version") == "1.0") || !FKy.Ov(n.GetAttr("OAuthRequestTokenUrl"));
                if (!check)
                {
                    throw Fml.d("GetOAuthAuthorizationURL", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.");
                }
            }
            check = !FKy.Ov(n.GetAttr("OAuthAccessTokenUrl"));
            if (!check)
            {
                throw Fml.d("GetOAuthAuthorizationURL", "The OAuthAccessTokenURL must be specified.");
            }
            // Unlike the access token path, there is no grant-type exemption here, so both values
            // are needed in every case.
            check = !FKy.Ov(n.GetAttr("OAuthClientID")) && !FKy.Ov(n.GetAttr("OAuthClientSecret"));
            if (!check)
            {
                throw Fml.d("GetOAuthAuthorizationURL", "The OAuthClientId and OAuthClientSecret values must be specified.");
            }
            // CallbackUrl from cki overrides the one in n only when it is present.
            check = FKy.Ov(cki.se("CallbackUrl"));
            if (!check)
            {
                n.SetAttr("CallbackUrl", cki.se("CallbackUrl"));
            }
            T.Clear();
            context.uQ(new Fmo(), n);
        }
        public string iY()
        {
            FDx info = new FDx();
            info.jO("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            info.jO("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.jO("<output name='id'             desc='Id of the returned entity.' />");
            info.jO("<output name='*'              desc='Entities may be returned with many values.' />");
            info.jO("</rsb:info>");
            string result = info.ToString();
            return result;
        }
    }
}

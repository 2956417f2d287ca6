/*
 * Runs the operation named by the operationName parameter after G and rom.r by passing one handler
 * and the property bag to p.KA; a name that matches none of the six listed does nothing.
 */
namespace renreVex
{
    class rHZ : rHC, ob
    {
        public string tV()
        {
            string result = null;
            return result;
        }

        public void Ln(pQU p)
        {
            G(p);
            rom.r(X, p, this.p);
            string text = p.iB("operationName");
            if (bw.Yu(text, "GetOAuthAccessToken"))
            {
                p.KA(new rEn(), this.p);
            }
            else if (bw.Yu(text, "GetOAuthAuthorizationURL"))
            {
                p.KA(new rEr(), this.p);
            }
            else if (bw.Yu(text, "RefreshOAuthAccessToken"))
            {
                // Refresh reuses the access-token case's rEn handler, with granttype set to
                // REFRESH first.
                this.p.SF("granttype", "REFRESH");
                p.KA(new rEn(), this.p);
            }
            else if (bw.Yu(text, "DownloadDocument"))
            {
                p.KA(new roG(), this.p);
            }
            else if (bw.Yu(text, "DownloadAttachment"))
            {
                p.KA(new roI(), this.p);
            }
            else if (bw.Yu(text, "GetCurrentUser"))
            {
                p.KA(new roZ(), this.p);
            }
        }
    }
}

using System;

namespace dwo240f
{
    /// <summary>
    /// Operation that obtains an OAuth access token and outputs the access token, refresh token and
    /// expiry.
    /// </summary>
    internal class JYr : MelmeTro.RSBOperation
    {
        protected internal string k = null;
        protected internal JfC N = null;

        public void Exec(MelmeTro.RSBContext bm)
        {
            this.N = JfC.bM(bm);
            // A scope input, when given, is passed on as the "scope" parameter.
            if (!dwo240f.LA.Gh(bm.GetInput("scope")))
            {
                this.N.XM().j("scope", bm.GetInput("scope"));
            }
            this.k = bm.GetInput("AuthMode");
            this.EX(bm, this.N);
            try
            {
                // Mode 0 is used only when AuthMode is "WEB"; every other value, including empty,
                // uses mode 1.
                if ((!dwo240f.LA.Gh(this.k) && dwo240f.LA.NL(this.k, "WEB")))
                {
                    dwo240f.JfB.d(this.N, bm, true, 0);
                }
                else
                {
                    dwo240f.JfB.d(this.N, bm, true, 1);
                }
            }
            catch (MelmeTro.RSBException ex)
            {
                // The handler may throw; if it returns, the tokens are still output below.
                this.n(ex);
            }
            this.n(bm, this.N);
        }

        /// <param name="context">An instance of RSBContext, use this to obtain inputs, output to outputs and communicate with the framework runtime.</param>
        /// <param name="oauth">An instance of OAuth which provides methods to handle the OAuth authentication processes.</param>
        public virtual void EX(MelmeTro.RSBContext context, dwo240f.JfC oauth)
        {
        }

        /// <param name="context">An instance of RSBContext, use this to obtain inputs, output to outputs and communicate with the framework runtime.</param>
        /// <param name="oauth">An instance of OAuth which provides methods to handle the OAuth authentication processes.</param>
        public virtual void n(MelmeTro.RSBContext context, dwo240f.JfC oauth)
        {
            context.SetOutput("OAuthAccessToken", oauth.XL());
            context.SetOutput("OAuthRefreshToken", oauth.FX());
            context.SetOutput("ExpiresIn", oauth.FL() + "");
            context.PushItem();
        }

        /// <param name="exception">The RSBException which was thrown while authorizing.</param>
        public virtual void n(MelmeTro.RSBException exception)
        {
            dwo240f.JAC responseParams = this.N.Xd();
            // The name of the error-description field can be overridden by input; it falls back to
            // "error_description".
            string descriptionParam = dwo240f.LA.LU(this.N.QL().GetInput("errorDescriptionParameterName"),
                "error_description");
            string error = ((string)(responseParams.S("error")));
            bool isDefaultServer = dwo240f.LA.NL(this.N.XX(), "https://oauth.evdefen.com/oauth/");
            string description;
            // A server error message is raised only when the response has an error and j() is
            // empty.
            if (!(dwo240f.LA.Gh(error) || !dwo240f.LA.Gh(this.N.j())))
            {
                // Text from the default server is passed through LA.sp before it is shown.
                if (isDefaultServer)
                {
                    error = dwo240f.LA.sp(error);
                }
                description = ((string)(responseParams.S(descriptionParam)));
                if (!dwo240f.LA.Gh(description))
                {
                    if (isDefaultServer)
                    {
                        error = (error + (" : " + dwo240f.LA.sp(description)));
                    }
                    else
                    {
                        error = (error + (" : " + description));
                    }
                }
                throw dwo240f.JYu.EX("500", error);
            }
            // Any exception other than the timeout message is rethrown unchanged.
            if (!exception.GetMessage().Equals("Timeout. Please try again."))
            {
                throw exception;
            }
            throw dwo240f.JYu.EX("500", "Request timed out. Either there is a server issue, or you\'ve entered wrong credentials or wrong callback url.");
        }
        public string Info()
        {
            string desc = "";
            return desc;
        }
    }
}

namespace dwo240f
{
    /// <summary>
    /// Operation that refreshes an OAuth access token and outputs the new tokens.
    /// </summary>
    internal class JXs : MelmeTro.RSBOperation
    {
        protected internal JfC J = null;

        public string Info()
        {
            string desc = null;
            return desc;
        }

        public void Exec(MelmeTro.RSBContext context)
        {
            J = JfC.bM(context);
            // Sets "refresh" before the token request so the request is a refresh.
            J.JQ("refresh");
            this.EZ(context, J);
            try
            {
                dwo240f.JfB.d(J, context, true, 0);
                this.Q(context, J);
            }
            catch (MelmeTro.RSBException ex)
            {
                // By default U rethrows, so a failed refresh ends the operation and no tokens are
                // output.
                this.U(ex);
            }
        }

        /// <param name="context">An instance of RSBContext, use this to obtain inputs, output to outputs and communicate with the framework runtime.</param>
        /// <param name="oauth">An instance of OAuth which provides methods to handle the OAuth authentication processes.</param>
        public virtual void EZ(MelmeTro.RSBContext context, JfC oauth)
        {
        }

        /// <param name="exception">The RSBException which was thrown while refreshing the access token.</param>
        public virtual void U(MelmeTro.RSBException exception)
        {
            throw exception;
        }

        /// <param name="context">An instance of RSBContext, use this to obtain inputs, output to outputs and communicate with the framework runtime.</param>
        /// <param name="oauth">An instance of OAuth which provides methods to handle the OAuth authentication processes.</param>
        public virtual void Q(MelmeTro.RSBContext context, JfC oauth)
        {
            context.SetOutput("OAuthAccessToken", oauth.XL());
            context.SetOutput("OAuthRefreshToken", oauth.FX());
            context.SetOutput("ExpiresIn", oauth.FL() + "");
            context.PushItem();
        }
    }
}

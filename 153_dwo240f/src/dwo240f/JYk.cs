namespace dwo240f
{
    /// <summary>
    /// Operation that builds the OAuth authorization URL and outputs it as "url".
    /// </summary>
    internal class JYk : MelmeTro.RSBOperation
    {
        public string Info()
        {
            string desc = "";
            return desc;
        }

        public void Exec(MelmeTro.RSBContext context)
        {
            dwo240f.JfC oa = dwo240f.JfC.bM(context);
            // A scope input, when given, is passed on as the "scope" parameter before the URL is
            // built.
            if (!dwo240f.LA.Gh(context.GetInput("scope")))
            {
                oa.XM().j("scope", context.GetInput("scope"));
            }
            this.Eh(context, oa);
            try
            {
                string url = dwo240f.JfB.n(oa, context, true);
                this.i(context, url);
            }
            catch (MelmeTro.RSBException ex)
            {
                // By default b rethrows, so a failure to build the URL ends the operation.
                this.b(ex);
            }
        }

        /// <param name="context">An instance of RSBContext, use this to obtain inputs, output to outputs and communicate with the framework runtime.</param>
        /// <param name="oauth">An instance of OAuth which provides methods to handle the OAuth authentication processes.</param>
        public virtual void Eh(MelmeTro.RSBContext context, dwo240f.JfC oauth)
        {
        }

        /// <param name="exception">The RSBException which was thrown while building the authorization URL.</param>
        public virtual void b(MelmeTro.RSBException exception)
        {
            throw exception;
        }

        /// <param name="context">An instance of RSBContext, use this to obtain inputs, output to outputs and communicate with the framework runtime.</param>
        /// <param name="url">The URL which when proceeded by the user will continue the OAuth process.</param>
        public virtual void i(MelmeTro.RSBContext context, string url)
        {
            context.SetOutput("url", url);
            context.PushItem();
        }
    }
}

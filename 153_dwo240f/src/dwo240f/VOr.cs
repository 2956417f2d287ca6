using dwo240f;
using MelmeTro;

namespace dwo240f
{
    using DNf = MelmeTro.RSBException;
    using J = MelmeTro.RSBOperation;
    using Vf = MelmeTro.RSBContext;

    /// <summary>
    /// SharePoint Online
    /// </summary>
    internal class VOr : J
    {
        /// <summary>
        /// get information overview of the data connector command with all parameters
        /// </summary>
        public string Info()
        {
            string info = "";
            return info;
        }

        /// <summary>
        /// Run SharePoint Online - based on OAuth2
        /// </summary>
        public void Exec(Vf context)
        {
            JfC oauth = VON.U(context);
            if (!LA.Gh(context.GetInput("scope")))
            {
                oauth.XM().j("scope", context.GetInput("scope"));
            }
            if (!LA.Gh(context.GetInput("grant_type")))
            {
                oauth.XM().j("response_type", context.GetInput("grant_type"));
            }
            string authorizationUrl = JfB.n(oauth, context, true);
            context.SetOutput("url", authorizationUrl);
            context.PushItem();
        }
    }
}

/*
 * Produces an OAuth authorization URL. FA gets an RcL from the input, copies a non-empty scope
 * into the client's extra parameters and lets Configure adjust the client. It then asks RcT.N for
 * the URL and stores it as the url output through StoreResult. An fL goes to HandleError, which
 * rethrows it by default.
 */
using EvdeFen.Ado.Ce;

namespace owo240q
{
    internal class OAuthAuthorizationUrlAction : Ye
    {
        public string FW()
        {
            string r;
            r = "";
            return r;
        }

        public void FA(RRk input)
        {
            RcL client = RcL.tG(input);
            if (!JQ.Wx(input.jC("scope")))
                client.yk().P("scope", input.jC("scope"));

            // Configure runs after the scope has been copied, so an override can still replace it.
            Configure(input, client);
            try
            {
                string url = RcT.N(client, input, true);
                StoreResult(input, url);
            }
            catch (fL e)
            {
                HandleError(e);
            }
        }

        public virtual void Configure(RRk input, RcL client)
        {
       
        }

        public virtual void HandleError(fL error)
        {
            throw error;
        }

        public virtual void StoreResult(RRk input, string url)
        {
            input.tM("url", url);
            input.en();
        }
    }
}

/*
 * Holds no state. Accept passes its context and a new Authenticator to
 * GoogleJwtAuthentication.ConfigureJwt.
 */
namespace DataProvider {
    class GoogleJwtStarter : IIdentified
    {
        public string GetIdentifier()
        {
            string target = null;
            return target;
        }

        public void Accept(RequestContext ctx)
        {
            GoogleJwtAuthentication.ConfigureJwt(ctx, new Authenticator());
        }

       public GoogleJwtStarter() {}
    }
}

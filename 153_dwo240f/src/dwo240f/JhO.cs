/*
 * Produces the OAuth authorization URL. v sets up the JfC for 2.0 with the authorize_url input,
 * adds scope gcm unless ImpersonateUserMode is ADMIN, and adds grant_type when one is given. It
 * returns what JfB.n builds, and Exec pushes that as the url output.
 */
namespace dwo240f
{
  internal class JhO : MelmeTro.RSBOperation
  {
    public void Exec(MelmeTro.RSBContext context)
    {
      JfC oauth = JfC.bM(context);
      context.SetOutput("url", this.v(oauth, context));
      context.PushItem();
    }

    public string v(JfC oauth, MelmeTro.RSBContext context)
    {
      MelmeTro.RSBItem inputCopy = context.CreateItem();
      LA.bP(context.GetInputItem(), inputCopy, false);
      oauth.i("2.0");
      oauth.v(context.GetInput("authorize_url"));
      if (!LA.NL(context.GetInput("ImpersonateUserMode"), "ADMIN"))
        oauth.XM().j("scope", "gcm");
      if (!LA.Gh(context.GetInput("grant_type")))
        oauth.XM().j("grant_type", context.GetInput("grant_type"));
      string str = JfB.n(oauth, context, true);
      return str;
    }

    public string Info()
    {
      string str = (string) null;
      return str;
    }
  }
}

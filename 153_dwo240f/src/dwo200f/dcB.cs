/*
 * Builds an OAuth 2.0 authorization URL and pushes it as the url output. c sets version 2.0 and
 * authorize_url on the daE token, adds scope gcm for ADMIN impersonation mode and grant_type when
 * that input is given, and returns what daS.J produces from the token.
 */
namespace dwo200f
{
  using MelmeTro;

  internal class dcB : MelmeTro.RSBOperation
  {
    public void Exec(MelmeTro.RSBContext context)
    {
      daE token = daE.mO(context);
      context.SetOutput("url", this.c(token, context));
      context.PushItem();
    }

    public string c(daE token, MelmeTro.RSBContext context)
    {
      MelmeTro.RSBItem item = context.CreateItem();
      Hv.iL(context.GetInputItem(), item, false);
      token.f("2.0");
      token.m(context.GetInput("authorize_url"));
      if (Hv.of(context.GetInput("ImpersonateUserMode"), "ADMIN"))
      {
        token.Tl().q((object)"scope", (object)"gcm");
      }
      if (!Hv.xz(context.GetInput("grant_type")))
      {
        token.Tl().q((object)"grant_type", (object)context.GetInput("grant_type"));
      }
      string result = daS.J(token, context, true);
      return result;
    }

    public string Info()
    {
      string result = null;
      return result;
    }
  }
}

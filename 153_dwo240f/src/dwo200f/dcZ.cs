/*
 * When AuthMode is APP, the nd override adds token_access_type=offline to the daE token
 * parameters; other modes leave the token unchanged.
 */
namespace dwo200f
{
  using MelmeTro;

  internal class dcZ : djd
  {
    public override void nd(MelmeTro.RSBContext context, daE token)
    {
      string authMode = context.GetInput("AuthMode");
      if (Hv.of(authMode, "APP"))
      {
        token.Tl().q((object)"token_access_type", (object)"offline");
      }
    }
  }
}

/*
 * Gets a URL string from the three-argument OAuthFlow.m, built from version, authorize_url and the
 * optional scope and grant_type, and hands it to the context under url.
 */
namespace Records
{
  internal class OAuthUrlCommand : IOperation
  {
    public string DescribeAuthUrl()
    {
      string description = "";
      return description;
    }
    public void BuildAuthUrl(IOperationContext context)
    {
      OAuthConfig config = OAuthConfig.LO(context);
      config.K(context.qE("version"));
      config.F(context.qE("authorize_url"));

      if (!AttributeUtil.Sh(context.qE("scope")))
      {
        config.Av().L("scope", context.qE("scope"));
      }

      // The grant_type input is sent under the parameter name response_type, and only when Sh is
      // false for it.
      if (!AttributeUtil.Sh(context.qE("grant_type")))
      {
        config.Av().L("response_type", context.qE("grant_type"));
      }

      string url = OAuthFlow.m(config, context, true);
      context.wA("url", url);
      context.qM();
    }
  }
}

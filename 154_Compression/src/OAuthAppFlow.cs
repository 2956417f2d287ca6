/*
 * Configures the request. The AzureAD scheme then goes to the authorization-URL flow. Any other
 * scheme goes through the generic OAuth steps, which end by invoking the authorization-URL
 * procedure.
 */
namespace Compression
{
	internal class OAuthAppFlow : OAuthBase, IRequestPart
	{
    public string GetDescription()
    {
      string description = "";
      return description;
    }

    public void Run(IRequestContext context)
    {
      this.ConfigureRequest(context);
      bool flag = !StringUtil.EqualsIgnoreCase(this.Connection.GetProperty("AuthScheme"), "AzureAD");
      if (!flag)
      {
        new AuthUrlAuth().Run(context);
      }
      else
      {
        this.GetOAuthAccessToken(context);
      }
    }

    protected internal override void AddAuthSteps()
    {
      this.Context.Invoke(new AuthorizationUrlProcedure(), this.Parameters);
    }
	}
}

/*
 * Configures the request. The AzureAD scheme then goes to the Azure access-token flow. Any other
 * scheme goes through the generic OAuth steps, which end by invoking the access-token procedure.
 */
namespace Compression
{
	internal class OAuthAzureAdFlow : OAuthBase, IRequestPart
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
        new AzureAccessTokenAuth().Run(context);
      }
      else
      {
        this.GetOAuthAccessToken(context);
      }
    }

    protected internal override void AddAuthSteps()
    {
      this.Context.Invoke(new AccessTokenProcedure(), this.Parameters);
    }
	}
}

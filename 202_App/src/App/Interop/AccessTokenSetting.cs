/*
 * Passes the context and a tzz built from "AccessToken" to the inherited S; GetNullValue returns
 * an empty string.
 */
namespace App.Interop
{
	class AccessTokenSetting : tcN, IBatchRequest
	{
		public void Execute(IRequestContext context)
		{
			this.S(context, new tzz("AccessToken"));
		}
		public string GetNullValue()
		{
			string returnObject = "";
			return returnObject;
		}
	}
}

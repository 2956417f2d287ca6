/*
 * Passes the context and a tzz built from "AuthURL" to the inherited x; GetNullValue returns an
 * empty string.
 */
namespace App.Interop
{
	class AuthUrlSetting : tcr, IBatchRequest
	{
		public void Execute(IRequestContext context)
		{
			this.x(context, new tzz("AuthURL"));
		}
		public string GetNullValue()
		{
			string returnObject = "";
			return returnObject;
		}
	}
}

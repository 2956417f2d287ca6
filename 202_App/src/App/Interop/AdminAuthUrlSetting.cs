/*
 * Passes the context and a tzz built from "AdminAuthURL" to the inherited U.
 */
namespace App.Interop
{
	class AdminAuthUrlSetting : tyW, IBatchRequest
	{
		public void Execute(IRequestContext context)
		{
			this.U(context, new tzz("AdminAuthURL"));
		}
	}
}

/*
 * Hands context and an "AdminAuthURL" SharePointAuthHelper to the inherited H method.
 */
namespace SharePointConnector
{
	internal class AdminAuthUrlProvider : xtx, ICommand
	{
		public void Configure(IRequestContext context)
		{
			H(context, new SharePointAuthHelper( "AdminAuthURL" ));
		}
	}
}

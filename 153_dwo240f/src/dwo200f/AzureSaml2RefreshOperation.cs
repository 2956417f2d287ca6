/*
 * Runs the token refresh flow with a new AzureSaml2Provider on each call.
 */
using MelmeTro;

namespace dwo200f
{
	internal class AzureSaml2RefreshOperation: AzureOAuthRefreshOperation, RSBOperation
	{
		public override void Exec(RSBContext a)
		{
			this.RefreshToken(a, new AzureSaml2Provider());
		}
	}
}

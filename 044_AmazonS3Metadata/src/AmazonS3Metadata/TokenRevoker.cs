/*
 * Revokes a Google OAuth token: the request gets 'Bearer ' plus the context token through IV, and
 * its URL is revokeUrl followed by tokenToRevoke or, when that matches thistoken under ks, by the
 * context token itself. A JJ tokenToRevoke throws RevokeTokenException before any request; after i
 * runs, Success is passed to wh as true.
 */
namespace AmazonS3Metadata
{
	internal class TokenRevoker : ActionBase
	{
		public string GetTag()
		{
			string text = null;
			return text;
		}

		public void Handle(IActionContext context)
		{
			vRw revokeRequest = new vRw(context.OA());
			revokeRequest.IV("Bearer " + context.pk("token"));
			revokeRequest.IP("application/json");
			revokeRequest.Or().LU(0, "/json/error");
			revokeRequest.Or().LU(1, "/json/error_description");
			string toBeRevoked = context.pk("tokenToRevoke");
			if (!ResponseDecoder.JJ(toBeRevoked))
			{
				if (!ResponseDecoder.ks(toBeRevoked, "thistoken"))
				{
					revokeRequest.eB(revokeUrl + toBeRevoked);
				}
				else
				{
					revokeRequest.eB(revokeUrl + context.pk("token"));
				}
			}
			else
			{
				throw GoogleErrorMessages.CreateException("RevokeTokenException", "The attribute TokenToRevoke is required.");
			}
			new vRj(revokeRequest).i();
			context.wh("Success", "true");
			context.Ob();
		}

		private string revokeUrl = "https://oauth2.googleapis.com/revoke?token=";
	}
}

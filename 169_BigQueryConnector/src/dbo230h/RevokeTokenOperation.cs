/*
 * Revokes a Google OAuth token through the revoke endpoint, authenticating with the token input as
 * bearer. tokenToRevoke is required. The value thistoken revokes the bearer token itself, and any
 * other value is revoked as given. After connection.v returns, the operation reports Success as
 * true.
 */
using System;

namespace dbo230h
{
  internal class RevokeTokenOperation : RO
  {

    private String revokeUrl = "https://oauth2.googleapis.com/revoke?token=";

    public String Sp()
    {
      String result = null;
      return result;
    }

    public void ro(hmx context)
    {

      Kj request = new Kj(context.ax(), jD.TB(context));
      request.tW("Bearer " + context.Cq("token"));
      request.tv("application/json");
      request.SS().G(0, "/json/error");
      request.SS().G(1, "/json/error_description");

      String tokenToRevoke = context.Cq("tokenToRevoke");

      if (!aa.SZ(tokenToRevoke))
      {
        if (aa.PV(tokenToRevoke, "thistoken"))
        {
          request.Nk(this.revokeUrl + context.Cq("token"));
        }
        else
        {
          request.Nk(this.revokeUrl + tokenToRevoke);
        }

      }
      else
      {
        throw GoogleAuthMessages.Error("RevokeTokenException", "The attribute TokenToRevoke is required.");
      }

      KE connection = new KE(request);
      connection.v();

      context.Dx("Success", "true");
      context.ap();
    }

  }

}

/*
 * Renames settings in both directions. De copies user-facing names to lower-case keys and
 * upper-cases most of the values. DN copies refresh_token and expires_in back as OAuthRefreshToken
 * and ExpiresIn.
 */
using System;
using EvdeFen.ODBCm.Driver;

namespace dxo200P
{
internal class SSZ : SSk
{
  #region Methods
  protected internal override void De(Rcx requestData)
  {
    string authMode;
    bool b = default(bool);
    bool b2 = default(bool);
    bool b3 = default(bool);
    bool b4 = default(bool);

    b = Fe.Dq(requestData.lS("AuthMode"));
    b = !(b);
    if (b)
    {
      requestData.xI("authmode", requestData.lS("AuthMode").ToUpper());
    }

    b = Fe.Dq(requestData.lS("CallbackURL"));
    b = !(b);
    if (b)
    {
      requestData.xI("redirect_uri", requestData.lS("CallbackURL"));
    }

    b = Fe.Dq(requestData.lS("ApprovalPrompt"));
    b = !(b);
    if (b)
    {
      requestData.xI("approval_prompt", requestData.lS("ApprovalPrompt").ToUpper());
    }

    b = Fe.Dq(requestData.lS("ResponseType"));
    b = !(b);
    if (b)
    {
      requestData.xI("response_type", requestData.lS("ResponseType").ToUpper());
    }

    b = Fe.Dq(requestData.lS("AccessType"));
    b = !(b);
    if (b)
    {
      requestData.xI("access_type", requestData.lS("AccessType").ToUpper());
    }

    // This runs after AccessType is copied, so an APP auth mode forces access_type to OFFLINE
    // whatever AccessType held.
    b = Fe.Dq(requestData.lS("authmode"));
    b = !(b);
    if (b)
    {
      authMode = requestData.lS("authmode");
      b = !((RDj.V(authMode,"APP")));
      if (!(b))
      {
        requestData.xI("access_type", "OFFLINE");
      }
    }

    // The refresh token goes to refreshToken. Only when XeroAppAuthentication is neither OAUTH2
    // nor PKCE is it also sent as param:oauth_session_handle.
    b = Fe.Dq(requestData.lS("OAuthRefreshToken"));
    b = !(b);
    if (b)
    {
      requestData.xI("refreshToken", requestData.lS("OAuthRefreshToken"));
      b3 = Fe.hW(requestData.lS("XeroAppAuthentication"), "OAUTH2");
      b2 = b3;
      if (!(b2))
      {
        b4 = Fe.hW(requestData.lS("XeroAppAuthentication"), "PKCE");
        b2 = b4;
      }

      b = b2;
      if (!(b))
      {
        requestData.xI("param:oauth_session_handle", requestData.lS("OAuthRefreshToken"));
      }

    }
  }

  protected internal override void DN(Rcx args)
  {
    bool b = default(bool);

    // Each value is copied only when Fe.Dq returns false for it, so a missing field leaves the
    // earlier setting unchanged.
    b = Fe.Dq(args.lS("refresh_token"));
    b = !(b);
    if (b)
    {
      args.xI("OAuthRefreshToken", args.lS("refresh_token"));
    }

    b = Fe.Dq(args.lS("expires_in"));
    b = !(b);
    if (b)
    {
      args.xI("ExpiresIn", args.lS("expires_in"));
    }

  }
  #endregion
}
}

/*
 * Switches the active tenant after B has run: only OAUTH2 or PKCE authentication is accepted, and
 * a given SwitchTenantId must pass SST.C before it is cached.
 */
using EvdeFen.ODBCm.Driver;

namespace dxo200P
{
internal class SMR : SMO, DD
{
  #region Methods
  public string vH()
  {
    string s;

    s = "";
    return s;
  }

  public void vM(RGR request)
  {
    bool b = default(bool);
    string sw;

    B(request);
    b = Fe.hW(csc.lS("XeroAppAuthentication"), "OAUTH2");
    b = ((b) || ((Fe.hW(csc.lS("XeroAppAuthentication"), "PKCE"))));
    if (!(b))
    {
      throw new vx("Xero", "Tenants are only supported by the OAuth2 AuthScheme");
    }

    sw = request.wU("SwitchTenantId");
    b = Fe.Dq(sw);
    if (!(b))
    {
      b = SST.C(sw);
      if (!(b))
      {
        throw new vx("Xero", "SwitchTenant input [" + sw + "] is not a valid tenant ID");
      }

      // It is stored under the same key that is read back for ActiveTenant, so the output shows
      // the new ID.
      csd.Oe("_cached_tenantid", sw);
    }

    request.Fb("ActiveTenant", csd.SM("_cached_tenantid"));
    request.Dx();
  }
  #endregion
}
}

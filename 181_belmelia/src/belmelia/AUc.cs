/*
 * Supplies OAuth settings for Microsoft Graph and EWS connections. x holds a label, 'AuthURL'
 * unless given, that yR compares with 'AdminAuthURL', and H holds the schema. q fills endpoint
 * defaults into a settings object. yR extends the base settings with a scope chosen from the grant
 * type, connection type, x and H, and Kf and KJ return values picked by H. The two static k
 * overloads pick a column from metadata.
 */
namespace belmelia
{
  using ceo27ds;
  using ceo27dv;
  using ceo27e2;
  using System;

  internal class AUc : ceo27ds.QpH
  {
    protected internal String x;
    protected internal String H;

    public AUc()
    {
      this.x = "AuthURL";
      this.H = "EWS";
    }

    public AUc(String authUrlProperty)
    {
      this.x = authUrlProperty;
      this.H = "EWS";
    }

    /// <summary>
    /// Each default goes in only when rH.Le holds for the current value, so values already present
    /// stay; user and password are passed to BW regardless.
    /// </summary>
    protected internal static void q(QdM settings)
    {
      if (rH.Le(settings.BI("url")))
        settings.gx("url", "https://graph.microsoft.com/v1.0/");
      if (rH.Le(settings.BI("odataversion")))
        settings.gx("odataversion", "4.0");
      if (rH.Le(settings.BI("version")))
        settings.gx("version", "2.0");
      if (rH.Le(settings.BI("OAuthAuthorizationUrl")))
        settings.gx("OAuthAuthorizationUrl", "https://login.microsoftonline.com/common/oauth2/v2.0/authorize");
      if (rH.Le(settings.BI("OAuthAccessTokenUrl")))
        settings.gx("OAuthAccessTokenUrl", "https://login.microsoftonline.com/common/oauth2/v2.0/token");
      if (rH.Le(settings.BI("format")))
        settings.gx("format", "JSON");
      settings.BW("user");
      settings.BW("password");
    }

    public override QdM yR(QQU job)
    {
      QdM result = base.yR(job);
      SA connection = (SA) job.Ox("connection");
      String grantType = connection.aI("oauthgranttype");
      String scope = rH.Le(connection.aI("scope")) ? job.OO("scope") : connection.aI("scope");
      // H is overwritten from the connection's Schema here, so Kf and KJ called after yR follow
      // the connection rather than the constructor's 'EWS'.
      this.H = connection.aI("Schema");
      result.gx("oauthendpointversion", "2.0");
      // Delegated scopes apply unless the grant type matches CLIENT or the connection is an Azure
      // service principal. A given scope gets ' offline_access' appended when rH.CQ finds none,
      // e.g. 'Mail.Read' becomes 'Mail.Read offline_access'; without one, AdminAuthURL picks a
      // fixed Graph list, an EWS schema the EWS user scope, anything else Graph .default.
      if ((rH.Le(grantType) || !rH.Dm(grantType, "CLIENT")) && (!rH.Dm(connection.aI(""), "azureServicePrincipal") && !rH.Dm(connection.aI(""), "azureServicePrincipalCert")))
      {
        if (!rH.Le(scope))
          result.gx("scope", rH.CQ(scope, "offline_access", true) ? scope : scope + " offline_access");
        else if (rH.Dm(this.x, "AdminAuthURL"))
          result.gx("scope", "https://graph.microsoft.com/calendars.readwrite.Shared https://graph.microsoft.com/Contacts.ReadWrite https://graph.microsoft.com/Group.Read.All https://graph.microsoft.com/Group.ReadWrite.All https://graph.microsoft.com/User.ReadWrite.All https://graph.microsoft.com/Mail.ReadWrite.Shared");
        else if (rH.Dm(this.H, "EWS"))
          result.gx("scope", "https://outlook.office.com/EWS.AccessAsUser.All offline_access");
        else
          result.gx("scope", "offline_access https://graph.microsoft.com/.default");
      }
      else
      {
        // App-only flows use a .default scope, for Outlook when the schema matches 'ews' and for
        // Graph otherwise.
        if (rH.Dm("ews", this.H))
          result.gx("scope", "https://outlook.office.com/.default");
        else
          result.gx("scope", "https://graph.microsoft.com/.default");
      }
      return result;
    }

    public override String Kf()
    {
      // One of two fixed strings, picked by whether H matches 'EWS'; KJ follows the same rule.
      String result = rH.Dm(this.H, "EWS") ? "ZeJ7cmyqFy8LwP+qMekxP/UUIUn34dCHVClkUg7vTMrhzRpC0ZQWzrYG1woc7ls6" : "AB7dGTxgghTbE6ZosLmL6fxIRguYVdgJAP6YXwcca8fDGsVv5tuhZC9ms4iLrh2F";
      return result;
    }

    public override String KJ()
    {
      String result = rH.Dm(this.H, "EWS") ? "Xr8LjKcLCm4aNbGF8uYkgMhoKXsypCEj/WSuDFVLZrNMrFbToh4LtVNQ+8tEF/bD" : "CW2eSz+i1dG9R6Easwni5OQ311IQiwCWSaaOmOZkfBQ=";
      return result;
    }

    public override String KC()
    {
      String result = "https://graph.microsoft.com/";
      return result;
    }

    public static vvU k(SA connection, String table)
    {
      // Returns the first column from ez.n for which rH.Le does not hold on Z(), or null when none
      // qualifies.
      vvU[] columns = ez.n(connection, table);
      for (int i = 0; i < columns.Length; ++i)
      {
        vvU column = columns[i];
        if (!rH.Le(column.Z()))
          return column;
      }
      return null;
    }

    public static String k(String preferred, String name, vQl[] columns, HBv<int> indexes)
    {
      // A single index returns at once; otherwise a column whose Y() matches preferred wins
      // immediately, and failing that the last column whose other:ExpansionUrl passes rH.CQ
      // against name + 'Id' is returned, or an empty string.
      if (indexes.SW() == 1)
        return columns[indexes.gm(0)].Y();
      String fallback = "";
      for (int i = 0; i < indexes.SW(); ++i)
      {
        vQl column = columns[indexes.gm(i)];
        if (rH.Dm(preferred, column.Y()))
          return column.Y();
        if (rH.CQ(column.dE("other:ExpansionUrl"), name + "Id", true))
          fallback = column.Y();
      }
      return fallback;
    }
  }
}

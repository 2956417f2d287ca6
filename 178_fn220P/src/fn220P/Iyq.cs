/*
 * Obtains tokens in one of two ways. When the connection has a CompanyId and a password grant
 * setting, RequestPasswordToken fetches an auth token from a profile-service path, posts a
 * password grant to oauth2/v0/token, and writes the access token, refresh token and ExpiresIn from
 * the JSON reply. Otherwise K gets a verifier code, sends it with the client id and secret to
 * access_token_url, and parses the /Access_Token XML through a PS parser whose IS handler BX
 * writes the same three outputs. Ao supplies a default scope list when none is given and sets web
 * mode from AuthMode.
 */
using System;
using System.Linq;
using System.Data.Common;

namespace fn220P {
  internal class Iyq : Mj, IS {
    /// <summary>
    /// s, D and E are reassigned on each K call, and s is also used by RequestPasswordToken.
    /// </summary>
    protected internal kd s;
    protected internal IR D;
    protected internal Ik E;
    public string yS() {
      string result = "";
      return result;
    }
    public void Ao(EvdeFen.ODBCm.SAPConcur.kwM input) {
      Iuw oauth = Iuw.Eg(input);
      if (fc.UY(input.fl("scope"))) {
        // The default scope is added only when the scope input is empty.
        oauth.Of().Y("scope", "NOTIF,SUPSVC,TAXINV,ATTEND,CONFIG,ERECPT,EXPRPT,EXTRCT,IMAGE,INSGHT,ITINER,LIST,MTNG,PAYBAT,TRVPRF,TRVREQ,TWS,USER");
      }
      string authMode = input.fl("AuthMode");
      // Web mode needs AuthMode to match "WEB" under fc.wO; in web mode a missing verifier is an
      // error instead of a lookup through Iul.b.
      K(oauth, input, !fc.UY(authMode) && fc.wO(authMode, "WEB"));
    }
    /// <summary>
    /// Throws hb with the first /Error record's message. With no record or no message it returns,
    /// and K goes on to parse the response.
    /// </summary>
    private void ThrowXmlError(EvdeFen.ODBCm.SAPConcur.kwM input, string xml) {
      PS parser = new PS(input);
      parser.s(xml, "/Error");
      Nou<EvdeFen.ODBCm.SAPConcur.kbh> rows = parser.e();
      if (rows.pN() > 0) {
        EvdeFen.ODBCm.SAPConcur.kbh row = rows.RM(0);
        if (row.TD("message") != null) {
          throw new hb("", row.TD("message"));
        }
      }
    }
    public void K(Iuw oauth, EvdeFen.ODBCm.SAPConcur.kwM input, bool webMode) {
      D = new IR(input.Nl());
      D.wp(true);
      D.wG(true);
      D.Lb("client_id,client_secret,refresh_token");
      D.LR("Token");
      ey connection = (ey)input.TX("connection");
      string clientId = input.fl("client_id");
      string clientSecret = input.fl("client_secret");
      string baseUrl = input.fl("BaseUrl");
      // The password flow needs a non-empty CompanyId plus either OAuthGrantType equal to PASSWORD
      // or the other checked setting equal to OAuthPassword.
      if ((!fc.UY(connection.gN("CompanyId")) && (fc.wO(connection.gN("OAuthGrantType"), "PASSWORD") || fc.wO(connection.gN(""), "OAuthPassword")))) {
        RequestPasswordToken(input, connection, clientId, clientSecret, baseUrl);
      } else {
        string code = GetVerifier(oauth, input, webMode);
        // The verifier code, client id and client secret are placed in the query of
        // access_token_url.
        D.LS(input.fl("access_token_url") + "?code=" + code + "&client_id=" + clientId + "&client_secret=" + clientSecret);
        D.wO("xml");
        s = new kd(D);
        E = new Ik();
        s.t(E);
        string response;
        try {
          try {
            s.a();
            response = E.Q();
            string contentType = s.Q();
            if (!(contentType == null || contentType.Contains("xml"))) {
              throw Po.r("500", "Invalid XML markup. Expected xml, but instead found [{0}].", contentType);
            }
          }
          catch (hb ex) {
            response = E.Q();
            string contentType = s.Q();
            if (!(response == null || !contentType.Contains("application/xml"))) {
              ThrowXmlError(input, response);
            } else {
              throw ex;
            }
          }
        }
        finally {
          s.c();
        }
        // Reached after success, or when ThrowXmlError found no message to throw.
        PS parser = new PS(input);
        parser.m((IS)this);
        parser.s(response, "/Access_Token");
      }
    }
    private void RequestPasswordToken(EvdeFen.ODBCm.SAPConcur.kwM input, ey connection, string clientId, string clientSecret, string baseUrl) {
      string companyId = connection.gN("CompanyId");
      D.LS(baseUrl + "profile-service/v1/keys/principals/" + companyId + "/authtoken/");
      s = new kd(D);
      IP requester = new IP();
      // The first POST returns the auth token, and StringProcessingOptions=3 is set before that
      // JSON is loaded.
      string response = requester.c(s, "POST");
      ky json = new ky();
      json.L("StringProcessingOptions=3");
      json.H(response);
      string authToken;
      try {
        json.W("/json/status");
        // A status of PASS yields /json/token. Any other status throws hb with errormsg and code,
        // which the catch below replaces with a 500 hb whose text comes from Y.
        if (fc.wO(json.Q(), "PASS")) {
          json.W("/json/token");
          authToken = json.Q();
        } else {
          json.W("/json/errormsg");
          string message = json.Q();
          json.W("/json/code");
          string code = json.Q();
          throw new hb(code, message);
        }
      }
      catch (Exception) {
        throw new hb("500", Y(json));
      }
      string rootUrl = fc.xE(baseUrl, "/api", "");
      D.LS(rootUrl + "oauth2/v0/token");
      D.wO("application/x-www-form-urlencoded");
      // The second POST reuses s and D with a form-encoded content type, sending the company id as
      // username and the auth token as password.
      string body = "client_id=" + clientId + "&client_secret=" + clientSecret + "&grant_type=password&username=" + companyId + "&password=" + authToken + "&credtype=authtoken";
      s.r(body);
      requester = new IP();
      response = requester.c(s, "POST");
      ky tokenJson = new ky();
      tokenJson.L("StringProcessingOptions=3");
      tokenJson.H(response);
      try {
        tokenJson.W("/json/access_token");
        input.Du("OAuthAccessToken", tokenJson.Q());
        tokenJson.W("/json/refresh_token");
        input.Du("OAuthRefreshToken", tokenJson.Q());
        tokenJson.W("/json/expires_in");
        input.Du("ExpiresIn", tokenJson.Q());
        input.Nc();
      }
      catch (Exception) {
        throw new hb("", Y(tokenJson));
      }
    }
    /// <summary>
    /// Joins code, error and error_description as "code - error - description"; for example 401,
    /// invalid_grant and bad token give "401 - invalid_grant - bad token".
    /// </summary>
    public string Y(ky json) {
      json.W("/json/error");
      string error = json.Q();
      json.W("/json/error_description");
      string description = json.Q();
      json.W("/json/code");
      string code = json.Q();
      string message = code + " - " + error + " - " + description;
      return message;
    }
    /// <summary>
    /// Uses the verifier input when present. Otherwise, outside web mode, Iul.b runs on oauth and
    /// its C() value is used, while web mode fails with a 500 error.
    /// </summary>
    private string GetVerifier(Iuw oauth, EvdeFen.ODBCm.SAPConcur.kwM input, bool webMode) {
      string verifier = input.fl("verifier");
      if ((fc.UY(verifier))) {
        if (webMode) {
          throw Iyv.L("500", "The verifier property must be set before calling this method.");
        }
        Iul.b(oauth, input);
        verifier = oauth.C();
      }
      string result = verifier;
      return result;
    }
    public void BX(EvdeFen.ODBCm.SAPConcur.kwM input) {
      input.Du("OAuthAccessToken", input.NE().TD("token"));
      input.Du("OAuthRefreshToken", input.NE().TD("refresh_token"));
      ht expiration = ht.v(input.NE().TD("expiration_date"));
      // ExpiresIn is expiration_date minus the current time by tU, so a date already past yields a
      // negative value.
      long expiresIn = expiration.tU() - ht.x().tU();
      input.Du("ExpiresIn", string.Concat(expiresIn));
      input.Nc();
    }
    public void BB(Nou<EvdeFen.ODBCm.SAPConcur.kbh> rows) {
    }
  }
}

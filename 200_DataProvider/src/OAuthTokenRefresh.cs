/*
 * Exchanges a refresh token for new tokens. Accept POSTs a form body with
 * grant_type=refresh_token, the refresh token, client id and client secret to access_token_url,
 * and marks those names and the token fields of the response as sensitive. The JSON reply goes to
 * a PagedJsonHandler, which calls Initialize; Initialize passes access_token, refresh_token and
 * expires_in to the OAuthAccessToken, OAuthRefreshToken and ExpiresIn outputs.
 */
using System;
using System.Linq;

namespace DataProvider
{
    /// <summary>
    /// Represents the entry point for the command RefreshAccessToken.
    /// </summary>
    internal class OAuthTokenRefresh : IIdentified, IPageLoader
    {


        public void Accept(RequestContext context)
        {
            String token_url = context.La("access_token_url");
            String token = context.La("refresh_token");
            String id = context.La("client_id");
            String secret = context.La("client_secret");
            // Each value is URL-escaped and null becomes empty text, so a missing secret yields
            // client_secret= instead of an exception.
            String postJson = "grant_type=refresh_token&refresh_token=" + Uri.EscapeDataString(token ?? "")
                + "&client_id=" + Uri.EscapeDataString(id ?? "") + "&client_secret=" + Uri.EscapeDataString(secret ?? "");
            HttpRequest2 httpRequest = new HttpRequest2(context.OR(), ConnectionHelper.GetConnectionLogger(context));

            httpRequest.GetSensitiveUrlParams().Add("client_id");
            httpRequest.GetSensitiveUrlParams().Add("client_secret");
            httpRequest.GetSensitiveUrlParams().Add("refresh_token");
            httpRequest.GetSensitiveUrlParams().Add("code");

            httpRequest.SetEncodeSensitivePostData(true);
            // Response attribute names are added only if not already listed, so neither
            // access_token nor refresh_token appears twice.
            if (!httpRequest.GetSensitiveResponseAttributes().Contains("access_token"))
            {
                httpRequest.GetSensitiveResponseAttributes().Add("access_token");
            }
            if (!httpRequest.GetSensitiveResponseAttributes().Contains("refresh_token"))
            {
                httpRequest.GetSensitiveResponseAttributes().Add("refresh_token");
            }
            httpRequest.SetEncodeSensitiveAttributes(true);
            httpRequest.SetAccept("application/json");
            HttpRequest httpConnection = new HttpRequest(httpRequest);
            httpConnection.SetBody(postJson);

            httpRequest.SetUrl(token_url);
            // The text returned by RecordingListener.A for POST is what gets mapped from the /json
            // root.
            String responseRequest = new RecordingListener().A(httpConnection, "POST");
            PagedJsonHandler responseMapper = new PagedJsonHandler(context);
            responseMapper.qP(this);

            responseMapper.T(responseRequest, "/json");
        }
        public string GetIdentifier() { return default(String); }
        public void ConfigureSink(RecordList2<AttributeCollection2> records)
        {
        }

        public void Initialize(RequestContext context)
        {
            AttributeCollection2 row = context.OV();
            context.hS("OAuthAccessToken", row.Lf("access_token"));
            context.hS("OAuthRefreshToken", row.Lf("refresh_token"));
            String expires_in = row.Lf("expires_in");
            // A missing expires_in becomes empty text instead of null.
            context.hS("ExpiresIn", (expires_in != null) ? expires_in : "");
            context.Oh();
        }
    }
}

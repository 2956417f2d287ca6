/*
 * Fetches a named destination from a destination-configuration service and turns the auth tokens
 * it returns into stored headers and an expiry. Configure drives the whole flow. It merges
 * defaults into settings, reads the required URL and name, and builds and authorizes a token with
 * grant type client. It then calls RequestDestination and finally commits the access token.
 * RequestDestination passes the raw JSON to ParseTokenResponse, which writes
 * SourceAuthenticationHeaders and ExpiresIn into the request state before SaveAccessToken commits.
 */
using System;
using System.Collections.Generic;

namespace App.ConnectionMetadata {

	class DestinationProvider : IBatchWriter {
		private IRequestContext context;
		private OAuthTokenData token;
		private CatalogMetadataProvider connection;
		public void Configure(IRequestContext requestContext) {
			this.context = requestContext;
			this.connection = (CatalogMetadataProvider)requestContext.GetAttribute("connection");
			ChangeResponse settings = requestContext.GetSettings();
			// Defaults are merged into settings before validation, so the property lookups and
			// token setup below also see default values.
			KeywordValidator.CopyProperties(requestContext.GetDefaults(), settings, true);
			AuthHelper.Validate(settings);
			// One trailing slash is dropped so the formatted destination path does not get a
			// double slash, e.g. host/ becomes host, then
			// host/destination-configuration/v1/destinations/name.
			string url = DestinationUtils.TrimTrailingSlash(DestinationUtils.GetRequiredProperty(settings, this.connection, "DestinationURL"));
			string name = DestinationUtils.GetRequiredProperty(settings, this.connection, "DestinationName");
			this.token = CreateTokenData(settings);
			AuthHelper.Authorize(this.token, requestContext, true, 0);
			RequestDestination(url, name, this.connection);
			// Runs after RequestDestination, so this Commit comes after the header and expiry
			// values that ParseTokenResponse placed in state.
			SaveAccessToken();
		}
		private void RequestDestination(string url, string name, CatalogMetadataProvider provider) {
			HttpRequestOptions h = MetadataHelper.CreateRequest(provider);
			h.SetUrl(KeywordValidator.Format("{0}/destination-configuration/v1/destinations/{1}", false, new object[] { url, name }));
			h.SetAuthorization("Bearer " + this.token.GetAccessToken());
			h.SetAccept("application/json");
			h.GetOptions().SetIncludedFields((ICollection<string>)KeywordValidator.ToList(IncludedFields));
			h.SetRawResponse(true);
			string response = null;
			try {
				response = new ResponseReader().ReadToEnd(new HttpRequestStream(h));
			} catch(ODataOperationException r) {
				// HandleRequestError throws in both of its branches, so ParseTokenResponse below
				// is only reached with a successful response.
				HandleRequestError(r, name);
			}
			ParseTokenResponse(response);
		}
		private OAuthTokenData CreateTokenData(ChangeResponse settings) {
			OAuthTokenData p = OAuthTokenData.Create(settings);
			string tokenUrl = settings.GetString("oauthAccesstokenurl");
			// Adds the token endpoint unless it is already there: host/ becomes host/oauth/token,
			// host/oauth/token stays as is, and an empty URL passes through unchanged.
			if(!KeywordValidator.IsNullOrEmpty(tokenUrl) && !KeywordValidator.EndsWith(tokenUrl, "/oauth/token", true)) {
				tokenUrl = DestinationUtils.TrimTrailingSlash(tokenUrl) + "/oauth/token";
			}
			p.SetTokenUrl(tokenUrl);
			p.SetGrantType("client");
			return p;
		}
		private void HandleRequestError(ODataOperationException error, string name) {
			// A missing destination (404) is reported as a 500 that names it; any other error is
			// rethrown.
			if(KeywordValidator.AreEqual(error.GetCode(), "404")) {
				throw new ODataOperationException("500", KeywordValidator.Format("Destination '{0}' was not found!", true, new object[] { name }));
			}
			throw error;
		}
		private void SaveAccessToken() {
			ChangeResponse e = this.context.GetState();
			e.Set("OAuthAccessToken", this.token.GetAccessToken());
			this.context.Commit();
		}
		public void ParseTokenResponse(string input) {
			JsonPathReader json = new JsonPathReader();
			json.SetLenient(true);
			json.Load(input);
			json.Parse();
			JsonObjectBuilder headers = new JsonObjectBuilder();
			headers.SetPretty(false);
			long expiresIn = this.token.GetExpiresIn();
			int k = 0;
			// JSON paths are 1-based while output entries are 0-based, so entry k is read from
			// [k+1] and written as json[k].
			string prefix = KeywordValidator.Format("/json/authTokens/[{0}]/", true, new object[] { k + 1 });
			while(json.Exists(prefix)) {
				string keyPath = prefix + "http_header/key/";
				string valuePath = prefix + "http_header/value/";
				string errorPath = prefix + "error/";
				string expiresPath = prefix + "expires_in/";
				string error = DestinationUtils.ReadJsonValue(json, errorPath);
				// An error field on any entry aborts the whole parse.
				if(!KeywordValidator.IsNullOrEmpty(error)) {
					throw new ODataOperationException("500", error);
				}
				string headerKey = DestinationUtils.ReadJsonValue(json, keyPath);
				string headerValue = DestinationUtils.ReadJsonValue(json, valuePath);
				// Stops at the first entry lacking a key or value; later entries are ignored.
				if(!KeywordValidator.IsNullOrEmpty(headerKey) && !KeywordValidator.IsNullOrEmpty(headerValue)) {
					long tokenExpiry = KeywordValidator.ToLong(DestinationUtils.ReadJsonValue(json, expiresPath), -1L);
					// Keeps the smallest positive expires_in, starting from the token's own value;
					// a negative start is replaced by the first positive one. Example: start -1,
					// entries 3600 then 1800 gives 1800.
					if(tokenExpiry > 0 && (expiresIn < 0 || tokenExpiry < expiresIn)) {
						expiresIn = tokenExpiry;
					}
					headers.Put(KeywordValidator.Format("json[{0}]/key", true, new object[] { KeywordValidator.FormatInt(k) }), headerKey, JsonValue<JsonValueType>.Text);
					headers.Put(KeywordValidator.Format("json[{0}]/value", true, new object[] { KeywordValidator.FormatInt(k) }), headerValue, JsonValue<JsonValueType>.Text);
					k++;
					prefix = KeywordValidator.Format("/json/authTokens/[{0}]/", true, new object[] { k + 1 });
				} else {
					break;
				}
			}
			string headerText = headers.ToString();
			if(!KeywordValidator.IsNullOrEmpty(headerText)) {
				this.context.GetState().Set("SourceAuthenticationHeaders", KeywordValidator.Encode(headerText));
			}
			// ExpiresIn is stored even when no entry was read, and then it holds the token's own
			// value.
			this.context.GetState().Set("ExpiresIn", KeywordValidator.FormatLong(expiresIn));
		}
		public string GetEmptyValue() {
			string value = "";
			return value;
		}
		/// <summary>
		/// Field names passed to SetIncludedFields for the destination request.
		/// </summary>
		private static string[] IncludedFields = new string[] {"key", "value", "clientSecret", "clientId", "password", "type", "name", "user", "Authentication"};
	}
}

/*
 * Fetches an OpenID Connect discovery document and maps its fields onto an SsoSettings object. The
 * constructor forms the document URL once from the base URL. FetchConfiguration downloads it as
 * bytes, and Parse reads each known key from the JSON and passes it to one builder method.
 * Failures raised as LogException while creating the connection or handler, sending the GET or
 * reading the bytes are rethrown as ConfigurationException. Keys missing from the document are
 * skipped, so the builder receives only what the provider publishes.
 */
using System;

namespace Archiving
{
	// This class is for https://openid.net/specs/openid-connect-discovery-1_0.html
	internal class OpenIdConfigClient
	{
		private readonly string meta;
		private readonly EvdeFenConnection ctx;

		public OpenIdConfigClient(EvdeFenConnection ctx, string url)
		{
			this.ctx = ctx;
			// A slash is added only when the base URL lacks one, so a base with or without a
			// trailing slash yields exactly one slash before .well-known/openid-configuration.
			meta = url + (!StringUtil.EndsWith(url, "/", false) ? "/" : "") + ".well-known/openid-configuration";
		}

		public SsoSettings FetchConfiguration()
        {
			byte[] binary = Download();

			return Parse(binary);
		}

		private byte[] Download()
        {
            ResponseSettings builder;
            LogException e;
            try {
                builder = ConnectionFactory3.CreateConnection(ctx);
            }
            catch (LogException ee) {
                e = ee;

                throw new ConfigurationException(e);
            }

            builder.SetUrl(meta);

            HttpRequestHandler wf;

            try {
                wf = new HttpRequestHandler(builder);
            } catch (LogException eee) {
                e = eee;

                throw new ConfigurationException(e);
            }

            HttpCaller caller = new HttpCaller();

            // The caller is attached as a secondary sink before the GET is sent, and the response
            // body is then read from it with GetResponseBytes.
            wf.UseSecondarySink(caller);

            try {
                wf.SendGetRequest();
            } catch (LogException se) {
                e = se;

                throw new ConfigurationException(e);
            }

            try {
                return caller.GetResponseBytes();
            } catch (LogException eeee) {
                e = eeee;
                
                throw new ConfigurationException(e);
            }
        }

		private SsoSettings Parse(byte[] binaryData)
        {
			JsonTextParser parser = new JsonTextParser();
			
			parser.SetEnabled(true);
			// The downloaded bytes are wrapped in a stream for the parser; the option string is
			// set before ResetState, which precedes all reads below.
			parser.LoadStream(new ByteArrayStream(binaryData));

			parser.ResolveReference("StringProcessingOptions=1");
			
			parser.ResetState ();

			SsoSettings.SsoSettingsBuilder builder = new SsoSettings.SsoSettingsBuilder ();

			// Each key's value is read only after its IsValidName check returns true; absent keys
			// leave the builder unchanged.
			bool t0 = parser.IsValidName("/json/issuer");

			if (t0) {
				builder.WithRealm(parser.GetErrorText());
			}

			t0 = parser.IsValidName("/json/authorization_endpoint");
			
			if (t0) {
				// Keys go to the builder methods exactly as paired here, for example
				// authorization_endpoint to WithUsername and token_endpoint to WithPassword; keep
				// that pairing when adding or moving keys.
				builder.WithUsername(parser.GetErrorText());
			}

			t0 = parser.IsValidName("/json/token_endpoint");

			if (t0) {
				builder.WithPassword(parser.GetErrorText());
			}

			t0 = parser.IsValidName("/json/userinfo_endpoint");

			if (t0) {
				builder.WithProviderName(parser.GetErrorText());
			}

			t0 = parser.IsValidName("/json/jwks_uri");

			if (t0) {
				builder.WithProviderType(parser.GetErrorText());
			}

			t0 = parser.IsValidName("/json/registration_endpoint");

			if (t0) {
				builder.WithServiceName(parser.GetErrorText());
			}

			t0 = parser.IsValidName("/json/scopes_supported");

			if (t0) {
				// Array-valued keys go through ReadArray, while scalar keys are read as text with
				// GetErrorText.
				builder.WithIdpUrlKeys(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/response_types_supported");

			if (t0) {
				builder.WithEndpointKeys(ReadArray(parser));
			}
			
			t0 = parser.IsValidName("/json/response_modes_supported");

			if (t0) {
				builder.WithUsernameKeys(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/grant_types_supported");

			if (t0) {
				builder.WithPasswordKeys(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/acr_values_supported");

			if (t0) {
				builder.WithCertKeys(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/subject_types_supported");

			if (t0) {
				builder.WithCertTypeKeys(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/id_token_signing_alg_values_supported");

			if (t0) {
				builder.WithCertSubjectKeys(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/id_token_encryption_alg_values_supported");
			
			if (t0) {
				builder.WithCertPasswordKeys(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/id_token_encryption_enc_values_supported");

			if (t0) {
				builder.WithProviderKeys(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/userinfo_signing_alg_values_supported");

			if (t0) {
				builder.WithIdpKeys(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/userinfo_encryption_alg_values_supported");

			if (t0) {
				builder.WithUserKeys(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/userinfo_encryption_enc_values_supported");

			if (t0) {
				builder.WithPasswordKeyList(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/request_object_signing_alg_values_supported");

			if (t0) {
				builder.WithServiceKeys(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/request_object_encryption_alg_values_supported");

			if (t0) {
				builder.WithProviderTypeKeys(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/request_object_encryption_enc_values_supported");

			if (t0) {
				builder.WithEndpointKeyList(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/token_endpoint_auth_methods_supported");

			if (t0) {
				builder.WithAuthSchemeKeys(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/token_endpoint_auth_signing_alg_values_supported");

			if (t0) {
				builder.WithSubjectKeys(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/display_values_supported");

			if (t0) {
				builder.WithIdpUrlKeyList(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/claim_types_supported");

			if (t0) {
				builder.WithClientCertKeys(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/claims_supported");

			if (t0) {
				builder.WithProviderSettingKeys(ReadArray(parser));
			}
			
			t0 = parser.IsValidName("/json/service_documentation");

			if (t0) {
				builder.WithLoginUrl(parser.GetErrorText());
			}

			t0 = parser.IsValidName("/json/claims_locales_supported");

			if (t0) {
				builder.WithApplicationKeys(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/ui_locales_supported");

			if (t0) {
				builder.WithPasswordAliases(ReadArray(parser));
			}

			t0 = parser.IsValidName("/json/request_parameter_supported");

			if (t0) {
				// Boolean keys go through ReadBoolean, which throws ConfigurationException when
				// the token type is not 4 and so aborts the whole parse.
				builder.WithUseSso(ReadBoolean(parser));
			}

			t0 = parser.IsValidName("/json/request_parameter_supported");

			if (t0) {
				builder.WithUseSso(ReadBoolean(parser));
			}

			t0 = parser.IsValidName("/json/request_uri_parameter_supported");

			if (t0) {
				builder.WithUseMfa(ReadBoolean(parser));
			}

			t0 = parser.IsValidName("/json/require_request_uri_registration");

			if (t0) {
				builder.WithAllowBasicAuth(ReadBoolean(parser));
			}

			t0 = parser.IsValidName("/json/op_policy_uri");

			if (t0) {
				builder.WithClientCertName(parser.GetErrorText());
			}

			t0 = parser.IsValidName("/json/op_tos_uri");

			if (t0) {
				builder.WithServiceEndpoint(parser.GetErrorText());
			}

			// Build runs with whatever subset of keys was present.
			return builder.Build ();
		}

		private string[] ReadArray(JsonTextParser parser)
        {
			// For example, scopes_supported with three entries gives a three-element array read at
			// indexes 0 to 2; an empty JSON array gives an empty array.
			int len = parser.GetItemCount();
			string[] values = new string[len];
			
			for (int i = 0; i < len; i++) {
				values [i] = parser.GetItemValue(i);
			}

			return values;
		}

		private bool ReadBoolean(JsonTextParser parser)
        {
            // Any token type other than 4 is rejected before the text is compared, and the value's
            // text is included in the message.
            if (parser.GetTokenType() != 4) {
				throw new ConfigurationException("Value cannot be converted to boolean: '" + parser.GetErrorText() + "'");				
			}

			// Only text equal to true, ignoring case, yields true; any other text of that token
			// type gives false.
			return StringUtil.EqualsIgnoreCase(parser.GetErrorText(), "true");
		}
	}
}

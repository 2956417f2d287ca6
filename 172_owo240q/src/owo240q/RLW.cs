/*
 * Holds the login and OAuth steps built on RLQ. RLW.FA initializes from the task and applies RcJ.q
 * and the task's eF values to the schema. It then uses OperationName to pick one of six step types
 * and runs it through task.tA; azure authenticators and the OAuthClient scheme add grant and
 * endpoint settings first. RLi.FA checks url and account, picks a step by auth scheme and runs it
 * with queryState.Ws, passing itself. Its rA merges a given schema into tempSchema, and its own
 * INIT copies tempSchema into the query state's schema. RLs writes prefixed log lines, and RLD
 * lists property names.
 */
using System;
namespace owo240q
{
    /// <summary>
    /// Handles the OAuth and SSO operations, such as getting the authorization URL
    /// and getting or refreshing access tokens.
    /// </summary>
    internal class RLW : RLQ, Ye
    {
		public String FW() 
		{
			String result = null;
			return result;	
		}
		
		public void FA(RRk task)
		{
			Initialize(task);
			
			// RcJ.q and the task's eF values run after Initialize, so they act on a schema that
			// already holds the connection properties.
			RcJ.q(task, schema);
			
			JQ.xA(task.eF(), schema, false);
			
			String name = task.jC("OperationName");
			// Both values are read before RcO.N runs, so the branches below test the settings as
			// they stood before that call.
			String oauthauthenticator = schema.xQ("oauthauthenticator");
			String authScheme = schema.xQ("");

			RcO.N(schema);
			// A state or scope given on the task is kept; the connection's scope is used only when
			// the task gives none.
			if (!JQ.Wx(task.jC("state")))
			{
				schema.ts("state", task.jC("state"));
			}

			if (JQ.Wx(task.jC("scope")) && !JQ.Wx(this.connection.dd("scope")))
			{
				schema.ts("scope", this.connection.dd("scope"));
			}
			// Operation names are tested in order; a name matching none of them runs no step, and
			// only the schema setup above takes effect.
			if (JQ.IM("GetSSOAuthorizationURL", name))
			{
				// The port for the SSO authorization URL comes from the task and is written
				// without a presence check.
				schema.ts("port", task.jC("port"));
				task.tA(new Rza(), schema);
			}
			else if (JQ.IQ("GetOAuthAccessToken", name))
			{
				// AzureMSI or an azure authenticator uses Rzf, with OAuthClient first setting a
				// client grant and endpoint version 2.0; other authenticators use Rzp, with
				// OAuthClient first setting WEB auth mode and a client grant.
				if (JQ.IM(authScheme, "AzureMSI") || JQ.IM(oauthauthenticator, "azure"))
				{
					if (JQ.IM(authScheme, "OAuthClient"))
					{
						schema.ts("grant_type", "client");
						schema.ts("oauthendpointversion", "2.0");
					}
					task.tA(new Rzf(), schema);
				}
				else
				{
					if (JQ.IM(authScheme, "OAuthClient"))
					{
						schema.ts("authmode", "WEB");
						schema.ts("grant_type", "client");
					}
					task.tA(new Rzp(), schema);
				}
			}
			else if (JQ.IQ("GetOAuthAuthorizationUrl", name))
			{
				// For authorization URLs, azure authenticators use RzO, with OAuthClient adding
				// endpoint version 2.0; all others use Rzk.
				if (JQ.IM(oauthauthenticator, "azure"))
				{
					if (JQ.IM(authScheme, "OAuthClient"))
					{
						 schema.ts("oauthendpointversion", "2.0");
					}
					task.tA(new RzO(), schema);
				}
				else
				{
					task.tA(new Rzk(), schema);
				}
			}	
			else if (JQ.IQ("RefreshOAuthAccessToken", name))
			{
				// Refresh follows the access-token rules for azure and uses Rzf, but other
				// authenticators use RzD instead of Rzp.
				if (JQ.IM(oauthauthenticator, "azure"))
				{
					if (JQ.IM(authScheme, "OAuthClient"))
					{
						schema.ts("grant_type", "client");
						schema.ts("oauthendpointversion", "2.0");
					}
					task.tA(new Rzf(), schema);
				}
				else
				{
					task.tA(new RzD(), schema);
				}
			} 
		}
	}
	
    /// <summary>
    /// Logs in with the configured auth scheme and maps the resulting schema
    /// into the query state.
    /// </summary>
    internal class RLi : RLQ, Ye, eBu
    {
		/// <summary>
		/// Created in FA from the query state and filled by rA; INIT copies it into the query
		/// state, so rA must not be called before FA has created it.
		/// </summary>
		private RGc tempSchema;

		public String FW() 
		{
			String result = null;
			return result;	
		}
		
		public void FA(RRk task)
		{
			Initialize(task);
			
			tempSchema = queryState.eH();
			tempSchema.xl(true);
			
			String url = schema.xQ("url");
			String account = schema.xQ("account");
			
			if (!JQ.Wx(url)) 
			{
				if (JQ.YY(url, UI, true))
				{
					throw new fL("Login", "The URL provided is the Snowflake dashboard URL. Please see the EvdeFen documentation for valid URL formats.");
				}
				if (!(JQ.YY(url, "http://", true) || JQ.YY(url, "https://", true)))
				{
					throw new fL("Login", "The url must begin with http:// or https://");
				}
				else 
				{
					if (JQ.Wx(account))
					{
						int sI = url.IndexOf("://");
						int dI = url.IndexOf(".");
						
						if (sI > 0 && dI > sI)
						{
							account = Rui.J(url, sI + 3, dI);
							if (!JQ.Wx(account))
							{
								schema.ts("account", account);
							}
						}
					}
				}
				// warn about an invalid account name
				if (isInvalidAccount(account) && connection.dI() != null)
				{
					connection.Qd(1, uL.J, JQ.WC("Warning: The Account '{0}' is invalid. Snowflake Account name must start with an alphabetic character and cannot contain spaces or special characters except for underscores (_).", account), new object[0]);
				}
			}
			
			// Each recognised scheme runs one step through queryState.Ws with this object as the
			// last argument and then calls INIT; an unrecognised scheme throws fL CoreException.
			String authscheme = schema.xQ("");
			if (JQ.IM(authscheme, "PASSWORD")) 
			{
				queryState.Ws(new RzW(), schema, this);
				INIT();
				return;
			}
			
			if (JQ.IM(authscheme, "OKTA") || JQ.IM(authscheme, "OKTAMFA")) 
			{
				queryState.Ws(new RzQ(), schema, this);
				INIT();
				return;
			}
			
			// Key-pair login builds a JWT from account and user and sends it as jwt_token through
			// the same RzW step as password login.
			if (JQ.IM(authscheme, "PRIVATEKEY")) 
			{
				String jwtToken = this.createJwtToken(account, schema.xQ("user"));
				schema.ts("jwt_token", jwtToken);
				queryState.Ws(new RzW(), schema, this);
				INIT();
				return;
			}
			
			if (JQ.IM(authscheme, "AZUREAD") || JQ.IM(authscheme, "PingFederate"))
			{
				// AZUREAD and PingFederate use RzW only when both proofkey and externaltoken are
				// present; otherwise Rzm runs.
				String proofKey = schema.xQ("proofkey");
				String externalToken = schema.xQ("externaltoken");
				if (!JQ.Wx(proofKey) && !JQ.Wx(externalToken))
				{
					queryState.Ws(new RzW(), schema, this);
				}
				else
				{
					queryState.Ws(new Rzm(), schema, this);
				}
				
				INIT();
				return;
			}
			
			if (JQ.IM(authscheme, "OAuth") || JQ.IM(authscheme, "PKCE") || JQ.IM(authscheme, "AzureMSI") || JQ.IM(authscheme, "OAuthClient"))
			{
				String accessToken = connection.dd("oauthaccesstoken");
				if (!JQ.Wx(accessToken))
				{
					schema.ts("oauth_token", accessToken);
					queryState.Ws(new RzW(), schema, this);
					INIT();
					return;
				}
				return;
			}
			
			if (JQ.IM(authscheme, "ExternalBrowser"))
			{
				queryState.Ws(new Rzm(), schema, this);
				INIT();
				return;
			}
			
			throw new fL("CoreException", "Auth Scheme Not Implemented: " + authscheme);
		}

		/// <summary>
		/// Merges the given schema into tempSchema; tempSchema is null until FA has run.
		/// </summary>
		public void rA(RGc source) 
		{
			tempSchema.xd(source);
		}
		
		/// <summary>
		/// This private INIT hides RLQ's private INIT, so calls inside RLi reach this one, while
		/// the base INIT runs only from Initialize.
		/// </summary>
		private void INIT() 
		{
			// get the query state
			RGc src = queryState.er();

			src.xl(true);
			// copy the temporary data source schema into the query state
			src.xr(tempSchema.ee());

			// map the columns of the temporary data source schema into the query state
			src.xF(tempSchema.ex());

			// rewrite the prepared query state column ordinals 
			queryState.en();
			return;
		}
		
		/// <summary>
		/// Returns a JWT token for Key Pair Authentication
		/// </summary>
		private String createJwtToken(String account, String user) 
		{
			try 
			{
				// Account, account validity, user and privatekey are checked in that order, each
				// raising fL CoreException; the catch below rewraps any exception, these included,
				// as a new fL.
				if (JQ.Wx(account)) 
				{
					throw new fL("CoreException", JQ.Wg("The parameter '{0}' is missing from the connection properties.", new String[]{"account"}));
				}
				if (isInvalidAccount(account)) {
					throw new fL("CoreException", JQ.WC("The Account '{0}' is invalid. Snowflake Account name must start with an alphabetic character and cannot contain spaces or special characters except for underscores (_).", account));
				}
				if (JQ.Wx(user)) 
				{
					throw new fL("CoreException", JQ.Wg("The parameter '{0}' is missing from the connection properties.", new String[]{"User"}));
				}

				String privateKeyType = schema.xQ("privatekeytype");
				String privateKey = schema.xQ("privatekey");
				String privateKeyPassword = schema.xQ("privatekeypassword");
				String privateKeySubject = schema.xQ("privatekeysubject");

				if (JQ.Wx(privateKey)) 
				{
					throw new fL("CoreException", JQ.Wg("The parameter '{0}' is missing from the connection properties.", new String[]{"PrivateKey"}));
				}

				// RcL is filled with the key settings and the claims below and passed to RYB.q,
				// whose result is the returned token.
				RcL headerHashTable = new RcL();

				headerHashTable.bm(privateKeyType);
				headerHashTable.bt(privateKey);
				headerHashTable.bG(privateKeyPassword);

				OXi encryptedKeys = new OXi();
				// OXi takes the key type, key, password and subject; its X output has the PEM
				// public key markers removed, then JQ.PQ, hk.tg with SHA256 and JQ.Wz are applied
				// in turn to form the fingerprint.
				encryptedKeys.i(JQ.Qa(privateKeyType), privateKey, privateKeyPassword, privateKeySubject);
					
				String pKFPayload = JQ.Wz(hk.tg("SHA256", JQ.PQ(strippingPK(encryptedKeys.X()))));
					
				// Account and user are upper-cased in both values; for account ab1 and user joe
				// the qualified name is AB1.JOE, and the other value is AB1.JOE.SHA256: followed
				// by the fingerprint.
				String qualifiedUserName = JQ.Wg("{0}.{1}", new string[]{account.ToUpper(), user.ToUpper()});
					
				String snowFlakeUserNamePayload = JQ.Wg("{0}.{1}.SHA256:{2}", new string[]{account.ToUpper(), user.ToUpper(), pKFPayload});
					
				headerHashTable.fZ("RS256");
				headerHashTable.fe(snowFlakeUserNamePayload);
				headerHashTable.fk(qualifiedUserName);
				headerHashTable.bs(privateKeySubject);

				// In offline test mode the token tick is pinned to offlineTestJWTTick, or to a
				// built-in default when that property is absent.
				if (isOfflineTest(connection))
				{
					long fixedTick = JQ.Ax(connection.dd("offlineTestJWTTick"), 1717486556L);
					headerHashTable.bb(fixedTick);
				}

				return RYB.q(headerHashTable);
			}
			catch (System.Exception e)
			{
				throw new fL("CoreException", JQ.Pl(e), e);
			}
		}
		
		private String strippingPK(String publicKeyPemContent) 
		{
			// Both PEM markers are replaced with empty text before the fingerprint is computed.
			publicKeyPemContent = JQ.Yf(publicKeyPemContent, "-----BEGIN PUBLIC KEY-----", "");
			publicKeyPemContent = JQ.Yf(publicKeyPemContent, "-----END PUBLIC KEY-----", "");
			String result = publicKeyPemContent;
			return result;
		}			
		
		private bool isInvalidAccount(String account) 
		{
			// The first character must pass JQ.Fa; later characters may also be digits,
			// underscores or hyphens. For ab_1-x every character passes and the result is false; a
			// digit at index 0 passes only if JQ.Fa accepts it, and an empty account returns
			// false.
			for (int i = 0; i < account.Length; ++i) 
			{
				char character = account[i];
				if (!((i != 0 || JQ.Fa(character)) && (i <= 0 || (JQ.Fa(character) || Char.IsDigit(character) || character == '_' || character == '-'))))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// URL prefix that FA refuses, matched by JQ.YY with true as the third argument.
		/// </summary>
		private static readonly String UI = "https://app.snowflake.com";
	}

    /// <summary>
	/// Writes a message to the connection log.
	/// </summary>
	internal class RLs
	{
		/// <summary>
		/// Nothing is written when Logfile is unset; otherwise the message, formatted with args, is
		/// prefixed with the connection's JU value and passed to the object returned by dI, at the
		/// given level, when that object is not null.
		/// </summary>
		public static void h(vc connection, int logLevel, String msg, String[] args) {
			String path = connection.dd("Logfile");
			if (JQ.Wx(path))
			{
				return;				
			}
			Ruv prefix = new Ruv();
			prefix.xe("[Connection: ").xe(connection.JU()).xe("] ").xe(JQ.Wg(msg, args));
			fs dbg = connection.dI();
			if (dbg != null)
			{
				dbg.H(logLevel, uL.JV, prefix.ToString(), new object[0]);
			}
		}
	}
	
	/// <summary>
	/// Core authentication properties to begin with every connection, and the persisted session properties.
	/// </summary>
	internal class RLD
	{
	    /// <summary>
	    /// Core connection property names; w below holds the persisted session keys that RLQ's INIT
	    /// copies from the connection when present.
	    /// </summary>
	    public static String[] q = {
		"url",
		"account",
		"user",
		"warehouse",
		"database",
		"schema",
		"ignorecase",
		"rolename"};
		
		public static String[] w = {
	    "_persist_mastervalidityinseconds",
	    "_persist_sessiontoken",
	    "_persist_mastertoken",
	    "_persist_sessionwarehouse",
	    "_persist_sessiondatabase",
	    "_persist_sessionschema",
	    "_persist_jdbc_treat_decimal_as_int",
	    "_persist_client_timestamp_mapping",
	    "_persist_client_binding_threshold",
	    "_persist_hornorclientz2ntz",
	    "_persist_timezone",
	    "_persist_dateformat",
	    "_persist_timeformat",
	    "_persist_timestampformat",
	    "_persist_timestampltzformat",
	    "_persist_timestampntzformat",
	    "_persist_timestamptzformat",
	    "_persist_queryresultformat",
	    "_persist_sessionidentifier"
		};
	}
}

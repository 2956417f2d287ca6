/*
 * Sends the login request. cS validates url, user, account and a credential, then builds
 * session/v1/login-request with optional warehouse, database, schema and role query parameters
 * plus a requestId. It posts a body whose data part comes from BuildLoginData. The reply goes to a
 * GjI parser that gets this object. mO later reads the stored response and, where IF.Uj pairs
 * them, replaces the returned database and schema names with the configured ones.
 */
using System;
namespace owo220a
{
internal class SessionLoginRequest : Gom, mI, GL
{
	private GR parser;
	/// <summary>
	/// Filled only when the matching setting passes its check in cS; mO compares them with the
	/// login reply.
	/// </summary>
	private string database;
	private string schema;
	public string PB()
	{
		string result;
		result = null;
		return result;
	}
	public void cS(VTd settings)
	{
		this.p(settings);
		VCR requestUrl;
		requestUrl = new VCR();
		string url;
		url = settings.HY("url");
		string authScheme;
		authScheme = settings.HY("");
		string warehouse;
		VCL body;
		string json;
		string response;
		bool skip;
		skip = !IF.Uq(url);
		string[] args;
		if (!skip)
		{
			string urlCode = "CoreException";
			string urlFormat = "The parameter \'{0}\' is missing from connection string.";
			args = new string[1];
			args[0] = "url";
			throw new Ad(urlCode, IF.sf(urlFormat, args));
		}
		// The user requirement is waived when authScheme matches OAuth or PKCE.
		skip = !IF.Uq(settings.HY("user")) || IF.Uj(authScheme, "OAuth") || IF.Uj(authScheme, "PKCE");
		if (!skip)
		{
			string userCode = "CoreException";
			string userFormat = "The parameter \'{0}\' is missing from connection string.";
			args = new string[1];
			args[0] = "user";
			throw new Ad(userCode, IF.sf(userFormat, args));
		}
		skip = !IF.Uq(settings.HY("account"));
		if (!skip)
		{
			string accountCode = "CoreException";
			string accountFormat = "The parameter \'{0}\' is missing from connection string.";
			args = new string[1];
			args[0] = "account";
			throw new Ad(accountCode, IF.sf(accountFormat, args));
		}
		// The password error fires only when every check on password, samlresponse, jwt_token,
		// externaltoken and oauth_token holds, so any one credential is enough.
		skip = !IF.Uq(settings.HY("password")) || !IF.Uq(settings.HY("samlresponse")) || !IF.Uq(settings.HY("jwt_token")) || !IF.Uq(settings.HY("externaltoken")) || !IF.Uq(settings.HY("oauth_token"));
		if (!skip)
		{
			string passwordCode = "CoreException";
			string passwordFormat = "The parameter \'{0}\' is missing from connection string.";
			args = new string[1];
			args[0] = "password";
			throw new Ad(passwordCode, IF.sf(passwordFormat, args));
		}
		skip = url[url.Length - 1] == '/';
		if (!skip)
		{
			url += "/";
		}
		// requestId always ends the query, so each optional parameter carries a trailing '&'. For
		// example, a warehouse and a role give ?warehouse=…&roleName=…&requestId=….
		requestUrl.AT(url).AT("session/v1/login-request").AT("?");
		warehouse = settings.HY("warehouse");
		skip = IF.Uq(warehouse);
		if (!skip)
		{
			requestUrl.AT("warehouse=").AT(IF.Uz(settings.HY("warehouse"))).AT("&");
		}
		skip = IF.Uq(settings.HY("database"));
		if (!skip)
		{
			this.database = settings.HY("database");
			requestUrl.AT("databaseName=").AT(IF.Uz(this.database)).AT("&");
		}
		skip = IF.Uq(settings.HY("schema"));
		if (!skip)
		{
			schema = settings.HY("schema");
			requestUrl.AT("schemaName=").AT(IF.Uz(schema)).AT("&");
		}
		skip = IF.Uq(settings.HY("rolename"));
		if (!skip)
		{
			requestUrl.AT("roleName=").AT(IF.Uz(settings.HY("rolename"))).AT("&");
		}
		requestUrl.AT("requestId=").AT(!IF.Uq(czg.HH("")) || !IF.Uq(czg.HH("")) ? "guid" : IF.j());
		body = new VCL();
		body.Add((object)"inFlightCtx");
		body.Add((object)new GjV());
		body.Add((object)"data");
		body.Add((object)BuildLoginData(settings));
		// IG exceptions propagate unchanged; any other failure, including building the JSON or
		// parsing, becomes an Ad coded CoreException.
		try
		{
			json = Gom.q(body);
			response = a(requestUrl.ToString(), json);
			this.parser = new GjI(this.N);
			this.parser.s(this);
			this.parser.I(",");
			this.parser.N(response, "$.");
			this.parser.j(true);
		}
		catch (IG ex)
		{
			throw ex;
		}
		catch (Exception ex)
		{
			throw new Ad("CoreException", IF.nW(ex), ex);
		}
	}
	/// <summary>
	/// Builds the flat key/value list for 'data'. Exactly one credential is chosen, in order:
	/// samlresponse, then jwt_token, externaltoken, oauth_token, and password last. jwt_token,
	/// externaltoken and oauth_token are read from N, and the rest from settings.
	/// </summary>
	private VCL BuildLoginData(VTd settings)
	{
		VCL environment;
		environment = new VCL();
		environment.Add((object)"CRL_ENABLED");
		environment.Add((object)false);
		environment.Add((object)"APPLICATION");
		environment.Add((object)settings.HY("applicationname"));
		VCL data;
		data = new VCL();
		data.Add((object)"ACCOUNT_NAME");
		data.Add((object)settings.HY("account"));
		data.Add((object)"SESSION_PARAMETERS");
		data.Add((object)BuildSessionParameters(settings));
		data.Add((object)"CLIENT_APP_VERSION");
		data.Add((object)settings.HY("snowflakeversion"));
		data.Add((object)"CLIENT_APP_ID");
		data.Add((object)"JDBC");
		// This key is always sent. Its value is 'passcode' followed by a PASSCODE pair, or 'push',
		// which keeps the list in key/value order.
		data.Add((object)"EXT_AUTHN_DUO_METHOD");
		bool skip;
		skip = IF.Uq(settings.HY("mfapasscode"));
		if (!skip)
		{
			data.Add((object)"passcode");
			data.Add((object)"PASSCODE");
			data.Add((object)settings.HY("mfapasscode"));
		}
		else
		{
			data.Add((object)"push");
		}
		data.Add((object)"CLIENT_ENVIRONMENT");
		data.Add((object)environment);
		string samlResponse;
		samlResponse = settings.HY("samlresponse");
		skip = IF.Uq(samlResponse);
		if (!skip)
		{
			data.Add((object)"LOGIN_NAME");
			data.Add((object)settings.HY("user"));
			data.Add((object)"SAML_RESPONSE");
			data.Add((object)samlResponse);
		}
		else
		{
			skip = IF.Uq(this.N.HY("jwt_token"));
			if (!skip)
			{
				data.Add((object)"AUTHENTICATOR");
				data.Add((object)"SNOWFLAKE_JWT");
				data.Add((object)"TOKEN");
				data.Add((object)IF.Ug(this.N.HY("jwt_token"), false));
				data.Add((object)"LOGIN_NAME");
				data.Add((object)IF.Ug(settings.HY("user"), false));
			}
			else
			{
				skip = IF.Uq(this.N.HY("externaltoken"));
				if (!skip)
				{
					// proofkey is the same key that ExternalBrowserAuthenticator writes after its
					// request.
					data.Add((object)"PROOF_KEY");
					data.Add((object)IF.Ug(this.N.HY("proofkey"), false));
					data.Add((object)"AUTHENTICATOR");
					data.Add((object)"EXTERNALBROWSER");
					data.Add((object)"TOKEN");
					data.Add((object)IF.Ug(this.N.HY("externaltoken"), false));
					data.Add((object)"LOGIN_NAME");
					data.Add((object)IF.Ug(settings.HY("user"), false));
				}
				else
				{
					skip = IF.Uq(this.N.HY("oauth_token"));
					if (!skip)
					{
						// This is the only credential branch that sends no LOGIN_NAME.
						data.Add((object)"AUTHENTICATOR");
						data.Add((object)"OAUTH");
						data.Add((object)"TOKEN");
						data.Add((object)IF.Ug(this.N.HY("oauth_token"), false));
					}
					else
					{
						data.Add((object)"PASSWORD");
						data.Add((object)IF.Ug(settings.HY("password"), false));
						data.Add((object)"LOGIN_NAME");
						data.Add((object)IF.Ug(settings.HY("user"), false));
					}
				}
			}
		}
		VCL result;
		result = data;
		return result;
	}
	/// <summary>
	/// IF.Uc gets ';' for the pieces of sessionparameters and '=' for each pair. Only pairs with
	/// exactly two elements are used, and both parts must pass the check.
	/// </summary>
	private VCL BuildSessionParameters(VTd settings)
	{
		VCL parameters;
		parameters = new VCL();
		string text;
		text = settings.HY("sessionparameters");
		bool ignoreCaseSet;
		ignoreCaseSet = false;
		bool skip;
		skip = IF.Uq(text);
		if (!skip)
		{
			string[] pairs;
			pairs = IF.Uc(text, true, ";");
			int index;
			for (index = 0; index < pairs.Length; index++)
			{
				string[] pair;
				pair = IF.Uc(pairs[index], true, "=");
				skip = pair.Length == 2;
				if (!skip)
				{
					continue;
				}
				// The flag is set before the value check, so even an explicit pair with a failing
				// value keeps ignorecase from adding a second entry below.
				skip = !IF.Uj(pair[0], "QUOTED_IDENTIFIERS_IGNORE_CASE");
				if (!skip)
				{
					ignoreCaseSet = true;
				}
				skip = IF.Uq(pair[0]) || IF.Uq(pair[1]);
				if (!skip)
				{
					parameters.Add((object)IF.Ug(pair[0], false));
					parameters.Add((object)IF.Ug(pair[1], false));
				}
			}
		}
		// ignorecase is converted with IF.Us, with false as the other argument, and appended as a
		// boolean value.
		skip = ignoreCaseSet || IF.Uq(settings.HY("ignorecase"));
		if (!skip)
		{
			bool ignoreCase;
			ignoreCase = IF.Us(settings.HY("ignorecase"), false);
			parameters.Add((object)"QUOTED_IDENTIFIERS_IGNORE_CASE");
			parameters.Add((object)ignoreCase);
		}
		VCL result;
		result = parameters;
		return result;
	}
	/// <summary>
	/// Runs with the stored login response. For database and schema, when both the reply name and
	/// the configured name exist and IF.Uj pairs them, the configured spelling is written back
	/// before settings.Ef().
	/// </summary>
	public void mO(VTd settings)
	{
		VWX response;
		response = settings.Em();
		string databaseName;
		databaseName = response.HH("data.sessioninfo.databasename");
		bool skip;
		skip = IF.Uq(databaseName) || IF.Uq(this.database);
		if (!skip)
		{
			skip = !IF.Uj(this.database, databaseName);
			if (!skip)
			{
				response.nT("data.sessioninfo.databasename", this.database);
			}
		}
		string schemaName;
		schemaName = response.HH("data.sessioninfo.schemaname");
		skip = IF.Uq(schemaName) || IF.Uq(schema);
		if (!skip)
		{
			skip = !IF.Uj(schema, schemaName);
			if (!skip)
			{
				response.nT("data.sessioninfo.schemaname", schema);
			}
		}
		settings.Ef();
	}
}
}

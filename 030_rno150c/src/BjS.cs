/*
 * Defines several service classes that each return an XML description of their inputs and outputs
 * from GetReleaseInfo and do their work in eval(BYi), which reads named inputs from the BYi
 * object, sends HTTP requests and publishes results through SetValue and fireOutputEvent. BjS runs
 * an OAuth flow and stores the resulting tokens. BjF, BjL and Bjq store the BYi object in the
 * shared UTilities field first, then run their request inside a try/finally that closes the Bkp
 * handler. Bjt finds an attachment by query, gets its name and temporary link through a callback,
 * then downloads and saves the file. Bjp is a plain node with parent and child lists.
 */
using System;
using System.Text;
using System.IO;
using System.Data;
using System.Security.Cryptography;
using Microsoft.VisualBasic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
namespace rno150c
{
	#region CreateService

	/// <summary>
	/// <p>
	///   Authenticate to QuickBooks Intuit Partner Platform services. Gets the OAuth Token given a the oauth client id and oauth client secret.
	/// </p>
	/// </summary>
	internal class BjS : pj
	{
		internal static byte[] SharedKey;

		/// <summary>
		/// Returns a fixed XML fragment that lists the inputs of the token request; the output
		/// depends on no input or state.
		/// </summary>
		public string GetReleaseInfo()
		{
			StringBuilder xmlReleaseInfo = new StringBuilder();
			xmlReleaseInfo.Append("<rsb:info desc='Authenticate to QuickBooks Intuit Partner Platform services. Gets the OAuth Token given a the oauth client id and oauth client secret.'>");
	#region RELEASE_INFO

			xmlReleaseInfo.Append("<input name='auth_url' desc='The authorization url. for the service.' default='https://appcenter.intuit.com/Connect/Begin'/>");
			xmlReleaseInfo.Append("<input name='verifier' desc='The verifier code. Only available for OAUTH v1.0.'/>");
			xmlReleaseInfo.Append("<input name='token' desc='The request token. Only available for OAUTH v1.0.'/>");
			xmlReleaseInfo.Append("<input name='secret_key' desc='The request token secret. Only available for OAUTH v1.0.'/>");
			xmlReleaseInfo.Append("<input name='oauth_client_id' desc='The consumer key for your Intuit Partner Platform app.'/>");
			xmlReleaseInfo.Append("<input name='oauth_client_secret' desc='The consumer secret key for your Intuit Partner Platform app.'/>");
			xmlReleaseInfo.Append("<input name='authmode' desc='The mode to get auth request. If you choose the App mode, you do not need specify the verifier, token, secret_key both. It will launch your browser and auth your account. Only available for OAUTH v1.0.' values='App,Web' def='Web'/>");
			// The proxy options are joined into one string and appended as a block; the same block
			// is repeated in the other services' metadata.
			xmlReleaseInfo.Append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
	+ "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
	+ "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
	+ "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
	+ "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
	+ "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
	+ "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
	+ "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
	+ "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
	+ "");
			xmlReleaseInfo.Append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
	+ "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
	+ "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
	+ "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
	+ "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"
	+ "");
			xmlReleaseInfo.Append("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");

	#endregion RELEASE_INFO

			xmlReleaseInfo.Append("</rsb:info>");
			string returnString = xmlReleaseInfo.ToString();

			return returnString;

		}
		/// <summary>
		/// The trial check runs before anything else, so an expired trial stops the call before any
		/// validation or request. Client id and secret are required in both modes; token and
		/// secret_key are required only in Web mode.
		/// </summary>
		public void eval(BYi utObj)
		{
			if (UnitTemplateUtil.IsTrial())
			{
				UnitTemplateUtil.CheckTrial(utObj, null);
			}

			var oAuthRequestHandler = new OAuthRequestHandler(utObj);
			if(UnitTemplateUtil.IsNullOrEmpty(utObj.GetValue("oauth_client_id")) || UnitTemplateUtil.IsNullOrEmpty(utObj.GetValue("oauth_client_secret")))
			{
				throw new UTException("A OAuth Client ID and OAuth Client Secret must be specified.");
			}

			// A missing authmode becomes "Web", and the value is upper-cased, so "app", "App" and
			// "APP" all pick the App branch below.
			string authmode = UnitTemplateUtil.IfNull(utObj.GetValue("authmode"), "Web").ToUpper();

			oAuthRequestHandler.SetAuthorizationResponseDescription("QuickBooks Authorization Successful!");
			oAuthRequestHandler.SetDenialResponseDescription("QuickBooks Authorization Failed!");

			// App mode passes 1 as the last argument and takes the callback from callbackurl, or
			// an empty callback when none is given. Web mode passes 0 and uses the supplied
			// request token and secret.
			if(authmode.Equals("APP"))
			{
				if(!UnitTemplateUtil.IsNullOrEmpty(utObj.GetValue("callbackurl")))
				{
					oAuthRequestHandler.SetCallback(utObj.GetValue("callbackurl"));
				}
				else
				{
					oAuthRequestHandler.SetCallback("");
				}

				OAuthMethods.executeOAuthApp(oAuthRequestHandler, utObj, true, 1);
			}
			else
			{
				if(UnitTemplateUtil.IsNullOrEmpty(utObj.GetValue("token")) || UnitTemplateUtil.IsNullOrEmpty(utObj.GetValue("secret_key")))
				{
					throw new UTException("A token/token_secret must be specified.");
				}

				OAuthMethods.executeOAuthApp(oAuthRequestHandler, utObj, true, 0);
			}

			//Invalidates after 6 months, store in output.
			long expiretime = 15552000;
			utObj.SetValue("expiresin", System.Convert.ToString(expiretime));
			utObj.SetValue("oauthaccesstoken", oAuthRequestHandler.GetToken());
			utObj.SetValue("oauthaccesstokensecret", oAuthRequestHandler.GetTokenSecret());

			utObj.SetValue("oauthrefreshtoken", oAuthRequestHandler.GetToken());
			// companyid is written only when the token response carried a realmId parameter;
			// otherwise that output is left unset.
			if(oAuthRequestHandler.GetAdditionalParameters().ContainsKey("realmId"))
			{
				utObj.SetValue("companyid", System.Convert.ToString(oAuthRequestHandler.GetAdditionalParameters().getValue("realmId")));
			}

			// A single output row is fired, holding all the values set above.
			utObj.fireOutputEvent();
		}
	}
#endregion
#region DeleteService

/// <summary>
/// <p>
///   Deletes a specified object in QuickBooks.
/// </p>
/// </summary>
internal class BjF : BjC, pj
{
	/// <summary>
	/// UTilities has to be assigned before runDelete, because every input read in runDelete goes
	/// through it. Any exception is rethrown as a UTException built from its text, and the finally
	/// block closes the handler only if it is still open.
	/// </summary>
	public void eval(BYi utObj)
	{
		UTilities = utObj;

		Bkp putHandler = new Bkp(UTilities.GetUTSql());
		try
		{
			runDelete(putHandler);
		}
		catch (Exception sqlEx)
		{
			throw new UTException(UnitTemplateUtil.ExToString(sqlEx));
		}
		finally
		{
			if (!putHandler.WasClosed())
			{
				putHandler.Close();
			}
		}

	}

	/// <summary>
	/// Sends a delete in two steps. If no sync token was supplied, a GET fetches the full record
	/// and its body becomes the delete payload. Otherwise a small body with only Id and SyncToken
	/// is built. Either way, the payload is then POSTed to the entity endpoint with
	/// operation=delete.
	/// </summary>
	public void runDelete(Bkp putHandler)
	{
		string putRequest = "";

		// XML conversion is switched on before any request is made.
		xmlConversion(true);



		var urlObj = new BvS();

		string url = "https://quickbooks.api.intuit.com";
		// usesandbox is parsed as a boolean that defaults to false, so an empty value or one that
		// does not parse keeps the production host.
		if(!UnitTemplateUtil.IsNullOrEmpty(UTilities.GetValue("usesandbox")) && (UnitTemplateUtil.ValueOf(UTilities.GetValue("usesandbox"), false)))
		{
			url = "https://sandbox-quickbooks.api.intuit.com";
		}

		// Builds the single-record URL with an encoded realmid, the entity name in lower case and
		// an encoded id. For example, realmid 123, entityname Invoice and id 45 give
		// "/v3/company/123/invoice/45" after the host.
		url = url + "/v3/company/" + UnitTemplateUtil.Encode(UTilities.GetValue("realmid")) + "/" + UTilities.GetValue("entityname").ToLower() + "/" + UnitTemplateUtil.EncodeNullable(UTilities.GetValue("id"));

		string content = "";

		string synctoken = UTilities.GetValue("synctoken");

		if(UnitTemplateUtil.IsNullOrEmpty(synctoken))
		{

			try
			{
				// Get the full record of the object since we need the Sync Token to delete
				putRequest = Perform(putHandler, "GET", url, urlObj, UTilities.GetValue("qbedition"), content);

				// The response is read first to count matching records, so an unknown id raises a
				// clear error before the string slicing below.
				var requestReader = new Bkg(UTilities);
				requestReader.SetSource("/IntuitResponse", UTilities.GetValue("entityname"), putRequest);

				if(requestReader.GetAggregates().GetSize() < 1)
				{
					throw new UTException("Unable to locate a match for the specified " + UTilities.GetValue("entityname") + " Id.");
				}

				// The opening tag is searched with a trailing space first, which matches a tag
				// with attributes; the bare form "<Entity>" is the fallback.
				int start = putRequest.IndexOf("<" + UTilities.GetValue("entityname") + " ");
				if(start == -1)
				{
					start = putRequest.IndexOf("<" + UTilities.GetValue("entityname") + ">");
				}
				// Moves start to the first character after the opening tag's '>'. For example,
				// with '<' at index 10 and its '>' at 25, Substring(11).IndexOf(">") is 14, and 14
				// + 10 + 2 = 26.
				start = putRequest.Substring(start + 1).IndexOf(">") + start + 2;
				// finish is the first closing tag of the entity, so subfrag is the record's inner
				// XML without its own start and end tags.
				int finish = putRequest.IndexOf("</" + UTilities.GetValue("entityname") + ">");

				string subfrag = putRequest.Substring(start, finish - (start));

				// The inner XML is wrapped in a new element that declares the finance v3
				// namespace, so the body sent for deletion carries that namespace whatever
				// attributes the fetched tag had.
				content = "<" + UTilities.GetValue("entityname") + " xmlns=\"http://schema.intuit.com/finance/v3\">\r\n" + subfrag + "</" + UTilities.GetValue("entityname") + ">\r\n";
			}
			catch (Exception ex)
			{
				// This reads as "the handler recorded errors". In that case the errors are
				// reported through fireOutputOnError instead of throwing. Only when there are no
				// recorded errors is the exception rethrown.
				if(!(putHandler.GetErrors() == null ? true : !(putHandler.GetErrors().Length > 0)))
				{
					fireOutputOnError(putHandler);
				}
				else
				{
					throw new UTException(UnitTemplateUtil.ExToString(ex));
				}
			}

		}
		else
		{
			// With a known sync token, no GET is made. Id and SyncToken are encoded so that markup
			// characters in them cannot break the XML body.
			content = "<" + UTilities.GetValue("entityname") + " xmlns=\"http://schema.intuit.com/finance/v3\">\r\n  <Id>" + UnitTemplateUtil.EncodeNullable(UTilities.GetValue("id")) + "</Id>\r\n  <SyncToken>" + UnitTemplateUtil.EncodeNullable(UTilities.GetValue("synctoken")) + "</SyncToken>\r\n</" + UTilities.GetValue("entityname") + ">\r\n";
		}

		// The host is chosen again because url was overwritten with the single-record path above.
		// The delete endpoint has no id in the path; the id travels in the body.
		url = "https://quickbooks.api.intuit.com";
		if(!UnitTemplateUtil.IsNullOrEmpty(UTilities.GetValue("usesandbox")) && (UnitTemplateUtil.ValueOf(UTilities.GetValue("usesandbox"), false)))
		{
			url = "https://sandbox-quickbooks.api.intuit.com";
		}

		url = url + "/v3/company/" + UnitTemplateUtil.Encode(UTilities.GetValue("realmid")) + "/" + UTilities.GetValue("entityname").ToLower() + "?operation=delete";

		// The XML content type is set on both the request handler and the OAuth settings before
		// the POST is sent.
		putHandler.SetContentType("application/xml");
		OAuthSettings.SetContentType("application/xml");

		putRequest = Perform(putHandler, "POST", url, urlObj, UTilities.GetValue("qbedition"), content);

		// The delete response is turned into output rows taken from the entity element under
		// IntuitResponse.
		var putResultReader = new Bjw(UTilities);
		putResultReader.Convert("/IntuitResponse", UTilities.GetValue("entityname"), putRequest);
	}


	/// <summary>
	/// Joins the shared metadata blocks from the base class with the delete-specific inputs, the
	/// proxy and firewall options, and a wildcard output.
	/// </summary>
	public string GetReleaseInfo()
	{
		StringBuilder xmlReleaseInfo = new StringBuilder();
		xmlReleaseInfo.Append("<rsb:info desc='Update an existing object in QuickBooks via Intuit Partner Platform.'>");
#region RELEASE_INFO

		xmlReleaseInfo.Append(META_OAUTHV2);
		xmlReleaseInfo.Append(META_SERVICE_INPUTS);
		xmlReleaseInfo.Append(META_XMLCONVERSION);
		xmlReleaseInfo.Append(META_OUTPUT);
		xmlReleaseInfo.Append("<input  name=id                desc='The id of the object using the format iddomain-id.' required=true");
		xmlReleaseInfo.Append("<input  name=synctoken         desc='The id of the object using the format iddomain-id.' required=true");
		xmlReleaseInfo.Append("<input  name=entityname        desc='The name of the object in QuickBooks. Casing does matter.' required=true");
		xmlReleaseInfo.Append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
	+ "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
	+ "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
	+ "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
	+ "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
	+ "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
	+ "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
	+ "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
	+ "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
	+ "");
		xmlReleaseInfo.Append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
	+ "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
	+ "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
	+ "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
	+ "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"
	+ "");
		xmlReleaseInfo.Append("<output name='*' desc='*'/>");
#endregion RELEASE_INFO

		xmlReleaseInfo.Append("</rsb:info>");
		string returnString = xmlReleaseInfo.ToString();
		return returnString;
	}

	/// <summary>
	/// Always returns 0.
	/// </summary>
	protected internal override int maxKeye()
	{
		int keye = 0;

		return keye;
	}

}
#endregion
#region DisconnectService

/// <summary>
/// <p>
///   Invalidates an active OAuth token.
/// </p>
/// </summary>
internal class BjL : BjC, pj
{
	/// <summary>
	/// Same flow as the delete service: UTilities is set first, errors are wrapped into a
	/// UTException, and the handler is closed if it is still open.
	/// </summary>
	public void eval(BYi utObj)
	{
		UTilities = utObj;

		Bkp putHandler = new Bkp(UTilities.GetUTSql());
		try
		{
			runDelete(putHandler);
		}
		catch (Exception sqlEx)
		{
			throw new UTException(UnitTemplateUtil.ExToString(sqlEx));
		}
		finally
		{
			if (!putHandler.WasClosed())
			{
				putHandler.Close();
			}
		}

	}

	/// <summary>
	/// Sends one parameterless GET to the disconnect endpoint and treats the response's ErrorCode
	/// as the result. Success is set only when that code is exactly "0".
	/// </summary>
	private void runDelete(Bkp putHandler)
	{
		string putRequest = "";

		xmlConversion(true);

		var urlObj = new BvS();

		string url = "https://appcenter.intuit.com/api/v1/connection/disconnect";

		putRequest = Perform(putHandler, "GET", url, urlObj, UTilities.GetValue("qbedition"), "");

		//Parsing OAuth Disconnect result using raw XML Reader
		var resultReader = new pS();

		try
		{
			resultReader.Parse(putRequest);
			// The check is a string compare, so any ErrorCode text other than "0" counts as
			// failure, including an empty one. In that case the ErrorMessage text becomes the
			// exception message.
			resultReader.Navigate("/PlatformResponse/ErrorCode");

			if(!"0".Equals(resultReader.Text()))
			{
				 resultReader.Navigate("/PlatformResponse/ErrorMessage");
				 throw new UTException(resultReader.Text());
			}

		}
		catch (Exception ex)
		{
			// Every exception, including the UTException thrown just above, is wrapped again here
			// before it leaves the method.
			throw new UTException(ex);
		}


		// Reached only when parsing succeeded and ErrorCode was "0"; the single output row then
		// carries success=true.
		UTilities.SetValue("success", "true");

		UTilities.fireOutputEvent();

	}

	/// <summary>
	/// The metadata also appends the shared timeout block, then the proxy and firewall options and
	/// the success output.
	/// </summary>
	public string GetReleaseInfo()
	{
		StringBuilder xmlReleaseInfo = new StringBuilder();
		xmlReleaseInfo.Append("<rsb:info desc='Invalidates an active OAuth token.'>");
#region RELEASE_INFO

		xmlReleaseInfo.Append(META_OAUTHV2);
		xmlReleaseInfo.Append(META_SERVICE_INPUTS);
		xmlReleaseInfo.Append(META_XMLCONVERSION);
		xmlReleaseInfo.Append(META_TIMEOUT);
		xmlReleaseInfo.Append(META_OUTPUT);
		xmlReleaseInfo.Append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
	+ "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
	+ "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
	+ "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
	+ "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
	+ "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
	+ "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
	+ "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
	+ "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
	+ "");
		xmlReleaseInfo.Append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
	+ "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
	+ "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
	+ "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
	+ "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"
	+ "");
		xmlReleaseInfo.Append("<output name='success' desc='Boolean indicating if the oauth token was disconnected.'/>");
#endregion RELEASE_INFO

		xmlReleaseInfo.Append("</rsb:info>");
		string returnString = xmlReleaseInfo.ToString();
		return returnString;
	}
}

#endregion
#region DownloadAttachable

/// <summary>
/// <p>
///   Retrieves an attachment from QuickBooks.
/// </p>
/// </summary>
internal class Bjt : BjC, pj, kj
{

	/// <summary>
	/// FileName and TempDownloadUri are empty until handleAttachables fills them during the query
	/// step; the download step reads both.
	/// </summary>
	private string FileName = "";
	private string TempDownloadUri = "";

	/// <summary>
	/// Makes two requests in a fixed order. A signed JSON query finds the Attachable by Id. Then
	/// the temporary link found in that result is fetched on a new handler and saved as
	/// DownloadFolder plus FileName.
	/// </summary>
	public void eval(BYi utObj)
	{
		UTilities = utObj;

		xmlConversion(true);

		string realmid = UTilities.GetValue("realmid");
		string AttachmentId = UTilities.GetValue("AttachmentId");
		string DownloadFolder = UTilities.GetValue("DownloadFolder");

		string url = "https://quickbooks.api.intuit.com";
		if (!UnitTemplateUtil.IsNullOrEmpty(UTilities.GetValue("usesandbox")) && UnitTemplateUtil.ValueOf(UTilities.GetValue("usesandbox"),false))
		{
			url = "https://sandbox-quickbooks.api.intuit.com";
		}

		url = url + "/v3/company/" + realmid;

		var requestHandler = UTilities.GetUTSql();

		var putHandler = new Bkp(requestHandler);
		// A null AttachmentId becomes an empty string, and each single quote is escaped with a
		// backslash, so "O'Neil" becomes "O\'Neil" inside the quoted literal.
		string wParams = "SELECT * FROM Attachable WHERE Id = '" + (AttachmentId ?? "").Replace("'", "\\'") + "'";
		// After URL encoding, '*' is forced to %2A and a lower-case %3d is upper-cased to %3D.
		wParams = UnitTemplateUtil.Encode(wParams).Replace("*", "%2A").Replace("%3d", "%3D");
		string wRequest = url + "/query?query=" + wParams;

		// The Authorization header is computed from the method and the complete request URL. It
		// must be built after the URL is final and is set on this handler only.
		string authHeader = OAuthMethods.GetAuthorizationHeader(OAuthSettings, "GET", wRequest);
		putHandler.SetRequestProperty("Authorization",authHeader);
		putHandler.SetAcceptType("application/json");

		string putRequest = putHandler.PerformRequest(wRequest);

		var resultReader = new Bkk(utObj);
		// Registers this instance with the reader. Error throwing is switched off, so a non-200
		// reply is passed to Process instead of raising an exception.
		resultReader.SetHandler(this);
		// Don't throw exceptions for non-200 responses from quickbooks.
		resultReader.SetErrorThrow(false);
		resultReader.DownloadMode = true;
		resultReader.SetRootName("json");
		// Processing the JSON at QueryResponse/Attachable is the step through which
		// handleAttachables receives the matching record's data.
		resultReader.Process(putRequest, "/json/QueryResponse/Attachable");

		// Download the file from the temporary download url.
		putHandler = new Bkp(requestHandler);
		putHandler.PerformRequest(this.TempDownloadUri);
		// The path is plain string concatenation, so DownloadFolder must end with a separator. For
		// example, "C:\\files\\" plus "a.pdf" gives "C:\\files\\a.pdf", while "C:\\files" would
		// give "C:\\filesa.pdf".
		UnitTemplateUtil.SaveToFile(UTilities, putHandler.GetResponseData(), DownloadFolder + FileName);

		// The bare file name, not the full path, is the output value.
		UTilities.SetValue("FileName", FileName);
		utObj.fireOutputEvent();

	}
	/// <summary>
	/// Returns null, so this service supplies no metadata of its own.
	/// </summary>
	public string GetReleaseInfo()
	{
		return null;
	}

	/// <summary>
	/// Path.GetFileName keeps only the last segment of the returned name, so "docs/a.pdf" becomes
	/// "a.pdf", and a missing name becomes an empty string. TempDownloadUri is stored as returned
	/// and may be null.
	/// </summary>
	public void handleAttachables(BYi utObject)
	{
		BDm table = utObject.GetData();
		FileName = Path.GetFileName(table.GetXmlData("FileName") ?? "");
		this.TempDownloadUri = table.GetXmlData("TempDownloadUri");
	}
}
#endregion
#region GetChildrenService

/// <summary>
/// <p>
///   For internal use.
/// </p>
/// 
/// </summary>
internal class Bjp
{
	/// <summary>
	/// Both lists start empty for every instance, so code can add to them without a null check.
	/// </summary>
	public Bvm<Bjp> Children = new Bvm<Bjp>();
	public Bvm<Bjp> parents = new Bvm<Bjp>();
	public string Name = "";
	public string Id = "";
	// Stores the corresponding xpath in the response where this entity was found
	public string XPath = "";
	// Stores the actual value of the key in the response
	public string Value = "";
	public string Text = "";
	public string DataType = "";
	public bool Nillable = false;

	public Bjp()
	{
	}

	public Bjp(string name)
	{
		this.Name = name;
	}

	/// <summary>
	/// Sets the name, id, xpath and value; Text, DataType and Nillable keep their defaults.
	/// </summary>
	public Bjp(string name, string id, string xpath, string value)
	{
		this.Name = name;
		this.Id = id;
		this.XPath = xpath;
		this.Value = value;
	}
}

#endregion
#region QueryService

/// <summary>
/// <p>
///   Performs retrieve operations against QuickBooks. May be used to retrieve a specific object or several objects based on filter inputs.
/// </p>
/// </summary>
internal class Bjq : BjC, pj
{
	/// <summary>
	/// Follows the shared pattern: the BYi object is stored in the base field before runQuery,
	/// failures are wrapped into a UTException, and the handler is closed if it is still open.
	/// </summary>
	public void eval(BYi utObj)
	{
		base.UTilities = utObj;

		Bkp putHandler = new Bkp(base.UTilities.GetUTSql());
		try
		{
			runQuery(putHandler);
		}
		catch (Exception sqlEx)
		{
			throw new UTException(UnitTemplateUtil.ExToString(sqlEx));
		}
		finally
		{
			if (!putHandler.WasClosed())
			{
				putHandler.Close();
			}
		}

	}

	/// <summary>
	/// Picks one of two request forms by entity name. "Entitlement" goes to the entitlements
	/// endpoint and is converted by Bkw. Any other name goes to the query endpoint with encoded
	/// query and minorversion parameters and is converted by Bjw.
	/// </summary>
	private void runQuery(Bkp putHandler)
	{
		string putRequest = "";

		xmlConversion(true);

		var urlObj = new BvS();

		string keyNodePath = "/IntuitResponse/QueryResponse";

		string url = "";
		string query = "";
		string singlecontent = base.UTilities.GetValue("entityname");
		bool requeststatus = false;
		// The match is exact and case-sensitive, so "entitlement" takes the normal query path. A
		// null entityname throws here, and eval wraps that error.
		if(singlecontent.Equals("Entitlement"))
		{
			keyNodePath = "/EntitlementsResponse";

			url = "https://qbo.sbfinance.intuit.com/manage/entitlements/v3/" + UnitTemplateUtil.Encode(base.UTilities.GetValue("realmid"));
			requeststatus = true;

			if(!UnitTemplateUtil.IsNullOrEmpty(base.UTilities.GetValue("usesandbox")) && (UnitTemplateUtil.ValueOf(base.UTilities.GetValue("usesandbox"), false)))
			{
				// The sandbox check runs after the URL is built but before any request is sent, so
				// a sandbox entitlement call fails without network traffic.
				throw new UTServiceException("500","Entitlements are only available to production accounts.");
			}
		}
		else
		{

			string sandboxurl = "https://quickbooks.api.intuit.com";
			if(!UnitTemplateUtil.IsNullOrEmpty(base.UTilities.GetValue("usesandbox")) && (UnitTemplateUtil.ValueOf(base.UTilities.GetValue("usesandbox"), false)))
			{
				sandboxurl = "https://sandbox-quickbooks.api.intuit.com";
			}

			url = sandboxurl + "/v3/company/" + UnitTemplateUtil.Encode(base.UTilities.GetValue("realmid")) + "/query";
			query = OAuthMethods.EncodeQuery(base.UTilities.GetValue("query"));
			urlObj.Set("query", query);
			// minorversion is always sent as 4 on the query path.
			urlObj.Set("minorversion", "4");
		}

		putRequest = Perform(putHandler, "GET", url, urlObj, base.UTilities.GetValue("qbedition"), "");

		var putResultReader = new Bjw(base.UTilities);

		// pushonaggregate and linekey are applied only to the Bjw reader, so they have no effect
		// on the entitlement path, which uses Bkw.
		if(!UnitTemplateUtil.IsNullOrEmpty(base.UTilities.GetValue("pushonaggregate")))
		{
			putResultReader.SetPushAggregatePath(base.UTilities.GetValue("pushonaggregate"));
		}
		if(!UnitTemplateUtil.IsNullOrEmpty(base.UTilities.GetValue("linekey")))
		{
			putResultReader.SetLineKey(base.UTilities.GetValue("linekey"));
		}

		if(requeststatus)
		{
			var restResultReader = new Bkw(base.UTilities);
			restResultReader.Convert(putRequest, keyNodePath + "/" + singlecontent);
		}
		else
		{
			// Rows are read from the entity element under QueryResponse, so entityname must match
			// the element name in the response exactly.
			putResultReader.Convert(keyNodePath, singlecontent, putRequest);

			// Matches the encoded form of "count(". For example, "SELECT COUNT(*) FROM Invoice"
			// passes once lower-cased, if EncodeQuery encodes '(' as %28. This adds one extra
			// output row holding the aggregate count. On the entitlement path, query stays empty,
			// so this never applies.
			if(!putResultReader.HasErrors() && query.ToLower().Contains("count%28"))
			{
				base.UTilities.SetValue("count", System.Convert.ToString(putResultReader.GetAggregateSize()));
				base.UTilities.fireOutputEvent();
			}
		}
	}

	/// <summary>
	/// Joins the shared metadata blocks with the query-specific inputs, the proxy and firewall
	/// options, and a wildcard output.
	/// </summary>
	public string GetReleaseInfo()
	{
		StringBuilder xmlReleaseInfo = new StringBuilder();
		xmlReleaseInfo.Append("<rsb:info desc='Performs retrieve operations against QuickBooks. May be used to retrieve a specific object or several objects based on filter inputs.'>");
#region RELEASE_INFO

		xmlReleaseInfo.Append(META_OAUTHV2);
		xmlReleaseInfo.Append(META_SERVICE_INPUTS);
		xmlReleaseInfo.Append(META_XMLCONVERSION);
		xmlReleaseInfo.Append(META_TIMEOUT);
		xmlReleaseInfo.Append(META_OUTPUT);
		xmlReleaseInfo.Append("<rsb:input  name=entityname        desc='The name of the object in QuickBooks. Casing does matter.' required=true");
		xmlReleaseInfo.Append("<rsb:input  name=urlentity         desc='An alternative entity to use in the url if the entityname does not match the entity used in the url. For example, you use Terms in the url but the response entity is SalesTerms.'");
		xmlReleaseInfo.Append("<rsb:input  name=queryobject       desc='The name of the query object if it does not match the entityname. For instance, TermsQuery is used to request SalesTerms entities.'");
		xmlReleaseInfo.Append("<rsb:input  name=page              desc='The page number to begin returning results on.' />");
		xmlReleaseInfo.Append("<rsb:input  name=sort              desc='How to sort the results. Only used for QuickBooks Online.' />");
		xmlReleaseInfo.Append("<rsb:input  name=pushonaggregate        desc='The name of an aggregate element to push on. Useful for making pushes at the pushing LineItem level.'/>");
		xmlReleaseInfo.Append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
	+ "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
	+ "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
	+ "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
	+ "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
	+ "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
	+ "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
	+ "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
	+ "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
	+ "");
		xmlReleaseInfo.Append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
	+ "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
	+ "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
	+ "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
	+ "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"
	+ "");
		xmlReleaseInfo.Append("<output name='*' desc='*'/>");
#endregion RELEASE_INFO

		xmlReleaseInfo.Append("</rsb:info>");
		string returnString = xmlReleaseInfo.ToString();
		return returnString;
	}

}
#endregion
}

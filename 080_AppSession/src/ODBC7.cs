/*
 * Defines a base class with shared helpers and metadata fragments, and a select operation. The
 * operation gets JSON either by calling a remote service or from the ResponseJSON input, then
 * hands it to a RepeatParser along with column and array mappings. The base class extends
 * SslCertVerifier and adds three things: context2, a lookup of the user connection, and two XML
 * snippets that Describe splices into its metadata. Execute makes the remote call only when
 * ResponseJSON yields nothing. If that call fails, it runs a DiagnosisRequest, and OnDiagnosis
 * keeps the resulting record in errorResponse. Execute then reads that record to build the
 * exception text.
 */
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;


namespace App.Session 
{
    internal class SageUkOpsBase : SslCertVerifier
    {
        protected internal CommandContext context2;

        /// <summary>
        /// Static, so it needs only the request: it asks the language service's Hy for
        /// "_connection" and returns that object's MP value for "_userconnection".
        /// </summary>
        protected internal static string GetUserConnection(CommandContext request)
        {
            string userConnection = null;
            ILanguageService languageService = (ILanguageService)request.Hl("language.service");
            ConnectionInfo connection = languageService.Hy("_connection");
            userConnection = connection.MP("_userconnection");
            return userConnection;
        }

        /// <summary>
        /// Raw XML text that Describe concatenates verbatim; editing these strings changes the
        /// metadata of every operation that splices them in.
        /// </summary>
        protected internal static string ResourceNamespaceXml = "<ns name='http://www.ns.example/ns?SageukOps/v1/' />";
        protected internal static string FirewallProxyInputsXml = "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name='verbosity'         desc='The detail level that the connector will use when logging the exchange/transferred data to the LogFile.'/><input name='CertificateStore'         desc='The name of the certificate store for the client certificate. CertificateStoreType specifies the type of the certificate store specified by CertificateStore. If the store is password protected, specify the password in CertificateStorePassword.' /><input name='CertificateStoreType'     desc='The store type of the certificate store specified by the CertificateStore input.' /><input name='CertificateStorePassword' desc='The password of the certificate store specified by the CertificateStore input.' /><input name='CertificateSubject'       desc='The subject of the certificate store specified by the CertificateStore input. Using an asterix will find the first certificate in the store. />";
    }

	class SageUkSelectOperation : SageUkOpsBase, IPrimaryConnector, Qu, Ql
	{
		public string Describe()
		{
            TextBuilder strBuilder = new TextBuilder();
			// The uy calls run in output order: the opening tag, then the shared namespace
			// fragment, then this operation's inputs, the shared firewall and proxy fragment, the
			// wildcard output and finally the closing tag.
			strBuilder.uy("<rsb:info                                desc='Performs a SELECT (get) on the desired Sage UK 50 Accounts resource.' >");
            strBuilder.uy(SageUkOpsBase.ResourceNamespaceXml);
			strBuilder.uy("<input name='URL'                        desc='The URL, including query parameters, to the Sage 50 Accounts service.' required=true />");
			strBuilder.uy("<input name='User'                       desc='The user who is authenticating to the Sage UK 50 Accounts service.' required=true />");
			strBuilder.uy("<input name='Password'                   desc='The password used to authenticate to the Sage UK 50 Accounts service.' />");
			strBuilder.uy("<input name='AuthScheme'                 desc='The authorization method to use.' values='BASIC,DIGEST,NONE' default='BASIC' />");
			strBuilder.uy("<input name='RepeatElement'              desc='The JSON path of the repeated element. e.g /Response/Users/User' required=true />");
            strBuilder.uy("<input name='SubRepeatElement'           desc='The JSON path of the sub repeated element (ie a line item). e.g /json/$resources/salesOrderLines/$resources' />");
			// Execute pairs the path and attribute-name collections by index and rejects the
			// request when their counts differ.
			strBuilder.uy("<input name='JSONResponsePath#'          desc='Collection of JSON Paths to be renamed, each path must have an JSONResponseAttrName matching it.' />");
			strBuilder.uy("<input name='JSONResponseAttrName#'      desc='Collection of JSON Path attribute names (the attribute name the JSONResponsePath will be output as), each path must have an JSONResponsePath matching it.' />");
			strBuilder.uy("<input name='JSONArrayResponsePath#'     desc='Collection of JSON Paths to be renamed and put in an array, each path must have an JSONArrayResponseAttrName matching it.' />");
			strBuilder.uy("<input name='JSONArrayResponseAttrName#' desc='Collection of JSON Path attribute names (the attribute name the JSONArrayResponsePath will be output as), each path must have an JSONArrayResponsePath matching it.' />");
			strBuilder.uy("<input name='ResponseJSON'               desc='The response JSON from a previous request, skips the request, and parses this as the response.' />");
			strBuilder.uy(SageUkOpsBase.FirewallProxyInputsXml);
			strBuilder.uy("<output name='*'                         desc='Entities may be returned with many values.' />");
			strBuilder.uy("</rsb:info>"); 

			string _metadata = strBuilder.ToString();
			return _metadata;
		}

		/// <summary>
		/// These two fields carry state between Execute and OnDiagnosis: the flag selects
		/// OnDiagnosis's branch, and the stored record shapes the error that Execute throws.
		/// </summary>
		protected internal bool connectionFailed = false;
        protected internal ConnectionInfo errorResponse = null;

		public void Execute(CommandContext request)
		{
		    context2 = request;
		    string responseJSON = StringUtil.N(request.HJ("ResponseJSON"), "");
		    // The remote call is made only when hM on responseJSON is true; according to the
		    // metadata, a supplied ResponseJSON skips the request.
		    if (StringUtil.hM(responseJSON)) {
              ConnectionManager conn = new ConnectionManager(request.Kz(), SageUkOpsBase.GetUserConnection(request));
              conn.x(StringUtil.W(request.HJ("UseHTTPKeepAlive"), false));
              conn.v( StringUtil.N(request.HJ("URL"), "") );
              conn.S("application/json;vnd.sage=sdata");
              try {
                responseJSON = conn.t();
              } catch (ConnectorException ex) {
                // Set before the diagnosis runs, so that OnDiagnosis, which tests this flag,
                // stores its HD result in errorResponse.
                connectionFailed = true;
                DiagnosisRequest diagnose = new DiagnosisRequest(request);
                diagnose.W(this);
                diagnose.x(null, "/diagnosis", true);
                diagnose.Y(conn.h());
                diagnose.t();
                // There are three outcomes. With no errorResponse, the message is the original
                // error text plus ht of conn.h(). If the record's message passes the hM test, it
                // is sdataCode and message joined by a colon, e.g. "404" and "Not found" give
                // "404:Not found". Otherwise the original text is used again.
                if (errorResponse == null) {
                  throw new ConnectorException("SageUKOpsReceiveData",
                    ex.i() + ":" + StringUtil.ht(conn.h()));
                }
                if (!StringUtil.hM(errorResponse.MP("message"))) {
                  throw new ConnectorException("SageUKOpsReceiveData",
                    StringUtil.N(errorResponse.MP("sdataCode"), "") + ":" + errorResponse.MP("message"));
                }
                throw new ConnectorException("SageUKOpsReceiveData",
                  ex.i() + ":" + StringUtil.ht(conn.h()));
              } finally {
                // The finally block runs after both success and failure; p is called only when c
                // returns false.
                if (!conn.c()) { conn.p(); }
              }
		    }
		    // Falls back to "/json/$resources" through N, matching the usual layout of the fetched
		    // JSON.
		    string repeatElement = StringUtil.N(request.HJ("RepeatElement"), "/json/$resources");
            PairList myColMappings = new PairList();
            PairList arrayMappings = new PairList();
            // The counts must match because the loop below reads both collections with the same
            // index i; e.g. two paths and one name stop here instead of reading a name that is not
            // there.
            if (request.HC("JSONResponsePath") != request.HC("JSONResponseAttrName")) {
              throw new ConnectorException("SageUKOpsReceiveData",
                "You must specify an JSONResponsePath for each JSONResponseAttrName, and vice versa.");
            }
            for (int i = 0; i < request.HC("JSONResponsePath"); i++) {
                myColMappings.x( request.eT("JSONResponsePath", i),
                  request.eT("JSONResponseAttrName", i) );
            }
            if (request.HC("JSONArrayResponsePath") != request.HC("JSONArrayResponseAttrName")) {
              throw new ConnectorException("SageUKOpsReceiveData",
                "You must specify an JSONArrayResponsePath for each JSONArrayResponseAttrName, and vice versa.");
            }
            for (int i = 0; i < request.HC("JSONArrayResponsePath"); i++) {
                arrayMappings.x( request.eT("JSONArrayResponsePath", i),
                  request.eT("JSONArrayResponseAttrName", i) );
            }
  	        RepeatParser myDoc = new RepeatParser(request);
  	        // All configuration calls come before h: this instance, a true flag, the array
  	        // mappings and an optional sub-repeat path. h then receives the JSON, the column
  	        // mappings and the repeat element.
  	        myDoc.Q(this);
  	        myDoc.R(true);
            myDoc.F(arrayMappings);
  	        if (!StringUtil.hM(request.HJ("SubRepeatElement"))) {
                myDoc.S(request.HJ("SubRepeatElement"));
  	        }
  	        myDoc.h(responseJSON, myColMappings, repeatElement, true);
	}

  /// <summary>
  /// This is the other half of Execute's failure path: with connectionFailed set, it stores HD's
  /// result in errorResponse for Execute to inspect; otherwise it calls He on the request.
  /// </summary>
  public void OnDiagnosis(CommandContext request) {
    if (connectionFailed) { errorResponse = request.HD(); }
    else { request.He(); }
  }

    }
}

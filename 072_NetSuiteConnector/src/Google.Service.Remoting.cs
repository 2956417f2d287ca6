/*
 * Implements four connector commands. Each returns a fixed rsb:info metadata string describing its
 * inputs, and each Execute sends a SOAP request to the web services endpoint, then hands the XML
 * reply to a SearchResultMapper together with lists of XPaths. SearchCommand posts a caller-built
 * envelope through its own SoapServiceClient and either maps the reply by caller XPaths or returns
 * it raw. The other three call Connect(), build their body from inputs on the inherited Soap
 * object, pass GetServiceUrl() to Soap.C first and GetPortUrl() just before Soap.r().
 * GetCustomizationsCommand chains calls: one getCustomizationId request, then getList requests in
 * batches of at most 25 references.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Web;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace NetSuiteConnector {
	/// <summary>
	/// Sends a caller-built SOAP request as given and either returns the raw reply or extracts
	/// entities by caller-supplied XPaths. Unlike the other commands here, it never calls Connect()
	/// or uses the inherited Soap object, and it builds its own SoapServiceClient from md.Vz().
	/// </summary>
	internal class SearchCommand : NetSuiteConnectorBase, IConnectorCommand {
		/// <summary>
		/// Returns a constant string and reads no instance state, so the result is the same before
		/// or after Execute.
		/// </summary>
		public string GetDescription() {
			// The inputs start with the connection, preferences, proxy, firewall and SSL group
			// shared with the other commands. This command adds soaprequest, soapaction, basexpath
			// and the numbered entityxpath# and exceptionxpath# lists that Execute reads.
			// NetSuiteConnectorBase.OutputSpec is appended just before the closing tag, so the
			// shared outputs match across commands.
			string xmlData = "<rsb:info desc='Performs a search on NetSuite.'>" +
				"<ns prefix='netsuite' name='http://www.opsnamespace.example/ns?NetsuiteOps/v1/'/>" +
				"<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />" +
				"<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />" +
				"<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />" +
				"<input name='roleid'    desc='The id of the role for the user.' />" +
				"<input name='accountid' desc='The account associated with the user.' />" +
				"<input name='user'      desc='Your netsuite user name.' />" +
				"<input name='password'  desc='Your netsuite password.' />" +
				"<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />" +
				"<input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/>" +
				"<input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/>" +
				"<input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/>" +
				"<input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/>" +
				"<input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/>" +
				"<input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/>" +
				"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
				"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
				"<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
				"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
				"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
				"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
				"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
				"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
				"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
				"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
				"<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
				"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
				"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
				"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
				"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
				"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
				"<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
				"<input name='soaprequest'     desc='The complete SOAP request. This must include the Envelope, Header, and Body.' required='true'/>" +
				"<input name='soapaction'      desc='The soap action to take. For instance, search.' required='true'/>" +
				"<input name='basexpath'       desc='An XPath for pushing globaly useful information such as pagesize and totalrecords. For instance, /envelope/body/searchresponse/searchresult/recordlist/record.'/>" +
				"<input name='entityxpath#'    desc='A list of XPaths to entities that should be pushed on. For instance, /envelope/body/searchresponse/searchresult/.'/>" +
				"<input name='exceptionxpath#' desc='A list of XPaths to exception messages to throw if found. For instance, /envelope/body/searchresponse/searchresult/status/statusdetail.'/>" +
				"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
				"<output name='*' desc='Outputs will vary depending on the query.'/>" +
				NetSuiteConnectorBase.OutputSpec + "</rsb:info>";
			return xmlData;
		}

		/// <summary>
		/// Flow: require webservicesurl, make sure the text has an XML declaration, post it, then
		/// choose between XPath mapping and raw output. The choice depends on whether any entity or
		/// exception XPaths were given.
		/// </summary>
		public void Execute(RequestContext md)  {
			// Set first, so it already holds this request when inherited members such as
			// RequireSetting and GetPortUrl are called.
			executionContext = md;

			// Runs before the request text is built or any client exists. Whatever it does on a
			// missing web services URL therefore happens before any network work.
			RequireSetting("webservicesurl");

			String strRequest = md.oS("soaprequest");
			// A declaration is prepended only when '<?xml' occurs nowhere in the text. For
			// example, '<soap:Envelope>...' becomes '<?xml version="1.0"
			// encoding="utf-8"?><soap:Envelope>...', while a request already carrying a
			// declaration is left unchanged. The prepended encoding matches the utf-8 charset
			// passed to the client below.
			if (strRequest.IndexOf("<?xml") == -1) {
				strRequest = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + strRequest;
			}

			// A fresh client is created for each call. Before g is called with GetPortUrl(), it
			// receives the version string, the text/xml content type with utf-8 charset, the
			// request text, and the name SOAPAction paired with the soapaction input.
			SoapServiceClient httpConn = new SoapServiceClient(md.Vz());
			httpConn.D("1.0");
			httpConn.B("text/xml; charset=utf-8");
			httpConn.a(strRequest);
			httpConn.v("SOAPAction", md.oS("soapaction"));

			String strOutput;
			// The finally block runs whether g returns or throws. httpConn.m() is called only when
			// httpConn.v() is false. An exception from g still reaches the caller afterwards, and
			// nothing below runs.
			try {
				strOutput = httpConn.g(GetPortUrl());
			} finally {
				if (!httpConn.v()) {
					httpConn.m();
				}
			}

			// Mapping happens when at least one of the two numbered lists has entries; when both
			// are zero, the whole reply text is passed on under 'responsesoap' instead. For
			// example, one exceptionxpath and no entityxpath still goes through the mapper, with
			// an empty entity list.
			if (md.ox("entityxpath") > 0 || md.ox("exceptionxpath") > 0) {
				TypedList<String> htblEntityXPaths = new TypedList<String>();
				// Values are collected for indexes 0 up to md.ox minus one, so their order in the
				// list follows the index passed to md.Mt.
				for (int i = 0; i < md.ox("entityxpath"); i++) {
					htblEntityXPaths.Add(md.Mt("entityxpath", i));
				}

				TypedList<String> htblExceptionXPaths = new TypedList<String>();
				for (int i = 0; i < md.ox("exceptionxpath"); i++) {
					htblExceptionXPaths.Add(md.Mt("exceptionxpath", i));
				}

				// listnames is read only when ValueHelper.sR is false for it. Each element of the
				// array StringHelper.r returns for the ',' separator is added unchanged; this loop
				// does no trimming.
				TypedList<String> htblListNames = new TypedList<String>();
				if (!ValueHelper.sR(md.oS("listnames"))) {
					String sListNames = md.oS("listnames");
					String[] sLNs = StringHelper.r(sListNames, ",");
					for (int i = 0; i < sLNs.Length; i++) {
						htblListNames.Add(sLNs[i]);
					}
				}

				// The mapper receives the exception XPaths, the optional base XPath and the list
				// names before L receives the reply text, so every setting call precedes it.
				SearchResultMapper pp = new SearchResultMapper(md);
				pp.B(htblExceptionXPaths);

				// A trailing slash is ensured before f receives the value. For example,
				// '/envelope/body/searchresponse/searchresult' becomes
				// '/envelope/body/searchresponse/searchresult/', while a value already ending in
				// '/' is passed unchanged.
				if (!ValueHelper.sR(md.oS("basexpath"))) {
					String sBRXP = md.oS("basexpath");
					if (!sBRXP.EndsWith("/"))
						sBRXP += "/";
					pp.f(sBRXP);
				}

				pp.N(htblListNames);

				// null and true are passed as the last two arguments here, whereas
				// GetCustomizationsCommand passes null and false to the same method.
				pp.L(strOutput, htblEntityXPaths, null, true);
			}
			else {
				// Raw branch: the unparsed reply text goes to md.MM under the name 'responsesoap',
				// then md.oM() is called once, with no XPath processing.
				md.MM("responsesoap", strOutput);
				md.oM();
			}
		}
	}
}
namespace NetSuiteConnector {
	/// <summary>
	/// Requests every record of one record type with a getAll body built from the version and
	/// recordtype inputs. It sends the body through the inherited Soap object after Connect() and
	/// maps the records found under the getAll result path.
	/// </summary>
	internal class GetAllCommand : NetSuiteConnectorBase, IConnectorCommand {
		public string GetDescription() {
			// Shares the connection, proxy, firewall and SSL inputs with the other commands.
			// recordtype is the only command-specific input, and Execute requires it at run time.
			string xmlData = "<rsb:info desc='Performs a GetAll request against NetSuite to get all records in a type of list that cannot be searched.'>" +
				"<ns prefix='netsuite' name='http://www.opsnamespace.example/ns?NetsuiteOps/v1/'/>" +
				"<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />" +
				"<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />" +
				"<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />" +
				"<input name='roleid'    desc='The id of the role for the user.' />" +
				"<input name='accountid' desc='The account associated with the user.' />" +
				"<input name='user'      desc='Your netsuite user name.' />" +
				"<input name='password'  desc='Your netsuite password.' />" +
				"<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />" +
				"<input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/>" +
				"<input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/>" +
				"<input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/>" +
				"<input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/>" +
				"<input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/>" +
				"<input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/>" +
				"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
				"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
				"<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
				"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
				"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
				"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
				"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
				"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
				"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
				"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
				"<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
				"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
				"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
				"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
				"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
				"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
				"<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
				"<input name='recordtype' desc='The type of record to return all results from.'/>" +
				"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
				"<output name='*' desc='Outputs will vary depending on the record being returned.'/>" +
				NetSuiteConnectorBase.OutputSpec + "</rsb:info>";
			return xmlData;
		}

		/// <summary>
		/// Order matters: settings are checked and Connect() runs. The Soap object then gets the
		/// service URL, operation name and message namespace, followed by the header and then the
		/// body. GetPortUrl() is passed to Soap.C immediately before Soap.r(), whose result is the
		/// text mapped below.
		/// </summary>
		public void Execute(RequestContext md)  {
			executionContext = md;

			// Both checks run before Connect() is called, so neither missing value reaches any
			// Soap call.
			RequireSetting("webservicesurl");
			RequireSetting("recordtype");

			Connect();

			Soap.C(GetServiceUrl());
			Soap.j("getAll");
			// The namespace is built from the version input without ValueHelper.si. For example,
			// version '2013_1' gives 'urn:messages_2013_1.platform.webservices.netsuite.com'.
			Soap.P(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", md.oS("version")));

			// The header is the text from Soap.K() with the output of BuildPreferencesXml(md)
			// appended after it, and the combined string goes to Soap.Y.
			String soapHeader = Soap.K();
			soapHeader += BuildPreferencesXml(md);

			Soap.Y(soapHeader);
			String sPassport;
			// accountid is checked only after Connect() and the header are prepared. When
			// ValueHelper.sR is true for it, the exception from ErrorFactory.I with 'GetAll' as
			// first argument is thrown, and no body is set or sent.
			if (ValueHelper.sR(md.oS("accountid"))) {
				throw ErrorFactory.I("GetAll", "An account must be specified in order to login to NetSuite.");
			}
			// {0} is the version and {1} the record type, each passed through ValueHelper.si
			// first. For example, if si returns '2013_1' and 'currency', the body is a getAll
			// element in namespace urn:messages_2013_1.platform.webservices.netsuite.com holding
			// <record recordType="currency"/>.
			sPassport = "    <getAll xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
				"      <record recordType=\"{1}\"/>\r\n" +
				"    </getAll>\r\n";
			
			Soap.f(string.Format(sPassport, ValueHelper.si(md.oS("version")), ValueHelper.si(md.oS("recordtype"))));
			// Soap.C is called a second time, now with GetPortUrl(), right before Soap.r().
			Soap.C(GetPortUrl());

			String strOutput = Soap.r();

			// Only one entity path is given: the record list under getallresponse/getallresult,
			// written in lower case. No exception XPaths are set on this mapper.
			SearchResultMapper pp = new SearchResultMapper(md);
			TypedList<String> iH = new TypedList<String>();
			iH.Add("/envelope/body/getallresponse/getallresult/recordlist/record");
			pp.r(strOutput, iH);
		}	
	}
}
namespace NetSuiteConnector {
	/// <summary>
	/// Lists the customization references of one customizationtype with getCustomizationId, then
	/// fetches them with repeated getList calls of at most 25 references each. Each getList reply
	/// is mapped by its own SearchResultMapper.
	/// </summary>
	internal class GetCustomizationsCommand : NetSuiteConnectorBase, IConnectorCommand {
		public string GetDescription() {
			// customizationtype is limited to the listed values and defaults to crmCustomField.
			// includeinactives defaults to false, and Execute also passes false as the fallback
			// when reading it.
			string xmlData = "<rsb:info desc='Gets information about the customizations specified from NetSuite.'>" +
				"<ns prefix='netsuite' name='http://www.opsnamespace.example/ns?NetsuiteOps/v1/'/>" +
				"<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />" +
				"<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />" +
				"<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />" +
				"<input name='roleid'    desc='The id of the role for the user.' />" +
				"<input name='accountid' desc='The account associated with the user.' />" +
				"<input name='user'      desc='Your netsuite user name.' />" +
				"<input name='password'  desc='Your netsuite password.' />" +
				"<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />" +
				"<input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/>" +
				"<input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/>" +
				"<input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/>" +
				"<input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/>" +
				"<input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/>" +
				"<input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/>" +
				"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
				"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
				"<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
				"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
				"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
				"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
				"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
				"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
				"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
				"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
				"<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
				"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
				"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
				"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
				"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
				"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
				"<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
				"<input name='customizationtype' desc='The type of customization to get information about.' required='true' default='crmCustomField' values='crmCustomField,customList,customRecordType,entityCustomField,itemCustomField,itemNumberCustomField,itemOptionCustomField,otherCustomField,transactionBodyCustomField,transactionColumnCustomField'/>" +
				"<input name='includeinactives' desc='Boolean indicating if inactive customizations should be included in the response.' default='false'/>" +
				"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
				"<output name='*' desc='Outputs will vary depending on the customizationtype selected.'/>" +
				NetSuiteConnectorBase.OutputSpec + "</rsb:info>";
			return xmlData;
		}

		/// <summary>
		/// Two phases share the Soap object. First, a single getCustomizationId call sends its
		/// reply to pp.L. Then a loop over the ColumnList from pp.D() sends one getList per batch
		/// of references.
		/// </summary>
		public void Execute(RequestContext md) {
			executionContext = md;

			RequireSetting("webservicesurl");
			RequireSetting("customizationtype");

			Connect();

			Soap.C(GetServiceUrl());
			Soap.j("getCustomizationId");
			Soap.P(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", md.oS("version")));

			// Unlike GetAll and GetAsyncResult, no header is built from Soap.K() and
			// BuildPreferencesXml before the body is set here.
			String strPassport, strOutput;
			if (ValueHelper.sR(md.oS("accountid"))) {
				throw ErrorFactory.I("GetAllCustomizations", "An account must be specified in order to login to NetSuite.");
			}

			// {0} is the customization type after ValueHelper.si, and {1} is ValueHelper.I of
			// includeinactives with false as fallback, both inserted by string.Format. For
			// example, if si returns 'customList', the element reads
			// getCustomizationType="customList".
			strPassport = "    <platformMsgs:getCustomizationId>\r\n" +
				"      <platformMsgs:customizationType getCustomizationType=\"{0}\" />\r\n" +
				"      <platformMsgs:includeInactives>{1}</platformMsgs:includeInactives>\r\n" +
				"    </platformMsgs:getCustomizationId>\r\n";

			Soap.f(string.Format(strPassport, ValueHelper.si(md.oS("customizationtype")), ValueHelper.I(md.oS("includeinactives"), false)));
			Soap.C(GetPortUrl());

			strOutput = Soap.r();

			TypedList<String> iH = new TypedList<String>();
			// The reference path is given to pp.L with false as the last argument. Its results are
			// read back afterwards through pp.D() rather than from a second reply.
			iH.Add("/envelope/body/getcustomizationidresponse/getcustomizationidresult/customizationreflist/customizationref");
			SearchResultMapper pp = new SearchResultMapper(md);
			pp.L(strOutput, iH, null, false);

			XmlStringBuilder sbRecords = new XmlStringBuilder();
			// iR is the ColumnList pp.D() returns after pp.L has received the getCustomizationId
			// reply; the loop below reads from it.
			ColumnList iR = pp.D();

			// The outer loop runs while iR.I() is positive and sends one getList per pass. If
			// iR.I() is zero from the start, no getList request is sent at all.
			while (iR.I() > 0) {
				// Each pass reads the entry at index 0, appends one baseRef, then calls iR.g(0).
				// Once iR.I() is zero, i is set to 25 so the for loop stops. A batch therefore
				// holds at most 25 baseRef elements, and the last one may hold fewer.
				for (int i = 0; i < 25; i++) {
					ConfigTreeNode ai = (ConfigTreeNode)iR.P(0);

					// internalId and scriptId come from the entry's CustomFieldParams through O.
					// The type attribute uses the customizationtype value without ValueHelper.si,
					// unlike the other body templates in these commands.
					sbRecords.Gu(string.Format("      <platformMsgs:baseRef xsi:type=\"platformCore:CustomizationRef\" internalId=\"{0}\" scriptId=\"{1}\" type=\"{2}\"/>\r\n", ai.CustomFieldParams.O("internalId"), ai.CustomFieldParams.O("scriptId"), md.oS("customizationtype")));

					iR.g(0);

					if (iR.I() == 0) {
						i = 25;
					}
				}

				// The operation name is set to getList on every batch, after the first phase used
				// getCustomizationId. The body wraps only the baseRef elements accumulated in this
				// batch.
				Soap.j("getList");

				String sGetListRequest = "    <platformMsgs:getList>\r\n" + sbRecords.ToString() + "    </platformMsgs:getList>";
				Soap.f(sGetListRequest);

				// GetPortUrl() is passed to Soap.C again before each Soap.r(), as in the first
				// phase.
				Soap.C(GetPortUrl());

				strOutput = Soap.r();

				// iH.f(0) is called before the getList record path is added. iH is then given to a
				// new mapper created for this batch's reply, so each batch reply goes to its own
				// SearchResultMapper.
				iH.f(0);
				iH.Add("/envelope/body/getlistresponse/readresponselist/readresponse/record");

				pp = new SearchResultMapper(md);
				pp.r(strOutput, iH);

				// Called at the end of each pass, before the next batch's baseRef elements are
				// appended.
				sbRecords.f(0);
			}
		}
	}
}
namespace NetSuiteConnector {
	/// <summary>
	/// Fetches one page of the outcome of an asynchronous job identified by jobid and pageindex. It
	/// maps the write responses on that page and passes the pusherrors setting to the mapper when
	/// one is given.
	/// </summary>
	internal class GetAsyncResultCommand : NetSuiteConnectorBase, IConnectorCommand {
		public string GetDescription() {
			// jobid is required and pageindex defaults to 1. pusherrors defaults to true in this
			// description, while Execute passes false as the fallback to ValueHelper.I.
			string xmlData = "<rsb:info desc='Gets information about the results of an asynchronous request.'>" +
				"<ns prefix='netsuite' name='http://www.opsnamespace.example/ns?NetsuiteOps/v1/'/>" +
				"<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />" +
				"<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />" +
				"<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />" +
				"<input name='roleid'    desc='The id of the role for the user.' />" +
				"<input name='accountid' desc='The account associated with the user.' />" +
				"<input name='user'      desc='Your netsuite user name.' />" +
				"<input name='password'  desc='Your netsuite password.' />" +
				"<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />" +
				"<input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/>" +
				"<input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/>" +
				"<input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/>" +
				"<input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/>" +
				"<input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/>" +
				"<input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/>" +
				"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
				"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
				"<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
				"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
				"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
				"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
				"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
				"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
				"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
				"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
				"<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
				"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
				"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
				"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
				"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
				"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
				"<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
				"<input name='jobid' desc='The id of the job to retrieve results information about.' required='true'/>" +
				"<input name='pageindex' desc='The index of the page to return results from.' default='1' required='true'/>" +
				"<input name='pusherrors' desc='A boolean indicating if error messages in the response from NetSuite should be pushed instead of thrown as an Exception. This is useful when bulk inserting.' default='true'/>" +
				"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
				NetSuiteConnectorBase.OutputSpec + "</rsb:info>";
			return xmlData;
		}

		/// <summary>
		/// Same setup order as GetAllCommand: settings, Connect(), service URL, operation name,
		/// namespace and preferences header. Then come the account check, the body, GetPortUrl()
		/// and Soap.r().
		/// </summary>
		public void Execute(RequestContext md)  {
			executionContext = md;

			// Only webservicesurl goes through RequireSetting here; jobid and pageindex are read
			// without it.
			RequireSetting("webservicesurl");

			Connect();

			Soap.C(GetServiceUrl());
			Soap.j("getAsyncResult");
			Soap.P(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", md.oS("version")));

			String hdr = Soap.K();
			hdr += BuildPreferencesXml(md);

			Soap.Y(hdr);

			if (ValueHelper.sR(md.oS("accountid"))) {
				throw ErrorFactory.I("GetAsyncResults", "An account must be specified in order to login to NetSuite.");
			}
			// The body is built line by line: getAsyncResult in the messages namespace for the
			// version, then jobId and pageIndex, each value passed through ValueHelper.si. For
			// example, if si returns 'JOB1' and '2', the body carries <jobId>JOB1</jobId> and
			// <pageIndex>2</pageIndex>.
			XmlStringBuilder sbPassport = new XmlStringBuilder();
			sbPassport.Gu(string.Format("    <getAsyncResult xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", ValueHelper.si(md.oS("version"))));
			sbPassport.Gu(string.Format("      <jobId>{0}</jobId>\r\n", ValueHelper.si(md.oS("jobid"))));
			sbPassport.Gu(string.Format("      <pageIndex>{0}</pageIndex>\r\n", ValueHelper.si(md.oS("pageindex"))));
			sbPassport.Gu("    </getAsyncResult>\r\n");
			
			Soap.f(sbPassport.ToString());
			Soap.C(GetPortUrl());

			String strOutput = Soap.r();

			SearchResultMapper pp = new SearchResultMapper(md);
			// pe starts false, and pp.r(pe) is called only when ValueHelper.sR is false for
			// pusherrors. Otherwise that call is skipped and the mapper keeps whatever setting it
			// had.
			bool pe = false;
			if (!ValueHelper.sR(md.oS("pusherrors"))) {
				pe = ValueHelper.I(md.oS("pusherrors"),false);
				pp.r(pe);
			}

			// The entity list and the additional write-response list hold the same writeresponse
			// path; the second goes to pp.w. The exception path points at the status detail under
			// getasyncresultresponse.
			TypedList<String> htblEntityXPaths = new TypedList<String>();
			htblEntityXPaths.Add("/envelope/body/getasyncresultresponse/asyncresult/writeresponselist/writeresponse");

			TypedList<String> htblExceptionXPaths = new TypedList<String>();
			htblExceptionXPaths.Add("/envelope/body/getasyncresultresponse/status/statusdetail");

			TypedList<String> htblAddlWriteRespFields = new TypedList<String>();
			htblAddlWriteRespFields.Add("/envelope/body/getasyncresultresponse/asyncresult/writeresponselist/writeresponse");

			// w and B are both called before r receives strOutput, so all list settings precede
			// the reply.
			pp.w(htblAddlWriteRespFields);

			pp.B(htblExceptionXPaths);
			pp.r(strOutput, htblEntityXPaths);
		}
	}
}

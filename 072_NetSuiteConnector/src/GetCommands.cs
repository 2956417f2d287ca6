/*
 * Four NetSuite SOAP commands. Each one pairs a GetDescription that returns an rsb:info string of
 * its inputs and outputs with an Execute that sends one operation and passes the reply on. Execute
 * first stores the RequestContext on the instance and checks the settings it needs. It then drives
 * the inherited Soap object in a fixed order: the operation name goes to Soap.j, a message
 * namespace built from version goes to Soap.P, and the XML body goes to Soap.f, with a URL given
 * to Soap.C before Soap.r is called. The string from Soap.r goes to a SearchResultMapper built on
 * the same context, together with lowercase element paths that pick the repeated result nodes.
 * Three of the commands throw through ErrorFactory.I when ValueHelper.sR is true for accountid,
 * before Soap.r is reached.
 */
using System;
using System.Linq;
using System.Threading;

namespace NetSuiteConnector {
	/// <summary>
	/// Looks up the customizations of one customizationtype through the getCustomizationId
	/// operation. Its result rows are taken from each customizationref node in the reply.
	/// </summary>
	class GetCustomizationIdCommand : NetSuiteConnectorBase, IConnectorCommand {
		/// <summary>
		/// Returns the command's metadata as one concatenated rsb:info string. It holds the shared
		/// connection, proxy, firewall and SSL inputs, then customizationtype (required, default
		/// crmCustomField) and includeinactives, and ends with NetSuiteConnectorBase.OutputSpec and
		/// the closing tag. Plain concatenation means any quote or angle bracket added inside a
		/// desc value lands in the string exactly as typed.
		/// </summary>
		public string GetDescription() {
			string ret =
							  "<rsb:info desc='Gets basic information such as internalids for customizations on NetSuite.'>" +
							  "<" + "ns" + " prefix='" + "netsuite" + "' name='" + "http://www.vendor.example/ns?NetsuiteOps/v1/" + "'/>" +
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
							  "<input name=" + "sslcert" + "             desc='" + "The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted." + "' def='" + "TRUSTED" + "'/>" +
							  "<input name=" + "showsslstatus" + "       desc='" + "Whether to return the list of SSL status messages." + "' values='" + "FALSE,TRUE" + "' default='" + "FALSE" + "'/>" +
							  "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
							  "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
							  "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
							  "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
							  "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
							  "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
							  "<input name='proxy_authscheme'  desc='The proxy server\u0027s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
							  "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
							  "<input name='proxy_ssltype'     desc='The proxy server\u0027s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
							  "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
							  "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
							  "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
							  "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
							  "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
							  "<input name=" + "sslcert" + "             desc='" + "The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted." + "' def='" + "TRUSTED" + "'/>" +
							  "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
							  "<input name=" + "internalconfig" + "#     desc='" + "Sets a configuration setting on component." + "'/>" +
							  "<input name='customizationtype' desc='The type of customization to get information about.' required='true' default='crmCustomField' values='crmCustomField,customList,customRecordType,entityCustomField,itemCustomField,itemNumberCustomField,itemOptionCustomField,otherCustomField,transactionBodyCustomField,transactionColumnCustomField'/>" +
							  "<input name='includeinactives' desc='Boolean indicating if inactive customizations should be included in the response.' default='false'/>" +
							  "<input name=" + "sslcert" + "             desc='" + "The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted." + "' def='" + "TRUSTED" + "'/>" +
							  "<input name=" + "showsslstatus" + "       desc='" + "Whether to return the list of SSL status messages." + "' values='" + "FALSE,TRUE" + "' default='" + "FALSE" + "'/>" +
							  "<output name='*' desc='Outputs will vary depending on the customizationtype selected.'/>" +
							  NetSuiteConnectorBase.OutputSpec + "</rsb:info>";
			return ret;
		}

		/// <summary>
		/// Returns nothing itself. The reply string goes only to the mapper built on ii, as the
		/// last step.
		/// </summary>
		public void Execute(RequestContext ii) {
			// Stored on the instance first, ahead of every base-class call in this method.
			this.executionContext = ii;
			// RequireSetting runs on webservicesurl and customizationtype ahead of Connect and
			// every Soap call.
			RequireSetting("webservicesurl");
			RequireSetting("customizationtype");
			this.Connect();
			// The first Soap.C call gets GetServiceUrl. A second Soap.C call with GetPortUrl
			// follows once the body is in place.
			this.Soap.C(this.GetServiceUrl());
			this.Soap.j("getCustomizationId");
			// A version value of 2013_1, the default in GetDescription, gives
			// urn:messages_2013_1.platform.webservices.netsuite.com.
			this.Soap.P(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", ii.oS("version")));
			bool flag;
			// When ValueHelper.sR is true for the accountid value, the command throws here. That
			// happens after the Soap setup calls above but before any body is handed to Soap.f and
			// before Soap.r runs.
			flag = (ValueHelper.sR(ii.oS("accountid")) == true);
			if (flag) {
				throw ErrorFactory.I("GetCustomizationBasicInformation", "An account must be specified in order to login to NetSuite.");
			}
			string xmlString;
			// The type goes into the getCustomizationType attribute of customizationType, not into
			// element text. includeInactives carries its boolean as element text. Every line ends
			// in CRLF, and {0} and {1} are filled by string.Format below.
			xmlString = "    <platformMsgs:getCustomizationId>\r\n" +
		"      <platformMsgs:customizationType getCustomizationType=\"{0}\" />\r\n" +
		"      <platformMsgs:includeInactives>{1}</platformMsgs:includeInactives>\r\n" +
		"    </platformMsgs:getCustomizationId>\r\n";
			// customizationtype passes through ValueHelper.si before it reaches the attribute.
			// includeinactives passes through ValueHelper.I with false as the second argument, the
			// same default GetDescription lists.
			this.Soap.f(string.Format(xmlString, ValueHelper.si(ii.oS("customizationtype")), ValueHelper.I(ii.oS("includeinactives"), false)));
			// The second URL, from GetPortUrl, is given after the body and right before Soap.r.
			this.Soap.C(this.GetPortUrl());
			string response;
			// The string from Soap.r is kept as response and given to the mapper unchanged.
			response = this.Soap.r();
			TypedList<string> loc;
			loc = new TypedList<string>();
			// The only path in loc. It runs from envelope through body and the result element down
			// to every customizationref under customizationreflist.
			loc.Add("/envelope/body/getcustomizationidresponse/getcustomizationidresult/customizationreflist/customizationref");
			SearchResultMapper m;
			m = new SearchResultMapper(ii);
			// m.r receives the raw response and the path list. Its result, if any, is not kept.
			m.r(response, loc);
		}
	}

	/// <summary>
	/// Asks NetSuite for the restdomain, webservicesdomain and systemdomain tied to an account,
	/// through getDataCenterUrls. Unlike the other commands, it does not require webservicesurl; it
	/// builds its own endpoint from GetWebServicesHost and usesandbox.
	/// </summary>
	class GetDataCenterUrlsCommand : NetSuiteConnectorBase, IConnectorCommand {
		/// <summary>
		/// Lists the shared inputs and the three domain outputs. No command-specific input appears,
		/// because the account comes from the shared accountid input.
		/// </summary>
		public string GetDescription() {
			string ret =
							  "<rsb:info desc='Returns the data center urls associated specified user, password, and account.'>" +
							  "<" + "ns" + " prefix='" + "netsuite" + "' name='" + "http://www.vendor.example/ns?NetsuiteOps/v1/" + "'/>" +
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
							  "<input name=" + "sslcert" + "             desc='" + "The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted." + "' def='" + "TRUSTED" + "'/>" +
							  "<input name=" + "showsslstatus" + "       desc='" + "Whether to return the list of SSL status messages." + "' values='" + "FALSE,TRUE" + "' default='" + "FALSE" + "'/>" +
							  "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
							  "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
							  "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
							  "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
							  "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
							  "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
							  "<input name='proxy_authscheme'  desc='The proxy server\u0027s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
							  "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
							  "<input name='proxy_ssltype'     desc='The proxy server\u0027s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
							  "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
							  "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
							  "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
							  "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
							  "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
							  "<input name=" + "sslcert" + "             desc='" + "The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted." + "' def='" + "TRUSTED" + "'/>" +
							  "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
							  "<input name=" + "internalconfig" + "#     desc='" + "Sets a configuration setting on component." + "'/>" +
							  "<input name=" + "sslcert" + "             desc='" + "The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted." + "' def='" + "TRUSTED" + "'/>" +
							  "<input name=" + "showsslstatus" + "       desc='" + "Whether to return the list of SSL status messages." + "' values='" + "FALSE,TRUE" + "' default='" + "FALSE" + "'/>" +
							  "<output name='restdomain' desc='URL used by external client applications to access NetSuite through a RESTlet.'/>" +
							  "<output name='webservicesdomain' desc='URL used by external client applications to access NetSuite through Web services.'/>" +
							  "<output name='systemdomain' desc='URL to the NetSuite system domain associated with the given account.'/>" +
							  NetSuiteConnectorBase.OutputSpec + "</rsb:info>";
			return ret;
		}

		/// <summary>
		/// Sends getDataCenterUrls to an endpoint built here rather than from GetServiceUrl or
		/// GetPortUrl, then hands the reply to the mapper.
		/// </summary>
		public void Execute(RequestContext ii) {
			this.executionContext = ii;
			// Authenticate(false) takes the place of the RequireSetting, Connect and GetServiceUrl
			// steps used by the other commands. No Soap.C call comes before the operation name
			// here.
			this.Authenticate(false);
			this.Soap.j("getDataCenterUrls");
			this.Soap.P(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", ii.oS("version")));
			bool flag;
			// The same accountid test as in the other commands. It throws with GetDataCenterUrls
			// as the first argument to ErrorFactory.I, before the body is built.
			flag = (ValueHelper.sR(ii.oS("accountid")) == true);
			if (flag) {
				throw ErrorFactory.I("GetDataCenterUrls", "An account must be specified in order to login to NetSuite.");
			}
			string xmlString;
			// The operation element declares its own default namespace from version. {0} is
			// therefore the version and {1} the account id, so the version appears both in Soap.P
			// and inside this body.
			xmlString = "    <getDataCenterUrls xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
		"      <account>{1}</account>\r\n" +
		"    </getDataCenterUrls>\r\n";
			// accountid passes through ValueHelper.si before it goes into the account element.
			// version is inserted without it.
			this.Soap.f(string.Format(xmlString, ii.oS("version"), ValueHelper.si(ii.oS("accountid"))));
			string url = "https://" + NetSuiteConnectorBase.GetWebServicesHost("webservices", ValueHelper.I(ii.oS("usesandbox"), false)) + "/services/NetSuitePort_" + executionContext.oS("version");
			// The only Soap.C call in this command. It comes after the body, as the port URL does
			// elsewhere.
			this.Soap.C(url);
			string response;
			response = this.Soap.r();
			SearchResultMapper m;
			m = new SearchResultMapper(ii);
			TypedList<string> loc;
			loc = new TypedList<string>();
			// The path stops at datacenterurls, one level under the result element, so that node
			// itself is what the mapper is pointed at.
			loc.Add("/envelope/body/getdatacenterurlsresponse/getdatacenterurlsresult/datacenterurls");
			m.r(response, loc);
		}
	}

	/// <summary>
	/// Lists records deleted from NetSuite with getDeleted, using a filter fragment written by the
	/// caller and an optional page index. It adds the preferences text from BuildPreferencesXml to
	/// the SOAP header.
	/// </summary>
	class GetDeletedCommand : NetSuiteConnectorBase, IConnectorCommand {
		/// <summary>
		/// Adds filter and pageindex to the shared inputs. Outputs name baseref_internalid and
		/// allow others through '*'.
		/// </summary>
		public string GetDescription() {
			string ret =
							  "<rsb:info desc='A list of records that have been deleted from NetSuite.'>" +
							  "<" + "ns" + " prefix='" + "netsuite" + "' name='" + "http://www.vendor.example/ns?NetsuiteOps/v1/" + "'/>" +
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
							  "<input name=" + "sslcert" + "             desc='" + "The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted." + "' def='" + "TRUSTED" + "'/>" +
							  "<input name=" + "showsslstatus" + "       desc='" + "Whether to return the list of SSL status messages." + "' values='" + "FALSE,TRUE" + "' default='" + "FALSE" + "'/>" +
							  "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
							  "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
							  "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
							  "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
							  "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
							  "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
							  "<input name='proxy_authscheme'  desc='The proxy server\u0027s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
							  "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
							  "<input name='proxy_ssltype'     desc='The proxy server\u0027s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
							  "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
							  "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
							  "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
							  "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
							  "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
							  "<input name=" + "sslcert" + "             desc='" + "The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted." + "' def='" + "TRUSTED" + "'/>" +
							  "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
							  "<input name=" + "internalconfig" + "#     desc='" + "Sets a configuration setting on component." + "'/>" +
							  "<input name='filter' desc='The complete filter to use when seaching for deleted results. Do not include the getDeleted tags.'/>" +
							  "<input name='pageindex' desc='The current page number to request. Required in 2015_1 and higher versions.'/>" +
							  "<input name=" + "sslcert" + "             desc='" + "The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted." + "' def='" + "TRUSTED" + "'/>" +
							  "<input name=" + "showsslstatus" + "       desc='" + "Whether to return the list of SSL status messages." + "' values='" + "FALSE,TRUE" + "' default='" + "FALSE" + "'/>" +
							  "<output name='baseref_internalid' desc='The id of the deleted record.'/>" +
							  "<output name='*' desc='Other outputs may also be returned.'/>" +
							  NetSuiteConnectorBase.OutputSpec + "</rsb:info>";
			return ret;
		}

		/// <summary>
		/// Builds a getDeleted body around the caller's filter, adds preferences to the header, and
		/// configures the mapper with a status path and a result prefix before mapping the deleted
		/// records.
		/// </summary>
		public void Execute(RequestContext ii) {
			this.executionContext = ii;
			RequireSetting("webservicesurl");
			// filter is required because the body has nothing of its own besides the wrapper
			// element and the optional pageIndex.
			RequireSetting("filter");
			this.Connect();
			this.Soap.C(this.GetServiceUrl());
			this.Soap.j("getDeleted");
			this.Soap.P(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", ii.oS("version")));
			string xmlStr;
			// The header text is what Soap.K returns, with BuildPreferencesXml(ii) appended after
			// it; the combined string goes back through Soap.Y. The preferences therefore always
			// follow the existing header content.
			xmlStr = this.Soap.K();
			xmlStr = xmlStr + this.BuildPreferencesXml(ii);
			this.Soap.Y(xmlStr);
			bool flag;
			// Checked after the header calls but before any body exists. A throw here leaves
			// Soap.f and Soap.r uncalled.
			flag = (ValueHelper.sR(ii.oS("accountid")) == true);
			if (flag) {
				throw ErrorFactory.I("GetDeleted", "An account must be specified in order to login to NetSuite.");
			}
			XmlStringBuilder sb;
			// Each Gu call below receives one body piece, in this order: the opening element with
			// the version namespace, the filter, the optional pageIndex, then the closing element.
			sb = new XmlStringBuilder();
			sb.Gu(string.Format("    <getDeleted xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", ii.oS("version")));
			// The filter goes in exactly as given, not through ValueHelper.si as other values are.
			// It must already be valid XML for the inside of getDeleted, without the getDeleted
			// tags, or the body will not be well formed.
			sb.Gu(ii.oS("filter"));
			// pageIndex is written only when ValueHelper.sR is not true for pageindex. The value
			// is inserted without ValueHelper.si, so a pageindex of 2 gives
			// <pageIndex>2</pageIndex> followed by CRLF.
			flag = (ValueHelper.sR(ii.oS("pageindex")) != true);
			if (flag) {
				sb.Gu(string.Format("      <pageIndex>{0}</pageIndex>\r\n", ii.oS("pageindex")));
			}

			sb.Gu("    </getDeleted>\r\n");
			this.Soap.f(sb.ToString());
			// The port URL is set after the body, matching the order in the other commands.
			this.Soap.C(this.GetPortUrl());
			string response;
			response = this.Soap.r();
			SearchResultMapper m;
			m = new SearchResultMapper(ii);
			TypedList<string> loc;
			loc = new TypedList<string>();
			// Rows come from each deletedrecord under deletedrecordlist.
			loc.Add("/envelope/body/getdeletedresponse/getdeletedresult/deletedrecordlist/deletedrecord");
			TypedList<string> cont;
			cont = new TypedList<string>();
			// A second path list, holding the status statusdetail path, goes to the mapper through
			// m.B rather than through loc.
			cont.Add("/envelope/body/getdeletedresponse/getdeletedresult/status/statusdetail");
			// The result prefix ends in a slash and matches the start of both paths above.
			m.f("/envelope/body/getdeletedresponse/getdeletedresult/");
			// m.f, m.v and m.B are all called before m.r, the call that receives the response, so
			// any new mapper setting must also go before m.r.
			m.v(false);
			m.B(cont);
			m.r(response, loc);
		}
	}

	/// <summary>
	/// Runs getList for one or more baseRef entries built from the indexed inputs type,
	/// basereftype, internalid and the optional scriptid.
	/// </summary>
	class GetListCommand : NetSuiteConnectorBase, IConnectorCommand {
		/// <summary>
		/// Declares the indexed inputs basereftype#, type#, internalid# and scriptid# alongside the
		/// shared connection inputs.
		/// </summary>
		public string GetDescription() {
			string ret =
							  "<rsb:info desc='Executes a GetList operation on NetSuite. Used to get information about various types of records such as custom fields.'>" +
							  "<" + "ns" + " prefix='" + "netsuite" + "' name='" + "http://www.vendor.example/ns?NetsuiteOps/v1/" + "'/>" +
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
							  "<input name=" + "sslcert" + "             desc='" + "The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted." + "' def='" + "TRUSTED" + "'/>" +
							  "<input name=" + "showsslstatus" + "       desc='" + "Whether to return the list of SSL status messages." + "' values='" + "FALSE,TRUE" + "' default='" + "FALSE" + "'/>" +
							  "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
							  "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
							  "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
							  "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
							  "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
							  "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
							  "<input name='proxy_authscheme'  desc='The proxy server\u0027s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
							  "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
							  "<input name='proxy_ssltype'     desc='The proxy server\u0027s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
							  "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
							  "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
							  "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
							  "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
							  "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
							  "<input name=" + "sslcert" + "             desc='" + "The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted." + "' def='" + "TRUSTED" + "'/>" +
							  "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
							  "<input name=" + "internalconfig" + "#     desc='" + "Sets a configuration setting on component." + "'/>" +
							  "<input name='basereftype#' desc='The type of base reference being used which the Type is a part of. This value must be extended from BaseRef. For instance, RecordRef or CustomizationRef.'/>" +
							  "<input name='type#' desc='The type of data to get a list of information about.'/>" +
							  "<input name='internalid#' desc='The internalid for the given element we are listing information about.'/>" +
							  "<input name='scriptid#' desc='The scriptid for the element we are listing information about.'/>" +
							  "<input name=" + "sslcert" + "             desc='" + "The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted." + "' def='" + "TRUSTED" + "'/>" +
							  "<input name=" + "showsslstatus" + "       desc='" + "Whether to return the list of SSL status messages." + "' values='" + "FALSE,TRUE" + "' default='" + "FALSE" + "'/>" +
							  "<input name='*' desc='Outputs may vary depending on the specified internalid and basereftype.'/>" +
							  NetSuiteConnectorBase.OutputSpec + "</rsb:info>";
			return ret;
		}

		/// <summary>
		/// Checks the indexed inputs, builds one baseRef line per type entry before connecting,
		/// then sends getList with a preferences header and maps each returned record.
		/// </summary>
		public void Execute(RequestContext ii) {
			this.executionContext = ii;
			RequireSetting("webservicesurl");
			// RequireSetting is called with index 0 for type, basereftype and internalid. scriptid
			// gets no such call, so it stays optional.
			this.RequireSetting("type", 0);
			this.RequireSetting("basereftype", 0);
			this.RequireSetting("internalid", 0);
			bool flag;
			// The values ii.ox gives for type and internalid must each equal the one for
			// basereftype, or the command throws before Connect. For example, 2, 2, 2 passes and
			// 2, 2, 1 throws. scriptid is not part of this test.
			flag = ii.ox("basereftype") != ii.ox("type")
				|| ii.ox("basereftype") != ii.ox("internalid");
			if (flag) {
				throw ErrorFactory.I("GetList", "The number of inputs for type, baseref, and internalId must all match in order to perform a GetList call.");
			}
			XmlStringBuilder xmlSB;
			// The baseRef lines are built before Connect, so nothing here depends on the
			// connection, and all validation finishes before any Soap call.
			xmlSB = new XmlStringBuilder();
			int i;
			// One line per index i, from 0 up to the type count minus one. Entry i of each input
			// is read with ii.Mt(name, i), so entries at the same index belong together.
			for (i = 0; i < ii.ox("type"); i++) {
				// The count test above makes the internalid count equal the type count, so within
				// this loop the internalId attribute is present on every line.
				string internalid = ii.ox("internalid") > i ? "internalId=\"" + ValueHelper.si(ii.Mt("internalid", i)) + "\"" : "";
				// scriptid may have fewer entries than type. Indexes past its count get an empty
				// string, which leaves extra spaces but no scriptId attribute. With two types and
				// one scriptid, only the first baseRef carries scriptId.
				string scriptid = ii.ox("scriptid") > i ? "scriptId=\"" + ValueHelper.si(ii.Mt("scriptid", i)) + "\"" : "";
				// {0} becomes the platformCore: suffix of xsi:type, {1} and {2} hold the
				// ready-made optional attributes, and {3} becomes the type attribute. All four
				// values come from ValueHelper.si.
				xmlSB.Gu(string.Format("      <platformMsgs:baseRef xsi:type=\"platformCore:{0}\" {1} {2} type=\"{3}\"/>\r\n",
												  ValueHelper.si(ii.Mt("basereftype", i)),
												  internalid,
												  scriptid,
												  ValueHelper.si(ii.Mt("type", i))
								  ));
			}
			this.Connect();
			this.Soap.C(this.GetServiceUrl());
			this.Soap.j("getList");
			this.Soap.P(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", ii.oS("version")));
			string xmlStr;
			// Same header step as in GetDeleted: the Soap.K text followed by
			// BuildPreferencesXml(ii), handed back through Soap.Y.
			xmlStr = this.Soap.K();
			xmlStr = xmlStr + this.BuildPreferencesXml(ii);
			this.Soap.Y(xmlStr);
			string xmlString;
			// The baseRef lines sit between the opening and closing tags in index order. No CRLF
			// follows the closing getList tag.
			xmlString = "    <platformMsgs:getList>\r\n" +
		xmlSB.ToString() +
		"    </platformMsgs:getList>";
			this.Soap.f(xmlString);
			this.Soap.C(this.GetPortUrl());
			string response;
			response = this.Soap.r();
			TypedList<string> loc;
			loc = new TypedList<string>();
			// Rows come from each record under readresponse in readresponselist. Unlike the other
			// paths, this one has no separate result level under the response element.
			loc.Add("/envelope/body/getlistresponse/readresponselist/readresponse/record");
			TypedList<string> cont;
			cont = new TypedList<string>();
			// When ValueHelper.sR is not true for listnames, the value goes to StringHelper.r with
			// a comma and each element of the returned array is added to cont unchanged. Otherwise
			// cont stays empty but is still passed to m.N.
			flag = ValueHelper.sR(ii.oS("listnames")) != true;
			if (flag) {
				string arr = ii.oS("listnames");
				string[] full = StringHelper.r(arr, ",");
				for (i = 0; i < (full).Length; i++) {
					cont.Add(full[i]);
				}

			}

			SearchResultMapper m;
			m = new SearchResultMapper(ii);
			// pushexactnetsuiteaggregates reaches m.m only when present, after ValueHelper.I turns
			// it into a boolean with default false.
			flag = ValueHelper.sR(ii.oS("pushexactnetsuiteaggregates")) != true;
			if (flag) {
				m.m(ValueHelper.I(ii.oS("pushexactnetsuiteaggregates"), false));
			}

			// pushonlist goes to m.I as the raw string, without ValueHelper conversion.
			flag = ValueHelper.sR(ii.oS("pushonlist")) != true;
			if (flag) {
				m.I(ii.oS("pushonlist"));
			}

			// cont is handed over before m.r, the call that receives the response, following the
			// same set-then-map order used in GetDeleted.
			m.N(cont);
			m.r(response, loc);
		}
	}
}

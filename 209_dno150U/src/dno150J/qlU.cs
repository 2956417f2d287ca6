/*
 * Lists the customizations of one NetSuite type by sending a single getCustomizationId request and
 * passing the reply to a qlj parser that reads each customizationref element. Unlike the two-stage
 * fetch in qlS, it stops after this first call, so the output is the reference data returned for
 * each customization rather than full records. Fv returns the rsb:info block of inputs, and Hv
 * builds the SOAP text on the inherited d object in a fixed order before parsing it.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using System.Windows.Forms;

using Microsoft.Win32;
using Microsoft.VisualBasic;

using dnoBaseClasses;
using dnoa2a48;
using dnoInterface;
using dnoMarshaller;
using dnoTreeBuilder;
using dnoXMLClasses;
using dnoa9e80;
using dnoHTTPStuff;
using dnoe84ff;
using dno1712b;
using dno7831E;
using dnoeaf94;
using dnoSecureHTTP;
using dno010d7;
using dnoEnumeratorDict;
using dno33873;
using dnoFirewall;
using dnoId;
using dnoLoggingFile;
using dnod6333;
using dno3885D;

using System.Xml.Serialization;

namespace dno150J
{
	/// <summary>
	/// Inherits R, d, E, j, t and k from qvH and adds only Fv and Hv.
	/// </summary>
	internal class qlU : qvH, kX
	{
		
		/// <summary>
		/// Builds the operation's description from constant text plus qvH.cim; no input is read.
		/// </summary>
		public string Fv()
		{
			// The inputs match the qlS operation: customizationtype is required with default
			// crmCustomField and one of ten listed values, and includeinactives defaults to false.
			string info = "<rsb:info desc='Gets basic information such as internalids for customizations on NetSuite.'>" +
				"<ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/>" +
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
				qvH.cim
				+ "</rsb:info>";

			return info;
		}
		
		
		/// <summary>
		/// The steps run in a fixed order: R is set, E is applied to the two key inputs, j runs,
		/// the header parts go onto d, the account check runs, then the body, d.Y(k()), and finally
		/// d.w() and the parse.
		/// </summary>
		public void Hv(qFM oResponse)
		{
			// Assigned first so that R holds this request before any inherited call below.
			R = oResponse;
			
			E("webservicesurl");
			// customizationtype is the second input given to E and is the value formatted into the
			// request body.
			E("customizationtype");
			
			j();
			
			d.Y(t());
			// The operation name and the namespace on the next line are both fixed before the body
			// exists; the namespace uses the version input as read.
			d.b("getCustomizationId");
			d.L(string.Format("urn:messages_{0}.platform.webservices.netsuite.com",oResponse.KP("version")));
			
			// The thrown message names GetCustomizationBasicInformation. Because this check comes
			// before d.E and d.w(), a rejected request builds no SOAP text.
			if(qad.dr(oResponse.KP("accountid")))
			{
				throw qlk.E("GetCustomizationBasicInformation","An account must be specified in order to login to NetSuite.",new object[0]);
			}
			
			// {0} becomes the type attribute and {1} the includeinactives element text, both
			// filled on the next line.
			string sBody = 
				"    <platformMsgs:getCustomizationId>\r\n" +
				"      <platformMsgs:customizationType getCustomizationType=\"{0}\" />\r\n" +
				"      <platformMsgs:includeInactives>{1}</platformMsgs:includeInactives>\r\n" +
				"    </platformMsgs:getCustomizationId>\r\n";

			
			// qad.t receives false as its second argument, the same default the info block gives
			// for includeinactives; customizationtype goes through qad.dt.
			d.E(string.Format(sBody,qad.dt(oResponse.KP("customizationtype")),qad.t(oResponse.KP("includeinactives"),false)));
			
			d.Y(k());
			
			// Read only after d.Y(k()), so strSoap includes every part added above.
			string strSoap = d.w();

			qGd<string> TablePath = new qGd<string>();
			// The single lower-case path selects each customizationref inside the
			// getCustomizationId result.
			TablePath.Add("/envelope/body/getcustomizationidresponse/getcustomizationidresult/customizationreflist/customizationref");
			
			qlj sp = new qlj(oResponse);
			
			// Unlike qlS, which calls sp.k and then reads refs back for further requests, this
			// hands the reply straight to sp.b and ends.
			sp.b(strSoap,TablePath);
			
		}
	}
}

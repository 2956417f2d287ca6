/*
 * Runs a NetSuite getAll SOAP call for one record type and hands the reply to a qlj parser. Fv
 * returns an rsb:info XML block that lists the accepted inputs and their defaults. Hv does the
 * work: it records the request object in R and builds the SOAP message step by step on the
 * inherited d object. It refuses to go on without an account id, formats the getAll body from the
 * version and recordtype inputs, and then passes the finished text from d.w() to qlj along with
 * one record XPath.
 */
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

namespace dno150J
{
	/// <summary>
	/// Hv uses R, d, E, j, t, k and Q without declaring them here, so they are members inherited
	/// from qvH; this class adds only Fv and Hv.
	/// </summary>
	internal class qlF : qvH, kX
	{
		
		/// <summary>
		/// Reads no inputs and touches no state, so every call returns the same description string.
		/// </summary>
		public string Fv()
		{
			// The version input defaults to 2013_1, and Hv builds the message namespace from it,
			// so a caller that omits version gets
			// urn:messages_2013_1.platform.webservices.netsuite.com. The recordtype input is what
			// ends up in the recordType attribute of the getAll body.
			string info = "<rsb:info desc='Performs a GetAll request against NetSuite to get all records in a type of list that cannot be searched.'>" +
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
				"<input name='recordtype' desc='The type of record to return all results from.'/>" +
				"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
				"<output name='*' desc='Outputs will vary depending on the record being returned.'/>" +
				qvH.cim
				+ "</rsb:info>";

			// The text of qvH.cim is spliced in just before the closing rsb:info tag, after this
			// operation's own output element.
			return info;
		}
		
		
		/// <summary>
		/// Every value comes from oResponse.KP by input name. The order below matters: header parts
		/// and the account check come before the body, and d.w() is read only after the last d.Y
		/// call.
		/// </summary>
		public void Hv(qFM oResponse)
		{
			// R is assigned ahead of every inherited call in this method, so it already holds this
			// request when any of them runs.
			R = oResponse;
			
			// recordtype is one of the two inputs named to E here and is formatted into the body
			// further down.
			E("webservicesurl");
			E("recordtype");
			
			j();
			
			d.Y(t());
			d.b("getAll");

			// With version 2019_2 this becomes
			// urn:messages_2019_2.platform.webservices.netsuite.com. The body template below
			// builds the same URN from the same input, so the two always agree.
			d.L(string.Format("urn:messages_{0}.platform.webservices.netsuite.com",oResponse.KP("version")));
			
			// processCustomFields starts as the string d.Q() returns, and this class's
			// Q(oResponse) text is appended before the combined string goes back through d.D.
			string processCustomFields = d.Q();
			
			processCustomFields += Q(oResponse);
			
			d.D(processCustomFields);
			
			// This check runs after the header parts are set on d but before the body is added and
			// before d.w() is read. When qad.dr reports true for accountid, the method throws, and
			// no SOAP text is produced or parsed.
			if(qad.dr(oResponse.KP("accountid")))
			{
				throw qlk.E("GetAll","An account must be specified in order to login to NetSuite.",new object[0]);
			}
			
			// {0} takes the version and {1} the record type; the leading spaces and CRLF line ends
			// only shape the XML layout.
			string sBody = 
				"    <getAll xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
				"      <record recordType=\"{1}\"/>\r\n" +
				"    </getAll>\r\n";
			
			// Only the record type passes through qad.dt; the version is inserted exactly as KP
			// returned it, as in the namespace set on d earlier.
			d.E(string.Format(sBody,oResponse.KP("version"),qad.dt(oResponse.KP("recordtype"))));

			d.Y(k());
			
			// strSoap is read after the last d.Y, so it reflects every step above.
			string strSoap = d.w();

			// qlj gets the same oResponse. TablePath holds a single lower-case XPath to each
			// record element in the getAll result's record list, and sp.b receives the SOAP text
			// together with that path list.
			qlj sp = new qlj(oResponse);
			qGd<string> TablePath = new qGd<string>();
			TablePath.Add("/envelope/body/getallresponse/getallresult/recordlist/record");

			sp.b(strSoap,TablePath);
		}
	}
}

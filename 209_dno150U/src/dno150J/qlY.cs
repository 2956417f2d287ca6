/*
 * Sends a caller-supplied SOAP request to NetSuite unchanged and either parses the reply with qlj
 * or returns it raw. Hv reads the full envelope from soaprequest, adds an XML declaration when one
 * is missing, posts it through a qMU object with the caller's SOAPAction header, and keeps the
 * reply text. When any entityxpath or exceptionxpath inputs are present, the reply goes to qlj
 * along with those XPath lists, any listnames and an optional basexpath. Otherwise the whole reply
 * is handed back under the name responsesoap. Unlike the other operations here, no SOAP text is
 * built on d.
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
using dno3593E;

namespace dno150J
{
	/// <summary>
	/// Inherits R, E and k from qvH; the request is sent through its own qMU object rather than
	/// through d.
	/// </summary>
	internal class qlY : qvH, kX
	{
		
		/// <summary>
		/// Returns constant text plus qvH.cim and reads no state.
		/// </summary>
		public string Fv()
		{
			// soaprequest and soapaction are required. entityxpath# and exceptionxpath# are
			// indexed inputs, which Hv reads with Ky for the count and Fc for each value.
			string info = "<rsb:info desc='Performs a search on NetSuite.'>" +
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
				"<input name='soaprequest'     desc='The complete SOAP request. This must include the Envelope, Header, and Body.' required='true'/>" +
				"<input name='soapaction'      desc='The soap action to take. For instance, search.' required='true'/>" +
				"<input name='basexpath'       desc='An XPath for pushing globaly useful information such as pagesize and totalrecords. For instance, /envelope/body/searchresponse/searchresult/recordlist/record.'/>" +
				"<input name='entityxpath#'    desc='A list of XPaths to entities that should be pushed on. For instance, /envelope/body/searchresponse/searchresult/.'/>" +
				"<input name='exceptionxpath#' desc='A list of XPaths to exception messages to throw if found. For instance, /envelope/body/searchresponse/searchresult/status/statusdetail.'/>" +
				"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
				"<output name='*' desc='Outputs will vary depending on the query.'/>" +
				qvH.cim
				+ "</rsb:info>";

			return info;
		}


		/// <summary>
		/// Only webservicesurl goes through E; soaprequest and soapaction are read directly. There
		/// is no accountid check here, unlike the other three operations.
		/// </summary>
		public void Hv(qFM oResponse)
		{
			R = oResponse;

			E("webservicesurl");

            string strSoap = oResponse.KP("soaprequest");
            // The test finds <?xml anywhere in the text, not only at the start. A request
            // beginning <soapenv:Envelope is sent as <?xml version="1.0"
            // encoding="utf-8"?><soapenv:Envelope..., with no newline between them.
            if(strSoap.IndexOf("<?xml") == -1)
            {
                strSoap = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + strSoap;
            }

			qMU http = new qMU(oResponse.SZ());
			http.f("1.0");
			// The charset named in this content type is utf-8, the same encoding the prepended
			// declaration states.
			http.Q("text/xml; charset=utf-8");
			http.x(strSoap);
			// The header value is the soapaction input exactly as KP returned it.
			http.k("SOAPAction", oResponse.KP("soapaction"));
			
			string xmlResp;
			
			// The finally block runs whether or not http.L throws, so the http.Q test and any
			// http.V call happen on both paths; an exception from L still propagates afterwards.
			try
			{
				xmlResp = http.L(k());
			}
			finally
			{
				if(!http.Q()) http.V();
			}
			
			// Parsing is chosen when at least one of the two indexed inputs has entries. One
			// entityxpath and no exceptionxpath gives a one-element entity list and an empty
			// exception list, and both still go to qlj.
			if(oResponse.Ky("entityxpath") > 0 || oResponse.Ky("exceptionxpath") > 0)
			{
				qGd<string> entityXPaths = new qGd<string>();
				// Entries are added in index order from 0 up to Ky minus one, so the list order
				// follows the input indexes.
				for(int j = 0; j < oResponse.Ky("entityxpath"); j++)
				{
					entityXPaths.Add(oResponse.Fc("entityxpath",j));
				}
				
				qGd<string> exceptionXPaths = new qGd<string>();
				for(int i = 0; i < oResponse.Ky("exceptionxpath"); i++)
				{
					exceptionXPaths.Add(oResponse.Fc("exceptionxpath",i));
				}

				qGd<string> listNames = new qGd<string>();
				// listnames is one comma-separated input split by qGv.t, so a,b yields two names.
				// When qad.dr reports true for it, listNames stays empty but is still passed to
				// sp.xa.
				if(!qad.dr(oResponse.KP("listnames")))
				{
					string sListNames = oResponse.KP("listnames");
					string[] asListNames = qGv.t(sListNames,",");
					for(int i = 0; i < asListNames.Length; i++)
					{
						listNames.Add(asListNames[i]);
					}
				}

				qlj sp = new qlj(oResponse);
				// The exception XPaths are set on sp before sp.k processes the reply.
				sp.L(exceptionXPaths);

				if(!qad.dr(oResponse.KP("basexpath")))
				{
					string basexpath = oResponse.KP("basexpath");
					// A missing trailing slash is added, so
					// /envelope/body/searchresponse/searchresult becomes
					// /envelope/body/searchresponse/searchresult/ before sp.Q receives it.
					if(!basexpath.EndsWith("/"))
					{
						basexpath += "/";
					}
					sp.Q(basexpath);
				}
				
				sp.xa(listNames);
				// sp.k gets the raw reply, the entity XPaths, a null dictionary and true as its
				// last argument, where qlS passes false.
				sp.k(xmlResp,entityXPaths,(qGt<string, string>)null,true);
			}
			else
			{
				// Without any XPath inputs, the reply text goes to oResponse.FF under the name
				// responsesoap, followed by KF, with no parsing.
				oResponse.FF("responsesoap",xmlResp);
				oResponse.KF();
			}
		}
	}
}

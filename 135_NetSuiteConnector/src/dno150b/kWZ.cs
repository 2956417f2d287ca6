/*
 * Implements a getList call. QC returns the rsb:info descriptor, and eC turns repeated,
 * index-aligned inputs into baseRef elements and sends them. eC stores input on x, calls X for
 * webservicesurl, calls E for type, basereftype and internalid, and requires the three counts from
 * NP to match. It then calls W and passes c(), the operation name, the version namespace and a
 * header from b.L() plus G(input) to b. After setting the getList body and passing i(), it gives
 * the b.c() response to a kvT parser. The parser is configured from listnames,
 * pushexactnetsuiteaggregates and pushonlist.
 */
using System;
using EvdeFen.ODBCm;
using www.melmetro.com.ns.Netsuiteops.v1;

using www.melmetro.com.ns.Mbcore.v1;
using www.melmetro.com.ns.Mbcframework.v1;
using www.melmetro.com.ns.Mbgo.v1;


namespace dno150b
{
	/// <summary>
	/// x and b come from kWg, which kWZ extends alongside mk.
	/// </summary>
	internal class kWZ : kWg, mk
	{
        /// <summary>
        /// Inputs ending in # (basereftype#, type#, internalid#, scriptid#) are the repeated values
        /// that eC reads by index with Qx.
        /// </summary>
        public string QC()
		{
			string info = "<rsb:info desc='Executes a GetList operation on NetSuite. Used to get information about various types of records such as custom fields.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='basereftype#' desc='The type of base reference being used which the Type is a part of. This value must be extended from BaseRef. For instance, RecordRef or CustomizationRef.'/><input name='type#' desc='The type of data to get a list of information about.'/><input name='internalid#' desc='The internalid for the given element we are listing information about.'/><input name='scriptid#' desc='The scriptid for the element we are listing information about.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='*' desc='Outputs may vary depending on the specified internalid and basereftype.'/>" + kWg.cay + "</rsb:info>";
			return info;
		}
		public void eC(klN input)
		{
			this.x = input;
			X("webservicesurl");
			// E receives index 0 for each of the three lists that must line up. scriptid gets no
			// such call.
			E("type", 0);
			E("basereftype", 0);
			E("internalid", 0);
			// NP returns a count per name, and the check requires basereftype to equal both type
			// and internalid. For example, 2 types, 2 basereftypes and 1 internalid throw here
			// before any request is built. The count of scriptid values is not part of the check.
			if (!(input.NP("basereftype") == input.NP("type") && input.NP("basereftype") == input.NP("internalid")))
			{
				throw kvB.q("GetList", "The number of inputs for type, baseref, and internalId must all match in order to perform a GetList call.");
			}
			kTf baseRefs = new kTf();
			int index;
			// Produces one baseRef per type index. Because the counts matched, every index also
			// has a basereftype and an internalid.
			for (index = 0; index < input.NP("type"); index++)
			{
				// Each attribute is included only when its list has an entry at this index.
				// internalid always does after the count check, but scriptid may be shorter: with
				// 2 types and 1 scriptid, only index 0 gets a scriptId attribute.
				string internalIdAttribute = (input.NP("internalid") > index) ? ("internalId=\"" + kJe.kZ(input.Qx("internalid", index)) + "\"") : ("");
				string scriptIdAttribute = (input.NP("scriptid") > index) ? ("scriptId=\"" + kJe.kZ(input.Qx("scriptid", index)) + "\"") : ("");
				// Every value passes through kJe.kZ before it is placed in quotes. An omitted
				// attribute still leaves its spaces, so RecordRef, internalid 5, type customer and
				// no scriptid give xsi:type="platformCore:RecordRef" internalId="5"
				// type="customer".
				baseRefs.Kl(string.Format("      <platformMsgs:baseRef xsi:type=\"platformCore:{0}\" {1} {2} type=\"{3}\"/>\r\n", kJe.kZ(input.Qx("basereftype", index)), internalIdAttribute, scriptIdAttribute, kJe.kZ(input.Qx("type", index))));
			}
			// All base refs are built before W runs. From here the calls follow the same order as
			// in the getDeleted operation: c(), operation name, namespace, then header.
			W();
			b.J(c());
			b.k("getList");
			b.R(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", input.NA("version")));
			string header = b.L();
			header += G(input);
			b.p(header);
			// No accountid check is made here. This body has no xmlns attribute of its own, uses
			// the platformMsgs prefix, and ends without a trailing CRLF.
			string body = "    <platformMsgs:getList>\r\n" + baseRefs.ToString() + "    </platformMsgs:getList>";
			b.W(body);
			b.J(i());
			string response = b.c();
			kBe<string> recordPaths = new kBe<string>();
			// Each record element under readresponse is one returned item.
			recordPaths.Add("/envelope/body/getlistresponse/readresponselist/readresponse/record");
			kBe<string> listNames = new kBe<string>();
			string[] names;
			// When listnames has a value, kTu.H splits it on commas and each piece is added in
			// order, so item,customer adds two names. Otherwise the list stays empty but is still
			// passed to parser.o.
			if (!(kJe.kx(input.NA("listnames"))))
			{
				string listNamesValue = input.NA("listnames");
				names = kTu.H(listNamesValue, ",");
				for (index = 0; index < names.Length; index++)
				{
					listNames.Add(names[index]);
				}
			}
			kvT parser = new kvT(input);
			// E is called only when the input is present. kJe.b converts the value with false as
			// its fallback.
			if (!(kJe.kx(input.NA("pushexactnetsuiteaggregates"))))
			{
				parser.E(kJe.b(input.NA("pushexactnetsuiteaggregates"), false));
			}
			// pushonlist is passed to M as the raw string, without conversion.
			if (!(kJe.kx(input.NA("pushonlist"))))
			{
				parser.M(input.NA("pushonlist"));
			}
			// o, E and M are all set before k(response, recordPaths), the call that consumes the
			// response.
			parser.o(listNames);
			parser.k(response, recordPaths);
		}
	}
}

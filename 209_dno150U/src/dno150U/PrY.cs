/*
 * Sends a NetSuite searchMoreWithId request for one page of an earlier search and passes the reply
 * to a Prc parser. @is returns the operation's descriptor with PvF.cae appended. ps stores the
 * context and works out a page size from the limit and pagesize inputs. It adds search preferences
 * and the A(context) block to w's SOAP header, sets the body with the search id and page index,
 * and sends it. The parser is then set up with status and base paths, the limit, table name, list
 * names and optional flags, and reads the reply through J.
 */
using dno150U;

namespace dno150U
{
	internal class PrY : PvF, Um
	{
		public string @is()
		{
			string info = "<rsb:info desc='Gets more results from NetSuite given a search id and the page index to start searching on.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='limit' desc='The maximum number of results to retrieve from NetSuite.'/><input name='pagesize' desc='The pagesize for each result set.' default='1000'/><input name='limit' desc='The total number of results to return.'/><input name='searchid' desc='The id of the search to continue returning results from.' required='true' /><input name='pageindex' desc='The index of the page to return results from.' required='true'/><input name='listnames' desc='A comma separated list of listnames to append to the output.'/><input name='tablename' desc='The name of the table being queried. This will be reflected in part of the aggregate output.'/><input name='isjoin'    desc='A boolean indicating if this is a join query. This will have an effect on the xpath and the names of the values that come back.' default='false'/><input name='pushonlist' desc='A list to push results on.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name='*' desc='Outputs will vary depending on the query.'/>" + PvF.cae + "</rsb:info>";
			return info;
		}

		/// <summary>
		/// Builds the header before the body because the page size travels in the header's search
		/// preferences. URL, method and namespace are set on w only after the header is written
		/// back.
		/// </summary>
		public void ps(PnY context)
		{
			base.caa = context;
			base.W("webservicesurl");
			this.v();
			string header = this.w.U();
			// limit stays 0 unless the input is non-empty and passes Pcg.IW. It is then parsed
			// with Pcg.Ij and later passed to the parser through P.
			int limit = 0;
			if (!Pcg.IY(context.GE("limit")))
			{
				if (Pcg.IW(context.GE("limit")))
				{
					limit = Pcg.Ij(context.GE("limit"));
				}
			}
			// Without a pagesize input the page size stays 1000 and limit never shrinks it, since
			// the shrinking step sits inside the pagesize branch.
			int pageSize = 1000;
			if (!Pcg.IY(context.GE("pagesize")))
			{
				if (Pcg.IW(context.GE("pagesize")))
				{
					pageSize = Pcg.Ij(context.GE("pagesize"));
					// Given values outside 10 to 1000 throw. This check runs before limit can
					// shrink the size, so a limit below 10 never triggers it.
					if (pageSize < 10 || pageSize > 1000)
					{
						throw PrL.X("SearchMoreWithId", "The page size for searches must be at least 10 and can be no greater than 1000.");
					}

					// A limit above 10 and below the page size replaces it. For example, limit 250
					// with pagesize 1000 gives 250, while limit 10 or 5 keeps 1000 because neither
					// is above 10.
					if (limit < pageSize && limit > 10 && limit > 0)
					{
						pageSize = limit;
					}

				}

			}

			// The page size goes into searchPreferences, which is placed in the SOAP header after
			// whatever w already held and before the A(context) block.
			string searchPreferences = "    <platformMsgs:searchPreferences>\r\n      <platformMsgs:pageSize>" + pageSize + "</platformMsgs:pageSize>\r\n      <platformMsgs:disableSystemNotesForCustomFields>true</platformMsgs:disableSystemNotesForCustomFields>\r\n    </platformMsgs:searchPreferences>\r\n";
			header = header + searchPreferences;
			header = header + this.A(context);
			this.w.U(header);
			// Replaced by the X() value before sending, if w keeps the last URL set as PrU's L
			// does.
			this.w.L(this.T());
			this.w.j("searchMoreWithId");
			this.w.Q("urn:messages_" + context.GE("version") + ".platform.webservices.netsuite.com");
			// The search id and page index are read under the names searchId and pageIndex and
			// inserted between the tags unchanged.
			string body = "    <searchMoreWithId>" + "\r\n" + "      <searchId>" + context.GE("searchId") + "</searchId>" + "\r\n" + "      <pageIndex>" + context.GE("pageIndex") + "</pageIndex>" + "\r\n" + "    </searchMoreWithId>" + "\r\n";
			this.w.e(body);
			this.w.L(this.X());
			string response = this.w.e();
			PeT<string> recordPaths = new PeT<string>();
			// For a join search the whole searchrow counts as a record; otherwise only its basic
			// child does. The recordlist/record path is added in both cases, so either result
			// shape is matched.
			if (!Pcg.IY(context.GE("isjoin")) && Pcg.L(context.GE("isjoin"), false))
			{
				recordPaths.Add("/envelope/body/searchmorewithidresponse/searchresult/searchrowlist/searchrow");
			}
			else
			{
				recordPaths.Add("/envelope/body/searchmorewithidresponse/searchresult/searchrowlist/searchrow/basic");
			}

			recordPaths.Add("/envelope/body/searchmorewithidresponse/searchresult/recordlist/record");
			PeT<string> statusPaths = new PeT<string>();
			statusPaths.Add("/envelope/body/searchmorewithidresponse/searchresult/status/statusdetail");
			PeT<string> listNames = new PeT<string>();
			// List names are split on commas by PHX.U and kept in order. With no listnames input
			// the parser gets an empty list.
			if (!Pcg.IY(context.GE("listnames")))
			{
				string listNamesValue = context.GE("listnames");
				string[] names = PHX.U(listNamesValue, ",");
				for (int index = 0; index < names.Length; index++)
				{
					listNames.Add(names[index]);
				}

			}

			Prc parser = new Prc(context);
			// Each optional flag is passed to the parser only when its input has a value;
			// otherwise the parser keeps its own setting.
			if (!Pcg.IY(context.GE("pushexactnetsuiteaggregates")))
			{
				parser.T(Pcg.L(context.GE("pushexactnetsuiteaggregates"), false));
			}

			if (!Pcg.IY(context.GE("pushonlist")))
			{
				parser.g(context.GE("pushonlist"));
			}

			parser.M(statusPaths);
			parser.P(limit);
			// Base path of the search result, given along with the status paths, limit, table name
			// and list names before J reads the reply with the record paths.
			parser.j("/envelope/body/searchmorewithidresponse/searchresult/");
			parser.L(context.GE("tablename"));
			parser.Y(listNames);
			parser.J(response, recordPaths, null, true);
		}

	}

}

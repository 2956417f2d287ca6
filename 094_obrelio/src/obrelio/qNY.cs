/*
 * Runs a Graph API single-object lookup or a search. dC records the arguments in A and passes the
 * Type input to c. It then picks one of three modes by which inputs are present, checking ID
 * first, then UserName, then falling back to a plain search. Each mode sets the response JSON path
 * through O and names the mode string passed to p. RV returns the rsb:info description: Type, the
 * lookup and place filters, shared qNt blocks and the connection settings.
 */
using System;
using obrelio;

#pragma warning disable 169,219
#pragma warning disable 1591

namespace obrelio {
	/// <summary> Searches for objects of a given type. </summary>
	internal class qNY : qNV, oH {
	    #region Public Methods



		public void dC(qWW arg) {
			A = arg;
			// c receives Type before the mode is chosen, so it applies to all three modes.
			c(arg.jg("Type"));

			// ID wins when both ID and UserName are given, so UserName then plays no part in the
			// choice. Both single-object modes read the whole /json document.
			if (!qrM.lx(arg.jg("ID"))) {
				O(@"/json");
				p(arg, @"GET");
			} else if (!qrM.lx(arg.jg("UserName"))) {
				O(@"/json");
				p(arg, @"GETUSER");
			} else {
				// Reached only when both ID and UserName pass the qrM.lx test. The SEARCH mode
				// reads the result list under /json/data.
				O(@"/json/data");
				p(arg, @"SEARCH");
			}
		}
		/// <summary>
		/// qNt.H follows the Type input, and qNt.O and qNt.W follow the place inputs. This
		/// description lists no sslcert input, unlike the other operations shown.
		/// </summary>
		public override string RV() {
			qcA info = new qcA();
			info.fl(@"<rsb:info                    desc='Performs a generic search on a given type.'>");

			info.fl(@"<input name='Type'           desc='The type of object to search. Possible values include: events, groups, pages, places, posts, users.' required='true' values='events,groups,pages,places,posts,users' default='posts' />");
	
			info.fl(qNt.H);

			info.fl(@"<input name='URL'            desc='Setting a URL will cause the search to ignore all other inputs. A search will be performed exclusively with the passed URL. For example, a url returned as nextpage or prevpage could be used here.' />");
			info.fl(@"<input name='ID'             desc='The unique identifier for an entity.' />");
			info.fl(@"<input name='UserName'       desc='The username of a person or page.' />");
			info.fl(@"<input name='SearchTerms'    desc='A space separated list of words to search for.' />");
			info.fl(@"<input name='Limit'          desc='The maximum number of results to return per page.' default='100' />");
			info.fl(@"<input name='Fields'         desc='Specific fields to select from Facebook.' />");
			info.fl(@"<input name='LocationLongitude'        desc='An optional input for specifying the longitude of a location when searching places.' />");
			info.fl(@"<input name='LocationLatitude'         desc='An optional input for specifying the latitude of a location when seraching places.' />");
			info.fl(@"<input name='Distance'                 desc='The distance in meters from the point specified by the longitude and latitude when searching places.' />");

			info.fl(qNt.O);
			info.fl(qNt.W);

			info.fl(@"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			info.fl(@"<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			info.fl(@"<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.fl(@"<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			info.fl(@"<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");

			info.fl(@"");
			//Now list the output columns
			info.fl(@"<output name='facebook:*'     desc='Output will be dependent upon the search.' />");
			info.fl("</rsb:info>");
			return info.ToString();			
		}
	    #endregion
    }
}

/*
 * Reads a relationship list from the Graph API. dC first picks the JSON path of the response
 * according to RelationType. It then either uses a caller-supplied URL as given, or builds one
 * from Version and Target and extends it with query options through N. It appends the access token
 * when the address lacks one and passes the result to c. N assembles the relation segment, a limit
 * capped at 50, optional since, until, offset and fields, and raw extra parameters. RV returns the
 * rsb:info description with a wildcard output.
 */
using System;
using obrelio;

#pragma warning disable 169,219
#pragma warning disable 1591

namespace obrelio {
	/// <summary> Retrieves the relationship data of an object. </summary>
	internal class qNN : qNL, oH {
	    #region Public Methods



		public void dC(qWW arg) {
			A = arg;

			string tempStr;

			// The comparisons are case-sensitive. "stats" reads the whole /json document.
			// "conversions" reads /json/values and also calls D and k to map start_time and
			// end_time from that path. Any other relation reads /json/data.
			if (arg.jg("RelationType").Equals("stats")){
				O(@"/json");
			} else if (arg.jg("RelationType").Equals("conversions")) {
				O(@"/json/values");
				D("/conversions");
				k("/json/values/start_time", "start_time");
				k("/json/values/end_time", "end_time");
			} else {
				O(@"/json/data");
			}

			tempStr = arg.jg("URL");
			// The address is built only when qrM.lx holds for URL. A supplied URL skips N
			// entirely, so Limit, Fields and the other query inputs do not change it.
			if (qrM.lx(tempStr)) {
				if (!qrM.lx(arg.jg("Target"))) {
					tempStr = "https://graph.facebook.com/v" + arg.jg("Version") + "/" + arg.jg("Target") + "/";
				} else {
					tempStr = "https://graph.facebook.com/v" + arg.jg("Version") + "/me/";
				}

				tempStr = N(arg, tempStr);				
			}
			// The token is added only when the address has no "access_token=" yet and AccessToken
			// fails the qrM.lx test. A built address already holds "?" and parameters, so the "&"
			// prefix joins onto that query.
			if (tempStr.IndexOf("access_token=") < 0 && !qrM.lx(arg.jg("AccessToken"))) {
				tempStr += "&access_token=" + qrM.lw(arg.jg("AccessToken"));
			}			
			c(arg, tempStr);
		}

		/// <summary>
		/// Returns url + relation + "?" followed by parameters that each start with "&amp;", so the
		/// query begins "?&amp;limit=". For example, url ".../v2.5/123/", RelationType "feed",
		/// Limit "10" and Fields "id,name" give ".../v2.5/123/feed?&amp;limit=10&amp;fields="
		/// followed by qrM.lw("id,name").
		/// </summary>
		public string N(qWW args, string url) {
			string relation = args.jg("RelationType");
			// "videosuploaded" is the only relation rewritten. Its new value holds a slash, so it
			// adds two path segments instead of one.
			if (relation.Equals("videosuploaded")) {
				//Uploaded videos are requested under videos/uploaded
				relation = "videos/uploaded";
			}
			url = url + relation + "?";
			// The default is 50. A Limit that int.Parse rejects is dropped silently and 50 is
			// kept.
			int limit = 50;
			if (!qrM.lx(args.jg("Limit"))) {
				try {
					limit = int.Parse(args.jg("Limit"));
				} catch (Exception) { }
			}
			// Any limit of 50 or more is sent as 50, and smaller values are sent as parsed. "200"
			// gives limit=50, while "10" or "0" pass through unchanged.
			if (limit < 50) {
				url = url + "&limit=" + limit;
			} else {
				url += "&limit=50";
			}
			// The since, until and offset values go through Q, Fields goes through qrM.lw, and
			// ExtraUrlParameters is appended with neither.
			if (!qrM.lx(args.jg("Fromdatetime"))) {
				url = url + "&since=" + Q(args.jg("Fromdatetime"));
			}
			if (!qrM.lx(args.jg("ToDateTime"))) {
				url = url + "&until=" + Q(args.jg("ToDateTime"));
			}
			if (!qrM.lx(args.jg("Offset"))) {
				url = url + "&offset=" + Q(args.jg("Offset"));
			}
			if (!qrM.lx(args.jg("Fields"))) {
				url = url + "&fields=" + qrM.lw(args.jg("Fields"));
			}
			if (!qrM.lx(args.jg("ExtraUrlParameters"))) {
				// Keeps exactly one joining ampersand: "a=1" becomes "&a=1", while "&a=1" is
				// appended as is.
				if (!args.jg("ExtraUrlParameters").StartsWith("&")) {
					url += "&";
				}
				url += args.jg("ExtraUrlParameters");
			}
			return url;
		}


		/// <summary>
		/// The qNt.O and qNt.H blocks sit between the query inputs and the aggregate and connection
		/// inputs, in that order.
		/// </summary>
		public string RV() {
			qcA info = new qcA();
			info.fl(@"<rsb:info                    desc='Performs a generic search on a given type.'>");
			info.fl(@"<input name='URL'            desc='Setting a URL will cause the search to ignore all other inputs. A search will be performed exclusively with the passed URL. For example, a url returned as nextpage or prevpage could be used here.' />");
			info.fl(@"<input name='RelationType'   desc='The type of relationships to return. For instance: accounts, activities, albums, books, checkins, comments, conversations, events, feed, friends, games, groups, inbox, insights, interests, likes, links, locations, messages, movies, music, notes, notifications, outbox, permissions, photos, posts, statuses, tagged, tags, television, videos, videouploads' required='true' />");
			info.fl(@"<input name='Target'         desc='The id or username of the object you are getting a relationship for.' />");
			info.fl(@"<input name='Limit'          desc='The maximum number of results to return per page.' default='50' />");
			info.fl(@"<input name='Fields'         desc='The fields to request from facebook.' />");
			info.fl(@"<input name='Fromdatetime'   desc='A beginning datetime in a unix timestamp. Generally used for paging. Only results after this date will return.' />");
			info.fl(@"<input name='ToDateTime'     desc='An ending datetime in a unix timestamp. Generally used for paging. Only results before this date will return.' />");
			info.fl(@"<input name='Offset'         desc='An offset for the results. Not commonly used now that since and until are available.' />");
			info.fl(@"<input name='ExtraUrlParameters' desc='Any other extra url parameters to include that are not generally available except for very specific relationships.' />");

			info.fl(qNt.O);
			info.fl(qNt.H);

			info.fl(@"<input name='RelativeAggregateXPaths#'     desc='A list of relative xpaths to aggregates that should be pushed. These are relative to the actual xpath which is determined by the operation.' /><input name='RelativeAggregateXPathName#'      desc='A list of names to output for the aggregates.' /><input name='AggregateFormat'      desc='The format for aggregate columns.' default='json' />");
			info.fl(@"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			info.fl(@"<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			info.fl(@"<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.fl(@"<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			info.fl(@"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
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

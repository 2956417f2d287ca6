/*
 * Reads insights data for a Graph API object. dC sets the response path to /json/data and
 * registers any comma-separated ExtraXPaths through W. It then either uses the supplied URL or
 * builds one from Version and Target with O(qWW, string), appends the access token when absent,
 * and passes the address to c. O builds the insights query with limit, breakdowns, level, date
 * bounds, offset, fields, time range, increment, preset and raw extra parameters. RV returns the
 * description with a wildcard output.
 */
using System;
using obrelio;

#pragma warning disable 169,219
#pragma warning disable 1591

namespace obrelio {
	/// <summary> Retrieves the insights data of an object. </summary>
	internal class qNd : qNL, oH {
	    #region Public Methods



		public void dC(qWW arg) {
			A = arg;

			// The main data path is set before the extra paths are added through W.
			O(@"/json/data");

			if (!qrM.lx(arg.jg("ExtraXPaths"))) {
				// The ExtraXPaths value is split by qrM.B on ",", and each resulting entry is
				// passed to W in the order given.
				string[] arr = qrM.B(arg.jg("ExtraXPaths"), true, ",");
				foreach (string xp in arr) {
					W(xp);
				}
			}

			string tempStr = arg.jg("URL");
			// Unlike the relationship reader, an empty Target has no "me" fallback here; RV marks
			// Target as required.
			if (qrM.lx(tempStr)) {
				tempStr = "https://graph.facebook.com/v" + arg.jg("Version") + "/" + arg.jg("Target") + "/";
				tempStr = O(arg, tempStr);
			}
			// The token is added only when the address lacks "access_token=" and AccessToken fails
			// the qrM.lx test, and it is joined with "&" onto the existing query.
			if (tempStr.IndexOf("access_token=") < 0 && !qrM.lx(arg.jg("AccessToken"))) {
				tempStr += "&access_token=" + qrM.lw(arg.jg("AccessToken"));
			}


			c(arg, tempStr);
		}

		/// <summary>
		/// Adds the query to a path that ends in "/", in a fixed parameter order. For example, url
		/// ".../v2.5/act_1/", Limit "25", Level "ad" and DatePreset "last_7_days" give
		/// ".../v2.5/act_1/insights?&amp;limit=25&amp;level=ad&amp;date_preset=" followed by
		/// qrM.lw("last_7_days").
		/// </summary>
		public string O(qWW args, string url) {
			url = url + "insights?";

			// Limits follow the same rule as the relationship reader. An unparsable value keeps
			// 50, anything from 50 upward is sent as 50, and smaller values such as "25" are sent
			// as parsed.
			int limit = 50;
			if (!qrM.lx(args.jg("Limit"))) {
				try {
					limit = int.Parse(args.jg("Limit"));
				} catch (Exception) { }
			}
			if (limit < 50) {
				url = url + "&limit=" + limit;
			} else {
				url += "&limit=50";
			}



			// Breakdowns and Level are appended raw, without qrM.lw or Q, so their text reaches
			// the address exactly as given.
			if (!qrM.lx(args.jg("Breakdowns"))) {
				url = url + "&breakdowns=" + args.jg("Breakdowns");
			}
			if (!qrM.lx(args.jg("Level"))) {
				url = url + "&level=" + args.jg("Level");
			}
			// The since, until and offset values go through Q, while fields, time_range,
			// time_increment and date_preset go through qrM.lw.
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

			// The TimeInterval input is sent under the name time_range.
			if (!qrM.lx(args.jg("TimeInterval"))) {
				url = url + "&time_range=" + qrM.lw(args.jg("TimeInterval"));
			}
			if (!qrM.lx(args.jg("TimeIncrement"))) {
				url = url + "&time_increment=" + qrM.lw(args.jg("TimeIncrement"));
			}
			if (!qrM.lx(args.jg("DatePreset"))) {
				url = url + "&date_preset=" + qrM.lw(args.jg("DatePreset"));
			}

			if (!qrM.lx(args.jg("ExtraUrlParameters"))) {
				// Adds a joining ampersand only when the caller's text lacks one, so "x=1" and
				// "&x=1" both end up as "&x=1".
				if (!args.jg("ExtraUrlParameters").StartsWith("&")) {
					url += "&";
				}
				url += args.jg("ExtraUrlParameters");
			}


			return url;
		}


		/// <summary>
		/// qNt.O and qNt.H follow the Level input, and the aggregate, timeout, proxy, firewall,
		/// log, sslcert and internalconfig inputs come after them in that order.
		/// </summary>
		public string RV() {
			qcA info = new qcA();
			info.fl(@"<rsb:info                    desc='Performs a generic search on a given type.'>");
			info.fl(@"<input name='URL'            desc='Setting a URL will cause the search to ignore all other inputs. A search will be performed exclusively with the passed URL. For example, a url returned as nextpage or prevpage could be used here.' />");
			info.fl(@"<input name='RelationType'   desc='The type of relationships to return. For instance: accounts, activities, albums, books, checkins, comments, conversations, events, feed, friends, games, groups, inbox, insights, interests, likes, links, locations, messages, movies, music, notes, notifications, outbox, permissions, photos, posts, statuses, tagged, tags, television, videos, videouploads' required='true' />");
			info.fl(@"<input name='Target'         desc='The id or username of the object you are getting a relationship for.' required='true'/>");
			info.fl(@"<input name='Limit'          desc='The maximum number of results to return per page.' default='50' />");
			info.fl(@"<input name='ReportRunId'  desc='The report run use when retrieve data. This acts as an override for other inputs since all filters and response columns will already be specified when the report is run.' />");
			info.fl(@"<input name='Fields'         desc='The fields to request from facebook.' />");
			info.fl(@"<input name='Fromdatetime'   desc='A beginning datetime in a unix timestamp. Generally used for paging. Only results after this date will return.' />");
			info.fl(@"<input name='ToDateTime'     desc='An ending datetime in a unix timestamp. Generally used for paging. Only results before this date will return.' />");
			info.fl(@"<input name='Offset'         desc='An offset for the results. Not commonly used now that since and until are available.' />");
			info.fl(@"<input name='ExtraUrlParameters' desc='Any other extra url parameters to include that are not generally available except for very specific relationships.' />");
			info.fl(@"<input name='TimeInterval'   desc='A timestamp object in the format {time_start, time_stop} or date object {day_start, day_stop}.' />");
			info.fl(@"<input name='TimeIncrement'  desc='The number of days of data aggregation. An int (1-90) or one of monthly or all_days. Defaults to 1 if not set.' />");
			info.fl(@"<input name='ExtraXPaths'    desc='Extra xpaths to specify in the event that there are sibling values to the standard XPath we also need to specify.' />");
			info.fl(@"<input name='DatePreset'     desc='An alternative to specifying the DateStart and DateEnd. A date range will automatically be calculated based on the specified preset value.'  values='today,yesterday,this_week,last_week,last_7_days,last_14_days,last_28_days,last_30_days,last_90_days,this_month,last_month,last_3_months'/>");
			info.fl(@"<input name='Breakdowns'     desc='The breakdowns to use for further breaking down the response data. Available values are age, country, gender, impression_device, placement, region, product_id, hourly_stats_aggregated_by_advertiser_time_zone, hourly_stats_aggregated_by_audience_time_zone.'/>");
			info.fl(@"<input name='Level'          desc='The level to represent the results at.' values='ad,adset,campaign,account'/>");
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

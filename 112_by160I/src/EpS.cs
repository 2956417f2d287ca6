/*
 * Shared base of the Analytics operations. l fetches a URL with the OAuth token as a bearer
 * header. m feeds the JSON body to an EpD parser registered with this object and chooses which
 * JSON paths repeat. Cj turns a parsed element, read from the context, into output rows. For the
 * reporting service, m fills the selected dimension and metric lists, and Cj records column names
 * and types from header elements, then maps a later row's values to those columns by position, so
 * headers must be handled before rows. The management services instead flatten an item's
 * attributes into one row.
 */
using System;
using System.Web;
using EvdeFen.DotNetDA.Common;
using EvdeFen.DotNetDA.Providers.Predicates;

namespace by160I {
	internal class EpS : SZ {
		/// <summary>
		/// Dimension names from selectdimensioncolumns. In Cj, a dimension column listed here keeps
		/// its own output field instead of being folded into the comma-joined dimensions field.
		/// Nothing here clears it, so it grows with each m call on the same instance.
		/// </summary>
		private EXg<string> selectedDimensions = new EXg<string>();
		/// <summary>
		/// Same as selectedDimensions, but for metric columns and the metrics field.
		/// </summary>
		private EXg<string> selectedMetrics = new EXg<string>();
		/// <summary>
		/// Filled in header order by Cj, lowercased and with any 'ga:' prefix cut off. Row values
		/// are matched to it by index, and it also fixes the order of the per-column output fields.
		/// </summary>
		private EXg<string> columnNames = new EXg<string>(); // stores the column names
		/// <summary>
		/// Parallel to columnNames: entry i holds the lowercased columnType of column i. That type
		/// decides whether a value keeps its own field or is folded into dimensions or metrics.
		/// </summary>
		private EXg<string> columnTypes = new EXg<string>(); // stores the column types

    public EpS() { }

		/// <summary>
		/// Sends a request for url and returns the response body. The token comes from
		/// oauthaccesstoken, and the other connection settings come from context.aq(), copied into
		/// settings.
		/// </summary>
		public string l(EtU context, string url) {
			 string accessToken = context.aE("oauthaccesstoken");

			bool flag = !EWH.Dx(accessToken);

			// A token for which Dx is true throws before any request is built.
			if (!flag) {
				throw Epr.py("AnalyticsCoreException", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
			}

			string authorization = "Bearer " + accessToken;
			Eig settings = context.aa();

			EWH.WY(context.aq(), settings, false);

			// authscheme is forced to basic with an empty user and password, overriding whatever
			// was copied in; the token is carried in the Authorization header set below.
			settings.SetAttr("authscheme", "basic");
			settings.SetAttr("user", "");
			settings.SetAttr("password", "");

			string userConnection = null;

			// Only when EWH.l reads the aE("") value as true is a user connection taken from the
			// language service; otherwise ElH gets null.
			flag = !EWH.l(context.aE(""), false);

			if (!flag) {
				Eaa languageService = (Eaa) context.ay("language.service");
				Eig connection = languageService.aa("_connection");
				userConnection = connection.GetAttr("_userconnection");
			}

			ElH http = new ElH(settings, userConnection);

			http.e("application/json; charset=utf-8");
			http.H(url);
			http.x("Authorization", authorization);

			try {
				// A failed request does not throw at once: the error body is run through m so its
				// error elements reach Cj, which throws on a message attribute. If that parsing
				// throws, both messages are combined into one AnalyticsCoreException. If it does
				// not, the request error is dropped and the body is returned below, where callers
				// parse it with m again.
				http.v();
			} catch (Etg requestError) {
				try {
					m(http.G(), context);
				} catch (Etg parseError) {
					throw new Etg("AnalyticsCoreException", requestError.Message + " " + parseError.Message);
				}
			} finally {
				// Runs on success and failure alike, calling http.l whenever http.P is false.
				flag = http.P();

				if (!flag) {
					http.l();
				}
			}

			string response = http.G();

			return response;
		}

		/// <summary>
		/// Parses response with an EpD that has this object registered through U. The repeat paths
		/// decide which JSON arrays produce one element per entry. Throws when Dx is true for
		/// response or when the service input is null.
		/// </summary>
		public void m(string response, EtU context) {
			bool flag = !EWH.Dx(response);

			if (!flag) {
				throw Epr.py("AnalyticsCoreException", "The response from Google Analytics was null or empty.");
			}

			try {
				EpD parser = new EpD(context);

				parser.U(this);

				EXr<string> repeatPaths = new EXr<string>();
				EXJ mappings = new EXJ();
				string service = context.aE("service");
				string dimensionColumns = context.aE("selectdimensioncolumns");
				string metricColumns = context.aE("selectmetriccolumns");

				flag = !(service == null);

				if (!flag) {
					throw Epr.py("AnalyticsCoreException", "Service is null. Ensure the Service input is set in the schema file.");
				}

				// The error path is registered for every service, so an error body passed in from
				// l's catch path yields elements that Cj checks for a message.
				repeatPaths.Add("/json/error/errors/");

			mappings.c("/json/nextLink", "nextlink");

				// 'reporting' is matched case-insensitively; any other service repeats on
				// /json/items/ instead.
				flag = !service.ToLower().Equals("reporting");

				if (!flag) { // reporting
					flag = EWH.Dx(dimensionColumns);

					if (!flag) {
						// Each comma-separated piece is later compared in Cj with the lowercased
						// header name that has 'ga:' cut off.
						string[] names = EWH.c(dimensionColumns, true, ",");
						foreach (string name in names){
							this.selectedDimensions.Add(name);
						}
					}

					flag = EWH.Dx(metricColumns);

					if (!flag) {
						string[] names = EWH.c(metricColumns, true, ",");
						foreach (string name in names){
							this.selectedMetrics.Add(name);	
						}
					}

					repeatPaths.Add("/json/columnHeaders/");
					repeatPaths.Add("/json/rows/");
				} else {
					repeatPaths.Add("/json/items/");
			}

			    parser.H(false);
				parser.L(response, mappings, repeatPaths, true);
			} catch (Etg error) {
				throw new Etg("AnalyticsCoreException", error.Message);
			}
		}

		/// <summary>
		/// Collects the values of prefix into builder, comma-separated. When attributes named
		/// prefix_* exist, it recurses into each of them and ignores prefix's own values; otherwise
		/// it appends each value of prefix for which Dx is false. With owner_id = 7 and owner_kind
		/// = x and no deeper children, prefix owner gives 7,x.
		/// </summary>
		private void AppendValues(Eig item, string prefix, EUm builder) {
			string[] children = item.ListAttrs(prefix + "_*");
			bool flag = children.Length > 0;

			if (flag) {
				for (int index = 0; index < children.Length; index++) {
					this.AppendValues(item, children[index], builder);
				}
			} else {
				int count = item.GetAttrCount(prefix);

				for (int index = 0; index < count; index++) {
					string value = item.GetAttr(prefix, index);
					flag = EWH.Dx(value);

					if (!flag) {
						// A comma is added only when builder.c() is above zero, so new text is
						// joined to earlier values rather than replacing them.
						flag = builder.c() <= 0;

						if (!flag) {
							builder.DT(",");
						}

						builder.DT(item.GetAttr(prefix, index));
					}
				}
			}
		}

		/// <summary>
		/// Handles one element from context.aF(). An element with a message attribute throws with
		/// that message. Otherwise its attributes move to a fresh row, the item is cleared, and the
		/// row becomes output according to the service.
		/// </summary>
		public void Cj(EtU context) {
			Eig item = context.aF();
			bool flag = EWH.Dx(item.GetAttr("message"));

			if (!flag) {
				throw new Etg("AnalyticsCoreException", item.GetAttr("message"));
			} else {
				string service = context.aE("service");
				Eig row = context.aa();

				EWH.WY(item, row, false);
				item.ClearAttrs("*");

				flag = !service.ToLower().Equals("reporting");

				if (!flag) { // reporting
					// A columnType attribute marks a column header element; elements without one
					// are data rows whose values come from the repeated _ attribute.
					flag = row.GetAttr("columnType") == null;

					if (!flag) {
						string name = row.GetAttr("name").ToLower();
						flag = !name.StartsWith("ga:");
						if (!flag) {
							// EUg.f is given positions 3 to the end, the span after the
							// three-character 'ga:' prefix.
							columnNames.Add(EUg.f(name, 3, name.Length));
						} else {
							columnNames.Add(name);	
						}
						columnTypes.Add(row.GetAttr("columnType").ToLower());
					} else {
						EXp<string, string> values = new EXp<string, string>();

						// Value i is paired with entry i of columnNames and columnTypes, so those
						// lists need at least as many entries as the row has values.
						for (int index = 0; index < row.GetAttrCount("_"); index++) {
							string name = columnNames.c(index);
							string columnType = columnTypes.c(index);
							string value = row.GetAttr("_", index);

							// A date column's value needs at least 8 characters. The EUg.f spans
							// 0–4, 4–6 and 6–8 are joined with hyphens, and characters past
							// position 8 are not used.
							flag = !name.ToLower().Equals("date");

							if (!flag) {
								flag = value.Length >= 8;

								if (!flag) {
									throw Epr.py("AnalyticsCoreException", "The date value [{0}] could not be parsed.", value);
								}

								value = EUg.f(value, 0, 4) + "-" + EUg.f(value, 4, 6) + "-" + EUg.f(value, 6, 8);
							}

							// A dimension column not in selectedDimensions is appended to the
							// shared dimensions field, and a metric not in selectedMetrics is
							// appended to metrics. Selected columns and other column types keep a
							// field of their own. With headers country and city (dimensions) and
							// sessions (metric), only country selected, and values US, Paris, 5,
							// the row gets country=US, dimensions=Paris, metrics=5.
							flag = !columnType.Equals("dimension") || this.selectedDimensions.Contains(name);

							if (!flag) {
								string existing = values.R("dimensions");
								string combined = existing == null ? value : existing + "," + value;
								values.R("dimensions", combined);
							} else {
								flag = !columnType.Equals("metric") || this.selectedMetrics.Contains(name);

								if (!flag) {
									string existing = values.R("metrics");
									string combined = existing == null ? value : existing + "," + value;
									values.R("metrics", combined);
								} else {
									values.R(name, value);
								}
							}
						}

						// Every header column gets an output field in header order. Columns folded
						// into dimensions or metrics have no entry of their own in values.
						for (int column = 0; column < this.columnNames.f(); column++) {
							context.qC(this.columnNames.c(column), values.R(this.columnNames.c(column)));
						}

						flag = !values.ContainsKey("dimensions");

						if (!flag) {
							context.qC("dimensions", values.R("dimensions"));
						}

						flag = !values.ContainsKey("metrics");

						if (!flag) {
							context.qC("metrics", values.R("metrics"));
						}

						// Each row also repeats the start and end dates and the row's ga:nextlink
						// attribute before aD is called on the context.
						context.qC("startdate", context.aE("startdate"));
						context.qC("enddate", context.aE("enddate"));
						context.qC("nextlink", row.GetAttr("ga:nextlink"));
						context.aD();
					}
				} else {
					string[] attrs = row.ListAttrs("*");

					for (int position = 0; position < attrs.Length; position++) {
						string attr = attrs[position];

						// Skips xml:repeatelementorder and any attribute starting with _. Other
						// attributes are grouped by the text before their first _, so owner_id and
						// owner_kind both become owner.
						flag = !attr.Equals("xml:repeatelementorder") && !attr.StartsWith("_");

						if (!flag) {
							continue;
						}

						string name;

						flag = !attr.Contains("_");

						if (!flag) {
							name = EUg.f(attr, 0, attr.IndexOf("_"));
						} else {
							name = attr;
						}

						string value = "";

						// childlink and parentlink take only their _href attribute. Other names
						// join their own values with commas, or go through AppendValues when they
						// have _ children.
						flag = !name.ToLower().Equals("childlink") && !name.ToLower().Equals("parentlink");

						if (!flag) {
							value = row.GetAttr(name + "_href");
						} else {
							flag = row.ListAttrs(name + "_*").Length > 0;

							if (!flag) {
								for (int index = 0; index < row.GetAttrCount(name); index++) {
									flag = value.Equals("");

									if (!flag) {
										value += ",";
									}

									value += row.GetAttr(name, index);
								}
							} else {
								EUm builder = new EUm();
								this.AppendValues(row, name, builder);

								value = builder.ToString();
							}
						}

						// Several attributes sharing a prefix each reach this line with the same
						// name and value, so qC gets that pair once per such attribute.
						context.qC(name, value);
					}

					context.aD();
				}
			}
		}

		/// <summary>
		/// Namespace declaration placed first in each operation's info block by Fp.
		/// </summary>
		public static string N = "<ns prefix='ga' name='http://ns.example/ns?AnalyticsOps/v1/' />";	
		public static string k = "<input name=oauthaccesstoken            desc='The OAuth Access Token.' />";
		public static string cjq = "<input name='maxresults'  desc='The maximum number of accounts to include in this response. ' /><input name='nextlink'    desc='Next link for this account collection. ' />";
		/// <summary>
		/// W chains the token input k, the paging inputs in cjq, and the timeout, firewall, proxy,
		/// log and certificate inputs. All five operations place this list after N.
		/// </summary>
		public static string W = k + cjq + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>";
		/// <summary>
		/// Same text as the rows repeat path registered in m.
		/// </summary>
		public static string R = "/json/rows/";
	}
}

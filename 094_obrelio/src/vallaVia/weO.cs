using System;

namespace vallaVia {
	/// <summary>
	/// Base for the Graph API read operations: it builds lookup, user, search and "me" URLs and
	/// assigns one to the request. The entity type set through B drives the search "type"
	/// parameter.
	/// </summary>
	internal abstract class weO : weQ {
		public abstract string Hm();

		public string a() {
			string entityType = entityTypeName;
			return entityType;
		}

		public void B(string entityType) {
			entityTypeName = entityType;
		}

		/// <summary>
		/// Generates the URL to get details on a specific entity.
		/// </summary>
		public string E(wMP input) {
			string id = t("ID", input);
			string url = string.Format("https://graph.facebook.com/v{0}/",
				input.Cd("Version"));
			// A single id goes in the path. A comma-separated list goes through the ids query
			// parameter, and the reply is then keyed by id, so the result path is reset to
			// "/json".
			if (id.IndexOf(",") == -1) {
				url = url + id + "/?";
			}
			else {
				// The base URL already ends in "/", so "?ids=" follows it directly.
				// For "1,2" the result is ".../v{0}/?ids=" followed by the encoded list and "&".
				url = url + "?ids=" + wIl.rq(id) + "&";
				r("/json");
			}
			string fields = GetFields(input);

			// When no fields are requested the URL keeps its trailing "?" or "&" with nothing
			// after it.
			if (!wIl.rm(fields)) {
				url = url + "fields=" + fields;
			}

			string result = url;
			return result;
		}

		/// <summary>
		/// Generates the URL to get details on a specific user entity.
		/// </summary>
		public string t(wMP input) {
			string userName = t("UserName", input);
			string url = string.Format("https://graph.facebook.com/v{0}/",
				input.Cd("Version")) + userName + "/?";
			string fields = GetFields(input);

			if (!wIl.rm(fields)) {
				url = url + "fields=" + fields;
			}

			string result = url;
			return result;
		}

		/// <summary>
		/// Generates the URL to search for a specific entity.
		/// </summary>
		public string h(wMP input) {
			wBR parameters = new wBR();
			AddSearchParameters(input, parameters);

			string query = BuildQueryString(parameters);
			string url = string.Format("https://graph.facebook.com/v{0}/search",
				input.Cd("Version"))
				+ "?" + query;
			return url;
		}

		public string U(wMP input) {
			string url = string.Format("https://graph.facebook.com/v{0}/me/",
				input.Cd("Version"));
			return url;
		}

		/// <summary>
		/// Builds the request URL for the given action and assigns it.
		/// </summary>
		public void n(wMP input, string action) {
			string url = input.Cd("URL");
			// An explicit URL input takes precedence, and none of the action-specific builders
			// run. Any action other than SEARCH, GET or GETUSER falls back to the "me" endpoint.
			if (wIl.rm(url)) {
				if (action.Equals("SEARCH")) {
					url = h(input);
				}
				else if (action.Equals("GET")) {
					url = E(input);
				}
				else if (action.Equals("GETUSER")) {
					url = t(input);
				}
				else {
					url = U(input);
				}
			}

			// The token is appended only when the URL does not already carry one. This covers
			// paging URLs that already contain access_token. The separator depends on whether a
			// query string is already present.
			if (url.IndexOf("access_token=") < 0 &&
				!wIl.rm(input.Cd("AccessToken"))) {
				url += url.IndexOf("?") == -1 ? "?" : "&";
				url = url + "access_token=" + wIl.rq(input.Cd("AccessToken"));
			}

			r(input, url);
		}

		private void AddSearchParameters(wMP input, wBR parameters) {
			string searchTerms = t("searchterms", input);
			parameters.B("q", wIl.rq(searchTerms));

			string entityType = a().ToLower();	// entity type

			// type
			if (entityType.Equals("events") || entityType.Equals("groups")
				|| entityType.Equals("pages") || entityType.Equals("places")
				|| entityType.Equals("users")) {
				// The plural entity type is turned into the singular search type by dropping the
				// last character, so "places" becomes "place".
				parameters.B("type", entityType.Substring(0, entityType.Length - 1));
			}

			// center
			if (entityType.Equals("places")) {
				// center is sent only when both latitude and longitude are present. distance is
				// considered only when center was added.
				if (!wIl.rm(input.Cd("LocationLatitude"))
					&& !wIl.rm(input.Cd("LocationLongitude"))) {
					parameters.B("center",
						input.Cd("LocationLatitude") + "," + input.Cd("LocationLongitude"));
					// distance
					if (!wIl.rm(input.Cd("Distance"))) {
						parameters.B("distance",
							input.Cd("Distance"));
					}
				}
			}

			// fields
			string fields = GetFields(input);
			if (!wIl.rm(fields)) {
				parameters.B("fields", fields);
			}

			// since
			if (!wIl.rm(input.Cd("Fromdatetime"))) {
				parameters.B("since", ((wet)this).r(input.Cd("Fromdatetime")));
			}

			// until
			if (!wIl.rm(input.Cd("ToDateTime"))) {
				parameters.B("until", ((wet)this).r(input.Cd("ToDateTime")));
			}

			// offset
			if (!wIl.rm(input.Cd("Offset"))) {
				parameters.B("offset", ((wet)this).r(input.Cd("Offset")));
			}

			// limit
			int limit = 100;
			if (!wIl.rm(input.Cd("Limit"))) {
				try {
					limit = int.Parse(input.Cd("Limit"));
				}
				catch (Exception) { }
			}
			if (limit < 100) {
				parameters.B("limit", "" + limit);
			}
			else {
				parameters.B("limit", "100");
			}
		}

		/// <summary>
		/// Gets a string of the fields requested. If none were requested, defaults to an
		/// empty string.
		/// </summary>
		private string GetFields(wMP input) {
			string fields = "";
			if (!wIl.rm(input.Cd("Fields"))) {
				fields = wIl.rq(input.Cd("Fields"));
			}

			string result = fields;
			return result;
		}

		/// <summary>
		/// Formats the specified parameters and returns an empty
		/// string if no params passed.
		/// </summary>
		private string BuildQueryString(wBR parameters) {
			string query = this.JoinParameters("", parameters);
			return query;
		}

		private string JoinParameters(string excluded, wBR parameters) {
			wSS builder = new wSS();
			wBQ keys = parameters.D();
			while (keys.CF()) {
				string key = (string)keys.CR();
				// A key is skipped when the excluded string contains "key=". This is a substring
				// test, so excluding "offset=" also drops a key named "set".
				if (excluded.Contains(key + "=")) {
					continue;
				}

				builder.jb(key);
				builder.jb("=");
				builder.jb(parameters.E(key));
				builder.jb("&");
			}

			string result;
			if (builder.S() > 0) {
				// The trailing "&" is removed. An empty map yields "", which avoids Substring(0,
				// -1).
				result = builder.ToString().Substring(0, builder.S() - 1);
			}
			else {
				result = "";
			}

			return result;
		}

		private string entityTypeName = "";
		protected weO() {
		}
	}
}

/*
 * Holds static helpers for SuiteQL calls. They build the paged query URL and fill a request row
 * with method, body, headers and OAuth credentials. They choose the authorization header, keep
 * generated names unique, rewrite a query into a deleted-record lookup, and read two tuning
 * settings with defaults. RangeQueryPlanner and TableCatalogExtractor both fill their requests
 * through ConfigureRequest and BuildSuiteQlUrl before executing them.
 */
using System;
namespace NetSuiteConnector {
	internal class QueryHelpers {
		public static string BuildSuiteQlUrl(string accountId, int limit, int offset) {
			PathTracker builder = new PathTracker(200);
			// The account id is lower-cased and its underscores become hyphens to form the host
			// prefix, so "123_SB1" gives "123-sb1". A null or empty id is appended unchanged.
			if (!StringUtil.IsNullOrEmptyText(accountId)) {
				accountId = accountId.ToLower().Replace('_', '-');
			}
			builder.Append("").Append(accountId).Append(".suitetalk.api.netsuite.com/services/rest/query/v1/suiteql?limit=").Append(limit).Append("&offset=").Append(offset);
			string url = builder.ToString();
			return url;
		}
		public static void ConfigureRequest(SearchRow request, Connection connection, string postData) {
			// The header is added as a name/value pair, here prefer: transient.
			request.AddValue("header:name", "prefer");
			request.AddValue("header:value", "transient");
			StringUtil.SetErrorPaths(request, SuiteQlQuery.ErrorMessagePaths, SuiteQlQuery.ErrorCodePaths);
			// The repeat path makes each element under /json/items a separate result row.
			request.SetValue("repeatpath", "/json/items");
			request.SetValue("postdata", postData);
			request.SetValue("httpmethod", "POST");
			request.SetValue("client_id", connection.GetStringProperty("oauthclientid"));
			request.SetValue("client_secret", connection.GetStringProperty("oauthclientsecret"));
			request.SetValue("token", connection.GetStringProperty("oauthaccesstoken"));
			request.SetValue("token_secret", connection.GetStringProperty("oauthaccesstokensecret"));
		}
		protected internal static string BuildAuthorizationHeader(ConfigSource context, SearchRow request, string method) {
			string header;
			Connection connection = (Connection)context.GetObject("connection");
			// OAuth 1.0 signing is used only when the connection resolves to version 1.0 and the
			// context has a client_id. Otherwise a stored access token gives a Bearer header, and
			// with no token the header is an empty string.
			if (StringUtil.EqualsIgnoreCase(NetSuiteOAuth.ResolveOAuthVersion(connection), "1.0") && !StringUtil.IsNullOrEmptyText(context.GetString("client_id"))) {
				OAuthRequest oAuthSignatureGenerator = OAuthRequest.FromRow(request);
				oAuthSignatureGenerator.Configure(context);
				oAuthSignatureGenerator.SetSignatureMethod("HMAC-SHA256");
				string realm = NetSuiteRequest.ToEnumName(context.GetString("accountid"));
				// The signed header is built for the method and the context's url, and a realm
				// taken from the account id is appended.
				header = OAuthSigner.BuildHeader(oAuthSignatureGenerator, method, context.GetString("url")) + ",realm=\"" + realm + "\"";
			} else {
				if (!StringUtil.IsNullOrEmptyText(connection.GetStringProperty("oauthaccesstoken"))) {
					header = "Bearer " + connection.GetStringProperty("oauthaccesstoken");
				} else {
					header = "";
				}
			}
			return header;
		}
		/// <summary>
		/// Finds a free name by appending 2, 3, ... and records the chosen name in usedNames, so
		/// later calls avoid it. Example: with "orders" present, "orders" yields "orders2", and a
		/// following call yields "orders3".
		/// </summary>
		public static string UniqueName(LookupTable<string, string> usedNames, string name) {
			string candidate = name;
			int suffix = 2;
			while (true) {
				if (usedNames.ContainsKey(candidate.ToLower())) {
					candidate = name + suffix;
					suffix++;
					continue;
				}
				usedNames.Put(candidate, "");
				break;
			}
			string result = candidate;
			return result;
		}
		public static SqlParser BuildDeletedRecordQuery(SqlParser query) {
			// The SQL text is re-parsed to get an independent copy. For a SELECT, the joins and
			// WHERE objects are then copied from the original onto the copy.
			string sql = (query.GetSelect() != null) ? query.GetSelect().ToString() : query.GetDeleteStatement().ToString();
			SqlParser result = SqlParser.Parse(sql);
			if (query.GetSelect() != null) {
				result.GetSelect().SetJoins(query.GetSelect().GetJoins());
				result.GetSelect().SetWhere(query.GetSelect().GetWhere());
			}
			if (query.GetDeleteStatement() != null) {
				// For a DELETE, the lastmodifieddate condition is turned into an operator
				// (range[0]) and a value (range[1]). These are applied to DeletedDate in the
				// deletedrecord query. The record type is the lower-cased table name, with single
				// quotes doubled for the SQL literal.
				string[] range = InvoiceSearchFilter.ExtractDateRange(query.GetDeleteStatement().GetWhere(), "lastmodifieddate");
				string recordType = query.GetDeleteStatement().GetTable().GetName().ToLower().Replace("'", "''");
				if (range == null) {
					result = SqlParser.Parse("SELECT name AS entityid FROM deletedrecord WHERE recordtypeid = '" + recordType + "'");
				} else {
					result = SqlParser.Parse("SELECT name AS entityid FROM deletedrecord WHERE recordtypeid = '" + recordType + "' AND DeletedDate " + range[0] + " '" + (range[1] ?? "").Replace("'", "''") + "'");
				}
			}
			// Limit and offset are cleared, so the rewritten query carries no paging of its own.
			result.GetSelect().SetLimit((SearchFilter)null);
			result.GetSelect().SetOffset(null);
			// When this check passes and there is no GROUP BY and no WHERE, GROUP BY 1 is added to
			// the query.
			if (HasOnlyAggregates(result.GetSelect().GetColumns()) && result.GetSelect().GetGroupBy().GetCount() == 0 && result.GetSelect().GetWhere() == null) {
				result.GetSelect().GetGroupBy().Add(new ReferenceValue(new TypedValue(ValueKind.Number, "1")));
			}
			return result;
		}
		/// <summary>
		/// Returns true as soon as any column is a function call named MAX, MIN, AVG, MEDIAN, SUM
		/// or COUNT (any case). An empty list gives false.
		/// </summary>
		public static bool HasOnlyAggregates(ExpressionList<Expression> columns) {
			using (ExpressionEnumerator<Expression> enumerator = columns.Enumerate()) {
				while (enumerator.MoveNext()) {
					Expression column = enumerator.Current;
					if (column is FunctionCall && (StringUtil.EqualsIgnoreCase("MAX", column.GetName()) || StringUtil.EqualsIgnoreCase("MIN", column.GetName()) || StringUtil.EqualsIgnoreCase("AVG", column.GetName()) || StringUtil.EqualsIgnoreCase("MEDIAN", column.GetName()) || StringUtil.EqualsIgnoreCase("SUM", column.GetName()) || StringUtil.EqualsIgnoreCase("COUNT", column.GetName()))) {
						return true;
					}
				}
			}
			return false;
		}
		public static int GetCountLimit(DataConnection connection) {
			// The default is 100000, which the _countlimit setting can override. A null connection
			// keeps the default.
			int num = 100000;
			if (connection != null) {
				num = connection.GetIntSetting("_countlimit", num);
			}
			int result = num;
			return result;
		}
		public static int GetMaxUnionStatements(DataConnection connection) {
			// The default is 100, which the _maxUnionStatementsPerRequest setting can override.
			int num = 100;
			if (connection != null) {
				num = connection.GetIntSetting("_maxUnionStatementsPerRequest", num);
			}
			int result = num;
			return result;
		}
		public static string BuildEvdefenRow(string sql, int start, bool flag) {
			// Joins sql, start and flag with the separator literal. For example, ("SELECT ...",
			// 1001, false) gives "SELECT ..._evdefen_separator_1001_evdefen_separator_False".
			string result = string.Concat(sql, "_evdefen_separator_", start, "_evdefen_separator_", flag);
			return result;
		}
	}
}

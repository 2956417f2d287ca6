/*
 * Turns a parsed SQL statement into a REST path for the SQUARE_SELECT and SQUARE_DELETE keywords,
 * and registers the connector's factory, connection settings and command names.
 * QueryBuilderFactory hands out a QueryBuilderProxy, which forwards ResolveValue and GetKeywords
 * to its own SquareQueryBuilder. ResolveValue picks the select or the delete builder. The select
 * builder and the template branch of the delete builder fill the shared Filters list from the
 * WHERE condition. The filters are then either substituted into a table path template by
 * BuildPathWithParameters or appended as a query string.
 */
using System;

namespace AdoOperations
{
    internal sealed class QueryBuilderFactory : ConnectionFactoryBase {
        public override ConnectorQueryBase CreateQueryBuilder() {
            QueryBuilderProxy builder = new QueryBuilderProxy();
            return builder;
        }
    }

    internal class QueryBuilderProxy : ConnectorQueryBase
    {
        /// <summary>
        /// Each proxy owns one SquareQueryBuilder, so the Filters and BasePath state persists
        /// across calls made through the same proxy.
        /// </summary>
        private SquareQueryBuilder builder = new SquareQueryBuilder();
        public override string ResolveValue(string name, IRequestOptions options)
        {
            string value = builder.ResolveValue(name, options);
            return value;
        }
        public override ItemList<string> GetKeywords()
        {
            ItemList<string> keywords = builder.GetKeywords();
            return keywords;
        }
    }

    internal class SquareQueryBuilder : BaseQueryBuilder {
		/// <summary>
		/// Filled by BuildSelectPath or by the template branch of BuildDeletePath, and read by
		/// BuildPathWithParameters and BuildQueryString; entries that fill a path placeholder are
		/// removed from it.
		/// </summary>
		public ItemList<FilterEntry> Filters = null;
		public sealed class FilterEntry {
			public string Name;
			public string Value;
			public FilterEntry(string name, string value) {
				Name = name;
				Value = value;
			}
		}
		/// <summary>
		/// Path template that may contain {name} placeholders; BuildPathWithParameters rewrites it
		/// in place.
		/// </summary>
		internal string BasePath = "";
		/// <summary>
		/// Filter name that turns a lone remaining filter into a path segment, and the column a
		/// delete without a template must target.
		/// </summary>
		internal string IdColumn = "id";
		/// <summary>
		/// Example: BasePath "a/{x}" with filters x=5 and limit=10 gives "a/5", x is removed and
		/// limit stays, so the result is E + "a/5?limit=10". The index advances only when nothing
		/// was removed, because Remove shifts later entries down.
		/// </summary>
		private string BuildPathWithParameters() {
			int index = 0;
			while (index < Filters.s()) {
				FilterEntry filter = Filters.j(index);
				string placeholder = "{" + filter.Name.ToLower() + "}";
				if (BasePath.IndexOf(placeholder) != -1) {
					BasePath = BasePath.Replace(placeholder, filter.Value);
					Filters.Remove(filter);
				} else
					index++;
			}
			// A leftover brace pair means a placeholder had no matching filter; placeholders are
			// matched against the lowercased filter name.
			if (BasePath.IndexOf('{') != -1 && BasePath.IndexOf('}') != -1)
				throw ErrorMessages.CreateException("500", "Not enough parameters in the condition");
			// When the only remaining filter's name passes StringUtil.kA against IdColumn, its
			// value becomes a path segment, e.g. E + "a/5/7", instead of "?id=7".
			if (Filters.s() == 1 && StringUtil.kA(Filters.j(0).Name, IdColumn))
				return ConnectorCommandBase.E + BasePath + "/" + Filters.j(0).Value;
			else
				return ConnectorCommandBase.E + BasePath + BuildQueryString();
		}
		/// <summary>
		/// Joins the filters as "?a=1&amp;b=2". It returns an empty string when there are no
		/// filters. Values are appended as they are; AddFilters has already encoded them.
		/// </summary>
		private string BuildQueryString() {
			string query = "";
			int count = Filters.s();
			if (count > 0)
				query += "?";
			for (int index = 0; index < count; index++) {
				string pair = Filters.j(index).Name + "=" + Filters.j(index).Value;
				if (index == count - 1)
					query += pair;
				else
					query = query + pair + "&";
			}
			return query;
		}

		/// <summary>
		/// When the L lookup for the table fails the StringUtil.Qp check, the filters are
		/// substituted into that template. Otherwise the condition must be a single comparison on
		/// IdColumn, which gives E + the lowercase table + "/" + the value.
		/// </summary>
		private string BuildDeletePath(SelectQuery query, IRequestOptions options) {
			if (!StringUtil.Qp(ConnectorCommandBase.L(query.bcy, false))) {
				BasePath = ConnectorCommandBase.L(query.bcy, false);
				Filters = new ItemList<FilterEntry>();
				AddFilters(query.r, options.G);
				return BuildPathWithParameters();
			}
			if (query.r is LogicalCondition)
				throw ErrorMessages.CreateException("500", "Multiple conditions are not supported");

			// Only a non-logical condition reaches this line; its column must match IdColumn
			// through NameMatcher.Q, or the "Column {0} is required" error below is raised.
			ComparisonCondition condition = (ComparisonCondition)query.r;
			string column = condition.k.m;
			if (NameMatcher.Q(column, IdColumn))
				return ConnectorCommandBase.E + query.bcy.ToLower() + "/" + GetConditionValue(condition, options.G);

			throw ErrorMessages.CreateException("500", "Column {0} is required", IdColumn);
		}
		/// <summary>
		/// A null or empty result from BuildRequestPath falls back to the base class, so keywords
		/// other than the two handled here resolve through the base.
		/// </summary>
		public override string ResolveValue(string name, IRequestOptions options) {
			string path = BuildRequestPath(name, options);
			if (path == null || path.Length <= 0)
				path = base.ResolveValue(name, options);
			return path;
		}
		private string BuildRequestPath(string name, IRequestOptions options) {
			// The query used is the first non-null result of T, kc, m and g on options.E, tried in
			// that order.
			SelectQuery query = options.E.T();
			if (query == null) {
				query = options.E.kc();
				if (query == null) {
					query = options.E.m();
					if (query == null)
						query = options.E.g();
				}
			}

			// The delete path is built only when the statement has a condition; SQUARE_DELETE
			// without one returns "" and falls back to the base.
			if (NameMatcher.Q(name, "SQUARE_DELETE") && query.r != null) {
				return BuildDeletePath(query, options);
			} else if (NameMatcher.Q(name, "SQUARE_SELECT")) {
				return BuildSelectPath(query, options);
			} else
				return "";
		}

		/// <summary>
		/// Adds order first, then limit, then WHERE filters, and validates id and time combinations
		/// before building the path. Example: WHERE created_at = X yields one begin_time and one
		/// end_time, which is allowed. Adding id = 5 would throw "Cannot filter by time and id".
		/// </summary>
		private string BuildSelectPath(SelectQuery query, IRequestOptions options) {
			Filters = new ItemList<FilterEntry>();
			string order = GetOrderDirection(query, options);
			if (!StringUtil.Qp(order))
				Filters.Add(new FilterEntry("order", order));
			int limit = query.bdd;
			if (limit != -1)
				Filters.Add(new FilterEntry("limit", limit.ToString()));
			if (query.r != null)
				AddFilters(query.r, options.G);

			// These counts use exact, case-sensitive Equals on the filter names.
			int idCount = 0;
			int beginCount = 0;
			int endCount = 0;

			foreach (FilterEntry filter in Filters) {
				if (filter.Name.Equals(IdColumn))
					idCount++;

				if (filter.Name.Equals("end_time"))
					endCount++;

				if (filter.Name.Equals("begin_time"))
					beginCount++;
			}

			if (idCount > 0) {
				if (beginCount > 0 || endCount > 0)
					throw ErrorMessages.CreateException("500", "Cannot filter by time and id");

				if (idCount > 1)
					throw ErrorMessages.CreateException("500", "Cannot filter by multiple ids");
			} else {
				if (beginCount > 1 || endCount > 1)
					throw ErrorMessages.CreateException("500", "Begin time and end time cannot be set more than once");
			}
			// The lowercased table name is both the template lookup key and the fallback path
			// segment.
			String table = query.bcy.ToLower();

			// Calls L with true, while the delete path calls it with false.
			if (!StringUtil.Qp(ConnectorCommandBase.L(table, true))) {
				BasePath = ConnectorCommandBase.L(table, true);
				return BuildPathWithParameters();
			} else {
				return ConnectorCommandBase.E
					+ table + BuildQueryString();
			}
		}
		/// <summary>
		/// Returns "" when options.E.bdn.I is empty. Otherwise it requires one of the listed tables
		/// and a single created_at column. The direction is taken from query.I, a different list,
		/// and defaults to "ASC" when that list is empty.
		/// </summary>
		private string GetOrderDirection(SelectQuery query, IRequestOptions options) {
			ItemList<OrderColumn> columns = options.E.bdn.I;
			if (columns.s() == 0)
				return "";

			if (!StringUtil.kA(query.bcy, "payments") && !StringUtil.kA(query.bcy, "settlements")
					&& !StringUtil.kA(query.bcy, "refunds")
					&& !StringUtil.kA(query.bcy, "employees") && !StringUtil.kA(query.bcy, "roles")
					&& !StringUtil.kA(query.bcy, "timecards")
					&& !StringUtil.kA(query.bcy, "cash_drawer_shifts")
					&& !StringUtil.kA(query.bcy, "orders"))
				throw ErrorMessages.CreateException("500", "This table does not support ordering");

			if (columns.s() > 1)
				throw ErrorMessages.CreateException("500", "You can order only using one column");

			if (!StringUtil.kA(columns.j(0).m, "created_at"))
				throw ErrorMessages.CreateException("500", "Column {0} is required", "created_at");

			if (query.I.s() == 0)
				return "ASC";

			// Only the first element is inspected, because both branches return on the first pass.
			foreach (OrderColumn column in query.I) {
				SortDirection direction = column.E;
				if (direction == SortDirection.Ascending)
					return "ASC";
				return "DESC";
			}
			return "";
		}

		/// <summary>
		/// Walks AND trees left side first. The left side's filters are already added before a
		/// non-AND operator throws. For created_at, = yields begin_time and end_time, &lt; yields
		/// end_time and &gt; yields begin_time. Other columns accept only =.
		/// </summary>
		private void AddFilters(ConditionBase condition, ItemList<IFilterValue> filterValues) {
			if (condition is LogicalCondition) {
				LogicalCondition logical = (LogicalCondition)condition;
				this.AddFilters(logical.j, filterValues);
				if (logical.o != ConditionOperator.And)
					throw ErrorMessages.CreateException("500", "Operator {0} not supported", logical.o);

				this.AddFilters(logical.R, filterValues);
				return;
			}
			ComparisonCondition comparison = (ComparisonCondition)condition;
			string column = comparison.k.m;

			string op = comparison.N;
			string value = GetConditionValue(comparison, filterValues);

			if (StringUtil.kA(column, "created_at")) {
				String format = "yyyy-MM-dd'T'HH:mm:sszzzz";
				if (op.Equals("=")) {
					DateTimeValue date = DateTimeValue.r(value);
					// B(-1) and then B(2) act on the same object, so end_time ends up net +1 from
					// the original value while begin_time is at -1.
					date.B(-1);
					Filters.Add(
						new FilterEntry("begin_time", StringUtil.QR(date.HC(format))));

					date.B(2);
					Filters.Add(
						new FilterEntry("end_time", StringUtil.QR(date.HC(format))));
				} else if (op.Equals("<")) {
					Filters.Add(new FilterEntry("end_time", StringUtil.QR(DateTimeValue.r(value).HC(format))));
				} else {
					if (op.Equals(">")) {
						Filters.Add(new FilterEntry("begin_time", StringUtil.QR(DateTimeValue.r(value).HC(format))));
					} else {
						throw ErrorMessages.CreateException("500", "Operator {0} not supported", op);
					}
				}
			} else {
				if (op.Equals("=")) {
					// A null value becomes "" first; Uri.EscapeDataString then encodes it, e.g. "a
					// b" becomes "a%20b".
					Filters.Add(new FilterEntry(column, Uri.EscapeDataString(value ?? "")));
				} else {
					throw ErrorMessages.CreateException("500", "Operator {0} not supported", op);
				}
			}
		}
		/// <summary>
		/// Adds the two keywords that this class's ResolveValue answers itself.
		/// </summary>
		public override ItemList<string> GetKeywords() {
			ItemList<string> keywords = base.GetKeywords();
			keywords.Add("SQUARE_DELETE"); keywords.Add("SQUARE_SELECT");
			return keywords;
		}
		/// <summary>
		/// When condition.a.y() is true and filterValues is present, the value comes from
		/// ValueResolver.c, and it is "" if that result or its B is null. In every other case,
		/// including y() true with null filterValues, condition.a.m is used directly.
		/// </summary>
		private static string GetConditionValue(ComparisonCondition condition, ItemList<IFilterValue> filterValues) {
			string value = "";

			if (condition.a.y() && filterValues != null) {
				IFilterValue filterValue = ValueResolver.c(filterValues, condition.a.m);
				if (filterValue != null && filterValue.B != null) {
					value = filterValue.B.ToString();
				}
			} else {
				value = condition.a.m;
			}
			return value;
		}
	}

	internal class ConnectorConfig {
		/// <summary>
		/// Runs once, before the class is first used. C# runs the static field initializers first,
		/// so CommandTypeMap and ConnectionSettings already exist here. It registers the factory,
		/// adds three connection settings and maps eight command names to their types.
		/// </summary>
		static ConnectorConfig() {
			IsConfigured = false;
			IsEnabled = true;
			ReservedNames = null;

			RequiredParameters = new string[0];

			PluginRegistry.O(new QueryBuilderFactory());
			ConnectorConfig.ConnectionSettings.i("UseOAuth=*");
			ConnectorConfig.ConnectionSettings.i("UseOAuthForSchemaQuery=true");
			ConnectorConfig.ConnectionSettings.i("HasEmbeddedOAuthToken=True");

			ConnectorConfig.CommandTypeMap.j("MELMETRO.SQUAREADOOPS.SELECT", typeof(SelectCommand));
			ConnectorConfig.CommandTypeMap.j("MELMETRO.SQUAREADOOPS.INSERT", typeof(InsertCommand));
			ConnectorConfig.CommandTypeMap.j("MELMETRO.SQUAREADOOPS.DELETE", typeof(DeleteCommand));
			ConnectorConfig.CommandTypeMap.j("MELMETRO.SQUAREADOOPS.UPDATE", typeof(UpdateCommand));
			ConnectorConfig.CommandTypeMap.j("MELMETRO.SQUAREADOOPS.GETOAUTHACCESSTOKEN", typeof(GetOAuthAccessTokenCommand));
			ConnectorConfig.CommandTypeMap.j("MELMETRO.SQUAREADOOPS.GETOAUTHAUTHORIZATIONURL", typeof(GetOAuthAuthorizationUrlCommand));
			ConnectorConfig.CommandTypeMap.j("MELMETRO.SQUAREADOOPS.REFRESHOAUTHACCESSTOKEN", typeof(RefreshTokenCommand));
			ConnectorConfig.CommandTypeMap.j("MELMETRO.SQUAREADOOPS.TESTCONNECTION", typeof(TestConnectionCommand));
		}

		/// <summary>
		/// Nothing shown assigns this map, so it stays null.
		/// </summary>
		public static KeyValueMap<string, Type> CustomTypeMap = null;
		public static KeyValueMap<string, Type> CommandTypeMap = new KeyValueMap<string, Type>();
		public static bool IsConfigured = false;
		public static bool IsEnabled;
		public static string[] ReservedNames;
		public static string[] RequiredParameters;

		public static ConfigurationSet ConnectionSettings = new ConfigurationSet();
	}
}

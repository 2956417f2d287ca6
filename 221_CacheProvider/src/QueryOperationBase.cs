using System;

namespace CacheProvider
{
	internal class QueryOperationBase
	{

		protected internal ConnectionSettings request = null;
		protected internal ConnectionContext connection = null;  
		protected internal ConnectionSettings spareRequest = null;
	    // The eventinfo object.
		protected internal ExecutionContext context = null;
		// the self describing query object from event_info
		protected internal SqlStatement queryDefinition = null;
		protected internal QueryTranslator queryBuilder = null;
        public static readonly string DateFormat = "yyyy-MM-dd'T'HH:mm:ss.fff";
		public static readonly string HrefKey = "OTHER:HREF";
 		public static readonly string PathParameterKey = "OTHER:PATHPARAMETER";
	    public sealed class ServiceOption
		{
			public string Key;
			public string Value;
			public string Extra;
			public ServiceOption(string allTrim, string href, string pp) {
				Key = allTrim;
				this.Value = href;
				this.Extra = pp;
			}
		}
		public static readonly string KeyColumnKey = "OTHER:KEYCOLUMNNAME";
		public static readonly string QueryableKey = "OTHER:QUERYABLE";
		public QueryOperationBase()
        {
        }
        /// <summary>
        /// Initializes member variables from the execution context and applies the connection settings
        /// </summary>
		protected internal void Initialize(ExecutionContext eventInfo)
		{
			context = eventInfo;
			request = eventInfo.CT();

			// copy the data from the connection object passed by infoengine
			StringUtil.pT(eventInfo.Cm(), request, false);

			connection = (ConnectionContext) eventInfo.qC("connection");

			ConnectionConfigurator.Apply(eventInfo, request, connection);
		}

		protected internal void BuildQuery(ExecutionContext eventInfo)
		{
			queryDefinition = (SqlStatement) eventInfo.qC("query");
			string tableName = queryDefinition.Y().W();

			queryBuilder = new QueryTranslator();
			queryBuilder.SetConnection(LoadTable(eventInfo, tableName));
			queryBuilder.SetSource(FindTable(eventInfo, tableName));
			queryBuilder.Translate(queryDefinition.Y());
		}

		
		/// <summary>
        /// Builds the JSON request body from the given filter items.
		/// </summary>
		/// <param name="rows">
		/// the column and value pairs to write
		/// </param>
		public string BuildJsonBody(  EntityList<QueryTranslator.FilterItem> rows)
		{
            JsonBuilder builder = new JsonBuilder();
			for (int i1 = 0; i1 < rows.d(); i1++)
			{
				QueryTranslator.FilterItem row = rows.GA(i1);
				string tour = row.Column.F();
				string data = ConvertValue(row.Value, row.Column.W());
				int dT = MapDataType(row.Column.W());
				builder.I("/JSON/" + tour, data, dT);
			}

			return builder.ToString();
		}

	
		//Handle type conversions for native InfoEngine types
		private int MapDataType(  int dataType)
		{
		    int result;
			if (dataType == 3) {
				result = ColumnType.l;
			} else if (dataType == 7 || dataType == 8 || dataType == 15 || dataType == 11) {
				result = ColumnType.V;
			} else {
				result = ColumnType.b;
			}
			return result;
		}

		
		//Handle type conversions for boolean and datetime types
		private string ConvertValue(  string input, int dataType)
		{
		    string result;
			if (dataType == 5) {
				input = CacheKeyFactory.n(input).pn(DateFormat);
			} else if (dataType == 3) {
				input = (StringUtil.a(input, false)) ? "true": "false";
			}
			result = input;

			return result;
		}
		public static IConnection LoadTable(  ExecutionContext event_info, string tableName)
		{
			IConnection result = ConnectionManager.j(event_info, tableName);

			return result;
		}

		// find the table with the given name among the tables of the connection
		protected internal static IStatementSource FindTable(  ExecutionContext event_info, string tableName)
		{
            ConnectionContext conn = (ConnectionContext)event_info.qC("connection");
			IStatementSource[] tablesList = null;
			try {
				// do not retrieve all tables in the entire system
				tablesList = conn.vU(conn.sw(), conn.sJ());
			} catch (Exception e) {
				throw new ConnectorException("ListTables", StringUtil.gW(e));
			}

			// Walk the list to find the table
			for (int i = 0; i < tablesList.Length; i++) {
				if (StringUtil.JF(tablesList[i].n(), tableName)) {
					IStatementSource currentTable = tablesList[i];

					if (StringUtil.pb(currentTable.g(HrefKey))) {
						currentTable.btt.I(HrefKey, conn.sU("hosturl") + event_info.qD("href"));
					}

					if (StringUtil.pb(currentTable.g(KeyColumnKey))) {
						currentTable.btt.I(KeyColumnKey, event_info.qD("keycolumnname"));
					}

					return currentTable;
				}
			}
			throw ConnectorErrors.Create("ListTables", "Unable to find a table that matches {0}.", new object[] { tableName });
		}
	}
}

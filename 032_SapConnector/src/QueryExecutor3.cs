/*
 * Runs a stored query and writes its rows with typed values. Execute copies inputs and connection
 * settings, and LoadPseudoColumns records which columns accept filters. The _query's parallel
 * column, operator and value lists then become indexed Param* range entries. It fixes a row limit,
 * loads the result schema with LoadQueryColumns, and passes an ExecuteQueryOperation to the host
 * with this object as sink. ApplyColumnTypes then writes each buffered row, converting numbers,
 * dates and times by schema type. columndefs is shared by the filter and query steps and is
 * cleared between them.
 */
using System;
using System.Text;

namespace SapConnector
{
	internal class QueryExecutor3 : SapValueConverter, IRfcFunction, IRecordSink
	{
		private ITableConnection _context;

		public String GetDescription() 
		{
			StringBuilder settings = new StringBuilder();
			settings.Append("<rsb:info                     	desc='Executes a query.'>");
			settings.Append("<input name='UserGroup'        desc='The user group the group is associated with.' required='true' />");
			settings.Append("<input name='QueryName'        desc='The user group the group is associated with.' required='true' />");
			settings.Append("<output name='*' 			        desc='Output may vary depending on the query being executed.'/>");
			settings.Append("</rsb:info>");
			return settings.ToString();
		}

		public void Execute(ITableConnection connectorContext) 
		{
			_context = connectorContext;
			ColumnInfo2 localConnectionProperties = connectorContext.GetParameters();

			CopyInputs(connectorContext, localConnectionProperties);
			ConnectionSettingsReader.CopyConnectionProperties(connectorContext, localConnectionProperties);
			
			LoadPseudoColumns();
			LanguageService languageService = (LanguageService)connectorContext.ReadScalar("language.service");
			ColumnInfo2 localQueryProperties = languageService.CX("_query");

			// The three lists are parallel: entry x of each belongs to the same condition, so
			// MATNR, = and 100 become one range entry.
			String[] queryColumns = CommonHelpers.SplitAndTrim(localQueryProperties.Vi("SAPQueryColumns"), "\r\n");
   			String[] ranges = CommonHelpers.SplitAndTrim(localQueryProperties.Vi("SAPQueryOperators"), "\r\n");
			String[] other = CommonHelpers.SplitAndTrim(localQueryProperties.Vi("SAPQueryValues"), "\r\n");
			
			localQueryProperties.Vi("SAPClearQueryInfo");
			for(int x=0;x<queryColumns.Length;x++) 
			{
				String x_value = queryColumns[x];
				// Only columns that LoadPseudoColumns stored with operators become ranges, and
				// their stored operators string is sent as ParamIndex#. A column named variant, in
				// any case, sets the Variant property instead.
				if(queryableColumns.ContainsKey(x_value))
				{
					String tokenindex = (String)queryableColumns.H(x_value);
					String range = ToRangeOption(ranges[x]);
					String val = other[x];
					localConnectionProperties.mC("ParamIndex#", tokenindex);
					// Both limits carry the one supplied value, e.g. '= 100' gives EQ with 100 as
					// upper and lower bound.
					localConnectionProperties.mC("ParamUpperLimit#", val);
					localConnectionProperties.mC("ParamLowerLimit#", val);
					localConnectionProperties.mC("ParamRangeOption#", range);
					localConnectionProperties.mC("ParamName#", x_value);
				} else 
				{
					if(x_value.ToLower().Equals("variant"))
					{
						localConnectionProperties.mC("Variant", other[x]);
					}
				}
			}

			// The limit starts at 1000. A positive MaxRows value replaces it, and a zero or
			// negative one sets -1. A non-empty Limit on the query overrides both with its value
			// parsed through BoolParser.g.
			int limit = 1000;
			if(!CommonHelpers.IsNullOrEmpty(ConnectionSettingsReader.GetMaxRows(connectorContext))) 
			{
				if(BoolParser.g(ConnectionSettingsReader.GetMaxRows(connectorContext))>0) 
				{
					limit = BoolParser.g(ConnectionSettingsReader.GetMaxRows(connectorContext));
				} else 
				{
					limit = -1;
				}
			}

			if((localQueryProperties.Vi("Limit")!=null && !localQueryProperties.Vi("Limit").Equals(""))) 
			{
				limit = BoolParser.g(localQueryProperties.Vi("Limit"));
			}

			// Only a positive limit is passed on; -1 or 0 leaves the key unset.
			if(limit>0) {
				localConnectionProperties.mC("limit", limit+"");
			}

			LoadQueryColumns();
			// Cleared here so that columndefs holds only records from the query itself when
			// ApplyColumnTypes runs.
			columndefs.Clear();
			((IExecutionHost)(object)connectorContext).EK(new ExecuteQueryOperation(), localConnectionProperties, this);
			ApplyColumnTypes();
		}

		/// <summary>
		/// Copies each name returned by the table list's Cy, together with its GetFieldType value,
		/// into the local properties.
		/// </summary>
		protected internal void CopyInputs(ITableConnection connectorContext, ColumnInfo2 localProperties) 
		{
			String[] inputs = connectorContext.GetTableList().Cy();
			for(int x=0;x<inputs.Length;x++) 
			{
				localProperties.mC(inputs[x],connectorContext.GetFieldType(inputs[x]));
			}
			return;
		}

		/// <summary>
		/// Builds dbResultSetSchema from the column records returned for the _query table, using
		/// the connection object stored in _connection. Data types are upper-cased so
		/// ApplyColumnTypes can match INT, DATE and the other names.
		/// </summary>
		public void LoadQueryColumns()
		{
			LanguageService languageService = (LanguageService)_context.ReadScalar("language.service");
			ColumnInfo2 localConnectionProperties = languageService.CX("_connection");
			ColumnInfo2 localQueryProperties = languageService.CX("_query");

			ColumnInfo2 columnInfo = _context.GetParameters();
			columnInfo.mC(CacheConnection.ConnectionObjectKey, localConnectionProperties.Vi(CacheConnection.ConnectionObjectKey));
			columnInfo.mC("query:table", localQueryProperties.Vi("Table"));
			columndefs.Clear();
		
			ColumnInfo2[] cols =((IExecutionHost)(object)_context).hG(new TableQueryOperation(), columnInfo);

			dbResultSetSchema = new QueryColumn[cols.Length];
			for(int x=0;x<cols.Length;x++) 
			{
				QueryColumn s = new QueryColumn();
				s.columnName = cols[x].Vi("columnname");
				s.dataType = cols[x].Vi("datatype").ToUpper();
				dbResultSetSchema[x] = s;
			}
			return;
		}

		/// <summary>
		/// Fills queryableColumns with each column whose other value is non-empty, mapping the
		/// column name to that value. The same TableQueryOperation is passed twice, the second time
		/// with listpseudocolumns set. Both calls use this object as sink, and columndefs is
		/// cleared only once before them, so records received from both calls are scanned.
		/// </summary>
		public void LoadPseudoColumns() 
		{
			columndefs.Clear();
			LanguageService languageService = (LanguageService)_context.ReadScalar("language.service");
			ColumnInfo2 localQueryProperties = languageService.CX("_query");

			ColumnInfo2 columnInfo = _context.GetParameters();
			columnInfo.mC("query:table", localQueryProperties.Vi("Table"));
			columnInfo.mC(CacheConnection.ConnectionObjectKey, ConnectionSettingsReader.GetConfiguredValue(_context));
			((IExecutionHost)(object)_context).EK(new TableQueryOperation(), columnInfo, this);
			columnInfo.mC("listpseudocolumns", "TRUE");
			((IExecutionHost)(object)_context).EK(new TableQueryOperation(), columnInfo, this);
			for(int x=0;x<columndefs.e();x++) 
			{
				ColumnInfo2 info = columndefs.c(x);

				String columnName = info.Vi("columnname");
				String operators = info.Vi("other");

				if(CommonHelpers.IsNullOrEmpty(operators)) 
				{
					continue;
				}
				queryableColumns.u(columnName, operators);
			}
			return;
		}

		/// <summary>
		/// Maps a SQL-style operator to a two-letter range option, e.g. &gt;= gives GE and NOTLIKE
		/// gives NP. Anything unrecognised, including lowercase like, falls back to EQ.
		/// </summary>
		public String ToRangeOption(String op)
		{
			String rightHand = "EQ";
			if(op.Equals("=")) {
				rightHand = "EQ";
			} else if(op.Equals("!=")) {
				rightHand = "NE";
			} else if(op.Equals("<")) {
				rightHand = "LT";
			} else if(op.Equals(">")) {
				rightHand = "GT";
			} else if(op.Equals(">=")) {
				rightHand = "GE";
			} else if(op.Equals("<=")) {
				rightHand = "LE";
			} else if(op.Equals("LIKE")) {
				rightHand = "CP";
			} else if(op.Equals("NOTLIKE")) {
				rightHand = "NP";
			} else if(op.Equals("BETWEEN")) {
				rightHand = "BT";
			} else if(op.Equals("NOTBETWEEN")) {
				rightHand = "NB";
			}
			return rightHand;
		}


		/// <summary>
		/// For every buffered row, writes each schema column in schema order, then calls
		/// ClearParameters. Numeric types go through NormalizeTrailingMinus. DATE values of at
		/// least 8 characters and TIME values of at least 6 go through the date and time
		/// converters. Other values pass unchanged, e.g. a 4-character DATE value is written as is.
		/// </summary>
		public void ApplyColumnTypes()
		{
			for(int r=0;r<columndefs.e();r++) 
			{
				ColumnInfo2 row = columndefs.c(r);
				for(int c=0;c<dbResultSetSchema.Length;c++) 
				{
					String value = row.Vi(dbResultSetSchema[c].columnName);
					String type = dbResultSetSchema[c].dataType;
					if(type.Equals("DOUBLE") || type.Equals("INT") || type.Equals("INTEGER") || type.Equals("DECIMAL"))
					{
						value = NormalizeTrailingMinus(value);
					}
					else if(type.Equals("DATE") && value != null && value.Length >= 8)
					{
						value = ConvertSapDate(value, 0, 0);
					}
					else if(type.Equals("TIME") && value != null && value.Length >= 6)
					{
						value = ConvertSapTime(value);
					}
					_context.SetFieldValue(dbResultSetSchema[c].columnName, value);
				}
				_context.ClearParameters();
			}
		}


    public void ReceiveRow(ColumnInfo2 record)
    {
      columndefs.Add(record);
      return;
    }

		/// <summary>
		/// Starts empty, so ApplyColumnTypes writes no columns if the schema was never loaded.
		/// </summary>
		private QueryColumn[] dbResultSetSchema = new QueryColumn[0];
		
		private ItemList<ColumnInfo2> columndefs = new ItemList<ColumnInfo2>();
		private NameIndex queryableColumns = new NameIndex();

	}
}

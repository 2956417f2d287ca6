/*
 * Extends the base query handler with SAP-specific values resolved by name from the current SQL
 * statement. ResolveSapValue matches the lowercased name and builds the criteria text, the filter
 * lists, a count flag or the raw WHERE text. It falls back to the base handler whenever its own
 * result is null or empty. Criteria text comes from a recursive walk of the criteria tree that
 * maps aliases, applies report-parameter types and defaults, and quotes literals. The operator,
 * value and column lists share one static list, filled on first use and kept across instances
 * until SAPClearQueryInfo resets it.
 */
using SapConnector;
using System;

namespace SapConnector{
	class SapQueryHandler : QueryHandlerBase{
		/// <summary>
		/// Parser used by FormatDate and FormatTime; each handler has its own.
		/// </summary>
		private LogManager dateParser = new LogManager();

		/// <summary>
		/// Static, so every handler instance shares the same collected entries. It stays filled
		/// from the first statement that triggered collection until SAPClearQueryInfo sets it back
		/// to null.
		/// </summary>
		private static CookieList filterEntries = null;

		public SapQueryHandler() : base(){
		}

		/// <summary>
		/// Adds the SAP command names to the base list; SAPCount is handled in ResolveSapValue but
		/// is not added here.
		/// </summary>
		public override ColumnCollection<string> GetCommandNames(){
			ColumnCollection<string> dataProps = base.GetCommandNames();
			dataProps.Add("SAPCriteria");
			dataProps.Add("SAPQueryOperators");
			dataProps.Add("SAPQueryValues");
			dataProps.Add("SAPQueryColumns");
			dataProps.Add("SAPClearQueryInfo");
			dataProps.Add("SAPRawFilter");

			return dataProps;
		}

		public override string ResolveSapValue(string header, ResolveContext sap){
			// Lowercased once and compared with lowercased names, so the match ignores case.
			string flag = header.ToLower();

			string retVal = null;

			if(flag.Equals("sapcriteria")){
				retVal = BuildCriteria(sap);
			}
			else if(flag.Equals("SAPQueryOperators".ToLower())){
				// Lazy fill: the list is created even when the statement has no criteria, so later
				// calls see an empty list and do not collect again until it is cleared.
				if(filterEntries == null){
					filterEntries = new CookieList();
					if (sap.Statement != null && sap.Statement.GetQuery() != null && sap.Statement.GetQuery().Criteria != null){
						CollectFilterEntries(sap.Statement.GetQuery().Criteria, sap.MetadataRecords);
					}
				}

				retVal = GetOperators();
			}
			else if(flag.Equals("SAPQueryValues".ToLower())){
				if(filterEntries == null){
					filterEntries = new CookieList();
					if (sap.Statement != null && sap.Statement.GetQuery() != null && sap.Statement.GetQuery().Criteria != null){
						CollectFilterEntries(sap.Statement.GetQuery().Criteria, sap.MetadataRecords);
					}
				}

				retVal = GetValues();
			}
			else if(flag.Equals("SAPQueryColumns".ToLower())){
				if(filterEntries == null){
					filterEntries = new CookieList();
					if (sap.Statement != null && sap.Statement.GetQuery() != null && sap.Statement.GetQuery().Criteria != null){
						CollectFilterEntries(sap.Statement.GetQuery().Criteria, sap.MetadataRecords);
					}
				}

				retVal = GetColumns();
			}
			else if(flag.Equals("SAPClearQueryInfo".ToLower())){
				// Clears the shared list; the empty result then goes to the base handler below.
				filterEntries = null;
				retVal = "";
			}
			else if(flag.Equals("SAPCount".ToLower())){
				// The result is "true" only when a selected plain column named COUNT, in any case,
				// is among the query's columns. The result is never empty, so this branch never
				// falls back to the base handler.
				retVal = "false";
				if (sap.Statement.GetQuery() != null && ((QueryDefinition)sap.Statement.GetQuery()).Columns != null){
					for(ItemEnumerator<QueryColumn> dataSourceColumnsEnum = ((QueryDefinition)sap.Statement.GetQuery()).Columns.GetItems(); dataSourceColumnsEnum.MoveNext();){
						QueryColumn dataSourceColumn = (QueryColumn)dataSourceColumnsEnum.Current;
						if(dataSourceColumn.Kind == ColumnKind.Column){
							ColumnDefinition sapColumn = (ColumnDefinition)dataSourceColumn;
							if (sap.Connection.SelectedColumns.Contains(sapColumn)){
								if (sapColumn.Name.ToUpper().Equals("COUNT")){
									retVal = "true";
									break;
								}
							}
						}
					}
				}
			}
			else if(flag.Equals("SAPRawFilter".ToLower())){
				retVal = "";
				// Needs criteria and the text WHERE somewhere in the SQL; otherwise the empty
				// result falls back to the base handler.
				if (sap.Statement.GetQuery() != null && sap.Statement.GetQuery().Criteria != null && sap.Statement.GetSql().ToUpper().IndexOf("WHERE") > -1){
					string sql = sap.Statement.GetSql();

					int whereIndex = this.FindKeyword(sap.Statement.GetSql(), "WHERE");
					if (whereIndex > -1){
						// FindKeyword returns the index of the separator before WHERE, so adding 7
						// skips the separator, the five letters and the following space. For
						// "SELECT * FROM T WHERE A = 1 ORDER BY B" this leaves "A = 1 ORDER BY B".
						retVal = StringUtil.Substring(sql, whereIndex + 7);


						int groupByIndex = this.FindKeyword(retVal, "GROUP BY");
						int orderByIndex = this.FindKeyword(retVal, "ORDER BY");
						int limitIndex = this.FindKeyword(retVal, "LIMIT");
						// Cuts at one trailing clause, checking GROUP BY, then ORDER BY, then
						// LIMIT; GROUP BY and ORDER BY count only when the parsed query has them.
						// The example above becomes "A = 1", because " ORDER BY " starts at index
						// 5.
						if (sap.Statement.GetQuery().GroupBy != null && groupByIndex > -1){
							retVal = StringUtil.Substring(retVal, 0, groupByIndex);
						}
						else if (sap.Statement.GetQuery().OrderBy != null && orderByIndex > -1){
							retVal = StringUtil.Substring(retVal, 0, orderByIndex);
						}
						else if (limitIndex > -1){
							retVal = StringUtil.Substring(retVal, 0, limitIndex);
						}
					}
				}
			}
			// A null or empty outcome, including an empty filter list, defers to the base
			// implementation.
			if ((retVal == null) || (retVal.Length == 0)){
				retVal = base.ResolveSapValue(header, sap);
			}

			return retVal;
		}

		/// <summary>
		/// Case-insensitive search for the keyword preceded by a space or a newline and followed by
		/// a space; the space form is tried first. A match at index 0 is ignored because of the
		/// &gt; 0 test. The returned index points at the separator, not the keyword, and -1 means
		/// not found.
		/// </summary>
		private int FindKeyword(string str, string key){
			int pos = -1;
			str = str.ToUpper();
			key = key.ToUpper();

			if (str.IndexOf(" " + key + " ") > 0){
				pos = str.IndexOf(" " + key + " ");
			}
			else if (str.IndexOf("\n" + key + " ") > 0){
				pos = str.IndexOf("\n" + key + " ");
			}

			return pos;
		}

		private string BuildCriteria(ResolveContext session){
			string retVal;
			// Any exception while building, such as a non-numeric length in a default value,
			// yields "", and so the base handler's value.
			try{
				TextBuffer sb = new TextBuffer();

				if (session.Statement != null && session.Statement.GetQuery() != null && session.Statement.GetQuery().Criteria != null){
					ColumnCollection<IAttributeRow> reportParams = session.ReportParameters;
					AppendCriteria(session.Statement.GetQuery().Criteria, sb, session.MetadataRecords, reportParams, ((QueryDefinition)session.Statement.GetQuery()).Columns, session);
				}

				retVal = sb.ToString();
			}catch(Exception e1){
				retVal = "";
			}

			return retVal;
		}
		
		private void AppendCriteria(CriteriaNode sapCriteria, TextBuffer sbCriteria, ColumnCollection<RowRecord> metadataRecords, ColumnCollection<IAttributeRow> reportParams, ColumnCollection<QueryColumn> dataSources, ResolveContext session){
			bool initialValueUseDefaultValue = false;
			// Defaults are applied when the connection property initialvaluemode holds anything
			// other than empty or "null" in any case.
			if (!HttpUtil.IsNullOrEmpty(session.Connection.GetProperty("initialvaluemode")) && !StringHelper.EqualsIgnoreCase("null", session.Connection.GetProperty("initialvaluemode"))){ // if the initial value mode isn"t null, the use default value
				initialValueUseDefaultValue = true;
			}

			// Inner nodes become "( left AND right )" or "( left OR right )"; any other operator
			// value leaves just the space between the operands.
			if(sapCriteria is CriteriaExpression){
				CriteriaExpression sapDataSourceExpr = (CriteriaExpression)sapCriteria;
				sbCriteria.Append("( ");
				AppendCriteria(sapDataSourceExpr.Left, sbCriteria, metadataRecords, reportParams, dataSources, session);
				sbCriteria.Append(" ");
				switch (sapDataSourceExpr.Operator){
					case LogicalOperator.And: 
						sbCriteria.Append("AND ");
						break;
					case LogicalOperator.Or: 
						sbCriteria.Append("OR ");
						break;
				}
				AppendCriteria(sapDataSourceExpr.Right, sbCriteria, metadataRecords, reportParams, dataSources, session);
				sbCriteria.Append(" )");
			}
			else{
				Criterion sapCriterion = (Criterion)sapCriteria;

				//find the column name
				string columnName = sapCriterion.Column.Name;
				// Maps an alias to the real name of the data source column; the first alias match
				// wins, otherwise the criterion's own name is kept.
				for(ItemEnumerator<QueryColumn> dataSourceColumnsEnum = dataSources.GetItems(); dataSourceColumnsEnum.MoveNext();){
					QueryColumn dataSourceColumn = (QueryColumn)dataSourceColumnsEnum.Current;
					if(dataSourceColumn.Alias.Equals(columnName)){
						columnName = dataSourceColumn.Name;
						break;
					}
				}

				//find the dataype
				string dataType = "string";
				string defaultValue = "";
				// Report parameters are matched on ColumnName, ignoring case. The first match
				// supplies the data type, an optional PROPERTIES replacement for the column name,
				// and a default value taken from the third comma-separated part of OTHER.
				for(ItemEnumerator<IAttributeRow> metaDataEnum = reportParams.GetItems(); metaDataEnum.MoveNext();){
					IAttributeRow metadata = metaDataEnum.Current;
					if (metadata.GetAttr("ColumnName") != null && StringHelper.EqualsIgnoreCase(metadata.GetAttr("ColumnName"), columnName)){
						dataType = metadata.GetAttr("DataType").ToLower();

						if (!HttpUtil.IsNullOrEmpty(metadata.GetAttr("PROPERTIES")))
							columnName = metadata.GetAttr("PROPERTIES");

						string[] temp = HttpUtil.Split(metadata.GetAttr("OTHER"), ",");
						if (temp.Length >= 3){
							defaultValue = temp[2];

							// Values longer than two characters are cut with
							// StringUtil.Substring(1, Length - 1). A value that then ends in "..."
							// becomes its first character repeated temp[1] times, e.g. first
							// character '0' and temp[1] "3" give "000".
							if (defaultValue.Length > 2)
								defaultValue = StringUtil.Substring(defaultValue, 1, defaultValue.Length - 1);

							if (defaultValue.EndsWith("...")){
								char cChar = defaultValue[0];
								defaultValue = "";
								int iLength = int.Parse(temp[1]);

								for (int tmpi = 0; tmpi < iLength; tmpi++){
									defaultValue += cChar;
								}
							}
						}
						break;
					}
				}

				CookieList criterionValueList = new CookieList();
				// IN and NOT IN take each list item. A parameter item is replaced by its record
				// value and is left out when no record or value is found, so the list can end up
				// shorter.
				if (sapCriterion.Operator.ToUpper().Equals("IN") || sapCriterion.Operator.ToUpper().Equals("NOT IN")){
					ValueList sapCriterion2 = (ValueList)sapCriterion.Value;
					for(int tmpi = 0; tmpi < sapCriterion2.Count(); tmpi++) {
						if(sapCriterion2.Get(tmpi).IsParameter() && metadataRecords != null){
							RowRecord sapInitialVal = ParameterNameHelper.FindRecord(metadataRecords, sapCriterion2.Get(tmpi).Text);
							if (sapInitialVal != null && sapInitialVal.Value != null){
								criterionValueList.Add("" + sapInitialVal.Value);
							}
						}
						else{
							criterionValueList.Add(sapCriterion2.Get(tmpi).Text ?? "");
						}
					}
				}
				else{
					// Other operators keep the literal text, replaced by the parameter's record
					// value when one is found.
					criterionValueList.Add(sapCriterion.Value.Text);
					if (sapCriterion.Value.IsParameter() && metadataRecords != null){
						RowRecord sapInitialVal = ParameterNameHelper.FindRecord(metadataRecords, sapCriterion.Value.Text);
						if (sapInitialVal != null && sapInitialVal.Value != null){
							criterionValueList.Set(0, "" + sapInitialVal.Value);
						}
					}
				}
				// Date and time columns are reformatted to compact digits. Then any "null" text,
				// in any case, becomes NULL so that it is written unquoted below.
				for(int tmpi = 0; tmpi < criterionValueList.Count(); tmpi++){
					if(dataType.Equals("date")){
						criterionValueList.Set(tmpi, FormatDate((string)criterionValueList.Get(tmpi)));
					}
					else if(dataType.Equals("time")){
						criterionValueList.Set(tmpi, FormatTime((string)criterionValueList.Get(tmpi)));
					}
					if (StringHelper.EqualsIgnoreCase((string)criterionValueList.Get(tmpi), "null")){
						criterionValueList.Set(tmpi, "NULL");
					}
				}

				sbCriteria.Append("( ");
				sbCriteria.Append(columnName);
				sbCriteria.Append(" ").Append(sapCriterion.Operator.ToUpper()).Append(" ");
				string value = "";
				// The list form is used for more than one value, or for IN/NOT IN even with one or
				// no values. NULL items stay unquoted and, with defaults on, are followed by the
				// quoted default.
				if (criterionValueList.Count() > 1 || sapCriterion.Operator.ToUpper().Equals("IN") || sapCriterion.Operator.ToUpper().Equals("NOT IN")){
					sbCriteria.Append("( ");
					for(int tmpi = 0; tmpi < criterionValueList.Count(); tmpi++){
						value = (string)criterionValueList.Get(tmpi);
						if (tmpi > 0){
							sbCriteria.Append(", ");
						}
						if (value.Equals("NULL")){
							sbCriteria.Append(value);
							if (initialValueUseDefaultValue && defaultValue.Length > 0){
								sbCriteria.Append(", '" + EscapeLiteral(defaultValue) + "'");
							}
						}
						else{
							sbCriteria.Append("'" + EscapeLiteral(value) + "'");
						}
					}
					sbCriteria.Append(" )");
				}
				else{
					value = (string)criterionValueList.Get(0);
					// For a single NULL with a default, IS adds the default as an alternative and
					// IS NOT excludes it. For example, column C, operator IS and default "000"
					// give "( C IS NULL OR C = '000' )".
					if (StringHelper.EqualsIgnoreCase(value, "null")){
						sbCriteria.Append ("NULL");
						if (initialValueUseDefaultValue && defaultValue.Length > 0){
							string operatorTemp = sapCriterion.Operator.ToUpper();
							if (operatorTemp.Equals("IS")){
								sbCriteria.Append (" OR " + columnName + " = '" + EscapeLiteral(defaultValue) + "'");
							}
							else if (operatorTemp.Equals("IS NOT")){
								sbCriteria.Append (" AND " + columnName + " <> '" + EscapeLiteral(defaultValue) + "'");
							}
						}
					}
					else{
						sbCriteria.Append("'" + EscapeLiteral(value) + "'");
						// A value equal to the default also matches NULL for = and excludes NULL
						// for <>, e.g. "( C = '000' OR C IS NULL )".
						if (initialValueUseDefaultValue && defaultValue.Length > 0 && value.Equals(defaultValue)){
							string t = sapCriterion.Operator.ToUpper();
							if (t.Equals("=")){
								sbCriteria.Append (" OR " + columnName + " IS NULL");
							}
							else if (t.Equals("<>")){
								sbCriteria.Append (" AND " + columnName + " IS NOT NULL");
							}
						}
					}
				}

				sbCriteria.Append(" )");
			}
		}

		/// <summary>
		/// Doubles single quotes so the value stays inside its quoted literal, e.g. O'Brien becomes
		/// O''Brien; null passes through.
		/// </summary>
		private static string EscapeLiteral(string value){
			return value == null ? value : value.Replace("'", "''");
		}

		/// <summary>
		/// GetOperators, GetValues and GetColumns read the shared list in collection order and join
		/// one field per entry with CRLF; an empty list gives "".
		/// </summary>
		private static string GetOperators(){
			TextBuffer sb = new TextBuffer();
			for(int i = 0; i < filterEntries.Count(); i++) {
				FilterEntry entry = (FilterEntry)filterEntries.GetItem(i);
				if (sb.Length() > 0){
					sb.Append("\r\n");
				}
				sb.Append(entry.Operator);
			}

			return sb.ToString();
		}

		private static string GetValues(){
			TextBuffer sb = new TextBuffer();
			for(int i = 0; i < filterEntries.Count(); i++) {
				FilterEntry entry = (FilterEntry)filterEntries.GetItem(i);
				if (sb.Length() > 0){
					sb.Append("\r\n");
				}
				sb.Append(entry.Value);
			}

			return sb.ToString();
		}

		private static string GetColumns(){
			TextBuffer sb = new TextBuffer();
			for(int i = 0; i < filterEntries.Count(); i++) {
				FilterEntry entry = (FilterEntry)filterEntries.GetItem(i);
				if (sb.Length() > 0){
					sb.Append("\r\n");
				}
				sb.Append(entry.Column);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Flattens the tree into filterEntries leaf by leaf, left before right. Column names are
		/// taken as written, without the alias mapping that AppendCriteria does. For LIKE, % is
		/// replaced by * in both value fields.
		/// </summary>
		private static void CollectFilterEntries(CriteriaNode sapCriteria, ColumnCollection<RowRecord> colDefined){
			if(sapCriteria is CriteriaExpression){
				CriteriaExpression sapDataSourceExpr = (CriteriaExpression)sapCriteria;
				CollectFilterEntries(sapDataSourceExpr.Left, colDefined);
				CollectFilterEntries(sapDataSourceExpr.Right, colDefined);
			}
			else{
				Criterion sapCriterion = (Criterion)sapCriteria;
				string value = sapCriterion.Value.Text;
				if (sapCriterion.Value.IsParameter() && colDefined != null){
					RowRecord sapInitialVal = ParameterNameHelper.FindRecord(colDefined, sapCriterion.Value.Text);
					if (sapInitialVal != null && sapInitialVal.Value != null){
						value = "" + sapInitialVal.Value;
					}
				}
				FilterEntry entry = new FilterEntry(sapCriterion.Column.Name, sapCriterion.Operator, value, value);
				if(entry.Operator.ToUpper().Equals("LIKE")){
					entry.Value = HttpUtil.Replace(entry.Value, "%", "*");
					entry.OtherValue = HttpUtil.Replace(entry.OtherValue, "%", "*");
				}
				filterEntries.Add(entry);
			}
		}

		/// <summary>
		/// Adds a leading zero for values up to 9, so 7 gives "07" and 12 gives "12".
		/// </summary>
		private static string PadTwoDigits(int i){
			string text = "";

			if (i <= 9){
				text = "0" + i;
			}
			else{
				text = "" + i;
			}

			return text;
		}

		/// <summary>
		/// Builds the year followed by a two-digit month and day, e.g. month 3 and day 7 give the
		/// year then "0307". Input that fails to parse is returned unchanged.
		/// </summary>
		private string FormatDate(string str){
			LogManager date_s;
			string retVal;
			try{
				date_s = dateParser.Parse(str);
				retVal = date_s.GetYear() + PadTwoDigits(date_s.GetMonth()) + PadTwoDigits(date_s.GetDay());
			}catch(Exception e1){
				retVal = str;
			}

			return retVal;
		}

		/// <summary>
		/// Works like FormatDate, but for hours, minutes and seconds, e.g. 9:05:30 gives "090530";
		/// unparsable input is returned unchanged.
		/// </summary>
		private string FormatTime(string str){
			LogManager date_s;
			string retVal;
			try{
				date_s = dateParser.Parse(str);
				retVal = PadTwoDigits(date_s.GetHour()) + PadTwoDigits(date_s.GetMinute()) + PadTwoDigits(date_s.GetSecond());
			}catch(Exception e1){
				retVal = str;
			}

			return retVal;
		}
	}
}

/*
 * Runs one query for a request and streams its rows back through the context. Accept parses the
 * "query" attribute, or, when that is empty, takes a prepared statement, its parameters and the
 * request attributes from the context. It then executes the statement through the data-access
 * builder and always releases the result set and table handle. FillResultRows maps column names to
 * ordinals, emits one schema record per column unless a continuation was requested, and writes
 * each row as text. A continuation token set through SetNextRowsToken is written into an extra
 * "rows@next" slot.
 */
using System;
using System.Data;
using System.Data.Common;

namespace DataProvider {
	internal sealed class QueryCommand : IIdentified, IConnectionHandler {
		private String nextRowsToken = null;
		public string GetIdentifier() { String identifier = ""; return identifier; }
		public void Accept(RequestContext context) {
			AttributeCollection2 attributes = context.OR();
			String queryText = attributes.Lf("query");
			ParsedStatement statement = ParseQuery(context, queryText);
			NamedItem item;
			String nextRows = context.La("rows@next");
			// A connection context supplies the converter used to render non-string cells as text;
			// otherwise the default converter stays.
			if (context.Lk("connection") is ConnectionContext) {
				this.valueConverter = ((ConnectionContext) context.Lk("connection")).GetStatistics();
			}
			TypedValueList parameters = new TypedValueList();
			// With no query text, the prepared statement from the context is used; if there is
			// none, the request ends without output.
			if (statement == null) {
				statement = (ParsedStatement) context.Lk("query");
				if (statement == null) {
					return;
				}
				parameters = (TypedValueList) context.Lk("parameters");
				String queryId = (String) context.Lk("queryid");
				item = new NamedItem(statement, (statement.GetNode() == null) ? 4 : 1, queryId);
				ConnectionProperties<String, Object> properties = new ConnectionProperties<String, Object>();
				item.SetProperties(properties);
				{
					String[] colNames = attributes.Ot();
					int iCol=0;
					for(;iCol<colNames.Length;iCol++) {
						String colName = colNames[iCol];
						Object oVal;
						int cCount = attributes.LS (colName);
						// An attribute with several values is stored as a string array, and one
						// with a single value as a plain string.
						if (cCount > 1) {
							String[] vls = new String[cCount];
							{
								int iNx=0;
								for(;iNx<vls.Length;iNx++) {
									vls[iNx] = attributes.Xi(colName, iNx);
								}
							}
							oVal = vls;
						} else {
							oVal = attributes.Lf(colName);
						}
						properties.I(colName, oVal);
					}
				}
				// A non-empty continuation marks this as a follow-up page, which makes
				// FillResultRows skip the schema records.
				if ((nextRows != null) && (nextRows.Length > 0)) {
					properties.I("rows@next", new ValueHolder(nextRows));
					this.hasNextRows = true;
				}
			} else {
				item = new NamedItem(statement, (statement.GetNode() == null) ? 4 : 1);
			}
			if (statement == null) {
				return;
			}
			IStatementBuilder builder = (IStatementBuilder) context.Lk("dataaccess");
			EvdeFenStatement handle = null;
			ResultSet results = null;
			try {
				IStatementBuilder inner = builder.GetInner();
				// When the builder has an inner builder, that one creates both the handle and the
				// table.
				if (inner != null) {
					handle = inner.CreateTableHandle(item);
					results = inner.CreateTable(handle, parameters, 0);
				} else {
					handle = builder.CreateTableHandle(item);
					results = builder.CreateTable(handle, parameters, 0);
				}
				results.VD(this);
				FillResultRows (context, results);
			} catch (Exception exc) {
				throw new DetailedException("ExecOperation", StringUtil.xB(exc), exc);
			} finally {
				if (results != null) {
					try { results.RP(); } catch (Exception) {}
				}
				if (handle != null) {
					try { handle.wh(); } catch (Exception) {}
				}
			}
		}
		public void FillResultRows(RequestContext context, ResultSet results) {
			// Each column's lower-cased name (unit name, else password) maps to its ordinal, and
			// one slot past the last column is reserved for the token; for example, three columns
			// use 0 to 2 and the token uses 3.
			CookieJar columnMap = new CookieJar();
			ConnectionSettings5[] columns = results.Rc();
			if (columns == null) {
				return;
			}
			for (int index = 0; index < columns.Length; index++) {
				ConnectionSettings5 column = columns[index];
				String columnName = (column.GetUnitName() != null) ? column.GetUnitName() : column.GetPassword();
				columnMap.U(columnName.ToLower (), index);
			}
			columnMap.U("rows@next", columns.Length);
			// Schema records are written only on the first page, one per column, each closed by
			// Oh.
			if (hasNextRows == false) {
				for (int index = 0; index < columns.Length; index++) {
					ConnectionSettings5 column = columns[index];
					context.hS("Ordinal", "" + index);
					context.hS("@isschema", "true");
					context.hS("IsKey", (column.AllowBatch() == false) ? "false" : "true");
					context.hS("NumericScale", "" + column.GetPoolSize());
					context.hS("NumericPrecision", "" + column.GetRetryDelay());
					context.hS("ColumnSize", "" + column.GetRetryCount());
					context.hS("DataTypeName", DataTypeNames.g(column.GetPort()));
					context.hS("Description", column.GetCharset());
					context.hS("IsAutoIncrement", (column.LogQueries() == false) ? "false" : "true");
					context.hS("BaseCatalogName", column.GetHost());
					context.hS("BaseSchemaName", column.GetDatabase());
					context.hS("BaseTableName", column.GetUsername());
					context.hS("TableName", column.GetDisplayName());
					context.hS("BaseColumnName", column.GetPassword());
					context.hS("ColumnName", column.GetUnitName());
					context.Oh();
				}
			}
			ResultWriter writer = ((ResultContext) (object) context).B();
			TypeMappingList row = null;
			int tokenWritten = 0;
			while (results.Ri()) {
				row = new TypeMappingList(columnMap.d());
				row.j(columnMap.d());
				for (int index = 0; index < columns.Length; index++) {
					Object cellValue = results.eP(index, 16);
					if (!(cellValue is String)) {
						row.C(index, this.valueConverter.ToText(cellValue));
					} else {
						row.C(index, (String) cellValue);
					}
				}
				// The token goes only into the first row written after it becomes available.
				if ((tokenWritten == 0) && (this.nextRowsToken != null)) {
					row.C((int) columnMap.Y("rows@next"), this.nextRowsToken);
					tokenWritten = 1;
				}
				RowDefinition rowDefinition = new RowDefinition(false, columnMap, row, null);
				RowSource source = new RowSource(null, rowDefinition);
				writer.bx(source);
			}
			// If the token appeared only after the last row, it is set on that last row object
			// after the row was passed to the writer.
			if ((tokenWritten == 0) && (this.nextRowsToken != null) && (row != null)) {
				row.C((int) columnMap.Y("rows@next"), this.nextRowsToken);
			}
		}
		/// <summary>
		/// Returns null for empty text so that Accept falls back to the prepared statement. A parse
		/// that yields no node but an error is thrown. Context parameters are bound into the new
		/// statement, and binding failures are wrapped as ExecOperation errors.
		/// </summary>
		private static ParsedStatement ParseQuery(RequestContext context, String queryText) {
			if (StringUtil.vO(queryText) == true) { return null; }
			ParsedStatement statement = ParsedStatement.ParseSingle(queryText);
			if (statement.GetNode() == null && statement.GetError() != null) {
				throw new DetailedException("", StringUtil.xB(statement.GetError()));
			}
			try {
				TypedValueList parameters = (TypedValueList) context.Lk("parameters");
				ConnectionHelper.BindParameters(statement, parameters, SqlValue.DefaultFormat);
			} catch (Exception exc) {
				throw new DetailedException("ExecOperation", StringUtil.xB(exc), exc);
			}
			return statement;
		}
		public void Acknowledge(object value) {}
		public void SetNextRowsToken(ValueHolder holder) {
			this.nextRowsToken = holder.GetValue();
		}
		/// <summary>
		/// Set when a continuation is present; read by FillResultRows to skip the schema output.
		/// </summary>
		private bool hasNextRows = false;
		private ValueConverter3 valueConverter = ValueConverter3.Default;
	}
}

/*
 * Lists SAP queries as read-only VIEW tables. Initialize checks QueryMode and then reads the
 * global catalog, the local catalog or both through SapTableRowReader, which calls Visit for each
 * row. Visit records a TableEntry per query name and tags it with the current workspace field, so
 * workspace must be set before each read. WriteTables then emits one table row for each collected
 * name.
 */
namespace QueryRewriting {
	using System;

	class QueryTableReader : SapMetadataBase, IReportVisitor {
		public new void Initialize(RequestContext context) {
			base.Initialize(context);
			this.catalogName = Connection.oa();
			this.schemaName = Connection.oB();

			string queryMode = Connection.rx("QueryMode");
			// Visit reads column 0 as the user group and column 1 as the query name, so this
			// column order matters.
			RequestContext.sf("Cols", "NUM,QNUM");

			// Stays empty unless a catalog read replaces it. Mode None skips WriteTables entirely.
			object[] queryList = new string[] {
            };

			if( !(StringUtil2.uQ(queryMode, "None") || StringUtil2.uQ(queryMode, "Global") || StringUtil2.uQ(queryMode, "Local") || StringUtil2.uQ(queryMode, "All")) ) {
				throw SapMessages.CreateError("The value ''{0}'' is not valid for the QueryMode connection property. Valid values are: None, Global, Local, All.", new object[] { queryMode });
			}

			if( !StringUtil2.uQ(queryMode, "None") ) {
				if( StringUtil2.uQ("Global", queryMode) ) {
					this.workspace = "Global";

					RequestContext.sf("Table", "AQGQCAT");

					context.oM(new SapTableRowReader(), RequestContext, this);

					queryList = this.queryNames.J();
				} else if( StringUtil2.uQ("Local", queryMode) ) {
					this.workspace = "Local";

					RequestContext.sf("Table", "AQLQCAT");

					// Limits the local catalog to the connection's Client, with quotes escaped,
					// depending on SupportMANDTFilter.
					if( StringUtil2.uD(RequestContext.Br("SupportMANDTFilter"),true) ) {
						RequestContext.sf("Query","MANDT = '" + EscapeLiteral(Connection.rx("Client")) + "'");
					}

					context.oM(new SapTableRowReader(), RequestContext, this);

					queryList = this.queryNames.J();
				} else if( StringUtil2.uQ("All", queryMode) ) {
					// All mode reads global first, so a local query with the same name takes the
					// _LOCAL branch in Visit.
					this.workspace = "Global";

					RequestContext.sf("Table", "AQGQCAT");

					context.oM(new SapTableRowReader(), RequestContext, this);

					this.workspace = "Local";

					RequestContext.sf("Table", "AQLQCAT");

					if( StringUtil2.uD(RequestContext.Br("SupportMANDTFilter"),true) ) {
						RequestContext.sf("Query","MANDT = '"+ EscapeLiteral(Connection.rx("Client"))+ "'");
					}

					context.oM(new SapTableRowReader(), RequestContext, this);

					// Names from both catalogs are sorted together with TableNameComparer.
					queryList = StringUtil2.gi(this.queryNames.J(), new TableNameComparer());
				}

				WriteTables(queryList);
			}
		}

		/// <summary>
		/// Doubles single quotes for use inside a quoted literal, so O'B becomes O''B. Null passes
		/// through unchanged.
		/// </summary>
		private static string EscapeLiteral(string value) {
			return value == null ? null : value.Replace("'", "''");
		}

		private void WriteTables(object[] queries) {
			foreach (object innerQuery in queries) {
				// Every name in queries was stored in entries by Visit, so this lookup finds an
				// entry.
				QueryTableReader.TableEntry queryInfo = entries.Y((string)innerQuery);

				Command.rw("TableName",queryInfo.tableName);
				Command.rw("TableType","VIEW");
				Command.rw("other:internaltablename",queryInfo.internalTableName);
				Command.rw("other:usergroup",queryInfo.userGroup);
				Command.rw("other:workspace",queryInfo.workspace);
				Command.rw("other:saptabletype","SAPQuery");
				Command.rw("BaseCatalogName",this.catalogName);
				Command.rw("BaseSchemaName",this.schemaName);
				Command.rw("IsInsertable","false");
				Command.rw("IsUpdateable","false");
				Command.rw("IsDeletable","false");
				// Checked against the internal name, which may carry the _LOCAL suffix.
				Command.rw("IsStandardTable",this.IsSapStandardName(queryInfo.internalTableName)?"true":"false");
				this.Command.ew();
			}
		}

		/// <summary>
		/// On a repeated name the new entry's internal name gets "_LOCAL" appended and the name is
		/// not added to queryNames again. For example, global ZQ then local ZQ stores ZQ with
		/// internal name ZQ_LOCAL and workspace Local.
		/// </summary>
		public void Visit(ResultRow row) {
			RowValues values = (RowValues)row.xP();
			string userGroup = ((string)values.U(0)).Trim();
			string internalName = ((string)values.U(1)).Trim();
			string tableName = internalName;

			if( entries.ContainsKey(tableName) ) {
				internalName = internalName + "_LOCAL";
			} else {
				this.queryNames.Add(tableName);
			}

			QueryTableReader.TableEntry queryInfo = new QueryTableReader.TableEntry(userGroup,internalName,tableName,this.workspace);
			entries.W(tableName,queryInfo);
		}

		internal sealed class TableEntry {
			public string userGroup = "";
			public string internalTableName = "";
			public string workspace = "";
			public string tableName = "";

			public TableEntry(string userGroup, string internalTableName, string tableName, string workspace) {
				this.userGroup = userGroup;
				this.internalTableName = internalTableName;
				this.workspace = workspace;
				this.tableName = tableName;
			}
		}

		private ResultList<string> queryNames = new ResultList<string>();
		private string workspace = "";

		private PropertyDictionary<string, TableEntry> entries = new PropertyDictionary<string, TableEntry>();

		private string catalogName = null;
		private string schemaName = null;
	}
}

/*
 * Builds a schema script for the CreateSchema operation, describing either a table or a SOQL
 * query. Execute requires TableName and chooses where the output goes: a file path under the
 * connection's directory, the FileStream stream, or the FileData output field. It then takes one
 * of two paths. When DataUtils.sg(soql) holds, viaSOQL builds the schema from the table's metadata
 * and column descriptions. Otherwise viaVirtualTable runs the query limited to one row with this
 * object as the listener, so CollectResultColumns fills m_columnNames and m_aliasBuilder before
 * the script that replays the query is written.
 */
using System;
using System.Collections;
using System.IO;

namespace SalesforceConnector
{
	///<summary> 
	///CreateSchema command implementation.
	///</summary>
	class CreateSchemaCommand: SalesforceDataLoader, IOperation, IBulkResultListener
	{

        private SortableList<string> m_columnNames = new SortableList<string>();
        private SqlBuilder m_aliasBuilder = new SqlBuilder();

		public void Execute(IStatementContext evdefen) 
		{
			Initialize(evdefen);

			if (connectionInfo is ConnectionHandle) ((ConnectionHandle)connectionInfo).q(evdefen.Dx("ConstraintType"), "CreateSchema");

			String tableName = evdefen.Dx("TableName");
			String soql = evdefen.Dx("SOQL");
			String fileName = evdefen.Dx("FileName");
			
			if (DataUtils.sg(tableName))
			{
                throw ErrorMessages.CreateException("300", "The attribute {0} is required by {1}.", new object[] { "TableName", "CreateSchema" });
            }

			ContentStream streamWrapper = (ContentStream) evdefen.DZ("stream:FileStream");


			// When WriteToFile is off, dir is blanked, so the output goes to the stream or, if
			// there is none, back in FileData.
			bool writeToFile = DataUtils.Ar(serviceContext.Dx("WriteToFile"), true);

			string dir = ((ConnectionHandle) connectionInfo).GT();
			
			if (writeToFile)
			{
				if (DataUtils.sg(dir))
				{
					throw ErrorMessages.CreateException("CreateSchema", "The Location connection property is required if the WriteToFile input is set to true.", new object[0]);
				}

				((ConnectionHandle) connectionInfo).q(ConnectionFlags.T, "CreateSchema");

                try
                {
                    // Without a FileName the table name is used as the file name.
                    // ResolveQualifiedName combines dir, that name and the "rsd" extension. An
                    // IOException here is rewrapped as a SoapFaultException.
                    fileName = DataUtils.sg(fileName) ? tableName : DataUtils.s(fileName);
                }
                catch (IOException e)
                {
                    throw new SoapFaultException("CreateSchema", DataUtils.vg(e));
                }
                dir = SalesforceDataLoader.ResolveQualifiedName(dir, fileName, "rsd");
			} else {
				dir = "";
			}
			
			// Without a SOQL query, the schema is built from the table's columns.
			if (DataUtils.sg(soql))
			{
				try
				{
					// Any failure in the table path is wrapped as a SoapFaultException, and the
					// return means the query path never runs afterwards.
					viaSOQL(evdefen, dir, tableName, streamWrapper);
				} catch(Exception exp)
				{
					throw new SoapFaultException("CreateSchema", DataUtils.vg(exp));
				}
				return;
			}
			
			string targetTable = null;

			// Parse the Query.
			OrderSource q = OrderSource.V(soql);
			// When the parsed query has no n and yields a command, the target table comes from
			// that command and the text scan is skipped. Otherwise findTableName scans the SOQL
			// text, and its failures surface as a ServiceException.
			var canHaveTable = true;

			if(q.n == null)
			{
				ICommand command = q.s();

				if(command != null)
				{
					targetTable = ((ObjectReference)command).B();
					canHaveTable = false;
				}
			} 
			
			if(canHaveTable)
			{
				try
				{
					targetTable = findTableName(soql);
				} catch(Exception exp)
				{
					throw new ServiceException(exp);
				}
			}

			viaVirtualTable(evdefen, tableName, soql, dir, targetTable, streamWrapper);
		}

		///<summary> 
		///This method was created to find the first table name in the FROM clause. 
		///</summary>
		private String findTableName(String soql) 
		{
			// After SELECT, the loop consumes tokens until one is FROM and none of the four lt.C()
			// and lt.A() checks against "," and "." hold. The text of the token that follows is
			// returned.
			SoqlTokenizer lt = new SoqlTokenizer(soql);
            lt.y("SELECT");
            bool finished = false;
            while (!finished)
            {
                SoqlToken t = lt.p();
                finished = !lt.C().U(",") &&
                           !lt.C().U(".") &&
                           !lt.A().U(".") &&
                           !lt.A().U(",") &&
                           t.U("FROM");
            }
            String ret = lt.p().S;
			return ret;
		}

		///<summary> 
		///Generates a schema file with a SOQL query that can be called as a virtual table.
		///</summary>
		private void viaVirtualTable(IStatementContext job, string tableName, string soql, string dir, string targetTable, ContentStream fs) 
		{	
			// We do want to add a limit so that we just fetch one record for getting data types
			int limitLoc = soql.ToLower().LastIndexOf("limit");
            // The query is cut at the last "limit" found in the lower-cased text and " LIMIT 1" is
            // added. For example, "... LIMIT 50" ends in LIMIT 1. A match at position 0 is treated
            // as no match, and LIMIT 1 is simply appended.
            requestSettings.FZ("query", limitLoc > 0 ? 
				StringHelper.J(soql, 0, limitLoc) + " LIMIT 1" :
				soql + " LIMIT 1" );

			// The output will not be used, so clear it manually.
			ResultRows.Clear();

			((ExecutionHost)job).wS(new SelectQueryOperation(), requestSettings, this);
			// Column names arrive only through CollectResultColumns during the call above. A query
			// that returns no columns cannot produce a schema and fails with "500".
			if (m_columnNames.q() < 1) 
			{
				throw new SoapFaultException("500", "No results returned. Cannot build schema file.");
			}

			var tableDescStr = job.Dx("TableDescription");
			if (tableDescStr == null || tableDescStr.Equals(""))
			{
				// This default description is used when the TableDescription input is null or
				// empty.
				tableDescStr = "A view for a predefined SOQL query.";
			}

			var sb = new SqlBuilder();
			// Start the file output.
			sb.Rb("<api:script xmlns:api='http://schema-host.example/ns?v1'>\n\n");
			sb.Rb("  <api:info title='").Rb(tableName).
			   Rb("' other:version='").Rb("20").
			   Rb("' desc='").Rb(DataUtils.sF(DataUtils.sF(tableDescStr.Replace("\\", "\\\\")))).Rb("'>\n");
            sb.Rb("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");

			for (var i = 0; i < m_columnNames.q(); ++i) 
			{
                var actualColumnName = m_columnNames.i(i);
				// With stripCustomSuffix set, "Amount__c" appears as the attribute name "Amount",
				// while other:internalname keeps "Amount__c". A rows@next column in the results is
				// skipped because a fixed rows@next input is added after the loop.
				string columnName = stripCustomSuffix && actualColumnName.EndsWith("__c") ?
                                        StringHelper.J(actualColumnName, 0, actualColumnName.Length - "__c".Length)
                                        : actualColumnName;

				if (!columnName.ToLower().Equals("rows@next"))
				{
                    sb.Rb("    <attr name='").Rb(DataUtils.Fc(columnName, false, true)).Rb("'").Rb(QueryMetadata.EE(16, 2000, 0, 0)).Rb(" other:internalname='" + actualColumnName + "' ").Rb("/>\n");
				}
			}
            sb.Rb("\n    <input name='rows@next' xs:type='string' desc='This is a system column used to page through the results in Salesforce.'/>\n");

			sb.Rb("  </api:info>\n\n");
			sb.Rb("  <api:set attr='BatchSize' value='500'/>\n");
			sb.Rb("  <api:set attr='Query' value='").Rb(DataUtils.sF(DataUtils.sF(soql))).Rb("'/>\n");
			
			// m_aliasBuilder receives text only for labels that contained "/", so AliasMapping is
			// written only when such columns were seen.
			if(m_aliasBuilder.X() > 0) 
			{
				sb.Rb("  <api:set attr='AliasMapping' value='").Rb(m_aliasBuilder).Rb("'/>\n");
			}
			
			if (targetTable != null)
			{
				sb.Rb("  <api:set attr='OriginalTableName' value='").Rb(targetTable).Rb("'/>\n");
			}

			sb.Rb("\n");
			sb.Rb("  <api:script method=\"GET\">\n");
			sb.Rb("    <api:call op=\"salesforceadoSelect\">\n");
			sb.Rb("      <api:push />\n");
			sb.Rb("    </api:call>\n");
			sb.Rb("  </api:script>\n\n");
			sb.Rb("</api:script>");

			// Write the file.
			var w = false;

			// A file write uses dir. Otherwise the stream is used, and IOExceptions from it are
			// ignored. With neither, w makes the script text go out in FileData.
			if (!DataUtils.sg(dir))
			{
				ContentEncoder.N(job, sb.ToString(), dir, 2, false, "utf-8");
			}
			else if (fs != null)
			{
				try {
					fs.DM(DataUtils.vR(sb.ToString()));
				} catch (IOException) {
					// Ignore the exception.
				}
			}
			else
			{
				w = true;
			}

			job.xo().RI(true);
			job.xo().xR().Clear();
			job.Fj("result", "success");
			job.Fj("FileData", w ? DataUtils.Lg(sb.ToString()) : "");
			// schemafile is the empty string when WriteToFile was off.
			job.Fj("schemafile", dir);
			job.xI();
		}

		///<summary> 
		///Generates a schema file from the column descriptions of a table.
		///</summary>
		private void viaSOQL(IStatementContext evdefen, string dir, string tableName, ContentStream fs) 
		{			
			ConnectionSettings conn = (ConnectionSettings) evdefen.DZ("connection");
			
			// These hold information about a table.
			ObjectMetadata batchTable = QueryMetadata.W(evdefen, tableName, true);
			
			// Get everything we need to know about columns in this table.
			FieldDescriptor2[] columns = QueryMetadata.k(conn, tableName);
			
			// These hold information about columns.
			FieldDescriptor2[] batchColumns = new FieldDescriptor2[columns.Length];
            // The TableDescription input wins over the table's own description. If neither is set,
            // the description becomes "Schema file for <table>.".
            var tableDesc = !DataUtils.sg(serviceContext.Dx("TableDescription")) ? serviceContext.Dx("TableDescription") : batchTable.W();
			if(DataUtils.sg(tableDesc))
			{
				tableDesc = "Schema file for " + tableName + ".";
			}

            var props = batchTable.Mo();
            PropertyCollection columnProps = new PropertyCollection();
            // Table properties other than "description" and "rss:"-prefixed ones are copied. Names
            // without an "other:" prefix gain "OTHER:", so "label" becomes "OTHER:label".
            foreach (string prop in props) {
                if (!DataUtils.AM(prop, "description") && !prop.ToLower().StartsWith("rss:")) {
          
                    columnProps.B(!prop.ToLower().StartsWith("other:") ? "OTHER:" + prop: prop, 
                       batchTable.Il(prop));
                }
            }
			
			// The table metadata is rebuilt to carry the new description and the filtered
			// properties; the other constructor arguments come from the original.
			batchTable = new ObjectMetadata(batchTable.H(), batchTable.O(), batchTable.V(), batchTable.t(), batchTable.d(),
				tableDesc, batchTable.G(), SchemaFormatter.X(null, (System.Collections.Hashtable)columnProps));

			var pos = 0;
			foreach (var column in columns)
			{
                columnProps = new PropertyCollection();
				props = column.Mo();
				for (var i = 0; i < props.Length; ++i) {
                    // Unlike the table loop, only "rss:" properties are dropped for columns, so a
                    // column's description is kept.
                    if (!props[i].ToLower().StartsWith("rss:")) {
                        columnProps.B(!props[i].ToLower().StartsWith("other:") ? "OTHER:" + props[i]: props[i], 
                            column.Il(props[i]));
                    }
				}
				batchColumns[pos++] = new FieldDescriptor2(column, (System.Collections.Hashtable)columnProps);
            }
			
			
			var schema = QueryMetadata.l(batchTable, batchColumns, null, null, null, null, null, false);
				
			var w = false;
			if (!DataUtils.sg(dir))
			{
				ContentEncoder.V(evdefen, schema, dir, 2, false);
			}
			else if (fs != null)
			{
				// Unlike viaVirtualTable, a stream failure here is not caught. It reaches Execute,
				// which wraps it as a SoapFaultException.
				fs.DM(DataUtils.vR(schema));
			}
			else
			{
				w = true;
			}
			
			
			evdefen.xo().RI(true);
			evdefen.xo().xR().Clear();
			evdefen.Fj("result", "success");
			evdefen.Fj("FileData", w ? DataUtils.Lg(schema) : "");
			evdefen.Fj("schemafile", dir);
			evdefen.xI();
		}

		public string GetOutputName()
		{
			string ret = null;
			return ret;
		}

		///<summary> 
		///Observe/parse the server's output.
		///</summary>
		public void CollectResultColumns(IResultRow evdefen) 
		{
			ResultRow g = ((IHeaderOptions)evdefen).L();

			String[] strings = DataUtils.uR(g.C());

            foreach (String fullLabel in strings) {
				String label = fullLabel;
				
				// Skip the following lines
				if (!(label.EndsWith("querylocator") || label.EndsWith("totalrecords") || label.EndsWith("done") || label.EndsWith("_size")))
				{
					// Drop the "records_" part from the names of child record columns.
					if (label.ToLower().Contains("_records_") )
					{
						int records = label.IndexOf("_records_");
						// For example, "Contacts_records_Name" becomes "Contacts_Name".
						m_columnNames.Add(StringHelper.J(label, 0, records + 1) + StringHelper.H(label, records + "_records_".Length));
					} else {
						// In one-to-many mappings, fields are denoted with a / (e.g. User/Name).
						// This is not a legal xml-tag name, so we just convert it to a .
						if (label.Contains("/"))
						{
                            string origLabel = label;
							label = DataUtils.FS(label, "/", ".");
							// For example, "Owner/Name" is stored as "Owner.Name", and
							// "Owner/Name=Owner.Name;" is appended to the alias mapping.
							m_aliasBuilder.Rb(origLabel).Rb("=").Rb(label).Rb(";");
						}
						m_columnNames.Add(label);
					}
				}
			}
		}
	}
}

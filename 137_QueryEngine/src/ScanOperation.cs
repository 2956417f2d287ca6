/*
 * Samples a table's rows to build its schema. CreateTable parses the table name, then either pages
 * PartiQL SELECT statements over a nested path or describes the table and runs a TableScanTask.
 * Both paths report rows to this object as page listener. AddRow's count stops paging at
 * RowScanDepth, or earlier when no continuation token is left, and BuildSchema then finishes the
 * SchemaReader.
 */
using System;


namespace QueryEngine
{
	class ScanOperation : IOperation, IPageListener
	{
		private int rowCount = 0;
		private int scanDepth = 0;

		private string nextToken = null;

		private char separator;
		
		private SchemaReader schema;
		private NestedTableName tableName;

		public void CreateTable(DataConnection a, CommandParameter b, QueryContext d)
		{
			this.separator = DynamoDbHelper.GetSeparatorChar(a);
			this.tableName = new NestedTableName(a).Parse(d.GetExecutionContext().vN("tablename"));

			this.schema = new SchemaReader(d.GetExecutionContext(), tableName.GetOriginalName(), !StringUtil.wF(tableName.GetValueExpression()));
			
			// The count is checked only after each page, so the last page can push rowCount past
			// this limit.
			scanDepth = StringUtil.Aq(d.GetConnection().GetOptionString("RowScanDepth"), 100);
			
			if (tableName.GetPathExpression() != null)
			{
				// Nested-path scans add an integer <path><separator>_index column for the element
				// positions the writer emits.
				schema.GetConnectionInfo().n(tableName.GetPathExpression() + separator + "_index", "integer", 8);

				do
				{
					ExecuteStatementPage(d, tableName.GetApiName());
				}
				while (rowCount < scanDepth && !StringUtil.wF(nextToken));
			}
			else
			{
				TableDescriber f = new TableDescriber();
				f.DescribeTable(d, tableName.GetApiName());

				schema.AddIndexColumns(f.GetIndexesByAttribute());
				schema.SetAliases(f.GetKeyAttributes());
					
				TableScanTask g = new TableScanTask(a, f.GetIndexesByAttribute(), null, tableName);
				g.SetContinueScan(true);
				g.SetTotalSegments(1);
				g.SetFilter(this);
				g.SetSortOrder(schema);
				g.SetPageLimit(scanDepth);
					
				do
				{
					g.SetLastKey(g.GetLastKey());
					g.WriteReport(d.GetExecutionContext());
				}
				while (rowCount < scanDepth && !StringUtil.wF(g.GetLastKey()));
			}

			schema.BuildSchema();
		}

		private void ExecuteStatementPage(QueryContext a, string b)
		{
			SqlBuilder d = new SqlBuilder();

			d.Py("SELECT").Py(" ");

			if (tableName.GetValueExpression() != null)
			{
				d.Py(tableName.GetValueExpression()).Py(" ");
			}
			else
			{
				d.Py("*").Py(" ");
			}

			d.Py("FROM").Py(" ");
			// Quotes in the name are doubled inside the quoted identifier, so a"b becomes "a""b".
			d.Py("\"").Py(b == null ? b : b.Replace("\"", "\"\"")).Py("\"");
			
			ExpressionBuilder f = new ExpressionBuilder();
			f.Y("/json/Statement", d.ToString(), TypeMap<TypeKind>.k);
			
			HttpRequest g = DynamoDbHelper.CreateErrorHandler(a.GetConnection());
			g.Vs(DynamoDbHelper.ResolveEndpoint(a.GetConnection()));
			DynamoDbHelper.SignRequest(g, a.GetConnection(), "post", f.ToString(), "ExecuteStatement");

			JsonItemWriter h = new JsonItemWriter(a.GetExecutionContext());
			h.Start();
			h.SetListener(this);
			h.SetSeparator(separator);
			h.SetPrefix(tableName.GetPathExpression());
			h.SetAtRoot(DynamoDbHelper.FlattenObjects(a.GetConnection()));
			h.SetPathHandler(schema);
			h.SetMaxDepth(DynamoDbHelper.GetFlattenArrays(a.GetConnection()));

			ConnectionContext3 i = new ConnectionContext3();
			// The writer stores the top-level json.NextToken value as NextToken, which is read
			// into nextToken after the request for the paging loop.
			i.R("json.NextToken", "NextToken");
			h.SetNameMap(i);

			HttpRequestExecutor k = new HttpRequestExecutor(g, h);
			k.SetPayload(f.ToString());
			k.SendRequest("POST");

			nextToken = (string) h.GetResultAttributes().U("NextToken");
			
			h.EndDocument();
		}
		public void AddRow(KeyValueList a)
		{
			// Only counts rows; their columns reach the schema through the writer's path handler.
			rowCount++;
		}
	}
}

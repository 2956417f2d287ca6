/*
 * Static helpers that build SQL statement objects, render them to text and run them on a
 * connection. They create a table from column metadata, drop, rename, delete from, copy between
 * and merge tables, and do the column lookups and type mappings those steps use. Each executing
 * method follows the same order: build the statement, render it with a FormulaPrinter and wrap the
 * text in a SessionContext. It then calls CreateQueryExecutor and runs ExecuteQuery with an empty
 * DataValueCollection. A finally block calls HH on the result before KU on the executor.
 * ExecuteMerge differs by assembling its MERGE text by hand with TextBuilder.
 */
using System;

namespace QueryEngine
{
	//INTERNAL	
	internal sealed class SqlStatements
	{
		// Helper Static Methods

		// Static Method used to compare two strings
		public static bool ValuesMatch(string b, string c, bool d) {
		// With d true, the comparison is exact through string.Equals and two nulls match;
		// otherwise StringUtil.Qn decides.
		if(d)
    		return (b == null ? c == null : b.Equals(c));
    	return StringUtil.Qn(b, c);
		}
		
		// Static Method that return with the index of the specified column
		public static int FindColumnIndex(ColumnMetadata[] b, string c, bool d) {
			int n = 0;
			foreach (ColumnMetadata column in b)
			{
				// A column is matched by its table name when it has one and by its display name
				// otherwise, and the first match wins. Example: two columns with no table name and
				// display names A and B, searching for B, returns 1; no match returns -1.
				if(column.GetTableName() != null ? ValuesMatch(c, column.GetTableName(), d) : ValuesMatch(c, column.GetDisplayName(), d))
					return n;
				n++;
			}
			return -1;
		}
		
		// Static Method that create a new table in the destination connection
		public static void CreateTableWithColumns(ConnectionOptions2 b, QueryField c, ColumnMetadata[] d, string e, string f, AlterOptions h) {
			ColumnList<ColumnDefinition2> i_ = new ColumnList<ColumnDefinition2>();
			
			for(int i = 0; i < d.Length; i++)
			{
				ColumnMetadata column = d[i];
				
				ColumnDefinition2 column_ = TableHelper.ReadColumnInfo( column );
				column_.fez = true;
				
				// The type name becomes its UNSIGNED form only when connection option M is set and
				// StringUtil.QX reads the isUnsigned facet as true.
				if(b.GetConnectionOptions().M && StringUtil.QX(column.GetFacetValue("isUnsigned"), false))
					column_.fey = ToUnsignedSqlType( column_.fey );
				
				if(h.k == 1) column_.G = false;
				
				i_.Add(column_);
			}
			
			CreateTableStatement2 file_ = new CreateTableStatement2(null);
			
			file_.SetPrimaryField(c);
			file_.SetModifiers(e);
			file_.SetOnCommit(f);
			file_.SetColumns(i_);

			// The CREATE TABLE text is rendered with the Sqlite printer whatever kind of
			// connection b is.
			FormulaPrinter cmdBuilder = FormulaPrinter.B("Sqlite");

			SessionContext query = new SessionContext( SqlText.g(cmdBuilder.MW(file_)), 1 );
			
			ConnectionHandle resultInfo = null;
			DbConnection2 resultInfoList = null;
			
			try
			{
				resultInfo = b.CreateQueryExecutor(query);
				resultInfoList = b.ExecuteQuery(resultInfo, new DataValueCollection(), 0);
			}
			finally
			{
				// Errors from HH and KU are swallowed so that an exception from ExecuteQuery is
				// the one that propagates.
				if(resultInfoList != null)
				{
					try {resultInfoList.HH();} catch(System.Exception) {}
				}
				
				if(resultInfo != null)
				{
					try {resultInfo.KU();} catch(System.Exception) {}
				}
			}
		}
		
		// Static Method used to check whether a table has columns
		public static bool TableHasColumns(BaseProvider b, QueryField c) {
			ColumnMetadata[] d;
			try
			{
				d = b.GetColumns(c.GetSchemaName(), c.GetTableName(), c.GetColumnName());
			}
			catch(System.Exception)
			{
				// Any failure while reading columns is reported as false, the same as a table with
				// no columns.
				return false;
			}
			
			// Return
			return (d != null && d.Length > 0);
		}
		
		public static void ExecuteCreateTable(BaseProvider b, QueryField c) {
			// Create the statement
			DropStatement qry = new DropStatement(null);
			
			// Properties
			qry.SetPrimaryField(c);
			
			// Create a command builder
			FormulaPrinter cmd = FormulaPrinter.C();
			// Only the table c is set on the DropStatement before rendering, and it runs through
			// the same execute-and-cleanup order as the other methods.
			cmd.g(qry);
			
			// Generate a query
			SessionContext query = new SessionContext( SqlText.g(cmd.p()), 1 );
			
			ConnectionHandle resultInfo = null;
			DbConnection2 resultInfoList = null;
			
			try
			{
				resultInfo = b.CreateQueryExecutor(query);
				resultInfoList = b.ExecuteQuery(resultInfo, new DataValueCollection(), 0);
			}
			finally
			{
				if(resultInfoList != null)
				{
					try {resultInfoList.HH();} catch(System.Exception) {}
				}
				
				if(resultInfo != null)
				{
					try {resultInfo.KU();} catch(System.Exception) {}
				}
			}
		}
		
		// Rename the specified table
		public static void ExecuteAlterTable(RealDbConnectionBase b, QueryField c, QueryField d) {
			QueryField d_ = null;

			string storedDbName = b.GetSchemaSetting();
			// The full field d is kept only when the connection has a schema setting, d has a
			// table name, and StringUtil.Qn finds the two different. Otherwise only d's column
			// name is carried into the new name.
			if (storedDbName != null && d.GetTableName() != null && !StringUtil.Qn(storedDbName, d.GetTableName()))
				d_ = d;
			else
				d_ = new QueryField(d.GetColumnName());

			AlterTableStatement2 re = new AlterTableStatement2(null);
			re.R(new ColumnCondition(d_)); //Use a new object just with the PhysicalName
			re.SetPrimaryField(c);

			FormulaPrinter cmd = FormulaPrinter.C();
			cmd.g(re);

			SessionContext query = new SessionContext( SqlText.g(cmd.p()), 1 );
			
			ConnectionHandle resultInfo = null;
			DbConnection2 resultInfoList = null;
			
			try
			{
				resultInfo = b.CreateQueryExecutor(query);
				resultInfoList = b.ExecuteQuery(resultInfo, new DataValueCollection(), 0);
			}
			finally
			{
				// In this method HH and KU are called without catching, so an exception from
				// either leaves the finally block.
				if(resultInfoList != null)
				{
					resultInfoList.HH();
				}
				
				if(resultInfo != null)
				{
					resultInfo.KU();
				}
			}
		}
		
		// Executes a delete statement on the specified table
		public static void ExecuteTableStatement(RealDbConnectionBase b, QueryField c) {
			// Create the statement
			DeleteStatement2 a = new DeleteStatement2(null);
			
			// Properties
			a.SetPrimaryField(c);
			
			// Create a command builder
			FormulaPrinter cmd = FormulaPrinter.C();
			// Only the table c is set on the DeleteStatement before it is rendered.
			cmd.g(a);
			
			// Generate a query
			SessionContext query = new SessionContext( SqlText.g(cmd.p()), 1 );
			
			ConnectionHandle resultInfo = null;
			DbConnection2 resultInfoList = null;
			
			try
			{
				resultInfo = b.CreateQueryExecutor(query);
				resultInfoList = b.ExecuteQuery(resultInfo, new DataValueCollection(), 0);
			}
			finally
			{
				if(resultInfoList != null)
				{
					try {resultInfoList.HH();} catch(System.Exception) {}
				}
				
				if(resultInfo != null)
				{
					try {resultInfo.KU();} catch(System.Exception) {}
				}
			}
		}
		
		// Static Method used to copy the rows of a source table into a destination table
		public static void ExecuteCreateConstraint(RealDbConnectionBase b, QueryField c, QueryField d) {
			// Column names come from source table c, and the same list serves as both the INSERT
			// column list and the SELECT list. The destination d therefore needs columns with
			// those display names.
			ColumnMetadata[] e = b.GetColumns(c.GetSchemaName(), c.GetTableName(), c.GetColumnName());
			
			ColumnList<ColumnBase> f = new ColumnList<ColumnBase>();
			for(int i = 0; i < e.Length; i++)
			{
				ColumnMetadata g = e[i];
				
				ResultColumn j = new ResultColumn(g.GetDisplayName());
				f.Add( j );
			}
			
			QueryBlock k = new QueryBlock(null);
			k.SetTableSources(f);
			k.SetPrimaryField(c);
			
			InsertStatement l = new InsertStatement(null);
			l.SetPrimaryField(d);
			l.SetTableSources(f);
			// The query block k over c is handed to the insert with S, so the inserted rows are
			// read from c.
			l.S(k);
			
			FormulaPrinter m = FormulaPrinter.C();
			m.g(l);
			
			SessionContext n = new SessionContext( SqlText.g(m.p()), 1 );
			
			ConnectionHandle resultInfo = null;
			DbConnection2 resultInfoList = null;
			
			try
			{
				resultInfo = b.CreateQueryExecutor(n);
				resultInfoList = b.ExecuteQuery(resultInfo, new DataValueCollection(), 0);
			}
			finally
			{
				if(resultInfoList != null)
				{
					try {resultInfoList.HH();} catch(System.Exception) {}
				}
				
				if(resultInfo != null)
				{
					try {resultInfo.KU();} catch(System.Exception) {}
				}
			}
		}
		
		public static void ExecuteMerge(RealDbConnectionBase b, QueryField c, ColumnMetadata[] d, QueryField e, AlterOptions f) {
			// Generate a table name
			string g = b.GetTableQualifiedName(c);
			// S and D are the aliases for source c and destination e in every generated condition.
			string h = "S";
			
			string i = b.GetTableQualifiedName(e);
			string j = "D";
			
			TextBuilder k = new TextBuilder();
			TextBuilder l = new TextBuilder();
			TextBuilder m = new TextBuilder();
			TextBuilder n = new TextBuilder();
			TextBuilder o = new TextBuilder();
			// k collects key conditions for ON, and l collects the non-key conditions used for ON
			// when there is no key. m holds the UPDATE SET list, n the insert column names and o
			// the source values. p marks the current column as a key so it stays out of m.
			bool p = false;
			
			// String builder
			for(int i_ = 0; i_ < d.Length; i_++)
			{
				ColumnMetadata q = d[i_];
				string r = b.QuoteIdentifier(q.GetDisplayName());
				
				string s = r;
				p = false;
				
				if(IsKeyColumn(q, f))
				{
					if(k.k() > 0)
						k.NV(" AND ");

					k.NV(j).NV(".").NV(s);
					k.NV("=");
					k.NV(h).NV(".").NV(r);
					p = true;
				}
				else
				{
					if(l.k() > 0)
						l.NV(" AND ");

					l.NV(j).NV(".").NV(s);
					l.NV("=");
					l.NV(h).NV(".").NV(r);
				}
					
				if(!p)
				{
					if(m.k() > 0)
						m.NV(", ");

					m.NV(j).NV(".").NV(s);
					m.NV("=");
					m.NV(h).NV(".").NV(r);
				}
				
				if(n.k() > 0)
					n.NV(", ");

				n.NV(s);
					
				if(o.k() > 0)
					o.NV(", ");

				o.NV(h).NV(".").NV(r);
			}
			
			// Update with the primary key
			if(b.parserOptions.J && f.H != null)
			{
				k = new TextBuilder();
				
				int z = f.H.B();
				for(int i_ = 0; i_ < z; i_++)
				{
					string r = b.QuoteIdentifier( f.H.GetColumnName(i_) );
					
					string s = r;
					
					if(f.H.IsSearchable(i_))
					{
						if(k.k() > 0)
							k.NV(" AND ");

						k.NV(j).NV(".").NV(s);
						k.NV("=");
						k.NV(h).NV(".").NV(r);
					}
				}
			}
			
			// Example with key id and other column name, identifiers unquoted: MERGE INTO dest AS
			// D USING src AS S ON (D.id=S.id) WHEN MATCHED THEN UPDATE SET D.name=S.name WHEN NOT
			// MATCHED THEN INSERT (id, name) VALUES (S.id, S.name). When every column is a key, m
			// is empty and the WHEN MATCHED part is left out.
			TextBuilder a_ = new TextBuilder();
			
			// Try to update
			a_
			.NV("MERGE INTO ").NV(i).NV(" AS ").NV(j)
			.NV(" USING ")
			.NV(" ").NV(g).NV(" AS ").NV(h)
			.NV(" ON (").NV(k.k() > 0 ? k : l).NV(")")
			.NV(m.k() > 0 ? " WHEN MATCHED THEN" : "")
			.NV(m.k() > 0 ? " UPDATE SET " : "")
			.NV(m)
			.NV(" WHEN NOT MATCHED THEN")
			.NV(" INSERT (").NV(n).NV(")")
			.NV(" VALUES (").NV(o).NV(");");
			

			
			SessionContext b_ = new SessionContext( SqlText.g(a_.ToString()), 1 );
			
			ConnectionHandle resultInfo = null;
			DbConnection2 resultInfoList = null;
			
			try
			{
				resultInfo = b.CreateQueryExecutor(b_);
				resultInfoList = b.ExecuteQuery(resultInfo, new DataValueCollection(), 0);
			}
			finally
			{
				if(resultInfoList != null)
				{
					try {resultInfoList.HH();} catch(System.Exception) {}
				}
				
				if(resultInfo != null)
				{
					try {resultInfo.KU();} catch(System.Exception) {}
				}
			}
		}
		
		// Sort the specified columns
		public static ColumnMetadata[] SelectColumns(ColumnMetadata[] b, int[] c) {
			TypedList<ColumnMetadata> d = new TypedList<ColumnMetadata>();
			// Columns are picked in the order of the indexes in c, and -1 entries are skipped. For
			// b = [A, B, C] and c = [2, -1, 0] the result is [C, A].
			for(int e = 0; e < c.Length; e++)
			{
				if(c[e] == -1) continue;

				d.Add( b[c[e]] );
			}
			
			// Done
			return d.ToArray();
		}
		
		// This method maps a type code to the next wider type code
		public static int PromoteUnsignedCode(int b) {
			// Each code in the chain 2, 10, 11, 12 moves one step up; 12 and any other code come
			// back unchanged.
			switch(b)
			{
				case 2: return 10;
				case 10: return 11;
				case 11: return 12;
				default: return b;
			}
		}
		
		// This method maps a type name to its unsigned SQL type name
		public static string ToUnsignedSqlType(string b) {
			// DataTypeMapper.a turns the type name into a code, and names whose code is not one of
			// the four listed are returned unchanged.
			switch(DataTypeMapper.a(b))
			{
				case 2: return "UNSIGNED TINYINT";
				case 10: return "UNSIGNED SMALLINT";
				case 11: return "UNSIGNED INTEGER";
				case 12: return "UNSIGNED BIGINT";
				default: return b;
			}
		}
		
		// Checks whether the column is a key column
		public static bool IsKeyColumn(ColumnMetadata b, AlterOptions c) {
			// When c.X is 1, a column is a key only if its display name matches an entry of c.fka
			// under StringUtil.Qn, and a null list means no keys. Any other X value falls back to
			// the column's IsHidden flag.
			if(c.X == 1)
			{
				string g_ = b.GetDisplayName();
				if(c.fka != null)
				{
					string[] h_ = c.fka;
					for(int i_ = 0; i_ < h_.Length; i_++)
					{
						string j_ = h_[i_];
						
						if(StringUtil.Qn(g_, j_))
							return true;
					}
				}
				
				return false;
			}
			return b.IsHidden();
		}
	}
}

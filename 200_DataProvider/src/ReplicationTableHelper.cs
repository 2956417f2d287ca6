/*
 * Static helpers that run table operations through an IStatementBuilder. Existence is tested by
 * asking for the table's columns. Drop and rename each parse a generated SQL statement, open a
 * handle with CreateTableHandle and run it with CreateTable, then close the result and the
 * statement. CreateColumnInfo copies one column's metadata into a ColumnSpec3.
 */
using System;
using System.Data.Common;

namespace DataProvider{
	internal class ReplicationTableHelper {

		/**
		 * @return true if the table exists, or else false
		 */
		public static bool TableExists(IStatementBuilder c, QualifiedName r) {
			bool b;
			try{
				ConnectionSettings5[] sms = c.GetColumns(r.GetCatalog(), r.GetSchema(), r.GetName(), null);
				// A table whose column lookup returns null or an empty array counts as missing,
				// and so does any exception from GetColumns.
				b = sms!=null && sms.Length>0;
			}catch(Exception e){
				b = false;
			}
			return b;
		}

		/** If exist, remove the table from the data source */
		public static void DropTable(IStatementBuilder m, QualifiedName n) {
			DropTableCore(m, n, true);
		}
		
		/** If exist, remove the table from the data source */
		public static void DropTableCore(IStatementBuilder m, QualifiedName n,  bool islog) {
			// With islog false the existence check is skipped and DROP TABLE runs even if the
			// table is absent.
			bool ab = !islog || TableExists(m, n);
			if(!ab)
				return;
			
			EvdeFenStatement stmt = null;
			ResultSet rs = null;
			
			try {
				String sql = "DROP TABLE "+GetSharedFormatter().Al(n);
				stmt = m.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(sql),true));
				rs = m.CreateTable(stmt, null, 2);
			} finally {
				// Close failures are swallowed so they cannot hide an exception from the drop
				// itself, which still propagates.
				ab = rs!=null;
				if(ab) try { rs.RP(); } catch(Exception ignore){}
				ab = stmt!=null;
				if(ab) try { stmt.wh(); } catch(Exception ignore){}
			}
		}

		/** Rename one table */
		public static void ExecuteSqlStatement(IStatementBuilder tr, QualifiedName orig, QualifiedName rename) {
			IdentifierFormatter inst = IdentifierFormatter.I();
			// The rename statement is built from the source name and a target holding only the new
			// name's simple part, then turned into SQL text by the formatter.
			RenameSource at = new RenameSource((SqlDialect)null);
			at.yu(orig);
			at.v(new TableRenameTarget(rename.GetName()));
			
			EvdeFenStatement stmt = null;
			ResultSet rs = null;
			
			try {
				NamedItem q = new NamedItem(ParsedStatement.ParseSingle(inst.Ak(at)),true);
				stmt = tr.CreateTableHandle(q);
				rs =tr.CreateTable(stmt, null, 0);
			} finally {
				bool y = rs!=null;
				if(y) try { rs.RP(); } catch(Exception ignore){}
				y = stmt!=null;
				if(y) try { stmt.wh(); } catch(Exception ignore){}
			}
		}

		/** Get the column ext information **/
		public static ColumnSpec3 CreateColumnInfo(ConnectionSettings5 c) {
			ColumnSpec3 t = new ColumnSpec3();
			int n = c.GetPort();
			n = DataAccessBase.vJ(n, StringUtil.tX(c.ResolveName("IsUnsigned"), false));
			//read the basic information
			t.Label = c.GetUnitName()==null?c.GetPassword():c.GetUnitName();
			t.SqlType = DataAccessBase.qb(n);
			t.Nullable = c.TrackChanges();
			t.Unsigned = c.AllowBatch();
			t.AutoIncrement = false;
			// The type code chosen above decides which getter supplies Alias.
			switch(n){
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 14:
				case 15:
					t.Alias = c.GetRetryDelay()+"";break;
				case 5:
				case 6:
				case 17:
					t.Alias = c.GetPoolSize()+"";break;
				default:
					t.Alias = c.GetRetryCount()+"";break;
			}
						
			int v = c.GetPoolSize();
			// When GetPoolSize returns 0xFF, ProviderType is parsed instead; 9 or 17 become 4,
			// anything else leaves 0xFF, giving DefaultValue "255".
			if(v==0xFF){//if not exist, parse the property
				String pv = c.ResolveName("ProviderType");
				int rt;
				if(!StringUtil.vO(pv) && Int32.TryParse(pv, out rt)){
					switch(rt){
					case 9:
					case 17:
						v = 4;
						break;
					}
				}
			}
			t.DefaultValue = v+"";
			return t;
		}//end of CreateColumnInfo
		
		/** Get the shared formatter **/
		private static IdentifierFormatter GetSharedFormatter() {
			// The formatter is created on first use and reused by later drops.
			bool tap = sharedBuilder==null;
			if(tap)
				sharedBuilder = IdentifierFormatter.I();
			IdentifierFormatter t = sharedBuilder;
			return t;
		}
		
		public static IdentifierFormatter sharedBuilder = null;
	}//end of ReplicationTableHelper
}//end of namespace

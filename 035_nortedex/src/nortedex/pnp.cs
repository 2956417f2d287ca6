using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using MelmeTro;
namespace nortedex {
	internal sealed class pnp : HE {
		public pnp(pra<string, string> map) : base(@"System.Data.SQLite", pnp.getConnectionString(map, true)) {
			preloadSQLite();
			if (!usesPrebundledAssemblies()) {
				base.n().t(pnp.getConnectionString(map, false));
			}
		}
		private static void preloadSQLite() {
			Environment.SetEnvironmentVariable(@"PreLoadSQLite_BaseDirectory", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
		}
		private bool usesPrebundledAssemblies() {
			bool returnValue = base.n().dt().g().StartsWith(ba.T.g());
			return returnValue;
		}
		// Builds the connection string for the provider.
		internal static string getConnectionString(pra<string, string> map, bool includeDriverDetail) {
			string returnValue;
			if (!pvq.je(map.x(@"sqliteconnectionstring"))) {
				returnValue = map.x(@"sqliteconnectionstring");
			} else {
				string database = (string)map.x(@"database");
				if (database == null || database.Length == 0) {
					throw new Exception("You must provide a value for the database to connect to.");
				}
				prm mdbFile = new prm(database);
				if (!mdbFile.O()) {
					throw new Exception("The specified database could not be found: " + database + ".");
				}
				pqm connectionStringBuilder = new pqm();
				if (includeDriverDetail) {
					connectionStringBuilder.sY(@"Data Source=").sY(database).sY(@";Version=3;");
				} else {
					connectionStringBuilder.sY(@"data source=file://").sY(database);
				}
				returnValue = connectionStringBuilder.ToString();
			}
			return returnValue;
		}
		internal override DataTable L(bg schema, IDataReader reader, prK<oz> aliasedTables) {
			DataTable dataTable = reader.GetSchemaTable();
			// For a provider that isn't prebundled, a column marked IsKey by f.JF for the table
			// gets IsKey = true, with names compared after ToLower.
			if (!this.usesPrebundledAssemblies()) {
				var dt = f.JF(schema.bca.b);
				var keys = new List<string>();
				foreach (var r in dt)
				{
					if (pSj.F(r.sG("IsKey"))) {
						keys.Add(r.sG("ColumnName").ToLower());
					}
				}
				foreach(DataRow x in dataTable.Rows)
				{
					if (keys.Contains(x["ColumnName"].ToString().ToLower())) {
						x["IsKey"] = true;
					}
				}
			}
			return dataTable;
		}
		public override int Ip(string tableName, prK<oz> aliasedTables) {
			int returnValue = base.Ip(tableName, aliasedTables);
			bg sqliteSchema;
			string table;
			try {
				sqliteSchema = bg.Xf(tableName);
				table = sqliteSchema.bca.b;
				// Doubling closing brackets keeps a table a]b intact as [a]]b]; rowid DESC LIMIT 1
				// picks the row with the highest rowid.
				var query = "SELECT * FROM [" + table.Replace("]", "]]") + "] ORDER BY rowid DESC LIMIT 1";
				pxq lastRowValues = nF.O();
				using (var reader = O(query, CommandBehavior.Default, new prK<oz>())) {
					if (reader.Read()) {
						for (int i = 0; i < reader.FieldCount; i++) {
							string name = reader.GetName(i);
							object value = reader.GetValue(i);
							// Each value is stored as text, with null as an empty string, under
							// its column name passed through pvq.jp.
							lastRowValues.HE(pvq.jp(name), value == null ? "" : value.ToString());
						}
					}
				}
				var set = new prK<pxq>();
				set.Add(lastRowValues);
				// If the table has no rows, the one-element set holds an empty pxq.
				f.Eg(table, set);
			} catch(Exception) {
			}
			// The catch above discards any failure of the last-row lookup, so the value from
			// base.Ip comes back either way.
			return returnValue;
		}
	}
}

/*
 * Runs SQLite queries through the base pKv while controlling concurrent access per database and
 * user. Each public call looks up a shared ReaderWriterLock, takes it with a 200 ms limit, runs an
 * unlocked helper and releases the lock in finally. It also answers table, view and column
 * requests by reading ADO.NET schema collections and writing one result item per row into the
 * context.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Threading;
using nortedex;
using MelmeTro;
namespace nortedex {
	// Implements a new QueryProcessor for the the designated provider, based on classic ADO.NET
	internal class pKc : pKv {
		public pKc( int maxConnections ) : base( maxConnections ) {
			this.r = "@";
		}
		// Retrieves the appropriate connection type.
		protected internal override pKm sJ() {
			pKm connection = new pKq();
			return connection;
		}
		// Executes an attribute-only query against the servicel, returning a complete resultset as a DataTable instance.
		public override pKT mV(pwE context, string query) {
			// Calls share one lock when C() and the user name from j() match, so queries can
			// overlap while a statement from mp runs alone.
			ReaderWriterLock readerWriterLock = null;
			string lockname;
			// The table's own monitor keeps two threads from creating separate locks for the same
			// name; PulseAll wakes any thread that waits on that monitor.
			lock (pKc.locktable) {
				lockname = C() + "_username=" + base.j();
				if (pKc.locktable.ContainsKey(lockname)) {
					readerWriterLock = (ReaderWriterLock)pKc.getItem(pKc.locktable, lockname);
				} else {
					readerWriterLock = new ReaderWriterLock();
					pKc.setItem(pKc.locktable, lockname, readerWriterLock);
				}
				Monitor.PulseAll(pKc.locktable);
			}
			// Waits at most 200 ms; on a timeout ReaderWriterLock throws ApplicationException, so
			// a long write makes the query fail rather than block.
			readerWriterLock.AcquireReaderLock(200);
			try {
				return executeQuery(context, query);
			} finally {
				readerWriterLock.ReleaseReaderLock();
			}
		}
		/// <summary>
		/// Calls the base with no lock; pKa's overrides and retry loops call these helpers
		/// directly, so pKa takes none of the reader-writer locks.
		/// </summary>
		protected internal pKT executeQuery(pwE context, string query) {
			pKT table = base.mV(context, query);
			return table;
		}
		// Executes an statement-only query against the service, returning the number of affected records as an integer.
		public override int mp(pwE context, string query) {
			ReaderWriterLock readerWriterLock = null;
			string lockname;
			lock (pKc.locktable) {
				lockname = C() + "_username=" + base.j();
				if (pKc.locktable.ContainsKey(lockname)) {
					readerWriterLock = (ReaderWriterLock)pKc.getItem(pKc.locktable, lockname);
				} else {
					readerWriterLock = new ReaderWriterLock();
					pKc.setItem(pKc.locktable, lockname, readerWriterLock);
				}
				Monitor.PulseAll(pKc.locktable);
			}
			int returnValue = -1;
			// A statement takes the writer lock, which excludes every reader and writer that
			// shares the lock name.
			readerWriterLock.AcquireWriterLock(200);
			try {
				returnValue = executeNonQuery(context, query);
			} finally {
				readerWriterLock.ReleaseWriterLock();
			}
			return returnValue;
		}
		protected internal int executeNonQuery(pwE context, string query) {
			int count = base.mp(context, query);
			return count;
		}
		// Execute a query against the service with input and output parameters.
		public override void Aq(pwE context, string query, object[] parameters) {
			ReaderWriterLock readerWriterLock = null;
			string lockname;
			lock (pKc.locktable) {
				lockname = C() + "_username=" + base.j();
				if (pKc.locktable.ContainsKey(lockname)) {
					readerWriterLock = (ReaderWriterLock)pKc.getItem(pKc.locktable, lockname);
				} else {
					readerWriterLock = new ReaderWriterLock();
					pKc.setItem(pKc.locktable, lockname, readerWriterLock);
				}
				Monitor.PulseAll(pKc.locktable);
			}
			// A parameterised call takes only the reader lock, so it can run alongside queries and
			// other parameterised calls.
			readerWriterLock.AcquireReaderLock(200);
			try {
				executeQueryWithSParams(context, query, parameters);
			} finally {
				readerWriterLock.ReleaseReaderLock();
			}
		}
		protected internal void executeQueryWithSParams(pwE context, string query, object[] parameters) {
			base.Aq(context, query, parameters);
		}
		/// <summary>
		/// Static, so all instances share the entries; nothing here removes one, so the table holds
		/// one lock per distinct name.
		/// </summary>
		static private prj locktable = new prj();
		public static object getItem(IDictionary dictionary, object key) {
			object item = dictionary[key];
			return item;
		}
		public static void setItem(IDictionary dictionary, object key, object value) {
			dictionary[key] = value;
		}
		public override string sI() {
			string type = "sqlite";
			return type;
		}
		public override string sH() {
			string type = "sqliteblob";
			return type;
		}
		public override int sm() {
			int value = 1;
			return value;
		}
		public override int sX() {
			int value = 1;
			return value;
		}
		/// <summary>
		/// The args order is catalog, schema filter, table filter, table types (or the column
		/// filter for QueryColumns), then result table name, matching the methods below.
		/// </summary>
		protected internal override void W(pwE context, string item, pKm connection, object[] args) {
			if (item.Equals(@"QueryTables")) {
				getTableInformation(context, connection, (string)args[0], (string)args[1], (string)args[2], (string[])args[3], (string)args[4]);
			}
			if (item.Equals(@"QueryViews")) {
				getViewInformation(context, connection, (string)args[0], (string)args[1], (string)args[2], (string[])args[3], (string)args[4]);
			} else if (item.Equals(@"QueryColumns")) {
				getColumnInformation(context, connection, (string)args[0], (string)args[1], (string)args[2], (string)args[3], (string)args[4]);
			}
		}
		/// <summary>
		/// Does nothing when the connection is null or sA() is not a DbConnection; otherwise each
		/// schema row becomes an item named resultTable plus " #" and a zero-based counter, e.g.
		/// "out #0", "out #1".
		/// </summary>
		protected virtual void getTableInformation(pwE context, pKm connection, string catalog, string schemaFilter, string tableFilter, string[] tableTypes, string resultTable) {
			if (connection != null) {
				DbConnection dbconnection = connection.sA() as DbConnection;
				if (dbconnection != null) {
					int counter = 0;
					DataTable table = dbconnection.GetSchema(@"tables");
					foreach (DataRow dataRow in table.Rows) {
						string name = dataRow.ItemArray[1].ToString();
						context.JG().sH(sI());
						context.Hm("name", name);
						context.HX(resultTable + " #" + counter.ToString(), null);
						counter++;
					}
				}
			}
		}
		protected virtual void getViewInformation(pwE context, pKm connection, string catalog, string schemaFilter, string tableFilter, string[] tableTypes, string resultTable) {
			if (connection != null) {
				DbConnection dbconnection = connection.sA() as DbConnection;
				if (dbconnection != null) {
					int counter = 0;
					DataTable table = dbconnection.GetSchema(@"views");
					foreach (DataRow dataRow in table.Rows) {
						string name = dataRow.ItemArray[1].ToString();
						context.JG().sH(sI());
						context.Hm("name", name);
						context.HX(resultTable + " #" + counter.ToString(), null);
						counter++;
					}
				}
			}
		}
		protected virtual void getColumnInformation(pwE context, pKm connection, string catalog, string schemaFilter, string tableNameFilter, string columnNameFilter, string resultTable) {
			if (connection != null) {
				DbConnection dbconnection = connection.sA() as DbConnection;
				if (dbconnection != null) {
					// The single restriction is the table name after cleanToken, so a table named
					// my table is asked for as [my table].
					DataTable table = dbconnection.GetSchema(@"columns", new string[] { cleanToken(tableNameFilter) });
					int counter = 0;
					foreach (DataRow dataRow in table.Rows) {
						context.JG().sH(sI());
						string columnName = dataRow.ItemArray[1].ToString();
						string datatype = dataRow.ItemArray[2].ToString();
						// The key flag comes from the last column of each schema row, and iskey
						// becomes "true" only when its text is exactly "1".
						string pk = dataRow.ItemArray[dataRow.ItemArray.Length - 1].ToString();
						context.Hm("columnname", columnName);
						context.Hm("datatype", datatype);
						context.Hm("pk", pk);
						context.Hm("iskey", "1".Equals(pk) ? "true" : "false");
						context.HX(resultTable + " #" + counter.ToString(), null);
						counter++;
					}
				}
			}
		}
		/// <summary>
		/// Leaves the token unchanged when pvq.je holds for it or it already has square brackets;
		/// otherwise orders becomes [orders].
		/// </summary>
		protected virtual string cleanToken(string token) {
			string returnValue;
			if (pvq.je(token) || ((token.StartsWith(@"[") && token.EndsWith(@"]")))) {
				returnValue = token;
			} else {
				returnValue = @"[" + token + @"]";
			}
			return returnValue;
		}
	}
}

using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Runtime.InteropServices;
using System.Threading;
using nortedex;
using MelmeTro;
namespace nortedex {
	// Implements a new QueryProcessor for the the designated provider, based on classic ADO.NET
	internal sealed class pKa : pKc {
		public pKa( int maxConnections ) : base( maxConnections ) {
		}
		// Retrieves the appropriate connection type.
		protected internal override pKm sJ() {
			pKm connection = new pKI();
			return connection;
		}
		// Executes an attribute-only query against the servicel, returning a complete resultset as a DataTable instance.
		public override pKT mV(pwE context, string query) {
			// A query starts with a retry count of 0; retries go through the locked path in the
			// base class.
			pKT result = executequery(context, query, 0);
			return result;
		}
		public pKT executequery(pwE context, string query, int acount) {
			try {
				return executeQuery(context, query);
			} catch(SQLiteException e) {
				// If an error is thrown due to concurrency, wait some time and try the operation again.
				if ((((ExternalException)e).ErrorCode != 5) || acount >= 3) {
					// Using "throw e" resets the stack trace of the rethrown exception.
					throw e;
				}
				Thread.Sleep(200);
				return executequery(context, query, ++acount);
			}
		}
		// Executes an statement-only query against the service, returning the number of affected records as an integer.
		public override int mp(pwE context, string query) {
			int count = executenonquery(context, query, 0);
			return count;
		}
		public int executenonquery(pwE context, string query, int acount) {
			try {
				return executeNonQuery(context, query);
			} catch(SQLiteException e) {
				// If an error is thrown due to concurrency, wait some time and try the operation again.
				if ((((ExternalException)e).ErrorCode != 5) || acount >= 3) {
					throw e;
				}
				Thread.Sleep(200);
				return executenonquery(context, query, ++acount);
			}
		}
		// Execute a query against the service with input and output parameters.
		public override void Aq(pwE context, string query, object[] parameters) {
			executequerywithparameters(context, query, parameters, 0);
		}
		public void executequerywithparameters(pwE context, string query, object[] parameters, int acount) {
			try {
				executeQueryWithSParams(context, query, parameters);
			} catch(SQLiteException e) {
				// If an error is thrown due to concurrency, wait some time and try the operation again.
				if ((((ExternalException)e).ErrorCode != 5) || acount >= 3) {
					throw e;
				}
				Thread.Sleep(200);
				// The retry is recursive, so its depth is bounded by the retry limit of 3.
				executequerywithparameters(context, query, parameters, ++acount);
			}
		}
		protected override void getTableInformation(pwE context, pKm connection, string catalog, string schemaFilter, string tableFilter, string[] tableTypes, string resultTable) {
			if (connection != null) {
				DbConnection dbconnection = connection.sA() as DbConnection;
				if (dbconnection != null) {
					int counter = 0;
					DataTable table = dbconnection.GetSchema(@"tables");
					foreach (DataRow dataRow in table.Rows) {
						// Under this provider the table name is in column index 2 of the schema
						// row, not index 1 as in the base class.
						string name = dataRow.ItemArray[2].ToString();
						context.JG().sH(sI());
						context.Hm("name", name);
						context.HX(resultTable + " #" + counter.ToString(), null);
						counter++;
					}
				}
			}
		}
		protected override void getViewInformation(pwE context, pKm connection, string catalog, string schemaFilter, string tableFilter, string[] tableTypes, string resultTable) {
			if (connection != null) {
				DbConnection dbconnection = connection.sA() as DbConnection;
				if (dbconnection != null) {
					int counter = 0;
					DataTable table = dbconnection.GetSchema(@"views");
					foreach (DataRow dataRow in table.Rows) {
						string name = dataRow.ItemArray[2].ToString();
						context.JG().sH(sI());
						context.Hm("name", name);
						context.HX(resultTable + " #" + counter.ToString(), null);
						counter++;
					}
				}
			}
		}
		protected override void getColumnInformation(pwE context, pKm connection, string catalog, string schemaFilter, string tableNameFilter, string columnNameFilter, string resultTable) {
			if (connection != null) {
				DbConnection dbconnection = connection.sA() as DbConnection;
				if (dbconnection != null) {
					// The restriction array is catalog, schema, table and column; only the table
					// position is filled, and it is passed without brackets because cleanToken is
					// overridden below.
					DataTable table = dbconnection.GetSchema(@"columns", new string[] { null, null, cleanToken(tableNameFilter), null });
					int counter = 0;
					foreach (DataRow dataRow in table.Rows) {
						context.JG().sH(sI());
						string columnName = dataRow.ItemArray[3].ToString();
						string datatype = dataRow.ItemArray[11].ToString();
						// The key flag is read from the fourth column from the end, and is passed
						// through as iskey unchanged.
						string pk = dataRow.ItemArray[dataRow.ItemArray.Length - 4].ToString();
						context.Hm("columnname", columnName);
						context.Hm("datatype", datatype);
						context.Hm("pk", pk);
						context.Hm("iskey", pk);
						context.HX(resultTable + " #" + counter.ToString(), null);
						counter++;
					}
				}
			}
		}
		protected override string cleanToken(string token) {
			string returnValue;
			// Here the token is never bracketed, because this provider's GetSchema restriction
			// expects the bare table name.
			returnValue = token;
			return returnValue;
		}
	}
}

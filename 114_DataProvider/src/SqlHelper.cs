using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace DataProvider
{
    internal class SqlHelper
    {
        private SqlHelper()
        {
        }

        /// <summary>
        /// Create an adapter for the given provider and connection string.
        /// </summary>
        /// <param name="b">the provider name.</param>
        /// <param name="d">the connection string.</param>
        /// <param name="e">the options.</param>
        /// <returns>A new adapter.</returns>
        public static CacheAdapter CreateSession(string b, string d, CacheOptions e)
        {
            CacheAdapter f = new CacheAdapter(b, d, e);

            return f;
        }

        public static string[] ReadTableNames(DbConnection b, string d)
        {
            List<string> e = new List<string>();

            // Reads the "Tables" schema collection. Providers name the column differently, so
            // TABLE_NAME is tried first and NAME second.
            DataTable f = b.GetSchema("Tables");

            string g = "TABLE_NAME";

            if (!f.Columns.Contains(g))
            {
                g = "NAME";
            }

            // If neither column exists, the result is an empty array.
            if (f.Columns.Contains(g))
            {
                foreach (DataRow h in f.Rows)
                {
                    e.Add(h[g].ToString());
                }
            }

            string[] i = e.ToArray();

            return i;
        }

        /// <summary>
        /// Tests if table exists from metadata.
        /// </summary>
        /// <param name="d">the table to be tested for existence.</param>
        /// <returns>true if exists in the database, false if otherwise.</returns>
        public static Boolean TableExists(CacheAdapter b, TableRef d)
        {
            return TableExists(b, d, null);
        }

        /// <summary>
        /// Tests if table exists in the table list read from the connection.
        /// </summary>
        /// <param name="d">
        ///            - the table to be tested for existence
        /// </param>
        /// <returns> true if exists in the database, false if otherwise.</returns>
        public static Boolean TableExists(CacheAdapter b, TableRef d, string e)
        {
            // Opens the adapter if it is closed and leaves it open afterwards.
            if (b.IsClosed())
            {
                b.Open();
            }

            // Closes the adapter's current reader, so any result set being read is lost.
            b.CloseReader();

            // The table's own schema takes priority over the one passed in.
            string f = d.GetSchema() == null ? e : d.GetSchema();

            string[] g = b.GetTableNames(f);

            foreach (string h in g)
            {
                if (ColumnDefinitionBuilder.W(h, d.GetTableName()))
                {
                    return true;
                }
            }

            return false;
        }

        public static string BuildSelectQuery(CacheAdapter b, TableRef d, string e)
        {
            string f = "SELECT * FROM " + b.GetQualifiedName(d);

            // The condition is appended exactly as given. Null or empty produces no WHERE clause.
            if (e != null && !e.Equals(""))
            {
                f = f + " WHERE " + e;
            }

            return f;
        }

        /// <summary>Drop a table and all data.</summary>
        /// <param name="d">the table to drop.</param>
        public static void DropTable(CacheAdapter b, TableRef d)
        {
            if (b.IsClosed())
            {
                b.Open();
            }

            // Dropping a table that is not found does nothing and raises no error.
            if (!TableExists(b, d))
            {
                return;
            }

            string e = "DROP TABLE " + b.GetQualifiedName(d);

            b.PrepareCommand(e, false);
            b.ExecuteNonQuery();
        }

        /// <summary>
        /// Run a SQL statement directly, without fetching the results.
        /// </summary>
        /// <param name="d">the statment.</param>
        public static void ExecuteScript(CacheAdapter b, string d)
        {
            if (b.IsClosed())
            {
                b.Open();
            }

            b.PrepareCommand(d, false);
            b.ExecuteNonQuery();
        }

        /// <summary>Run a statement with the given values as string parameters.</summary>
        /// <param name="d">the statement.</param>
        /// <param name="e">the values, in parameter order.</param>
        public static void InsertRow(CacheAdapter b, string d, NodeList e)
        {
            if (b.IsClosed())
            {
                b.Open();
            }

            b.PrepareCommand(d, false);

            // Every value is sent as a string, in list order, so the order must match the markers
            // in the statement.
            for (int f = 0; f < e.W(); f++)
            {
                b.AddParameter(CacheAdapter.DbTypeString, e.r(f));
            }

            b.ExecuteNonQuery();
        }
    }
}

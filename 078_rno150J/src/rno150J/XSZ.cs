using System;
using System.Net.Sockets;
using System.Collections.Generic;

namespace rno150J
{
    /// <summary>
    /// The internal connection is used to communicate with the data source.
    /// </summary>
    internal sealed class XSZ : XMM
    {
        /// <summary>The pool of the data source connections</summary>
        private XZW connectionPool = new XZW();

        /// <summary>
        /// Constructs a new instance of the InternalConnection class.
        /// </summary>
        /// <param name="remoting">The instance of the Remoting class.</param>
        /// <param name="socket">The application socket to connect with.</param>
        /// <param name="verb">The verbosity of the log.</param>
        public XSZ(XMZ remoting, Socket socket, string verb) : base(remoting, socket, verb) { }

        /// <summary>
        /// Gets all of the tables in the data source.
        /// </summary>
        /// <param name="database">The name of the database.</param>
        /// <param name="connectionString">The connection string of the data source.</param>
        /// <returns>A list of RSet as the query result.</returns>
        /// <exception cref="XSF">When the connection is closed, or cannot list the tables.</exception>
        public XAZ eP(string database, string connectionString)
        {
            try
            {
                DX connect = eY(database, connectionString);
                XAZ results = new XAZ();

                IList<XCW> tables = connect.Qc(null);
                foreach (XCW table in tables)
                {
                    // Any type other than VIEW, including a missing one, is reported as BASE
                    // TABLE, so every row gets a TABLE_TYPE.
                    string type = table.LP("type");
                    if (type != null && XFY.i(type, "VIEW"))
                    {
                        table.en("TABLE_TYPE", "VIEW");
                    }
                    else
                        table.en("TABLE_TYPE", "BASE TABLE");

                    results.Add(table);
                }
                return results;
            }
            catch (Exception ex)
            {
                // Every failure, including one from eY, is wrapped as an XSF with code 2 and the
                // message taken from the caught exception.
                throw new XSF(2, XTv.c(ex));
            }
        }

        /// <summary>
        /// Gets the schema of a given table.
        /// </summary>
        /// <param name="database">The name of the database.</param>
        /// <param name="connectionString">The connection string of the data source.</param>
        /// <param name="table">The name of the table.</param>
        /// <returns>A list of RSet as the schema query result.</returns>
        /// <exception cref="XSF">When the connection is closed, or cannot list the schema.</exception>
        public XAZ r(string database, string connectionString, string table)
        {
            try
            {
                DX connect = eY(database, connectionString);
                XAZ results = new XAZ();

                IList<XCW> columns = connect.Qp(table);
                foreach (XCW column in columns)
                {
                    results.Add(column);
                }
                return results;
            }
            catch (Exception ex)
            {
                throw new XSF(2, XTv.c(ex));
            }
        }

        /// <summary>
        /// Gets all of the columns of a specified table.
        /// </summary>
        /// <param name="database">The name of the database.</param>
        /// <param name="table">The name of the table.</param>
        /// <param name="connectionString">The connection string of the data source.</param>
        /// <returns>A list of RSet as the query result.</returns>
        /// <exception cref="XSF">When the connection is closed, or cannot list the columns.</exception>
        public XAZ o(string database, string table, string connectionString)
        {
            try
            {
                DX connect = eY(database, connectionString);
                // The same column list feeds both o and y, so the two results describe the same
                // columns.
                IList<XCW> results = connect.II(table, default(RD.cI));

                XAZ columns = new XAZ();
                foreach (XCW result in results)
                {
                    string columnName = result.LP("ColumnName");
                    // Rows with no column name are skipped and do not appear in the result.
                    if (XUG.DB(columnName)) continue;

                    string dataTypeName = result.LP("DataType");
                    // A missing or unparsable size falls back to 2000, and that same value is used
                    // both for TYPE and for COLUMNSIZE.
                    int columnSize = XUG.p(result.LP("ColumnSize"), 2000);
                    // A missing or unreadable IsNullable value is taken as true, so such columns
                    // report NULL as YES.
                    bool nullable = XUG.Ce(result.LP("IsNullable"), true);
                    // A missing or unreadable IsKey value is taken as false, so such columns
                    // are not reported as PRI.
                    bool key = XUG.Ce(result.LP("IsKey"), false);

                    result.en("FIELD", columnName);
                    result.en("TYPE", XSv.j(dataTypeName, columnSize, true));
                    result.en("NULL", nullable ? "YES" : "NO");
                    result.en("KEY", key ? "PRI" : "NO");
                    // DEFAULT, EXTRA, PRIVILEGES and COMMENT are fixed values, the same for every
                    // column.
                    result.en("DEFAULT", "NULL");
                    result.en("EXTRA", "");
                    result.en("PRIVILEGES", "select,insert,update,references");
                    result.en("COMMENT", "");
                    result.en("COLUMNSIZE", columnSize + "");

                    columns.Add(result);
                }
                return columns;
            }
            catch (Exception ex)
            {
                throw new XSF(2, XTv.c(ex));
            }
        }

        /// <summary>
        /// Gets all of the indexes of a specified table.
        /// </summary>
        /// <param name="database">The name of the database.</param>
        /// <param name="table">The name of the specified table.</param>
        /// <param name="connectionString">The connection string of the data source.</param>
        /// <returns>A list of RSet as the query result.</returns>
        /// <exception cref="XSF">When the connection is closed, or cannot list the indexes.</exception>
        public XAZ y(string database, string table, string connectionString)
        {
            try
            {
                DX connect = eY(database, connectionString);
                IList<XCW> results = connect.II(table, default(RD.cI));

                XAZ Indices = new XAZ();
                // The sequence counts only the key columns that are emitted, starting at 1, e.g.
                // two key columns get 1 and 2.
                int seqInIndex = 0;

                foreach (XCW result in results)
                {
                    string columnName = result.LP("ColumnName");
                    if (XUG.DB(columnName)) continue;

                    // As in o, an unreadable IsKey value does not count as a key, so such a column
                    // does not appear here.
                    bool key = XUG.Ce(result.LP("IsKey"), false);
                    if (!key) continue;

                    bool unique = XUG.Ce(result.LP("IsUnique"), true);

                    XSO row = new XSO();
                    row.en("TABLE", result.LP("TableName"));
                    row.en("NON_UNIQUE", unique ? "0" : "1");
                    // Each key column gets its own index name, formed as the column name followed
                    // by _UNIQUE.
                    row.en("KEY_NAME", columnName + "_UNIQUE");
                    row.en("SEQ_IN_INDEX", (++seqInIndex) + "");
                    row.en("COLUMN_NAME", columnName);
                    row.en("NULL", "");
                    row.en("INDEX_TYPE", "BTREE");
                    row.en("COMMENT", "");
                    row.en("INDEX_COMMENT", "");

                    Indices.Add(row);
                }
                return Indices;
            }
            catch (Exception ex)
            {
                throw new XSF(2, XTv.c(ex));
            }
        }

        /// <summary>
        /// Selects a database.
        /// </summary>
        /// <param name="database">The database name to select.</param>
        /// <param name="connectionString">The connection string of the data source.</param>
        /// <returns>The connection used to execute with.</returns>
        /// <exception cref="XSF">Cannot connect to the data source.</exception>
        public DX eY(string database, string connectionString)
        {
            try
            {
                // Connections are cached per database, so repeated calls for the same database
                // return the same instance and ignore any new connection string.
                return connectionPool.o(database, connectionString);
            }
            catch (XeW ex)
            {
                // Only XeW failures from the pool are converted here to an XSF with code 2.
                throw new XSF(2, XTv.c(ex));
            }
        }

        /// <summary>
        /// Changes the current database for the connection with the specified database.
        /// </summary>
        /// <param name="number">The number passed along with the schema.</param>
        /// <param name="schema">The new database name to use (not null).</param>
        public override void eW(int number, string schema)
        {
            cjo.v(j(), number, schema);
        }

        /// <summary>
        /// Terminate the connection when closing.
        /// </summary>
        /// <param name="number">The number passed along with the value.</param>
        /// <param name="value">The value passed on closing.</param>
        public override void es(int number, string value)
        {
            cjo.v(j(), number, value);
            // Closing the session closes every pooled data-source connection after the base close
            // notice has been sent.
            connectionPool.c();
        }

        /// <summary>
        /// Gets the message dispatch of this session
        /// </summary>
        /// <returns>A message dispatch</returns>
        internal override XZp RB()
        {
            XZp dispatch = new XZG(this);
            return dispatch;
        }

        /// <summary>
        /// Gets the sniff request dispatch of this session
        /// </summary>
        /// <returns>A sniff request dispatch</returns>
        internal override XZq RL()
        {
            // The sniff dispatch wraps a new message dispatch made by RB each time it is called.
            XZq dispatch = new XZe(RB());
            return dispatch;
        }
    }
}

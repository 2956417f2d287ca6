/*
 * Serves one client socket and answers its table, column, index and query requests on pooled
 * connections, looked up by database name and connection string. Each query method gets a
 * connection through q from this client's own Xpm, reshapes the rows into the fields the result
 * expects, and collects them into an Xms. Any failure is rethrown as XiB code 2 with the text from
 * XDj.l. A warning is only reported, while an error also closes and empties the pool.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace rjo150g
{
    /// <summary>
    /// Represents a single client connection to MySQL Remoting Service.
    /// </summary>
    internal sealed class Xpe : Xis
    {
        /// <summary>
        /// This pool belongs to this client alone. Wc clears it after an error, so the next request
        /// opens a new connection.
        /// </summary>
        private Xpm _pool = new Xpm();

        // 由外层创建时调用
        public Xpe(Xie factory, Socket socket, string name)
            : base(factory, socket, name)
        {
        }
        
        // 查询结果
        public Xms U(string database, string connectionString)
        {
            try
            {
                Te connection = q(database, connectionString);
                Xms result = new Xms();
                IList<Xaa> rows = connection.mi(null);

                foreach (Xaa row in rows)
                {
                    // 这里要转换一下
                    string type = row.Qh("type");
                    // Only a type that passes Xry.K against "VIEW" is marked VIEW. Any other
                    // value, including a missing type, becomes BASE TABLE.
                    if ((type != null) && (Xry.K(type, "VIEW")))
                    {
                        // 标记为视图
                        row.Wk("TABLE_TYPE", "VIEW");
                    }
                    else
                    {
                        // 标记为物理表
                        row.Wk("TABLE_TYPE", "BASE TABLE");
                    }
                    result.Add(row);
                }
                return result;
            }
            catch (Exception ex)
            {
                // Any exception, including an XiB already thrown by q, is wrapped again as XiB
                // code 2.
                throw new XiB(2/*INTERNAL ERROR*/, XDj.l(ex));
            }
        }

        // 查询结果集
        public Xms P(string database, string connectionString, string query)
        {
            try
            {
                Te connection = q(database, connectionString);
                Xms result = new Xms();
                IList<Xaa> rows = connection.mJ(query);
                foreach (Xaa row in rows)
                {
                    result.Add(row);
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new XiB(2/*INTERNAL ERROR*/, XDj.l(ex));
            }
        }


        // 查询表结构信息
        public Xms m(string database, string table, string connectionString)
        {
            try
            {
                Te connection = q(database, connectionString);
                IList<Xaa> columns = connection.Lc(table, (WZ.jr)0);
                Xms result = new Xms();
                foreach (Xaa column in columns)
                {
                    string columnName = column.Qh("ColumnName");
                    // Rows whose ColumnName fails the Xor.Xk check are skipped and produce no
                    // output.
                    if (!(Xor.Xk(columnName)))
                    {
                        string dataType = column.Qh("DataType");
                        // A missing or unparsable size falls back to 2000. IsNullable falls back to
                        // true and IsKey to false, so a column with no IsKey value is not PRI.
                        int columnSize = Xor.AX(column.Qh("ColumnSize"), 2000);
                        bool isNullable = Xor.Ak(column.Qh("IsNullable"), true);
                        bool isKey = Xor.Ak(column.Qh("IsKey"), false);
                        column.Wk("FIELD", columnName);
                        column.Wk("TYPE", Xpk.s(dataType, columnSize, true));
                        column.Wk("NULL", (isNullable) ? ("YES") : ("NO"));
                        column.Wk("KEY", (isKey) ? ("PRI") : ("NO"));
                        // DEFAULT, EXTRA, PRIVILEGES and COMMENT are the same fixed values for
                        // every column; none of them is read from the source.
                        column.Wk("DEFAULT", "NULL");
                        column.Wk("EXTRA", "");
                        column.Wk("PRIVILEGES", "select,insert,update,references");
                        column.Wk("COMMENT", "");
                        // COLUMNSIZE repeats the size used for TYPE, so a column with no readable
                        // size reports 2000.
                        column.Wk("COLUMNSIZE", "" + columnSize);
                        result.Add(column);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new XiB(2/*INTERNAL ERROR*/, XDj.l(ex));
            }
        }

        // 查询索引信息
        public Xms I(string database, string table, string connectionString)
        {
            try
            {
                Te connection = q(database, connectionString);
                IList<Xaa> columns = connection.Lc(table, (WZ.jr)0);
                Xms result = new Xms();
                // 列出主键+唯一列
                int sequence = 0;
                foreach (Xaa column in columns)
                {
                    string columnName = column.Qh("ColumnName");
                    if (!(Xor.Xk(columnName)))
                    {
                        bool isKey = Xor.Ak(column.Qh("IsKey"), false);
                        // Only key columns produce an index row, so a table with no key columns
                        // returns an empty Xms.
                        if (isKey)
                        {    // 已经添加为索引
                            // IsUnique defaults to true, so a key column with no IsUnique value
                            // reports NON_UNIQUE "0".
                            bool isUnique = Xor.Ak(column.Qh("IsUnique"), true);
                            Xil index = new Xil();
                            index.Wk("TABLE", column.Qh("TableName"));
                            index.Wk("NON_UNIQUE", (isUnique) ? ("0") : ("1"));
                            // For example, a key column ID is given the KEY_NAME ID_UNIQUE.
                            index.Wk("KEY_NAME", columnName + "_UNIQUE");
                            index.Wk("SEQ_IN_INDEX", "" + (++sequence));
                            index.Wk("COLUMN_NAME", columnName);
                            index.Wk("NULL", "");
                            index.Wk("INDEX_TYPE", "BTREE");
                            index.Wk("COMMENT", "");
                            index.Wk("INDEX_COMMENT", "");
                            result.Add(index);
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new XiB(2/*INTERNAL ERROR*/, XDj.l(ex));
            }
        }

        /// <summary>
        /// Validation and connect failures come from Xpm.R as XHa and are rethrown as XiB code 2.
        /// Only XHa is caught here.
        /// </summary>
        public Te q(string database, string connectionString)
        {
            try
            {
                return _pool.R(database, connectionString);
            }
            catch (XHa ex)
            {
                throw new XiB(2/*INTERNAL ERROR*/, XDj.l(ex));
            }
        }
        
        /// <summary>
        /// Called by <see cref="Xie"/> to notify a warning.
        /// </summary>
        /// <param name="number">The error number of this warning.</param>
        /// <param name="msg">The error message of this warning.</param>
        public override void WF(int number, string msg)
        {
            // The warning is only passed on through e.I with C(), and the pool is left as it is.
            this.e.I(C(), number, msg);
        }

        /// <summary>
        /// Called by <see cref="Xie"/> to notify an error.
        /// </summary>
        /// <param name="number">The error number of this error.</param>
        /// <param name="msg">The error message of this error.</param>
        public override void Wc(int number, string msg)
        {
            this.e.I(C(), number, msg);
            // After the error is reported, every pooled connection is closed and the pool is
            // emptied.
            _pool.a();
        }

        /// <summary>
        /// Creates a new <see cref="XpD"/> instance.
        /// </summary>
        internal override XpD JL()
        {
            XpD handler = new XpF(this);
            return handler;
        }

        /// <summary>
        /// Creates a new <see cref="Xpo"/> instance.
        /// </summary>
        internal override Xpo JD()
        {
            // JD calls JL, so each processor gets its own new handler.
            Xpo processor = new XpC(JL());
            return processor;
        }
    }

}

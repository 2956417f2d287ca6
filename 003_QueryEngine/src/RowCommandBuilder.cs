/*
 * Builds parameterized INSERT, UPDATE, DELETE and SELECT statements for the connection's table
 * from a row set's column metadata, caches each one as a DbCommand, and supplies the typed values
 * for the row being written. The first call to a Get*Command method builds its SQL and command and
 * records which column indexes feed its parameters, in parameter order. Every later call, where a
 * command exists, clears that command's parameters and refills the shared value list from the
 * current row set through BindParameters. Callers therefore read GetColumnValues after fetching a
 * command, and the list reflects only the most recent fetch. ReleaseCommands disposes the cached
 * commands so the next fetch rebuilds them, and ColumnHelper wraps the row-set and binder lookups
 * the builders use.
 */
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.IO;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
    internal sealed class RowCommandBuilder
    {
        private DatabaseConnection connection;

        /// <summary>
        /// Supplies the parameter prefix, identifier and table quoting, and command creation for
        /// every statement built here.
        /// </summary>
        private ParameterBinder binder;

        /// <summary>
        /// Typed values for the last command fetched, one per parameter in order p0, p1, and so on;
        /// each BindParameters call overwrites it.
        /// </summary>
        private ResultList<ResultRow> columnValues;

        /// <summary>
        /// Column indexes in insert-parameter order; built together with insertSql and reused while
        /// insertCommand stays cached.
        /// </summary>
        private ResultList<int> insertColumns;

        /// <summary>
        /// Update indexes hold the non-key columns first, then the key columns, matching the
        /// parameter numbering in updateSql.
        /// </summary>
        private ResultList<int> updateColumns;

        private ResultList<int> deleteColumns;

        private ResultList<int> selectColumns;

        /// <summary>
        /// One-element slot that BuildUpdateSql writes into: true when the table had no non-key
        /// columns and the update SQL became a key SELECT. It stays false until an update command
        /// is built.
        /// </summary>
        private bool[] updateFlags;

        private TypedHashtable<string, int> columnIndexes = new TypedHashtable<string, int>();

        private string insertSql;

        private string updateSql;

        private string deleteSql;

        private string selectSql;

        private DbCommand insertCommand;

        private DbCommand updateCommand;

        private DbCommand deleteCommand;

        private DbCommand selectCommand;

        /// <summary>
        /// Created from the first row set that is bound and reused afterwards; later calls only
        /// repopulate it.
        /// </summary>
        private TableSchema schema;

        public RowCommandBuilder(DatabaseConnection connection)
        {
            this.connection = connection;
            this.binder = connection.GetParameterBinder();
            this.columnValues = new ResultList<ResultRow>();
            this.updateFlags = new bool[1];
        }

        /// <summary>
        /// Disposes whichever commands exist and clears the references, so the next Get*Command
        /// call rebuilds its SQL, index list and command. The cached SQL strings stay readable
        /// until that rebuild.
        /// </summary>
        public void ReleaseCommands()
        {
            bool flag = this.insertCommand != null;
            if (flag)
            {
                this.insertCommand.Dispose();
            }
            flag = this.updateCommand != null;
            if (flag)
            {
                this.updateCommand.Dispose();
            }
            flag = this.deleteCommand != null;
            if (flag)
            {
                this.deleteCommand.Dispose();
            }
            flag = this.selectCommand != null;
            if (flag)
            {
                this.selectCommand.Dispose();
            }
            this.insertCommand = null;
            this.updateCommand = null;
            this.deleteCommand = null;
            this.selectCommand = null;
        }

        /// <summary>
        /// Returns the flag set by BuildUpdateSql: true only when the last built update had no
        /// non-key columns and became a key SELECT. It is false before any update command is built.
        /// </summary>
        public bool HasNonKeyUpdates()
        {
            bool result = this.updateFlags[0];
            return result;
        }

        /// <summary>
        /// Fills columnValues with one entry per index, in list order, so entry k holds the value
        /// for parameter pk. The DbType comes from the column metadata, and the value comes from
        /// the schema results at that same column index.
        /// </summary>
        private void BindParameters(IRowSet rows, ResultList<int> indexes)
        {
            this.columnValues.Clear();
            bool flag = this.schema == null;
            if (flag)
            {
                this.schema = new TableSchema(rows, this.connection, this.connection.GetTableName());
            }
            // Repopulated on every call so the results reflect the rows passed now, not the rows
            // present when the schema was created.
            this.schema.Populate(rows);
            ResultList<ResultRow> results = this.schema.GetResults();
            for (int i = 0; i < indexes.GetCount(); i++)
            {
                int index = indexes.Get(i);
                System.Data.DbType dbType = ColumnHelper.GetDbType(rows, index);
                this.columnValues.Add(new ResultRow(dbType, results.Get(index).GetValue()));
            }
        }

        /// <summary>
        /// Null until GetInsertCommand first builds the statement.
        /// </summary>
        public string GetInsertSql()
        {
            string result = this.insertSql;
            return result;
        }

        public string GetUpdateSql()
        {
            string result = this.updateSql;
            return result;
        }

        public string GetDeleteSql()
        {
            string result = this.deleteSql;
            return result;
        }

        /// <summary>
        /// Null when no select has been built, or when the row set had no primary-key column.
        /// </summary>
        public string GetSelectSql()
        {
            string result = this.selectSql;
            return result;
        }

        /// <summary>
        /// SQL, index list and command are built on the first call only. Every call clears the
        /// parameters and rebinds values into columnValues, so callers read GetColumnValues after
        /// this returns.
        /// </summary>
        public DbCommand GetInsertCommand(IRowSet rows)
        {
            bool flag = this.insertCommand == null;
            if (flag)
            {
                this.insertColumns = new ResultList<int>();
                this.insertSql = this.BuildInsertSql(rows, this.insertColumns);
                this.insertCommand = this.binder.CreateCommand(this.insertSql, true);
            }
            // Without this, parameters from the previous call would remain on the reused command.
            this.insertCommand.Parameters.Clear();
            this.BindParameters(rows, this.insertColumns);
            DbCommand result = this.insertCommand;
            return result;
        }

        public DbCommand GetUpdateCommand(IRowSet rows)
        {
            bool flag = this.updateCommand == null;
            if (flag)
            {
                this.updateColumns = new ResultList<int>();
                // The flag array is filled here, so HasNonKeyUpdates is meaningful only after this
                // first build.
                this.updateSql = this.BuildUpdateSql(rows, this.updateColumns, this.updateFlags);
                this.updateCommand = this.binder.CreateCommand(this.updateSql, true);
            }
            this.updateCommand.Parameters.Clear();
            this.BindParameters(rows, this.updateColumns);
            DbCommand result = this.updateCommand;
            return result;
        }

        public DbCommand GetDeleteCommand(IRowSet rows)
        {
            bool flag = this.deleteCommand == null;
            if (flag)
            {
                this.deleteColumns = new ResultList<int>();
                this.deleteSql = this.BuildDeleteSql(rows, this.deleteColumns);
                this.deleteCommand = this.binder.CreateCommand(this.deleteSql, true);
            }
            this.deleteCommand.Parameters.Clear();
            this.BindParameters(rows, this.deleteColumns);
            DbCommand result = this.deleteCommand;
            return result;
        }

        /// <summary>
        /// Returns null when the row set has no primary-key column. Because selectCommand then
        /// stays null, every such call rebuilds the SQL and tries again, and columnValues keeps the
        /// values from the previous fetch.
        /// </summary>
        public DbCommand GetSelectCommand(IRowSet rows)
        {
            bool flag = this.selectCommand == null;
            if (flag)
            {
                this.selectColumns = new ResultList<int>();
                this.selectSql = this.BuildSelectSql(rows, this.selectColumns);
                flag = (this.selectSql != null);
                if (flag)
                {
                    this.selectCommand = this.binder.CreateCommand(this.selectSql, true);
                }
            }
            flag = (this.selectCommand != null);
            if (flag)
            {
                this.selectCommand.Parameters.Clear();
                this.BindParameters(rows, this.selectColumns);
            }
            DbCommand result = this.selectCommand;
            return result;
        }

        public ResultList<ResultRow> GetColumnValues()
        {
            ResultList<ResultRow> result = this.columnValues;
            return result;
        }

        /// <summary>
        /// Adds each primary-key column index to indexes and returns SELECT * FROM table WHERE
        /// k1=Pp0 AND k2=Pp1, where P is the binder prefix; with no key columns it returns null.
        /// For example, keys id and code give WHERE id=Pp0 AND code=Pp1, with names quoted by the
        /// binder.
        /// </summary>
        private string BuildSelectSql(IRowSet rows, ResultList<int> indexes)
        {
            int num = ColumnHelper.GetColumnCount(rows);
            for (int i = 0; i < num; i++)
            {
                bool flag = ColumnHelper.IsPrimaryKey(this.connection, rows, i);
                if (flag)
                {
                    indexes.Add(i);
                }
            }
            bool flag2 = indexes.GetCount() <= 0;
            string result;
            if (flag2)
            {
                result = null;
            }
            else
            {
                SqlBuilder builder = new SqlBuilder();
                string text = this.binder.GetParameterPrefix();
                builder.Append("SELECT * FROM ").Append(this.binder.QuoteTableName(this.connection.GetTableName())).Append(" WHERE ");
                int num2 = 0;
                for (int i = 0; i < indexes.GetCount(); i++)
                {
                    bool flag3 = i > 0;
                    if (flag3)
                    {
                        builder.Append(" AND ");
                    }
                    int index = indexes.Get(i);
                    string text2 = ColumnHelper.GetColumnName(rows, index);
                    // num2 counts only the key columns, so placeholders stay consecutive even when
                    // the key columns are not adjacent.
                    builder.Append(ColumnHelper.QuoteIdentifier(this.binder, text2)).Append("=").Append(text + "p" + num2++);
                }
                result = builder.ToString();
            }
            return result;
        }

        /// <summary>
        /// Produces UPDATE table SET c = Pp0, ... WHERE k = Pp(n), numbering the SET columns first
        /// and the keys after, and appends indexes in that same order. For example, columns id
        /// (key), name and age give SET name = Pp0, age = Pp1 WHERE id = Pp2 and indexes [1, 2, 0].
        /// </summary>
        private string BuildUpdateSql(IRowSet rows, ResultList<int> indexes, bool[] flags)
        {
            SqlBuilder builder = new SqlBuilder();
            // Reset because the flag array outlives rebuilds after ReleaseCommands.
            flags[0] = false;
            string text = this.binder.GetParameterPrefix();
            int num = 0;
            builder.Append("UPDATE ").Append(this.binder.QuoteTableName(this.connection.GetTableName())).Append(" SET ");
            bool flag = true;
            // Key columns are held back so they go into WHERE after all SET columns, which keeps
            // parameter numbers sequential across both clauses.
            ResultList<int> keys = new ResultList<int>();
            int num2 = ColumnHelper.GetColumnCount(rows);
            for (int i = 0; i < num2; i++)
            {
                bool flag2 = ColumnHelper.IsIgnored(rows, i);
                if (!flag2)
                {
                    bool flag3 = ColumnHelper.IsPrimaryKey(this.connection, rows, i);
                    if (flag3)
                    {
                        keys.Add(i);
                    }
                    else
                    {
                        // flag stays true until the first SET column is written; it suppresses the
                        // leading comma and later records whether any SET column exists.
                        bool flag4 = !flag;
                        if (flag4)
                        {
                            builder.Append(", ");
                        }
                        SqlBuilder builder2 = builder.Append(ColumnHelper.QuoteIdentifier(this.binder, ColumnHelper.GetColumnName(rows, i)));
                        object[] array = new object[4];
                        array[0] = " = ";
                        array[1] = text;
                        array[2] = "p";
                        int num3 = 3;
                        int num4 = num;
                        num = num4 + 1;
                        array[num3] = num4;
                        builder2.Append(string.Concat(array));
                        indexes.Add(i);
                        flag = false;
                    }
                }
            }
            // Throws before returning any SQL, so updateCommand stays null and the next call tries
            // again.
            bool flag5 = keys.GetCount() <= 0;
            if (flag5)
            {
                throw ErrorFactory.Create("QueryException", "Primary keys are required to update cached rows.", new object[0]);
            }
            // No SET column was written, so the partial UPDATE text is discarded and replaced by a
            // key SELECT, flagged through flags[0]. Key numbering then starts at p0; for example,
            // a table whose only column is the key id becomes SELECT * FROM t WHERE id = Pp0.
            bool flag6 = flag;
            if (flag6)
            {
                flags[0] = true;
                builder.SetLength(0);
                builder.Append("SELECT * FROM ");
                builder.Append(this.binder.QuoteTableName(this.connection.GetTableName()));
            }
            // flag is reused here to suppress the first AND.
            flag = true;
            builder.Append(" WHERE ");
            for (int i = 0; i < keys.GetCount(); i++)
            {
                bool flag7 = !flag;
                if (flag7)
                {
                    builder.Append(" AND ");
                }
                int index = keys.Get(i);
                SqlBuilder builder2 = builder.Append(ColumnHelper.QuoteIdentifier(this.binder, ColumnHelper.GetColumnName(rows, index)));
                object[] array = new object[4];
                array[0] = " = ";
                array[1] = text;
                array[2] = "p";
                int num5 = 3;
                int num4 = num;
                num = num4 + 1;
                array[num5] = num4;
                builder2.Append(string.Concat(array));
                indexes.Add(index);
                flag = false;
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Lists each column and a matching placeholder named by that column's index. For example,
        /// three columns give INSERT INTO t (a, b, c) VALUES (Pp0, Pp1, Pp2), and indexes receives
        /// 0, 1, 2 in order.
        /// </summary>
        private string BuildInsertSql(IRowSet rows, ResultList<int> indexes)
        {
            int num = ColumnHelper.GetColumnCount(rows);
            SqlBuilder builder = new SqlBuilder();
            string text = this.binder.GetParameterPrefix();
            builder.Append("INSERT INTO ").Append(this.binder.QuoteTableName(this.connection.GetTableName())).Append(" (");
            for (int i = 0; i < num; i++)
            {
                bool flag = ColumnHelper.IsIgnored(rows, i);
                if (!flag)
                {
                    bool flag2 = i > 0;
                    if (flag2)
                    {
                        builder.Append(", ");
                    }
                    builder.Append(ColumnHelper.QuoteIdentifier(this.binder, ColumnHelper.GetColumnName(rows, i)));
                }
            }
            builder.Append(") VALUES (");
            // This second pass walks the same columns in the same order, so placeholder k lines up
            // with the k-th listed column and with the k-th entry of indexes.
            for (int i = 0; i < num; i++)
            {
                bool flag3 = ColumnHelper.IsIgnored(rows, i);
                if (!flag3)
                {
                    bool flag4 = i > 0;
                    if (flag4)
                    {
                        builder.Append(", ");
                    }
                    builder.Append(text + "p" + i);
                    indexes.Add(i);
                }
            }
            builder.Append(")");
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// The WHERE clause normally holds only primary-key columns. When the connection's
        /// expression is a PrimaryKey, every column is matched instead. Throws when no column was
        /// included, which covers a zero-column row set.
        /// </summary>
        private string BuildDeleteSql(IRowSet rows, ResultList<int> indexes)
        {
            int num = ColumnHelper.GetColumnCount(rows);
            SqlBuilder builder = new SqlBuilder();
            string text = this.binder.GetParameterPrefix();
            builder.Append("DELETE FROM ").Append(this.binder.QuoteTableName(this.connection.GetTableName())).Append(" WHERE ");
            int num2 = 0;
            bool flag = true;
            ISqlExpression expression = this.connection.GetExpression();
            // Evaluated once; when true it overrides the per-column key test for every column.
            bool flag2 = expression != null && expression is PrimaryKey;
            for (int i = 0; i < num; i++)
            {
                bool flag3 = ColumnHelper.IsPrimaryKey(this.connection, rows, i);
                if (flag3 || flag2)
                {
                    bool flag4 = !flag;
                    if (flag4)
                    {
                        builder.Append(" AND ");
                    }
                    builder.Append(ColumnHelper.QuoteIdentifier(this.binder, ColumnHelper.GetColumnName(rows, i))).Append(" = ").Append(text + "p" + num2++);
                    indexes.Add(i);
                    flag = false;
                }
            }
            bool flag5 = flag;
            if (flag5)
            {
                throw ErrorFactory.Create("QueryException", "Primary keys are required to update cached rows.", new object[0]);
            }
            string result = builder.ToString();
            return result;
        }
    }
    /// <summary>
    /// Static lookups on a row set's column metadata and on the binder's quoter, shared by all four
    /// statement builders.
    /// </summary>
    internal sealed class ColumnHelper
    {
        public static bool IsIgnored(IRowSet rows, int index)
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Unwraps a DateTimeValue to a DateTime; any other value is returned as it is.
        /// </summary>
        public static object GetValue(IRowSet rows, int index)
        {
            object obj = rows.GetValue(index);
            bool flag = obj is DateTimeValue;
            if (flag)
            {
                obj = ((DateTimeValue)obj).ToDateTime();
            }
            object result = obj;
            return result;
        }

        public static string GetColumnName(IRowSet rows, int index)
        {
            string result = rows.GetColumns()[index].GetName();
            return result;
        }

        /// <summary>
        /// The builders use this as the upper bound when indexing into GetColumns().
        /// </summary>
        public static int GetColumnCount(IRowSet rows)
        {
            int result = rows.GetRowCount();
            return result;
        }

        public static bool IsPrimaryKey(DatabaseConnection connection, IRowSet rows, int index)
        {
            bool result = rows.GetColumns()[index].IsPrimaryKey();
            return result;
        }

        /// <summary>
        /// Casts the column's type code directly to DbType, so the metadata must use DbType's
        /// numbering.
        /// </summary>
        public static System.Data.DbType GetDbType(IRowSet rows, int index)
        {
            System.Data.DbType result = (System.Data.DbType)rows.GetColumns()[index].GetDbType();
            return result;
        }

        /// <summary>
        /// Quoting rules come entirely from the binder's quoter, so every builder quotes column
        /// names the same way.
        /// </summary>
        public static string QuoteIdentifier(ParameterBinder binder, string name)
        {
            string result = binder.GetQuoter().Quote(name);
            return result;
        }
    }
}

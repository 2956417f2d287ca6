/*
 * Manages scratch tables whose names always carry a "#Temp" marker and bracket quoting. It issues
 * CREATE, DROP, INSERT and SELECT text through the context's SE call, using a Yx operation for
 * statements and a Yq operation for queries. When creating a table, each column's type is set
 * through GetSqlType if the MemoryTempDB setting is on, or through a Cx mapper otherwise, and date
 * and time columns are then forced to varchar. Inserts bind each non-null value as an @param
 * placeholder on the request bag. CopyRows chains create, insert and select so that an in-memory
 * row set can be filtered with SQL.
 */
using System;
using System.Data.Common;

namespace CertificateHelpers
{
    internal partial class TempTableManager : IRequestContext, IRestOperation
    {
        /// <summary>
        /// These three arrays are parallel by index. AppendResultInfo reads all three up to the
        /// length of this one, so they must stay the same length.
        /// </summary>
        public static string[] resultColumnNames = new string[]
        {
            "Success",
            "ErrorStatusCode",
            "ErrorMessage",
            "ErrorDescription"
        };

        public static string[] resultColumnTypes = new string[]
        {
            "Boolean",
            "INTEGER",
            "VARCHAR",
            "VARCHAR"
        };

        public static int[] resultColumnSizes = new int[]
        {
            -1,
            -1,
            2000,
            2000
        };

        private RequestContext context = null;

        /// <summary>
        /// Holds one request bag per TrackTransaction call, in call order.
        /// </summary>
        private RecordCollection<AttributeBag> transactions = new RecordCollection<AttributeBag>();

        public TempTableManager(RequestContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Each attribute that passes the !ValueHelper.xD test overrides the previous result. If
        /// several are set, the last in the order Insert, Update, Upsert, Delete wins, so
        /// DeleteSelect beats all the others.
        /// </summary>
        public static TempTableManager.OperationKind GetSelectKind(AttributeBag attributes)
        {
            TempTableManager.OperationKind result = TempTableManager.OperationKind.None;
            bool flag = !ValueHelper.xD(attributes.GetAttr("InsertSelect"));
            if (flag)
            {
                result = TempTableManager.OperationKind.InsertSelect;
            }
            flag = !ValueHelper.xD(attributes.GetAttr("UpdateSelect"));
            if (flag)
            {
                result = TempTableManager.OperationKind.UpdateSelect;
            }
            flag = !ValueHelper.xD(attributes.GetAttr("UpsertSelect"));
            if (flag)
            {
                result = TempTableManager.OperationKind.UpsertSelect;
            }
            flag = !ValueHelper.xD(attributes.GetAttr("DeleteSelect"));
            if (flag)
            {
                result = TempTableManager.OperationKind.DeleteSelect;
            }
            return result;
        }

        /// <summary>
        /// The four result-status columns come first, followed by the caller's columns. For
        /// example, two caller columns give six definitions, with the caller's at indexes 4 and 5.
        /// </summary>
        public ColumnDefinition[] AppendResultInfo(ColumnDefinition[] columns)
        {
            ColumnDefinition[] array = new ColumnDefinition[TempTableManager.resultColumnNames.Length + columns.Length];
            for (int i = 0; i < TempTableManager.resultColumnNames.Length; i++)
            {
                array[i] = new ColumnDefinition(TempTableManager.resultColumnNames[i], TempTableManager.resultColumnTypes[i], TempTableManager.resultColumnSizes[i]);
            }
            for (int i = 0; i < columns.Length; i++)
            {
                array[i + TempTableManager.resultColumnNames.Length] = columns[i];
            }
            // "LastResultInfo" becomes "[LastResultInfo#Temp]" through GetTempTableName. Errors
            // are not ignored here, so a failed create throws.
            ColumnDefinition[] result = this.CreateTable("LastResultInfo", array);
            return result;
        }

        public ColumnDefinition[] CreateTable(string tableName, ColumnDefinition[] columns)
        {
            ColumnDefinition[] result = this.CreateTableFromColumns(tableName, columns, null, false);
            return result;
        }

        /// <summary>
        /// Returns the column array only when the CREATE statement yields rows. It returns null
        /// when the name fails the xD test, or when the statement fails and ignoreErrors is true.
        /// </summary>
        public ColumnDefinition[] CreateTableFromColumns(string tableName, ColumnDefinition[] columns, Cx typeMapper, bool ignoreErrors)
        {
            ColumnDefinition[] result;
            try
            {
                // Without a mapper, a Cx built from two empty strings is used.
                bool flag = typeMapper == null;
                if (flag)
                {
                    typeMapper = new Cx("", "");
                }
                ColumnDefinition[] array = columns;
                for (int i = 0; i < array.Length; i++)
                {
                    ColumnDefinition column = array[i];
                    // A column's type is filled in only when its T() fails the xD test. A type
                    // already set is kept, apart from the date and time override below.
                    flag = ValueHelper.xD(column.T());
                    string sqlType;
                    if (flag)
                    {
                        // With MemoryTempDB on, the type comes from GetSqlType using the column's
                        // j(). Otherwise the mapper's Q receives j() and c().
                        flag = MarketoSetup.DefaultSettings.I("MemoryTempDB", false);
                        if (flag)
                        {
                            sqlType = TempTableManager.GetSqlType(column.j());
                        }
                        else
                        {
                            sqlType = typeMapper.Q(column.j(), column.c());
                        }
                        column.D(sqlType);
                    }
                    // Date, datetime and time columns get a varchar type no matter what was set
                    // before: varchar(40) for dates and datetimes, varchar(8) for times.
                    flag = (column.j().Equals("datetime") || column.j().Equals("date"));
                    if (flag)
                    {
                        column.D("varchar(40)");
                    }
                    else
                    {
                        flag = column.j().Equals("time");
                        if (flag)
                        {
                            column.D("varchar(8)");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while typing the columns becomes a MarketoException2 "SQLException",
                // whatever ignoreErrors says.
                throw new MarketoException2("SQLException", ValueHelper.jG(ex));
            }
            ColumnDefinition[] created = null;
            bool flag2 = !ValueHelper.xD(tableName);
            if (flag2)
            {
                tableName = this.GetTempTableName(tableName);
                TextBuilder builder = new TextBuilder();
                // Each clause is the bracket-quoted column name, a space, and the column's T(),
                // with ", " between clauses.
                for (int i = 0; i < columns.Length; i++)
                {
                    flag2 = (builder.w() > 0);
                    if (flag2)
                    {
                        builder.mN(", ");
                    }
                    builder.mN(string.Concat(new string[]
                    {
                        TempTableManager.QuoteIdentifier(columns[i].u()),
                        " ",
                        columns[i].T()
                    }));
                }
                flag2 = (builder.w() > 0);
                if (flag2)
                {
                    builder.s(0, "(");
                    builder.mN(")");
                }
                AttributeBag[] rows = this.ExecuteStatement("CREATE TABLE " + tableName + " " + builder.ToString(), ignoreErrors, false, this.context.pp());
                flag2 = (rows != null);
                if (flag2)
                {
                    created = columns;
                }
            }
            result = created;
            return result;
        }

        /// <summary>
        /// Null or empty types are treated as "string", then resolved to a .NET type through en.G.
        /// For example, typeof(int) maps to "INT" and typeof(TimeSpan) maps to "TIME". Any type not
        /// listed maps to "VARCHAR".
        /// </summary>
        private static string GetSqlType(string dataType)
        {
            bool flag = dataType == null || dataType.Length <= 0;
            if (flag)
            {
                dataType = "string";
            }
            Type type = en.G(dataType);
            flag = (type == typeof(byte));
            string result;
            if (flag)
            {
                result = "TINYINT";
            }
            else
            {
                flag = (type == typeof(bool));
                if (flag)
                {
                    result = "BIT";
                }
                else
                {
                    flag = (type == typeof(int));
                    if (flag)
                    {
                        result = "INT";
                    }
                    else
                    {
                        flag = (type == typeof(long));
                        if (flag)
                        {
                            result = "BIGINT";
                        }
                        else
                        {
                            flag = (type == typeof(double));
                            if (flag)
                            {
                                result = "DOUBLE";
                            }
                            else
                            {
                                flag = (type == typeof(DateTime));
                                if (flag)
                                {
                                    result = "TIMESTAMP";
                                }
                                else
                                {
                                    flag = (type == typeof(decimal));
                                    if (flag)
                                    {
                                        result = "DECIMAL";
                                    }
                                    else
                                    {
                                        flag = (type == typeof(TimeSpan));
                                        if (flag)
                                        {
                                            result = "TIME";
                                        }
                                        else
                                        {
                                            result = "VARCHAR";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Errors are not ignored, so a failed DROP throws. False is returned only when the name
        /// fails the xD test or SE returns null.
        /// </summary>
        public bool DropTable(string tableName)
        {
            bool flag = false;
            bool flag2 = !ValueHelper.xD(tableName);
            if (flag2)
            {
                tableName = this.GetTempTableName(tableName);
                AttributeBag[] rows = this.ExecuteStatement("DROP TABLE " + tableName, false, false, this.context.pp());
                flag2 = (rows == null);
                if (flag2)
                {
                    flag = false;
                }
                else
                {
                    flag = true;
                }
            }
            bool result = flag;
            return result;
        }

        public bool InsertRow(string tableName, ColumnDefinition[] columns, string[] values)
        {
            bool result = this.InsertRowInternal(tableName, columns, values, false);
            return result;
        }

        /// <summary>
        /// Nothing runs unless values is non-empty and matches columns in length. Null values are
        /// left out of both the column list and the placeholder list.
        /// </summary>
        public bool InsertRowInternal(string tableName, ColumnDefinition[] columns, string[] values, bool ignoreErrors)
        {
            bool flag = false;
            bool flag2 = !ValueHelper.xD(tableName) && values.Length > 0 && values.Length == columns.Length;
            if (flag2)
            {
                TextBuilder builder = new TextBuilder();
                tableName = this.GetTempTableName(tableName);
                builder.mN("INSERT INTO " + tableName + " (");
                bool flag3 = true;
                // flag3 marks the first included item so that ", " goes only between items.
                for (int i = 0; i < columns.Length; i++)
                {
                    flag2 = (values[i] != null);
                    if (flag2)
                    {
                        flag2 = !flag3;
                        if (flag2)
                        {
                            builder.mN(", ");
                        }
                        else
                        {
                            flag3 = false;
                        }
                        builder.mN(TempTableManager.QuoteIdentifier(columns[i].u()));
                    }
                }
                builder.mN(") VALUES (");
                flag3 = true;
                // Placeholders keep the original index. For values "a", null, "c" the statement
                // names columns 1 and 3 with "@param1" and "@param3". SetParameters skips the same
                // null, so the names line up.
                for (int i = 0; i < values.Length; i++)
                {
                    flag2 = (values[i] != null);
                    if (flag2)
                    {
                        flag2 = !flag3;
                        if (flag2)
                        {
                            builder.mN(", ");
                        }
                        else
                        {
                            flag3 = false;
                        }
                        builder.mN("@param" + (i + 1));
                    }
                }
                builder.mN(")");
                AttributeBag request = this.context.pp();
                // Parameters are set on the same bag that ExecuteStatement then fills with the
                // query text.
                this.SetParameters(request, values, columns);
                AttributeBag[] rows = this.ExecuteStatement(builder.ToString(), ignoreErrors, false, request);
                flag2 = (rows != null);
                if (flag2)
                {
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// columnList and where are placed into the SQL text as given. The WHERE clause is added
        /// only when where passes the !xD test.
        /// </summary>
        public AttributeBag[] SelectRows(string tableName, string where, string columnList, bool ignoreErrors)
        {
            tableName = this.GetTempTableName(tableName);
            AttributeBag[] result = this.ExecuteStatement(string.Concat(new string[]
            {
                "SELECT ",
                columnList,
                " FROM ",
                tableName,
                ValueHelper.xD(where) ? "" : (" WHERE " + where)
            }), ignoreErrors, true, this.context.pp());
            return result;
        }

        public AttributeBag[] SelectAll(string tableName, string where, bool ignoreErrors)
        {
            AttributeBag[] result = this.SelectRows(tableName, where, "*", ignoreErrors);
            return result;
        }

        /// <summary>
        /// Creates a temp table from the schema's "ColumnName", "DataType" and "ColumnSize" values,
        /// with ValueHelper.O defaulting the size to 0. It inserts every source row, then returns
        /// the rows that the optional where selects. Create, insert and select all run with
        /// ignoreErrors set, so failures lead to missing rows or an empty list rather than an
        /// exception.
        /// </summary>
        public ItemList<AttributeBag> CopyRows(ItemList<AttributeBag> sourceRows, ItemList<AttributeBag> schema, string tableName, string where, Cx typeMapper)
        {
            ColumnDefinition[] array = new ColumnDefinition[schema.P()];
            for (int j = 0; j < schema.P(); j++)
            {
                string dataType = schema.T(j).GetAttr("DataType");
                array[j] = new ColumnDefinition(schema.T(j).GetAttr("ColumnName"), dataType, ValueHelper.O(schema.T(j).GetAttr("ColumnSize"), 0));
            }
            this.CreateTableFromColumns(tableName, array, typeMapper, true);
            ItemEnumerator<AttributeBag> enumerator = sourceRows.H();
            try
            {
                while (enumerator.MoveNext())
                {
                    AttributeBag row = enumerator.Current;
                    string[] values = new string[array.Length];
                    for (int j = 0; j < array.Length; j++)
                    {
                        // Each value is read from the source row under ValueHelper.xE of the
                        // column name, taking index 0. A missing value that comes back null is
                        // left out of the insert.
                        values[j] = row.GetAttr(ValueHelper.xE(array[j].u()), 0);
                    }
                    this.InsertRowInternal(tableName, array, values, true);
                }
            }
            finally
            {
                bool flag = enumerator != null;
                if (flag)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            // A failed select gives null, and the method then returns an empty list.
            AttributeBag[] selected = this.SelectAll(tableName, where, true);
            // With no source rows there is no paging token; otherwise the paging token from the
            // last source row moves to the last result row.
            string nextPage = sourceRows.P() > 0 ? sourceRows.T(sourceRows.P() - 1).GetAttr("rows@next") : null;
            ItemList<AttributeBag> list = new ItemList<AttributeBag>();
            bool flag2 = selected != null && selected.Length > 0;
            if (flag2)
            {
                for (int j = 0; j < selected.Length; j++)
                {
                    list.Add(selected[j]);
                }
                ((FqP)list.T(list.P() - 1)).j(true);
                list.T(list.P() - 1).SetAttr("rows@next", nextPage);
                ((FqP)list.T(list.P() - 1)).j(false);
            }
            ItemList<AttributeBag> result = list;
            return result;
        }

        /// <summary>
        /// Appends "#Temp" unless the name already contains it, compared case-insensitively. It
        /// then bracket-quotes the name unless it is already one valid bracketed identifier. For
        /// example, "orders" becomes "[orders#Temp]", while "[orders]" becomes "[orders]#Temp",
        /// which no longer ends in "]" and so is quoted to "[[orders]]#Temp]".
        /// </summary>
        private string GetTempTableName(string tableName)
        {
            bool flag = tableName.ToLower().IndexOf("#Temp".ToLower()) == -1;
            if (flag)
            {
                tableName += "#Temp";
            }
            // A name counts as already quoted only if it starts with "[", ends with "]", and has
            // no lone "]" inside once escaped "]]" pairs are removed.
            flag = !(tableName.Length > 1 && tableName.IndexOf('[') == 0 && tableName.LastIndexOf(']') == tableName.Length - 1 && tableName.Substring(1, tableName.Length - 2).Replace("]]", "").IndexOf(']') == -1);
            if (flag)
            {
                tableName = TempTableManager.QuoteIdentifier(tableName);
            }
            return tableName;
        }

        /// <summary>
        /// Doubles every "]" so it cannot end the identifier early. For example, "a]b" becomes
        /// "[a]]b]", and null gives "[]".
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Returns the rows from SE, or null when a MarketoException2 is caught and ignoreErrors is
        /// true. Any other exception type propagates whatever the flag says.
        /// </summary>
        private AttributeBag[] ExecuteStatement(string sql, bool ignoreErrors, bool isSelect, AttributeBag request)
        {
            AttributeBag[] rows = null;
            try
            {
                ConnectorBase operation = null;
                if (isSelect)
                {
                    operation = new Yq();
                }
                else
                {
                    operation = new Yx();
                }
                // The SQL and an empty "connection" value are written onto the passed bag, which
                // is then given to SE.
                request.SetAttr("query", sql);
                request.SetAttr("connection", "");
                rows = ((Fba)this.context).SE(operation, request);
            }
            catch (MarketoException2 ex)
            {
                bool flag = !ignoreErrors;
                if (flag)
                {
                    throw ex;
                }
            }
            AttributeBag[] result = rows;
            return result;
        }

        /// <summary>
        /// Removes the paramname, paramvalue and paramtype values already on the bag. It then adds
        /// one name, value and type for each non-null value, naming them "param" plus the 1-based
        /// index to match the placeholders built in InsertRowInternal.
        /// </summary>
        private void SetParameters(AttributeBag request, string[] values, ColumnDefinition[] columns)
        {
            bool flag = values != null;
            if (flag)
            {
                request.ClearAttrs("paramname");
                request.ClearAttrs("paramvalue");
                request.ClearAttrs("paramtype");
                for (int i = 0; i < values.Length; i++)
                {
                    flag = (values[i] != null);
                    if (flag)
                    {
                        request.SetAttr("paramname#", "param" + (i + 1));
                        request.SetAttr("paramvalue#", values[i]);
                        request.SetAttr("paramtype#", columns[i].j());
                    }
                }
            }
        }

        /// <summary>
        /// Copies the context's pd() into the request bag through ValueHelper.V before storing the
        /// bag in transactions.
        /// </summary>
        public void TrackTransaction(RequestContext requestContext)
        {
            AttributeBag request = requestContext.pp();
            ValueHelper.V(requestContext.pd(), request, false);
            this.transactions.Add(request);
        }
    }
}

/*
 * Row source for a cross-apply table function whose settings are packed as literal values into one
 * argument list. OnBind reads that list once to build a SELECT text. Each later CreateDescriptors
 * or OpenCursor call re-parses the text, swaps in the current source row's argument values as
 * constants, and runs it through a TableFunctionRewriter over a StubExecutionHost.
 * CreateDescriptors asks for column metadata in mode 2 and OpenCursor for rows in mode 0, while
 * ReadValue wraps each cell with its column's type. OnBind must run before the other calls, since
 * they rely on sqlText, parameters, columnCount and argumentCount.
 */
using System;
using System.Data;

namespace DataProvider
{
    class CrossApplyQuery : RowSourceBase
    {
        public static String TableValueMarker = "CA_TABLEVALUE";
        /// <summary>
        /// Message used by both exceptions that GetLiteralArgument throws.
        /// </summary>
        public static String CrossApplyError = "Cross apply function error";
        private String sqlText;
        private IStatementBuilder builder;
        private TypedValueList parameters;
        /// <summary>
        /// Set in OnBind; together with columnCount it fixes where in the source row BuildStatement
        /// reads the argument values.
        /// </summary>
        private int argumentCount;
        private int columnCount;
        private IDatabaseEx database;
        private ICompilationContext context;

        public CrossApplyQuery(String name, IExpression expression, ICompilationContext compilationContext) : base(name, expression)
        {
            this.database = compilationContext.GetLogger();
            this.context = compilationContext;
            // All statement building and table creation in this class goes through this builder.
            this.builder = new TableFunctionRewriter(this.database, new StubExecutionHost());
        }

        /// <summary>
        /// Returns the argument at index as an element, throwing CrossApplyError when aw() is not
        /// greater than index or when that argument is not a literal.
        /// </summary>
        private IElement GetLiteralArgument(int index)
        {
            if (this.aw() <= index)
            {
                throw new System.Exception(CrossApplyError);
            }
            IExpression argument = (IExpression)Xy(index);
            if (!argument.IsLiteral())
            {
                throw new System.Exception(CrossApplyError);
            }
            IElement element = (IElement)argument;
            return element;
        }

        /// <summary>
        /// Rebuilds the statement for the current source row. The argumentCount values start at row
        /// position columnCount + 2, mirroring OnBind's layout, so with two columns and one
        /// argument the single value is read from position 4. They replace the argument list found
        /// under the parsed tree, each wrapped as a constant carrying the element's depth and
        /// value, before the statement is normalized with the ColumnNames.cjd names and turned into
        /// a table handle.
        /// </summary>
        private EvdeFenStatement BuildStatement()
        {
            IOrderedChildren row = GetSourceRow(null);
            IElement[] values = new IElement[argumentCount];
            for (int i = 0; i < argumentCount; ++i)
            {
                int position = i + columnCount + 2;
                values[i] = row.GetAt(position);
            }
            ParsedStatement statement = ParsedStatement.ParseSingle(sqlText);
            if (null != values)
            {
                CsvDialect dialect = statement.GetNode().GX().bq();
                ItemList2<Expression> arguments = dialect.q().GP();
                // Any entries parsed from sqlText are dropped here, so the list ends up holding
                // exactly argumentCount constants in row order.
                arguments.Clear();
                for (int i = 0; i < values.Length; ++i)
                {
                    IElement value = values[i];
                    Object raw = value.GetValue();
                    ConstantWrapper constant = new ConstantWrapper(new ValueExpression(new SqlValue(value.GetDepth(), raw, null)));
                    arguments.Add(constant);
                }
            }
            String[] names = ColumnNames.cjd;
            ColumnNames columnNames = ColumnNames.U(names);
            ParsedStatement.NormalizeAndLog(statement, this.database, columnNames);
            EvdeFenStatement result = this.builder.CreateTableHandle(new NamedItem(statement, 1));
            return result;
        }

        /// <summary>
        /// The packed list is laid out as the column count, that many column names, the argument
        /// count, that many argument slots, then the table text. With columnCount 2 and
        /// argumentCount 1, position goes 0, then 3 for the argument count, then 5 for the table
        /// text. Positions 1 and 2 hold the column names, and position 4 is the argument slot,
        /// which is not read here.
        /// </summary>
        protected override void OnBind(ICompilationContext compilationContext)
        {
            this.parameters = compilationContext.GetHandles();
            int position = 0;
            IElement columnCountArgument = this.GetLiteralArgument(position);
            this.columnCount = (int)columnCountArgument.GetValue();
            position += columnCount + 1;
            IElement argumentCountArgument = GetLiteralArgument(position);
            this.argumentCount = (int)argumentCountArgument.GetValue();
            position += argumentCount + 1;
            IElement tableArgument = GetLiteralArgument(position);
            String tableText = (String)tableArgument.GetValue();
            // Produces text such as "SELECT a,b FROM #dummy" with the table text appended right
            // after "#dummy" and nothing in between.
            SqlBuilder sql = new SqlBuilder("SELECT ");
            for (int i = 0; i < columnCount; ++i)
            {
                if (i > 0)
                {
                    sql.NM(",");
                }
                IElement columnArgument = GetLiteralArgument(i + 1);
                String columnName = (String)columnArgument.GetValue();
                sql.NM(columnName);
            }
            sql.NM(" FROM ").NM("#dummy");
            sql.NM(tableText);
            sqlText = sql.ToString();
        }

        /// <summary>
        /// Runs the statement in mode 2 and turns each returned column into an ExtendedSettings
        /// descriptor. Each descriptor carries the column's id, password and unit name, and the
        /// table name read from the statement's tree in both name slots. A null result or a null
        /// column list yields an empty array. When a result exists, RP() is called on it in the
        /// finally block even if the conversion throws.
        /// </summary>
        protected override ConnectionSettings5[] CreateDescriptors()
        {
            EvdeFenStatement statement = BuildStatement();
            CsvDialect dialect = statement.ww().r().GetNode().GX().bq();
            String tableName = dialect.l();
            ResultSet result = this.builder.CreateTable(statement, this.parameters, 2);
            ConnectionSettings5[] descriptors;
            if (result == null)
            {
                descriptors = new ConnectionSettings5[0];
            }
            else
            {
                try
                {
                    ConnectionSettings5[] columns = result.Rc();
                    if (columns == null)
                    {
                        descriptors = new ConnectionSettings5[0];
                    }
                    else
                    {
                        ConnectionSettings5[] converted = new ConnectionSettings5[columns.Length];
                        for (int i = 0; i < columns.Length; ++i)
                        {
                            ConnectionSettings5 column = columns[i];
                            ConnectionSettings5 descriptor = ExtendedSettings.FromSettings(column.GetId(), tableName, tableName, column.GetPassword(), column.GetUnitName(), column);
                            converted[i] = descriptor;
                        }
                        descriptors = converted;
                    }
                }
                finally
                {
                    result.RP();
                }
            }
            return descriptors;
        }

        protected override ResultSet OpenCursor(IChildCollection row)
        {
            EvdeFenStatement statement = BuildStatement();
            ResultSet result = this.builder.CreateTable(statement, this.parameters, 0);
            return result;
        }

        /// <summary>
        /// Takes the type code from the column metadata at index via GetPort, reads the raw cell
        /// with that type, and wraps both with the context's IsActive flag.
        /// </summary>
        protected override IElement ReadValue(ResultSet resultSet, int index)
        {
            int type = resultSet.Rc()[index].GetPort();
            Object raw = resultSet.eP(index, type);
            IElement value = new ValueHolder2(raw, type, this.context.IsActive());
            return value;
        }
    }


    /// <summary>
    /// Host with no behaviour: each query method returns null, zero, false or an empty array, and
    /// each void method does nothing.
    /// </summary>
    sealed class StubExecutionHost : IStatementBuilder
    {

        public IStatementBuilder GetInner()
        {
            return null;
        }

        public int GetTransactionDepth()
        {
            return 0;
        }

        public bool IsRoot()
        {
            return false;
        }

        public ProviderEntry[] GetDatabases()
        {
            return new ProviderEntry[0];
        }

        public FieldGroup[] GetSchemas(String catalog)
        {
            return new FieldGroup[0];
        }

        public ColumnKey[] GetTables(String catalog, String schema, String table, String[] types)
        {
            return new ColumnKey[0];
        }

        public ConnectionSettings5[] GetColumns(String catalog, String schema, String table, String column)
        {
            return new ConnectionSettings5[0];
        }

        public ConnectionDescriptor[] GetIndexes(String catalog, String schema, String table)
        {
            return new ConnectionDescriptor[0];
        }

        public ColumnDescriptor3[] GetProcedures(String catalog, String schema, String procedure, int kind)
        {
            return new ColumnDescriptor3[0];
        }

        public ParameterDescriptor[] GetKeys(String catalog, String schema, String table)
        {
            return new ParameterDescriptor[0];
        }

        public SchemaEntry[] GetSequences(String catalog, String schema, String table)
        {
            return new SchemaEntry[0];
        }

        public ColumnInfo2[] GetConstraints(String catalog, String schema, String table)
        {
            return new ColumnInfo2[0];
        }

        public SchemaEntry[] GetTriggers(String catalog, String schema, String table)
        {
            return new SchemaEntry[0];
        }

        public ColumnInfo2[] GetUniqueKeys(String catalog, String schema, String table)
        {
            return new ColumnInfo2[0];
        }

        public EvdeFenStatement CreateTableHandle(NamedItem item)
        {
            return null;
        }

        public DescriptorSet BeginScope(EvdeFenStatement statement)
        {
            return null;
        }

        public ResultSet CreateTable(EvdeFenStatement statement, TypedValueList values, int mode)
        {
            return null;
        }

        public void Open()
        {
        }

        public void Initialize()
        {
        }

        public void Close()
        {
        }

        public void Reset3()
        {
        }

        public void SetAutoCommit(bool autoCommit)
        {
        }

        public void BeginTransaction()
        {
        }

        public void Commit()
        {
        }

        public void Rollback()
        {
        }

        public void SetTimeout(int timeout)
        {
        }

        public void Attach(EvdeFenStatement statement)
        {
        }
    }
}

/*
 * Writes rows into a ResultTable, either from the literal or parameter values of an insert or from
 * the rows of a SELECT it runs. PrepareConverters must run before InsertRows, because FormatValue
 * indexes the converter array that it creates. Values are formatted with the connection's culture
 * and server formats, and every row is sized to the table's column count.
 */
namespace QueryRewriting
{
    using System;
    using System.Data;
    using System.Data.Odbc;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    
    internal sealed class TempTableWriter
    {
        private readonly Connection connection;
        private readonly ResultTable table;
        /// <summary>
        /// One slot per insert column, null where no conversion applies.
        /// </summary>
        private ValueConverter[] converters;
        /// <summary>
        /// Read once from the connection string builder when the writer is created.
        /// </summary>
        private readonly CultureInfo culture;

        public TempTableWriter(Connection connection, ResultTable table)
        {
            this.connection = connection;
            this.table = table;
            this.culture = this.connection.GetConnectionStringBuilder().U();
        }
        
        /// <summary>
        /// Every slot stays null when existingColumns is null. A slot is filled only when all four
        /// hold: the column is not bound from a parameter (Tz() is false), its literal value is a
        /// string, its name exists in the metadata, and its type code m() is 5, 6, 7, 8, 15 or 17.
        /// </summary>
        public void PrepareConverters(ExpressionList<Expression2> columns, ColumnInfo2[] existingColumns)
        {
            int count = columns.l();
            this.converters = new ValueConverter[count];

            if (null != existingColumns) {
                // Three contexts are cloned from the bulk, regular and default commands, and all
                // of them truncate scale. Only the first gets the server's formats, and an empty
                // format leaves its setting unchanged.
                ValueConverter2 metadataCreationContext = connection.CreateBulkCommand().Clone();
                metadataCreationContext.SetTruncateScale(true);

                FormatOptions idManager = this.connection.GetServerOptions();
                metadataCreationContext.SetDateTimeFormat(idManager.FractionalFormat);
                if (false == StringUtil2.CZ(idManager.TimeFormat))
                    metadataCreationContext.SetDateFormat(idManager.TimeFormat);
                if (false == StringUtil2.CZ(idManager.TimestampFormat))
                    metadataCreationContext.SetTimeFormat(idManager.TimestampFormat);

                ValueConverter2 catalogMetadataCreationContext = connection.CreateCommand().Clone();
                catalogMetadataCreationContext.SetTruncateScale(true);

                ValueConverter2 schemaMetadataCreationContext = connection.CreateDefaultCommand().Clone();
                schemaMetadataCreationContext.SetTruncateScale(true);

                ColumnList2 columnMetadataInfo = new ColumnList2(existingColumns);

                for (int i = 0; i < count; i++) {
                    Expression2 column = columns.t(i);

                    if (column.Tz() == false && column.l().k() is String) {
                        if (columnMetadataInfo.Y(column.F())) {
                            ColumnInfo2 columnMetadata =
                                columnMetadataInfo.ColumnByName(column.F());
                            int m = columnMetadata.m();

                            if ((7 == m) || (8 == m) || (15 == m) || (6 == m)
                                    || (5 == m) || (17 == m)) {
                                this.converters[i] = new ValueConverter(
                                    metadataCreationContext,
                                    catalogMetadataCreationContext,
                                    schemaMetadataCreationContext, m,
                                    columnMetadata.U());
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Each literal row becomes a RowValues of table width, and each value goes to the table
        /// index of its column name. Names the table lacks are skipped. Parameter columns consume
        /// bound parameters in order across all rows: with two rows of one parameter each, row 1
        /// uses parameter 0 and row 2 uses parameter 1. The return value is the number of rows
        /// given.
        /// </summary>
        public int InsertRows(ExpressionList<Expression2> columns, ExpressionList<Expression[]> rows, BindParameterList parameters)
        {
            FormatOptions idManager = this.connection.GetServerOptions();
            
            int uidFormat = QueryValidator2.GetNullHandlingFlags(connection, 1);
            int tableLength = table.k();

            int argIdx = 0;
            
            using (ListEnumerator<Expression[]> rowIterator = rows.c())
            {
                while (rowIterator.MoveNext())
                {
                    Expression[] row = rowIterator.Current;
                    RowValues row1 = new RowValues(tableLength);
                    row1.R(tableLength);

                    for (int i = 0; i < columns.l(); i++)
                    {
                        Expression2 g = columns.t(i);

                        Object value;
                        if (g.Tz())
                        {
                            // Running out of parameters, or finding a null entry, fails with the
                            // parameter's variable name.
                            if (argIdx >= parameters.l())
                            {
                                throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode) 4, "Unable to bind the parameter: {0}.", new Object[] { ((VariableExpression) g.TM()).GetName() });
                            }

                            BindParameter p = parameters.t(argIdx++);

                            if (p == null)
                            {
                                throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode) 4, "Unable to bind the parameter: {0}.", new Object[] { ((VariableExpression) g.TM()).GetName() });
                            }

                            Object obj = p.GetValue();

                            // Stream values are stored as they are; any other value is converted
                            // with the server formats and the writer's culture.
                            if (obj is StreamAdapter)
                            {
                                value = obj;
                            }
                            else
                            {
                                value = SqlValue.b(obj, (String) null, idManager, culture);
                            }
                        }
                        else
                        {
                            value = this.FormatValue(row[i].Ta(), i);
                        }

                        int index = table.m(g.F());
                        if (index != -1)
                        {
                            // Every value passes through the null handling chosen by
                            // GetNullHandlingFlags(connection, 1) before it is stored.
                            row1.W(index, QueryValidator2.ApplyNullHandling(value, uidFormat));
                        }
                    }
                    
                    table.F(row1);
                }
            }
            
            return rows.l();
        }
        
        /// <summary>
        /// Runs the SELECT on the connection with the given parameters and copies each returned row
        /// into the table by position, reading values with GetItemPair(i, 16). The column count is
        /// checked against the table width on every row. A mismatch throws before that row is
        /// written, and rows already added stay in the table.
        /// </summary>
        public int InsertFromSelect(ColumnSetNode select, BindParameterList parameters)
        {
            QueryExecutor2 insertFromSelect = new DefaultConnectionResult().oM(connection, new ICommandText((QueryNode) select));
            IItemCollection selectStatementAdapter = insertFromSelect.ExecuteStatement(parameters);

            int rowCount = 0;

            while (selectStatementAdapter.IsReadOnly())
            {
                ExpressionList<Expression2> parameterizedColumns = this.ExpandColumns(select);

                if (parameterizedColumns.l() != table.k())
                {
                    throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode) 4, "The query column count doesn't match the column count in the #TEMP table", new Object[0]);
                }

                RowValues insertedRow = new RowValues(table.k());
                insertedRow.R(table.k());

                for (int i = 0; i < parameterizedColumns.l(); i++)
                {
                    String value = (String) selectStatementAdapter.GetItemPair(i, 16);
                    insertedRow.W(i, value);
                }

                table.F(insertedRow);
                rowCount++;
            }
            
            return rowCount;
        }
        
        /// <summary>
        /// Kind 1 gives null. A string value with a converter is normalised when its kind is 4 and
        /// reformatted otherwise. Every other case is formatted through E with the writer's
        /// culture.
        /// </summary>
        private String FormatValue(SqlValue d, int e)
        {
            object g = d.k();
            
            String result;
            if (d.c() == (ValueKind) 1)
            {
                result = null;
            }
            else if (g is String)
            {
                if (this.converters[e] != null)
                {
                    if (d.c() == (ValueKind) 4)
                    {
                        result = this.converters[e].Normalize((String) g);
                    }
                    else
                    {
                        result = this.converters[e].ReadAndFormat((String) g);
                    }
                }
                else
                {
                    result = d.E((String) null, culture);
                }
            }
            else
            {
                result = d.E((String) null, culture);
            }
            
            return result;
        }
        
        /// <summary>
        /// Replaces each wildcard with one column reference per table column and passes other items
        /// through. The columns come from this writer's own table when NameNormalizer.Y accepts
        /// W(), and otherwise from the catalog lookup of the SELECT's table. For example, SELECT *,
        /// x over a three-column table expands to four items.
        /// </summary>
        private ExpressionList<Expression2> ExpandColumns(ColumnSetNode d)
        {
            ExpressionList<Expression2> result = new ExpressionList<Expression2>();

            ExpressionList<Expression2> orderedParameterList = d.Th();

            for (int i = 0; i < orderedParameterList.l(); i++)
            {
                Expression2 parameterizedColumn = orderedParameterList.t(i);

                if (parameterizedColumn is WildcardExpression)
                {
                    ColumnInfo2[] metaDSColumns;
                    
                    if (NameNormalizer.Y(((QueryNode) d).W()))
                    {
                        metaDSColumns =
                            this.table.p();
                    }
                    else
                    {
                        SelectQuery tableFromCatalog = d.Tv();
                        metaDSColumns =
                            this.connection.GetProcedures(tableFromCatalog.GetCatalog(), tableFromCatalog.GetSchema(),
                                      tableFromCatalog.GetName());
                    }

                    foreach (ColumnInfo2 column in metaDSColumns)
                    {
                        result.Add(new ColumnReference(column.J()));
                    }
                }
                else
                {
                    result.Add(parameterizedColumn);
                }
            }
            
            return result;
        }
    }
}

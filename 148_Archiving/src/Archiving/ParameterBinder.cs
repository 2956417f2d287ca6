/*
 * Fills a session temp table with rows for an insert. Initialize chooses, for each inserted
 * column, a ValueConverter when the column holds a string literal aimed at a table column of
 * certain types. BindParameters builds one row per VALUES tuple, taking parameter values in order
 * and formatting literals through those converters. CopyIntoTempTable instead runs a query and
 * copies each result row as text. Initialize must run before BindParameters, because ToStorageText
 * indexes the converters array by column position.
 */
namespace Archiving {
    using System;
    
    internal sealed class ParameterBinder
    {
        private readonly EvdeFenConnection connection;
        private readonly TempTable tempTable;
        /// <summary>
        /// One slot per inserted column, in insert-list order; a slot is null where no conversion
        /// applies.
        /// </summary>
        private ValueConverter[] converters;
        /// <summary>
        /// Taken from the connection settings at construction and used when formatting values as
        /// text.
        /// </summary>
        private readonly System.Globalization.CultureInfo culture;
        
        public ParameterBinder(EvdeFenConnection connection, TempTable tempTable) {
            this.connection = connection;
            this.tempTable = tempTable;
            this.culture = this.connection.GetSettings().GetCulture();
        }
        
        public void Initialize(BufferList<Clause> columns, ColumnDefinition[] tableColumns) {
            int n = columns.GetCount();
            this.converters = new ValueConverter[n];
            // Without table column definitions, every slot stays null and no converters are
            // created.
            bool condition = tableColumns == null;
            if (!condition) {
                // The read-cache converter is lenient and uses the connection's time zone; a date
                // or date-time format is applied only when that setting is not blank.
                DataValue readConverter = this.connection.GetReadCache().CreateConverter();
                readConverter.SetLenient(true);
                Settings settings = this.connection.GetConnectionInfo();
                readConverter.SetTimeZone(settings.TimeZone);
                condition = StringUtil.IsBlank(settings.DateFormat);
                if (!condition) {
                    readConverter.SetDateFormat(settings.DateFormat);
                }
                condition = StringUtil.IsBlank(settings.DateTimeFormat);
                if (!condition) {
                    readConverter.SetDateTimeFormat(settings.DateTimeFormat);
                }
                DataValue writeConverter = this.connection.GetWriteCache().CreateConverter();
                writeConverter.SetLenient(true);
                DataValue plainConverter = this.connection.GetEmptyCache().CreateConverter();
                plainConverter.SetLenient(true);
                ColumnCollection definitions = new ColumnCollection(tableColumns);
                int i = 0;
                for (i = 0; i < n; i++) {
                    Clause column = columns.Get(i);
                    // Only non-parameter columns whose literal value is a string are considered; a
                    // column not found in the table definitions keeps a null slot.
                    condition = column.IsParameter() || !(column.GetLiteral().GetValue() is string);
                    if (!condition) {
                        condition = !((IndexedList<ColumnDefinition>)definitions).ContainsKey(column.GetName());
                        if (!condition) {
                            ColumnDefinition definition = definitions.GetColumnByName(column.GetName());
                            // The definition's Precision() value serves as the data type code and
                            // Rank() as the scale.
                            int dataType = definition.Precision();
                            // Converters are created only for the listed type codes; other types
                            // keep null and are formatted by the constant itself.
                            condition = 7 != dataType && 8 != dataType && 15 != dataType && 6 != dataType && 5 != dataType && 17 != dataType;
                            if (!condition) {
                                // Argument order sets roles: read-cache converter formats,
                                // write-cache converter parses raw text, empty-cache converter
                                // parses database text.
                                this.converters[i] = new ValueConverter(readConverter, writeConverter, plainConverter, dataType, definition.Rank());
                            }
                        }
                    }
                }
            }
        }
        
        public int BindParameters(BufferList<Clause> columns, BufferList<Expression[]> rows, CommandParameterList parameters) {
            Settings settings = this.connection.GetConnectionInfo();
            // The storage mode is looked up once and applied to every stored value.
            int storageMode = ValueHelper.GetStorageMode(this.connection, 1);
            int columnCount = this.tempTable.GetColumnCount();
            Expression[] values;
            CookieCollection row;
            int parameterIndex = 0;
            int i;
            Clause column;
            object value;
            CommandParameter parameter;
            object raw;
            int index;
            bool condition;
            BufferEnumerator<Expression[]> rowEnum = rows.GetIterator();
            try {
                while (rowEnum.MoveNext()) {
                    values = rowEnum.Current;
                    // Each row is sized to the temp table's column count, so temp columns not in
                    // the insert list stay unset.
                    row = new CookieCollection(columnCount);
                    row.SetCount(columnCount);
                    // Parameters are used in order across the column list. parameterIndex continues
                    // across rows, so each row binds the parameters that follow the previous row's.
                    for (i = 0; i < columns.GetCount(); i++) {
                        column = columns.Get(i);
                        condition = !column.IsParameter();
                        if (!condition) {
                            // Running out of parameters throws, naming the parameter; so does a
                            // null entry in the list.
                            condition = parameterIndex < parameters.GetCount();
                            if (!condition) {
                                throw ErrorFactory3.Create(ErrorCode.General, "Unable to bind the parameter: {0}.", new object[] {
                                        ((ParameterExpression)column.GetExpression()).GetName()
                                    });
                            }
                            parameter = parameters.Get(parameterIndex++);
                            condition = !(parameter == null);
                            if (!condition) {
                                throw ErrorFactory3.Create(ErrorCode.General, "Unable to bind the parameter: {0}.", new object[] {
                                        ((ParameterExpression)column.GetExpression()).GetName()
                                    });
                            }
                            raw = parameter.GetValue();
                            // ByteBlob values are stored as they are, while anything else is
                            // formatted to text with the connection settings and culture.
                            condition = !(raw is ByteBlob);
                            if (!condition) {
                                value = raw;
                            }
                            else {
                                value = AggregateCall.FormatValue(raw, null, settings, this.culture);
                            }
                        }
                        else {
                            // Literals are read from values[i], so each tuple must supply an
                            // expression at every column position.
                            value = ToStorageText(values[i].GetConstant(), i);
                        }
                        index = this.tempTable.GetColumnIndex(column.GetName());
                        // A column the temp table does not have is not stored; its value is still
                        // computed and its parameter still consumed.
                        condition = index == -1;
                        if (!condition) {
                            row.Set(index, ValueHelper.ToStorageValue(value, storageMode));
                        }
                    }
                    this.tempTable.AddRow(row);
                }
            }
            finally {
                condition = rowEnum == null;
                if (!condition) {
                    ((IDisposable)rowEnum).Dispose();
                }
            }
            // Returns the number of tuples, not parameters consumed. Example: two parameter
            // columns over three rows use six parameters and return 3.
            int count = rows.GetCount();
            return count;
        }
        
        public int CopyIntoTempTable(QueryBlock query, CommandParameterList parameters) {
            // The query is wrapped as its own statement through ExecutionPlanner and executed with
            // the given parameters.
            CacheStatementBase plan = new ExecutionPlanner().CreateStatement(this.connection, new SqlStatement((SqlStatement2)query));
            CacheReader reader = plan.ExecuteQuery(parameters);
            int count = 0;
            while (reader.MoveNext()) {
                // The expanded column list is rebuilt for every row read, and only checked when at
                // least one row exists; an empty result returns 0 without checking.
                BufferList<Clause> columns = this.ExpandColumns(query);
                // Column counts must match exactly, because values are placed by position, not by
                // name.
                bool condition = columns.GetCount() == this.tempTable.GetColumnCount();
                if (!condition) {
                    throw ErrorFactory3.Create(ErrorCode.General, "The query column count doesn't match the column count in the #TEMP table", new object[0]);
                }
                CookieCollection row = new CookieCollection(this.tempTable.GetColumnCount());
                row.SetCount(this.tempTable.GetColumnCount());
                int i = 0;
                for (i = 0; i < columns.GetCount(); i++) {
                    // Each value is fetched converted with type code 16 and cast to string.
                    string text = (string)reader.GetConvertedValue(i, 16);
                    row.Set(i, text);
                }
                this.tempTable.AddRow(row);
                count++;
            }
            int result = count;
            return result;
        }
        
        private string ToStorageText(AggregateCall constant, int i) {
            object v = constant.GetValue();
            string result;
            // A null constant stores null, whatever converter the column has.
            bool condition = !(constant.GetKind() == ValueKind.Null);
            if (!condition) {
                return null;
            }
            // Non-string values, and strings without a converter, are formatted with ToText using
            // the culture.
            condition = !(v is string);
            if (!condition) {
                condition = this.converters[i] == null;
                if (!condition) {
                    // Literal-kind constants are parsed as database text, other kinds as raw text;
                    // both are formatted by the converter's formatter.
                    condition = !(constant.GetKind() == ValueKind.Literal);
                    if (!condition) {
                        result = this.converters[i].FormatDbText((string)v);
                    }
                    else {
                        result = this.converters[i].FormatRawText((string)v);
                    }
                }
                else {
                    result = constant.ToText(null, this.culture);
                }
            }
            else {
                result = constant.ToText(null, this.culture);
            }
            return result;
        }
        
        /// <summary>
        /// Replaces each ArgumentPlaceholder with one ColumnExpression per source column, named by
        /// alias. Temp-table sources use the temp table's columns, other sources the connection's.
        /// Example: a placeholder plus x over a 3-column table gives 4 columns.
        /// </summary>
        private BufferList<Clause> ExpandColumns(QueryBlock query) {
            BufferList<Clause> result = new BufferList<Clause>();
            BufferList<Clause> columns = query.GetColumns();
            int i = 0;
            for (i = 0; i < columns.GetCount(); i++) {
                Clause cur = columns.Get(i);
                ColumnDefinition[] tableAndColumns;
                ObjectName table;
                bool condition = !(cur is ArgumentPlaceholder);
                if (!condition) {
                    condition = !NameValidator.IsTempTableName(query.GetSourceName());
                    if (!condition) {
                        tableAndColumns = this.tempTable.GetColumns();
                    }
                    else {
                        table = query.GetTable();
                        tableAndColumns = this.connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                    }
                    int j;
                    for (j = 0; j < tableAndColumns.Length; j++) {
                        ColumnDefinition definition = tableAndColumns[j];
                        result.Add(new ColumnExpression(definition.AliasName()));
                    }
                }
                else {
                    result.Add(cur);
                }
            }
            return result;
        }
    }
}

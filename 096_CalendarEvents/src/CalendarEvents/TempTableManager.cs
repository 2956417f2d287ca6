/*
 * Manages temporary tables through SQL text passed to FeedQueryContext.tl. CreateTable assigns
 * missing SQL types and issues CREATE TABLE, InsertRows issues a parameterized INSERT,
 * SelectColumns and SelectAll issue SELECT, and DropTable issues DROP TABLE; each passes its table
 * name through ToTempTableName first. CopyTableRows chains these: it builds columns from a schema
 * list, creates the table, inserts every row and selects back with a filter, then copies the last
 * input row's rows@next value onto the last result. RunQuery returns null on a ServiceException
 * unless throwOnError is set.
 */
using System;

namespace CalendarEvents
{
    class TempTableManager : IResponseReceiver, Zl
    {
        /// <summary>
        /// These three arrays are parallel and read by index; e.g. index 2 gives ErrorMessage,
        /// VARCHAR and 2000.
        /// </summary>
        public static String[] ResultColumnNames = { "Success", "ErrorStatusCode", "ErrorMessage", "ErrorDescription" };
        public static String[] ResultColumnTypes = { "Boolean", "INTEGER", "VARCHAR", "VARCHAR" };
        public static Int32[] ResultColumnSizes = { -1, -1, 2000, 2000 };

        private ContactWriter context = null;
        /// <summary>
        /// Collects the items built by TrackColumn, in call order.
        /// </summary>
        private ValueList<AttributeItemBase> trackedItems = new ValueList<AttributeItemBase>();

        public TempTableManager(ContactWriter context)
        {
            this.context = context;
        }

        public dU[] CreateTable(String table, dU[] columns, ggK typeMapper, Boolean throwOnError)
        {
            dU column;
            String sqlType;
            dU[] created;
            created = null;
            try
            {
                // A missing mapper is replaced with ggK("", "") before any column is mapped.
                if (typeMapper == null)
                {
                    typeMapper = new ggK("", "");
                }
                Int32 index;
                index = 0;
                while (index < columns.Length)
                {
                    column = columns[index];
                    // Only columns for which StringUtil2.LC reports true on E() get a new type;
                    // the MemoryTempDB option chooses ToSqlType over the mapper.
                    if (StringUtil2.LC(column.E()))
                    {
                        if (GoogleProviderRegistry.ProviderOptions.c("MemoryTempDB", false))
                        {
                            sqlType = TempTableManager.ToSqlType(column.g());
                        }
                        else
                        {
                            sqlType = typeMapper.O(column.g(), column.Q());
                        }
                        column.V(sqlType);
                    }
                    // This applies after and regardless of the type chosen above: datetime and
                    // date become varchar(40) and time becomes varchar(8); the comparison is
                    // case-sensitive, so "DateTime" keeps the mapped type.
                    if (column.g().Equals("datetime") || column.g().Equals("date"))
                    {
                        column.V("varchar(40)");
                    }
                    else
                    {
                        if (column.g().Equals("time"))
                        {
                            column.V("varchar(8)");
                        }
                    }
                    index++;
                }
            }
            catch (Exception ex)
            {
                // Any mapping failure becomes a ServiceException "SQLException" carrying
                // StringUtil2.Cr of the cause.
                throw new ServiceException("SQLException", StringUtil2.Cr(ex));
            }
            // When StringUtil2.LC reports true for table, nothing is created and null is returned,
            // although column types were still assigned above.
            if (!StringUtil2.LC(table))
            {
                table = this.ToTempTableName(table);
                XmlBuilder definition;
                definition = new XmlBuilder();
                Int32 position;
                position = 0;
                while (position < columns.Length)
                {
                    // Each column adds "[" + m() + "] " + E(), with ", " before it once
                    // definition.L() is positive; a non-empty definition is framed by V(0, "(")
                    // and a closing ")".
                    if (definition.L() > 0)
                    {
                        definition.XG(", ");
                    }
                    definition.XG("[" + columns[position].m() + "] " + columns[position].E());
                    position++;
                }
                if (definition.L() > 0)
                {
                    definition.V(0, "(");
                    definition.XG(")");
                }
                AttributeItemBase[] response;
                response = this.RunQuery("CREATE TABLE " + table + " " + definition.ToString(), throwOnError, false, this.context.kS());
                // created becomes the same columns array only when RunQuery returns a response; a
                // swallowed error leaves null.
                if (response != null)
                {
                    created = columns;
                }
            }
            dU[] result;
            result = created;
            return result;
        }

        private static String ToSqlType(String dataType)
        {
            Type type;
            String sqlType;
            if (dataType == null || dataType.Length <= 0)
            {
                // Null or empty names are treated as "string" before ConnectionStringCodec.c
                // produces the Type compared below.
                dataType = "string";
            }
            type = ConnectionStringCodec.c(dataType);
            // Each listed System type maps to one SQL keyword with no size; any unlisted type ends
            // as VARCHAR.
            if (Type.Equals(type, typeof(Byte)))
            {
                sqlType = "TINYINT";
            }
            else
            {
                if (Type.Equals(type, typeof(Boolean)))
                {
                    sqlType = "BIT";
                }
                else
                {
                    if (Type.Equals(type, typeof(Int32)))
                    {
                        sqlType = "INT";
                    }
                    else
                    {
                        if (Type.Equals(type, typeof(Int64)))
                        {
                            sqlType = "BIGINT";
                        }
                        else
                        {
                            if (Type.Equals(type, typeof(Double)))
                            {
                                sqlType = "DOUBLE";
                            }
                            else
                            {
                                if (Type.Equals(type, typeof(DateTime)))
                                {
                                    sqlType = "TIMESTAMP";
                                }
                                else
                                {
                                    if (Type.Equals(type, typeof(Decimal)))
                                    {
                                        sqlType = "DECIMAL";
                                    }
                                    else
                                    {
                                        if (Type.Equals(type, typeof(TimeSpan)))
                                        {
                                            sqlType = "TIME";
                                        }
                                        else
                                        {
                                            sqlType = "VARCHAR";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return sqlType;
        }

        public Boolean DropTable(String table)
        {
            Boolean dropped;
            dropped = false;
            if (!StringUtil2.LC(table))
            {
                table = this.ToTempTableName(table);
                AttributeItemBase[] response;
                // throwOnError is fixed to false, so a failing DROP yields false instead of an
                // exception.
                response = this.RunQuery("DROP TABLE " + table, false, false, this.context.kS());
                if (Object.ReferenceEquals(response, null))
                {
                    dropped = false;
                }
                else
                {
                    dropped = true;
                }
            }
            Boolean result;
            result = dropped;
            return result;
        }

        public Boolean InsertRows(String table, dU[] columns, String[] values, Boolean throwOnError)
        {
            Boolean inserted;
            inserted = false;
            // Requires a table name for which StringUtil2.LC is false, at least one value and
            // exactly one value per column; otherwise nothing runs and false is returned.
            if (!StringUtil2.LC(table) && values.Length > 0 && values.Length == columns.Length)
            {
                XmlBuilder statement;
                statement = new XmlBuilder();
                table = this.ToTempTableName(table);
                statement.XG("INSERT INTO " + table + " (");
                Boolean first;
                first = true;
                Int32 columnIndex;
                columnIndex = 0;
                while (columnIndex < columns.Length)
                {
                    // A null value drops both its column and its placeholder, but placeholders
                    // keep their 1-based position; e.g. values {"a", null, "c"} give columns one
                    // and three with @param1 and @param3.
                    if (values[columnIndex] != null)
                    {
                        if (!first)
                        {
                            statement.XG(", ");
                        }
                        else
                        {
                            first = false;
                        }
                        statement.XG("[" + columns[columnIndex].m() + "]");
                    }
                    columnIndex++;
                }
                statement.XG(") VALUES (");
                first = true;
                Int32 valueIndex;
                valueIndex = 0;
                while (valueIndex < values.Length)
                {
                    if (values[valueIndex] != null)
                    {
                        if (!first)
                        {
                            statement.XG(", ");
                        }
                        else
                        {
                            first = false;
                        }
                        statement.XG("@param" + (valueIndex + 1));
                    }
                    valueIndex++;
                }
                statement.XG(")");
                AttributeItemBase request;
                request = this.context.kS();
                // SetParameters registers the same non-null positions as param1, param3 and so on,
                // so the names line up with the placeholders.
                this.SetParameters(request, values, columns);
                AttributeItemBase[] response;
                response = this.RunQuery(statement.ToString(), throwOnError, false, request);
                if (response != null)
                {
                    inserted = true;
                }
            }
            Boolean result;
            result = inserted;
            return result;
        }

        public AttributeItemBase[] SelectColumns(String table, String filter, String columns, Boolean throwOnError)
        {
            table = this.ToTempTableName(table);
            AttributeItemBase[] response;
            // filter and columns go into the statement text as given; when StringUtil2.LC reports
            // true for filter, no WHERE clause is added.
            response = this.RunQuery("SELECT " + columns + " FROM " + table + ((StringUtil2.LC(filter)) ? "" : " WHERE " + filter), throwOnError, true, this.context.kS());
            AttributeItemBase[] result;
            result = response;
            return result;
        }

        public AttributeItemBase[] SelectAll(String table, String filter, Boolean throwOnError)
        {
            AttributeItemBase[] result;
            result = this.SelectColumns(table, filter, "*", throwOnError);
            return result;
        }

        public ItemList<AttributeItemBase> CopyTableRows(ItemList<AttributeItemBase> rows, ItemList<AttributeItemBase> schema, String table, String filter, ggK typeMapper)
        {
            dU[] columns;
            // One dU per schema item from its ColumnName, DataType and ColumnSize, the size going
            // through StringUtil2.Nv with 0 as its second argument.
            columns = new dU[schema.B()];
            Int32 index;
            index = 0;
            while (index < schema.B())
            {
                String dataType;
                dataType = schema.L(index).GetAttr("DataType");
                columns[index] = new dU(schema.L(index).GetAttr("ColumnName"), dataType, StringUtil2.Nv(schema.L(index).GetAttr("ColumnSize"), 0));
                index++;
            }
            // Create, every insert and the final select pass throwOnError true, so a
            // ServiceException from any statement stops the copy.
            this.CreateTable(table, columns, typeMapper, true);
            ItemEnumerator<AttributeItemBase> items;
            items = rows.m();
            try
            {
                while (items.MoveNext())
                {
                    AttributeItemBase row;
                    row = items.Current;
                    String[] values;
                    values = new String[columns.Length];
                    Int32 columnIndex;
                    columnIndex = 0;
                    while (columnIndex < columns.Length)
                    {
                        // Each value is read at index 0 under StringUtil2.Lj of the column's m();
                        // a null value leaves that column out of the row's INSERT.
                        values[columnIndex] = row.GetAttr(StringUtil2.Lj(columns[columnIndex].m()), 0);
                        columnIndex++;
                    }
                    this.InsertRows(table, columns, values, true);
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
            AttributeItemBase[] selected;
            selected = this.SelectAll(table, filter, true);
            String next;
            // With no rows there is no paging token.
            next = rows.B() > 0 ? rows.L(rows.B() - 1).GetAttr("rows@next") : null;
            ItemList<AttributeItemBase> copied;
            copied = new ItemList<AttributeItemBase>();
            // Only when the select returns rows: the last result, cast to DataRecordItem, is given
            // u(true), gets the rows@next value, then u(false); a result of another type makes the
            // cast throw.
            if (selected != null && selected.Length > 0)
            {
                Int32 selectedIndex;
                selectedIndex = 0;
                while (selectedIndex < selected.Length)
                {
                    copied.Add(selected[selectedIndex]);
                    selectedIndex++;
                }
                ((DataRecordItem)(copied.L(copied.B() - 1))).u(true);
                copied.L(copied.B() - 1).SetAttr("rows@next", next);
                ((DataRecordItem)(copied.L(copied.B() - 1))).u(false);
            }
            ItemList<AttributeItemBase> result;
            result = copied;
            return result;
        }

        private String ToTempTableName(String table)
        {
            String result;
            // The "#Temp" check ignores case, and the result is bracketed with ']' doubled unless it
            // is already one fully bracketed name.
            if (table.ToLower().IndexOf("#Temp".ToLower()) == -1)
            {
                // Example: "Events" becomes "Events#Temp" and then "[Events#Temp]"; "a]b" gives
                // "[a]]b#Temp]"; an already bracketed "[Events]" gives "[[Events]]#Temp]", because
                // the suffix lands after the closing bracket.
                table += "#Temp";
            }
            if (!(table.Length > 1 && table.IndexOf('[') == 0 && table.LastIndexOf(']') == table.Length - 1 && table.Substring(1, table.Length - 2).Replace("]]", "").IndexOf(']') == -1))
            {
                table = "[" + table.Replace("]", "]]") + "]";
            }
            result = table;
            return result;
        }

        private AttributeItemBase[] RunQuery(String query, Boolean throwOnError, Boolean isSelect, AttributeItemBase request)
        {
            AttributeItemBase[] response;
            response = null;
            try
            {
                ICommand command;
                command = null;
                if (isSelect)
                {
                    // EU is used for selects and Eq for other statements; the query text and an
                    // empty "connection" attribute are written onto the caller's request.
                    command = new EU();
                }
                else
                {
                    command = new Eq();
                }
                request.SetAttr("query", query);
                request.SetAttr("connection", "");
                response = ((FeedQueryContext)this.context).tl(command, request);
            }
            catch (ServiceException ex)
            {
                // Only ServiceException is caught; any other exception type propagates whatever
                // throwOnError is.
                if (throwOnError)
                {
                    throw ex;
                }
            }
            AttributeItemBase[] result;
            result = response;
            return result;
        }

        private void SetParameters(AttributeItemBase request, String[] values, dU[] columns)
        {
            Int32 index;
            if (values != null)
            {
                // Clearing first means a reused request carries no parameters from an earlier
                // insert; then only non-null positions are added.
                request.ClearAttrs("paramname");
                request.ClearAttrs("paramvalue");
                request.ClearAttrs("paramtype");
                index = 0;
                while (index < values.Length)
                {
                    if (values[index] != null)
                    {
                        // Names use the 1-based position, matching the @param placeholders in
                        // InsertRows; the type is the column's g() value.
                        request.SetAttr("paramname#", "param" + (index + 1));
                        request.SetAttr("paramvalue#", values[index]);
                        request.SetAttr("paramtype#", columns[index].g());
                    }
                    index++;
                }
            }
        }

        public void TrackColumn(ContactWriter writer)
        {
            AttributeItemBase item;
            item = writer.kS();
            // The item from writer.kS() is passed to StringUtil2.uu with writer.kl() and false
            // before it is stored.
            StringUtil2.uu(writer.kl(), item, false);
            trackedItems.Add(item);
        }
    }
}

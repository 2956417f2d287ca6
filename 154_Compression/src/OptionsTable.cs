/*
 * Lists connector settings as Name/Value rows in sys_options. ReadOptions walks every ColumnKind
 * value and asks ProviderSettings.G for each setting. It emits a row for string, bool, int and
 * string-array settings and skips nulls and any other type. ReadRows then applies a single
 * comparison restriction, if one is present, through FilterRows; any other kind of restriction
 * returns every row unfiltered.
 */
using System;

namespace Compression
{
    // 
    // Returns a list of options and their setting on the connector instance.
    //
    internal sealed class OptionsTable : SchemaTableBase
    {
        // Name column ordinal
        public static readonly int NameColumn = 0;

        // Value column ordinal
        public static readonly int ValueColumn = 1;

        public OptionsTable()
            : base("sys_options")
        {
        }

        #region Definition
        public override void InitializeColumns()
        {
            Columns = new ColumnInfo[2];
            Columns[NameColumn] = CreateVarcharColumn(NameColumn, "Name", 255);
            Columns[ValueColumn] = CreateVarcharColumn(ValueColumn, "Value", 2000);
            base.InitializeColumns();
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// All option rows are built first, and filtering then works on that full list in memory.
        /// </summary>
        public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
        {
            RowList<BatchResponse> rows = ReadOptions();
            Direction filter = restrictions.np();
            // Only a ComparisonExpression whose m() is an EntityTypeMarker and whose c() and e()
            // are both non-null is applied. Compound or other filters fall through to return all
            // rows.
            if (filter is ComparisonExpression)
            {
                ComparisonExpression comparison = (ComparisonExpression)filter;
                if ((comparison.m() is EntityTypeMarker) && comparison.c() != null && comparison.e() != null)
                {
                    // Any exception from filtering is rethrown as a CodedException with code
                    // bm.RK, keeping the original as the inner exception.
                    try
                    {
                        return FilterRows(comparison.v(), comparison.c(), comparison.e().nJ().m(null), rows);
                    }
                    catch (Exception ex)
                    {

                        // If we fail to execute a SQL from the client, issue a data source error with a better message.
                        throw new CodedException(bm.RK, ExceptionHelper.j(ex), ex);
                    }
                }
            }

            return rows;
        }

        /// <summary>
        /// Keeps rows whose cell in columnName matches value. Rows with a null cell are dropped. An
        /// operator other than LIKE or "=" leaves matched false, so it yields an empty list rather
        /// than an error.
        /// </summary>
        private static RowList<BatchResponse> FilterRows(string columnName, string comparison, string value, RowList<BatchResponse> source)
        {
            RowList<BatchResponse> matches = new RowList<BatchResponse>();
            using (ItemEnumerator<BatchResponse> items = source.i())
            {
                while (items.MoveNext())
                {
                    BatchResponse row = items.Current;
                    string cell = row.dI(columnName);
                    if (cell != null)
                    {
                        bool matched = false;
                        // LIKE is recognised through StringHelper2.y, while "=" is tested with
                        // string Equals, which is exact and ordinal.
                        if (StringHelper2.y(comparison, "LIKE"))
                        {
                            matched = LikeMatcher.a(cell, StringUtil.Pb(value));
                        }
                        else if (comparison.Equals("="))
                        {
                            matched = StringHelper2.y(cell, value);
                        }

                        if (matched)
                        {
                            matches.Add(row);
                        }
                    }
                }
            }

            RowList<BatchResponse> result = matches;
            return result;
        }

        /// <summary>
        /// The value list is sized from schema.X(), and only the Name and Value slots are set.
        /// </summary>
        private BatchResponse CreateRow(ColumnSchema schema, string name, string value)
        {
            BatchPartList values = new BatchPartList(schema.X());

            values.i(schema.X());
            values.v(NameColumn, name);
            values.v(ValueColumn, value);
            BatchResponse row = new RowResult(new RowData(cJ.RH, new RowMetadata(false, schema, values, null)), true);

            return row;
        }

        private RowList<BatchResponse> ReadOptions()
        {
            RowList<BatchResponse> rows = new RowList<BatchResponse>();

            ColumnInfo[] columns = AppendReferenceColumns(Columns, null);
            ColumnSchema schema = BuildColumnIndex(columns);

            // Rows come out in the order Enum.GetValues returns, which is sorted by the enum's
            // underlying value, not by declaration text.
            Array keys = Enum.GetValues(typeof(ColumnKind));
            if (keys != null)
            {
                for (int index = 0; index < keys.Length; index++)
                {
                    ColumnKind key = (ColumnKind)keys.GetValue(index);
                    object setting = ProcedureRegistry.ProviderSettings.G(key);
                    if (setting != null)
                    {
                        // bool settings pass through ToString, so they appear as "True" or
                        // "False".
                        if ((setting is string) || (setting is bool) || (setting is int))
                        {
                            rows.Add(CreateRow(schema, Enum.GetName(typeof(ColumnKind), key), setting.ToString()));
                        }
                        else if (setting is string[])
                        {
                            // The separator "," is passed to dt before every item except the
                            // first. Three items therefore give item, separator, item, separator,
                            // item, with no spaces, and an empty array gives an empty value.
                            DecimalBuilder builder = new DecimalBuilder();
                            string[] items = ((string[])setting);

                            for (int item = 0; item < items.Length; item++)
                            {
                                if (item != 0)
                                {
                                    builder.dt(",");
                                }

                                builder.dt(items[item]);
                            }

                            rows.Add(CreateRow(schema, Enum.GetName(typeof(ColumnKind), key), builder.ToString()));
                        }
                    }
                }
            }

            return rows;
        }

        #endregion
    }
}

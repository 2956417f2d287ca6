/*
 * Builds table and column metadata for virtual tables named after a real one, by a name ending in
 * _queryall or in _columnsubset followed by a two-character range. Both builders strip the suffix
 * by length to find the base table, read that table's metadata, and relabel the result under the
 * virtual name. SetConnection must run first, since it stores the connection and the PhantomTables
 * flag. With the flag off, or with a name that matches neither form, the builders return null.
 */
using SalesforceConnector;
using System;

namespace SalesforceConnector
{
    internal class PhantomTableProvider : PhantomTableBase, IConnectionAware
    {
        public IFieldDescription BuildPhantomTable(string catalog, string schema, string table)
        {
            bool disabled = !this.phantomTablesEnabled;
            IFieldDescription description;
            if (disabled)
            {
                description = null;
            }
            else
            {
                // Holds attributes that must override or extend the base table's; a query-all
                // table adds other:usequeryall=true.
                ConnectorTypeMap<string, string> extraAttributes = new ConnectorTypeMap<string, string>();
                string tableType = null;
                string baseTable;
                string tableDescription;
                if (PhantomTableProvider.IsQueryAllTable(table))
                {
                    // The length passed drops the suffix: Account_queryall has 16 characters, and
                    // 16 - 9 = 7 covers Account.
                    baseTable = ColumnPathHelper.d(table, 0, table.Length - "_queryall".Length);
                    tableType = "VIEW";
                    tableDescription = "Performs queries against " + baseTable + " that return deleted and archived records";
                    extraAttributes.hA("other:usequeryall", "true");
                }
                else
                {
                    // GetColumnSubsetRange returns null unless the name ends in _columnsubset plus
                    // a valid range.
                    string range = PhantomTableProvider.GetColumnSubsetRange(table);
                    if (SafeStringUtil.Pd(range))
                    {
                        description = null;
                        return description;
                    }
                    // Drops both the suffix and the range: Account_columnsubsetAM has 22
                    // characters, and 22 - (13 + 2) = 7.
                    baseTable = ColumnPathHelper.d(table, 0, table.Length - ("_columnsubset".Length + range.Length));
                    tableDescription = "Subset of columns available in " + baseTable;
                }
                // Metadata comes from the base table, while the description built below carries
                // the virtual table's own name.
                MetadataHelper metadata = MetadataHelper.i(this.connection, catalog, schema, baseTable, true, true);
                // Only query-all tables set VIEW; a column subset takes the base table's type.
                if (tableType == null)
                {
                    tableType = metadata.R();
                }
                ItemList<string> attributes = new ItemList<string>();
                string[] attributeNames = metadata.Dw();
                for (int index = 0; index < attributeNames.Length; index++)
                {
                    string attributeName = attributeNames[index];
                    string key = attributeName.ToLower();
                    string attributeValue;
                    // Lookup keys are lowered, so a base attribute named Other:UseQueryAll is
                    // replaced with true under its own spelling, and removing the entry stops it
                    // being appended again below.
                    if (extraAttributes.ContainsKey(key))
                    {
                        attributeValue = extraAttributes.U(key);
                        extraAttributes.K(key);
                    }
                    else
                    {
                        attributeValue = metadata.FM(attributeName);
                    }
                    // The list alternates name and value.
                    attributes.Add(attributeName);
                    attributes.Add(attributeValue);
                }
                // Any override entries that matched no base attribute are appended at the end.
                DictionaryCursor cursor = SafeStringUtil.qW<string, string>(extraAttributes);
                while (cursor.oJ())
                {
                    string extraKey = (string)cursor.ow();
                    attributes.Add(extraKey);
                    attributes.Add(extraAttributes.U(extraKey));
                }
                description = new IFieldDescription(catalog, schema, table, tableType, metadata.c(), tableDescription, false, attributes);
            }
            return description;
        }

        public ColumnDescriptor[] GetPhantomColumns(string catalog, string schema, string table)
        {
            bool disabled = !this.phantomTablesEnabled;
            ColumnDescriptor[] columns;
            if (disabled)
            {
                columns = null;
            }
            else
            {
                string range = null;
                string baseTable;
                if (PhantomTableProvider.IsQueryAllTable(table))
                {
                    baseTable = ColumnPathHelper.d(table, 0, table.Length - "_queryall".Length);
                }
                else
                {
                    // Stays null for query-all tables, so they keep every column.
                    range = PhantomTableProvider.GetColumnSubsetRange(table);
                    if (SafeStringUtil.Pd(range))
                    {
                        columns = null;
                        return columns;
                    }
                    baseTable = ColumnPathHelper.d(table, 0, table.Length - ("_columnsubset".Length + range.Length));
                }
                ColumnDescriptor[] sourceColumns = this.connection.eN(catalog, schema, baseTable);
                // A base table with no columns yields null rather than an empty array.
                bool empty = (sourceColumns == null) || (sourceColumns.Length == 0);
                if (empty)
                {
                    columns = null;
                }
                else
                {
                    ColumnListBuilder builder = new ColumnListBuilder();
                    // Kept columns are renumbered from 1 with no gaps: keeping the 2nd and 5th
                    // source columns gives ordinals 1 and 2.
                    int ordinal = 1;
                    foreach (ColumnDescriptor column in sourceColumns)
                    {
                        bool include = (range == null || PhantomTableProvider.IsColumnInRange(column.Q(), range));
                        if (include)
                        {
                            builder.t(this.CopyColumn(column, ordinal, catalog, schema, table));
                            ordinal++;
                        }
                    }
                    columns = builder.XY();
                }
            }
            return columns;
        }

        public void SetConnection(IConnection connection)
        {
            this.connection = connection;
            // Without this call the flag stays false, and both builders return null.
            this.phantomTablesEnabled = SafeStringUtil.yf(this.connection.sG("PhantomTables"), false);
        }

        public IConnection GetConnection()
        {
            IConnection current = this.connection;
            return current;
        }

        /// <summary>
        /// Copies a source column under the virtual table's catalog, schema and table with a new
        /// ordinal; the other arguments come from the source column's own accessors.
        /// </summary>
        private ColumnDescriptor CopyColumn(ColumnDescriptor column, int ordinal, string catalog, string schema, string table)
        {
            return ColumnDescriptor.e(column, ordinal, catalog, schema, table, null, column.Q(), null, column.b(), column.m(), column.d(), column.t(), column.a(), column.c(), column.jn(), column.jj(), column.jE(), column.jO(), column.jr(), column.jQ(), column.jb(), column.jw());
        }

        private static bool IsQueryAllTable(string table)
        {
            return table.ToLower().EndsWith("_queryall");
        }

        private static string GetColumnSubsetRange(string table)
        {
            // A valid name needs at least 15 characters: 13 for _columnsubset and 2 for the range.
            bool flag = table.Length < "_columnsubset".Length + 2;
            string result;
            if (flag)
            {
                result = null;
            }
            else
            {
                string range = ColumnPathHelper.TP(table, table.Length - 2);
                string suffix = "_columnsubset" + range;
                // Both sides are lowered, so the suffix match ignores case.
                flag = !table.ToLower().EndsWith(suffix.ToLower());
                if (flag)
                {
                    result = null;
                }
                else
                {
                    flag = (!SafeStringUtil.MN(range[0]) || !SafeStringUtil.MN(range[1]));
                    if (flag)
                    {
                        result = null;
                    }
                    else
                    {
                        // The range must not run backwards: AM passes and MA returns null. An
                        // accepted range is returned lower-cased.
                        flag = (range[0] > range[1]);
                        if (flag)
                        {
                            result = null;
                        }
                        else
                        {
                            result = range.ToLower();
                        }
                    }
                }
            }
            return result;
        }

        private static bool IsColumnInRange(string columnName, string range)
        {
            bool flag = SafeStringUtil.Pd(range);
            bool result;
            if (flag)
            {
                result = true;
            }
            else
            {
                // Names listed in SystemColumnNames are kept whatever the range.
                flag = (SafeStringUtil.yO<string>(PhantomTableProvider.SystemColumnNames, columnName) != -1);
                if (flag)
                {
                    result = true;
                }
                else
                {
                    // The first letter is lowered and tested inclusively against the range: with
                    // am, Amount is kept, and Name, which starts with n, is not.
                    char first = columnName.ToLower()[0];
                    result = (first >= range[0] && !(first > range[1]));
                }
            }
            return result;
        }

        /// <summary>
        /// True for the same two name forms that the builders accept.
        /// </summary>
        public static bool IsSpecialTable(string table)
        {
            return PhantomTableProvider.IsQueryAllTable(table) || !SafeStringUtil.Pd(PhantomTableProvider.GetColumnSubsetRange(table));
        }

        private IConnection connection;

        /// <summary>
        /// Public and mutable, so any change alters which columns every subset keeps.
        /// </summary>
        public static string[] SystemColumnNames = new string[]
        {
            "ID",
            "SystemModstamp",
            "LastModifiedDate",
            "CreatedDate",
            "LoginTime",
            "IsDeleted",
            "SOQL",
            "ExternalIdColumn"
        };

        private bool phantomTablesEnabled;
    }
}

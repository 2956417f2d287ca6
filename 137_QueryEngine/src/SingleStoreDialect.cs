/*
 * Defines a dialect over DialectBase for a fixed provider string. GetProviderName returns a
 * constant, and CreateProvider ignores its arguments in favour of the same fixed provider name
 * that IsSingleStoreProvider tests against. GetColumns takes the base column list and rebuilds
 * each column named in the table's SHOW KEYS output. GetTypeMappings supplies a fixed list of type
 * entries, and Invoke is refused with a CdcException.
 */
namespace QueryEngine
{
    internal class SingleStoreDialect : DialectBase{
        public SingleStoreDialect( IResultSource source ): base(source)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override IColumnInfo[] GetColumns(string catalog, string schema, string table, string columnPattern)
        {
            // The base columns are fetched first. SHOW KEYS then runs against the same table,
            // quoted by bX from a TableInfo of the three name parts.
            IColumnInfo[] columns = base.GetColumns(catalog, schema, table, columnPattern);
            string query = "SHOW KEYS FROM " + bX((new TableInfo(catalog, schema, table)));
            ResultRowReader reader  = F(query, null);
            // Each key row's COLUMN_NAME is compared with every column's mf() through
            // StringUtil.Ay, so the work is rows times columns. A column named in several key rows
            // is rebuilt each time, with the same result.
            while (reader.MoveNextRow()) 
            {
                string keyColumn = reader.GetString("COLUMN_NAME");
                for (int index  = 0;  index  < columns.Length; index ++) 
                {
                    IColumnInfo column = columns[index ];
                    if (StringUtil.Ay(keyColumn, column.mf())) 
                    {
                        // The replacement repeats every getter of the old column in order, except
                        // the argument after Xl(), which is set to true. A column not named in any
                        // key row keeps its base object.
                        columns[index ] = IColumnInfo.R(column, column.mJ(), column.mw(), column.mK(), column.mc(), column.mq(), column.mf(), column.mu(), column.mm(), column.mX(), column.mr(), column.mv(), column.mG(), column.mN(), column.mZ(), column.Xa(), column.XE(), column.Xl(), true, column.Xi(), column.Xs(), column.Xh());
                    }
                }
            }
            // This is the array the base produced, with matched entries replaced in place.
            return columns;
        }

        public override  string GetProviderName()
        {
            return ("SingleStore");
        }

        protected internal override ConnectionProvider CreateProvider(string providerName, string connectionString, SyncHashtable<string, string> properties)
        {
            // providerName, connectionString and properties are all ignored, and the fixed string
            // is the same one IsSingleStoreProvider checks for.
            return (ConnectionProvider.I("System.Data.CData.SingleStore"));
        }

        protected internal override string Invoke(SyncHashtable<string, string> properties)
        {
            // This always throws, so any path that reaches Invoke fails for this dialect.
            throw new CdcException("SingleStore", "The SingleStore could not invoked this method.");
        }

        protected internal override JsonArray GetTypeMappings()
        {
            // The list holds 21 entries in a fixed order. VARCHAR and CHAR each have a LONGTEXT
            // partner with the same A value and H name, but with L = int.MaxValue, i = true and a
            // v without a placeholder. The CHAR partner also sets G = 16.
            JsonArray mappings = new JsonArray();
            mappings.Add(new TypeMapping() { u = "VARCHAR", A = 16, L = 255, v = "VARCHAR({0})", b = "length", H = "VARCHAR", i = false, dut = true, r = null, Y = null});
            mappings.Add(new TypeMapping() { u = "LONGTEXT", A = 16, L = int.MaxValue, v = "LONGTEXT", b =  null, H = "VARCHAR", i = true, dut = true, r = null, Y = null});
            mappings.Add(new TypeMapping() { u = "CHAR", A = 23, L = 255, v = "CHAR({0})", b = "length", H = "CHAR", i = false, dut = true, r = null, Y = null});
            mappings.Add(new TypeMapping() { u = "LONGTEXT", G = 16, A = 23, L = int.MaxValue, v = "LONGTEXT", b =  null, H = "CHAR", i = true, dut = true, r = null, Y = null});
            mappings.Add(new TypeMapping() { u = "BIT", A = 3, L = 5, v = "BIT", b =  null, H = "BIT", i = true, dut = true, r = null, Y = null});
            // The two LONGBLOB entries differ only in H, BINARY versus VARBINARY.
            mappings.Add(new TypeMapping() { u = "LONGBLOB", A = 1, L = int.MaxValue, v = "LONGBLOB", b =  null, H = "BINARY", i = true, dut = true, r = null, Y = null});
            mappings.Add(new TypeMapping() { u = "LONGBLOB", A = 1, L = int.MaxValue, v = "LONGBLOB", b =  null, H = "VARBINARY", i = true, dut = true, r = null, Y = null});
            mappings.Add(new TypeMapping() { u = "BIGINT", A = 12, L = 19, v = "BIGINT", b =  null, H = "BIGINT", i = true, dut = true, r = null, Y = null});
            mappings.Add(new TypeMapping() { u = "INT", A = 11, L = 10, v = "INT", b =  null, H = "INTEGER", i = true, dut = true, r = null, Y = null});
            mappings.Add(new TypeMapping() { u = "SMALLINT", A = 10, L = 5, v = "SMALLINT", b =  null, H = "SMALLINT", i = true, dut = true, r = null, Y = null});
            mappings.Add(new TypeMapping() { u = "FLOAT", A = 15, L = 24, v = "FLOAT", b =  null, H = "FLOAT", i = true, dut = true, r = null, Y = null});
            mappings.Add(new TypeMapping() { u = "DOUBLE", A = 8, L = 53, v = "DOUBLE", b =  null, H = "DOUBLE", i = true, dut = true, r = null, Y = null});
            // DECIMAL is the only entry with dut false that also fills r and Y, with "30" and "0".
            // Its v has two placeholders, which b lists as precision, scale.
            mappings.Add(new TypeMapping() { u = "DECIMAL", A = 7, L = 65, v = "DECIMAL({0}, {1})", b = "precision, scale", H = "DECIMAL", i = true, dut = false, r = "30", Y = "0"});
            mappings.Add(new TypeMapping() { u = "DATE", A = 5, L = 3, v = "DATE", b =  null, H = "DATE", i = true, dut = true, r = null, Y = null});
            mappings.Add(new TypeMapping() { u = "TIME", A = 17, L = 5, v = "TIME", b =  null, H = "TIME", i = true, dut = true, r = null, Y = null});
            // DATETIME is the only entry with a J array, and its H is TIMESTAMP.
            mappings.Add(new TypeMapping() { u = "DATETIME", A = 6, L = 6, v = "DATETIME({0})", b = "precision", H = "TIMESTAMP", i = true, dut = true, r = null, Y = null, J = new string[]{"DATETIME"}});
            // The unsigned types use A values 1002, 1010, 1011 and 1012. Their u, v and H match,
            // except UNSIGNED INT, whose H is UNSIGNED INTEGER.
            mappings.Add(new TypeMapping() { u = "UNSIGNED TINYINT", A = 1002, L = 3, v = "UNSIGNED TINYINT", b =  null, H = "UNSIGNED TINYINT", i = true, dut = true, r = null, Y = null});
            mappings.Add(new TypeMapping() { u = "UNSIGNED SMALLINT", A = 1010, L = 5, v = "UNSIGNED SMALLINT", b =  null, H = "UNSIGNED SMALLINT", i = true, dut = true, r = null, Y = null});
            mappings.Add(new TypeMapping() { u = "UNSIGNED INT", A = 1011, L = 10, v = "UNSIGNED INT", b =  null, H = "UNSIGNED INTEGER", i = true, dut = true, r = null, Y = null});
            mappings.Add(new TypeMapping() { u = "UNSIGNED BIGINT", A = 1012, L = 19, v = "UNSIGNED BIGINT", b =  null, H = "UNSIGNED BIGINT", i = true, dut = true, r = null, Y = null});
            // The last entry has u "VARCHAR(36)", L = 36 and H "UUID", with both i and dut false.
            mappings.Add(new TypeMapping() { u = "VARCHAR(36)", A = 9, L = 36, v = "VARCHAR({0})", b =  null, H = "UUID", i = false, dut = false, r = null, Y = null});
            return (mappings);
        }

        public static bool IsSingleStoreProvider(string providerName)
        {
            // This is true only when wF does not hold for providerName and StringUtil.AC holds
            // against the same fixed string CreateProvider uses.
            return (!StringUtil.wF(providerName) && StringUtil.AC(providerName, "System.Data.CData.SingleStore"));
        }
    }
}

/*
 * Sets up the table layout, templates and row reader for function parameter rows, following the
 * same pattern as ColumnMetadataStorage. It keeps its own private templates and uses FunctionName
 * as the third filter. GetSelectQuery binds filters as named parameters, GetDeleteQuery embeds
 * them as literals, and GetInsertQuery wraps the stored insert. ReadParameters turns rows in the
 * select order into gOB objects, reading each cell through the base class helpers that supply
 * defaults.
 */
namespace dds240O {
    internal sealed class ParameterMetadataStorage : MetadataStorageBase {
        private Lzs selectStatement;
        private LPg deleteStatement;
        private LPH insertStatement;

        public ParameterMetadataStorage(gtt table) {
            // Initialize comes first because it creates Columns. The 20 matches the columns added.
            this.Initialize(table, 20);
            this.Columns.Add(this.CreateColumn("Index", "INTEGER", (string)null));
            this.Columns.Add(this.CreateColumn("Ordinal", "INTEGER", (string)null));
            this.Columns.Add(this.CreateColumn("Id", "VARCHAR", "2000"));
            this.Columns.Add(this.CreateColumn("CatalogName", "VARCHAR", "512"));
            this.Columns.Add(this.CreateColumn("SchemaName", "VARCHAR", "512"));
            this.Columns.Add(this.CreateColumn("FunctionName", "VARCHAR", "512"));
            this.Columns.Add(this.CreateColumn("ParameterName", "VARCHAR", "512"));
            this.Columns.Add(this.CreateColumn("ParamType", "INTEGER", (string)null));
            this.Columns.Add(this.CreateColumn("DataType", "INTEGER", (string)null));
            this.Columns.Add(this.CreateColumn("ColumnSize", "INTEGER", (string)null));
            this.Columns.Add(this.CreateColumn("Precision", "INTEGER", (string)null));
            this.Columns.Add(this.CreateColumn("Scale", "INTEGER", (string)null));
            this.Columns.Add(this.CreateColumn("IsNullable", "BIT", (string)null));
            this.Columns.Add(this.CreateColumn("IsRequired", "BIT", (string)null));
            this.Columns.Add(this.CreateColumn("DataTypeName", "VARCHAR", "512"));
            this.Columns.Add(this.CreateColumn("Description", "TEXT", "5000"));
            this.Columns.Add(this.CreateColumn("ExtraInfo", "TEXT", "10000"));
            this.Columns.Add(this.CreateColumn("CreateTime", "TIMESTAMP", (string)null));
            this.Columns.Add(this.CreateColumn("Version", "VARCHAR", "50"));
            this.Columns.Add(this.CreateColumn("Edition", "VARCHAR", "50"));
            // Rows are ordered by Index, which is not selected, and Version and Edition are not
            // read back. ReadParameters reads by position, from Ordinal at 0 to ExtraInfo at 15
            // and CreateTime at 16.
            this.selectStatement = this.BuildSelect(new string[17] {
        "Ordinal",
        "Id",
        "CatalogName",
        "SchemaName",
        "FunctionName",
        "ParameterName",
        "ParamType",
        "DataType",
        "ColumnSize",
        "Precision",
        "Scale",
        "IsNullable",
        "IsRequired",
        "DataTypeName",
        "Description",
        "ExtraInfo",
        "CreateTime"
      }, (string[])null, (object[])null, new string[1] { "Index" });
            this.deleteStatement = this.BuildDelete((string[])null, (object[])null);
            // All 20 columns are inserted. @p0 to @p17 cover Index through CreateTime, and
            // BuildInsert embeds Version and Edition as literal strings.
            this.insertStatement = this.BuildInsert(new string[20] {
        "Index",
        "Ordinal",
        "Id",
        "CatalogName",
        "SchemaName",
        "FunctionName",
        "ParameterName",
        "ParamType",
        "DataType",
        "ColumnSize",
        "Precision",
        "Scale",
        "IsNullable",
        "IsRequired",
        "DataTypeName",
        "Description",
        "ExtraInfo",
        "CreateTime",
        "Version",
        "Edition"
      }, new object[20] {
        (object) new gtV("@p0"),
        (object) new gtV("@p1"),
        (object) new gtV("@p2"),
        (object) new gtV("@p3"),
        (object) new gtV("@p4"),
        (object) new gtV("@p5"),
        (object) new gtV("@p6"),
        (object) new gtV("@p7"),
        (object) new gtV("@p8"),
        (object) new gtV("@p9"),
        (object) new gtV("@p10"),
        (object) new gtV("@p11"),
        (object) new gtV("@p12"),
        (object) new gtV("@p13"),
        (object) new gtV("@p14"),
        (object) new gtV("@p15"),
        (object) new gtV("@p16"),
        (object) new gtV("@p17"),
        (object) this.Version,
        (object) this.Edition
      });
        }

        /// <summary>
        /// Each non-null argument adds a comparison against a named placeholder plus a gOF value of
        /// the same name, and an empty string still counts. CollectParameters keeps the parameters
        /// whose placeholder is in the condition tree. With all three arguments null, no condition
        /// is attached.
        /// </summary>
        public MetadataQuery GetSelectQuery(string catalog, string schema, string function) {
            Lzs select = new Lzs((XC)null);
            select.ut(this.selectStatement.Sr());
            select.jI(this.selectStatement.Sj());
            gOC parameters = new gOC();
            LCd<Lym> conditions = new LCd<Lym>();
            if (catalog != null) {
                conditions.Add(new Lye((LAy)new LPF("CatalogName"), (Lsy)1, (LAy)new gtV("@CatalogName")));
                parameters.Add(new gOF("CatalogName", (object)catalog));
            }
            if (schema != null) {
                conditions.Add(new Lye((LAy)new LPF("SchemaName"), (Lsy)1, (LAy)new gtV("@SchemaName")));
                parameters.Add(new gOF("SchemaName", (object)schema));
            }
            if (function != null) {
                conditions.Add(new Lye((LAy)new LPF("FunctionName"), (Lsy)1, (LAy)new gtV("@FunctionName")));
                parameters.Add(new gOF("FunctionName", (object)function));
            }
            if (conditions.jD() > 0) {
                select.jz(gtF.F((System.Collections.Generic.IList<Lym>)conditions, (LPn)1));
            }
            select.uL(this.selectStatement.cH());
            return new MetadataQuery(new LzX((LAn)select), this.CollectParameters((LAn)select, parameters));
        }
        /// <summary>
        /// Filter values are embedded as literals after the template's Su() result, so the query
        /// carries an empty parameter collection. jz runs even when no argument is given.
        /// </summary>
        public MetadataQuery GetDeleteQuery(string catalog, string schema, string function) {
            LPg delete = new LPg((XC)null);
            delete.ut(this.deleteStatement.Sr());
            LCd<Lym> conditions = new LCd<Lym>();
            conditions.Add(this.deleteStatement.Su());
            if (catalog != null) {
                conditions.Add((Lym)new Lye((LAy)new LPF("CatalogName"), (Lsy)1, (LAy)new gtV((gtB)2, catalog)));
            }
            if (schema != null) {
                conditions.Add((Lym)new Lye((LAy)new LPF("SchemaName"), (Lsy)1, (LAy)new gtV((gtB)2, schema)));
            }
            if (function != null) {
                conditions.Add((Lym)new Lye((LAy)new LPF("FunctionName"), (Lsy)1, (LAy)new gtV((gtB)2, function)));
            }
            delete.jz(gtF.F((System.Collections.Generic.IList<Lym>)conditions, (LPn)1));
            return new MetadataQuery(new LzX((LAn)delete), new gOC());
        }
        /// <summary>
        /// Every call wraps the same stored insert statement.
        /// </summary>
        public LzX GetInsertQuery() {
            return new LzX((LAn)this.insertStatement);
        }
        /// <summary>
        /// Only the first row reaches CheckExpiration, through position 16 (CreateTime). Unlike the
        /// column and index readers, a null or DBNull cell does not throw here; it falls back to
        /// the default given. The gOB arguments follow the read order.
        /// </summary>
        public gOB[] ReadParameters(Xy reader) {
            LFP result = new LFP();
            LXW extraInfo = new LXW();
            bool first = true;
            while (reader.OG()) {
                if (first) {
                    this.CheckExpiration(reader.tf(16, 6));
                    first = false;
                }
                int ordinal = this.GetInt32(reader, 0, 0);
                string id = this.GetString(reader, 1, (string)null);
                string catalog = this.GetString(reader, 2, (string)null);
                string schema = this.GetString(reader, 3, (string)null);
                string function = this.GetString(reader, 4, (string)null);
                string parameterName = this.GetString(reader, 5, (string)null);
                int paramType = this.GetInt32(reader, 6, 0);
                // Missing cells default to 16 for DataType and 255 for ColumnSize and Precision.
                // Ordinal, paramType and scale default to 0.
                int dataType = this.GetInt32(reader, 7, 16);
                int columnSize = this.GetInt32(reader, 8, (int)byte.MaxValue);
                int precision = this.GetInt32(reader, 9, (int)byte.MaxValue);
                int scale = this.GetInt32(reader, 10, 0);
                // A missing IsNullable reads as true and a missing IsRequired as false.
                bool isNullable = this.GetBoolean(reader, 11, true);
                bool isRequired = this.GetBoolean(reader, 12, false);
                string dataTypeName = this.GetString(reader, 13, (string)null);
                string description = this.GetString(reader, 14, (string)null);
                // The ExtraInfo text, null when missing, goes through the one LXW instance shared
                // by all rows.
                string extra = this.GetString(reader, 15, (string)null);
                result.x(new gOB(ordinal, id, catalog, schema, function, parameterName, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, extraInfo.i(extra)));
            }
            return result.Y();
        }
    }
}

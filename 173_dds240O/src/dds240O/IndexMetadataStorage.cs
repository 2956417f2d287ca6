/*
 * Sets up the table layout, templates and row reader for index rows. It stores its templates in
 * the three fields inherited from ColumnMetadataStorage. As a result, the inherited
 * GetSelectQuery, GetDeleteQuery and GetInsertQuery run against the index statements built here.
 * ReadIndexes, not ReadColumns, matches this select order.
 */
namespace dds240O {
    internal sealed class IndexMetadataStorage : ColumnMetadataStorage {
        public IndexMetadataStorage(gtt table) {
            // The implicit base constructor does not call Initialize, so it is called here before
            // the Add calls. The 15 matches the columns added.
            Initialize(table, 15);
            this.Columns.Add(this.CreateColumn("Index", "INTEGER", (string)null));
            this.Columns.Add(this.CreateColumn("Ordinal", "INTEGER", (string)null));
            this.Columns.Add(this.CreateColumn("CatalogName", "VARCHAR", "512"));
            this.Columns.Add(this.CreateColumn("SchemaName", "VARCHAR", "512"));
            this.Columns.Add(this.CreateColumn("TableName", "VARCHAR", "512"));
            this.Columns.Add(this.CreateColumn("ColumnName", "VARCHAR", "512"));
            this.Columns.Add(this.CreateColumn("IndexName", "VARCHAR", "512"));
            this.Columns.Add(this.CreateColumn("SortOrder", "VARCHAR", "20"));
            this.Columns.Add(this.CreateColumn("IsUnique", "BIT", (string)null));
            this.Columns.Add(this.CreateColumn("IsPrimary", "BIT", (string)null));
            this.Columns.Add(this.CreateColumn("Type", "INTEGER", (string)null));
            this.Columns.Add(this.CreateColumn("ExtraInfo", "TEXT", "10000"));
            this.Columns.Add(this.CreateColumn("CreateTime", "TIMESTAMP", (string)null));
            this.Columns.Add(this.CreateColumn("Version", "VARCHAR", "50"));
            this.Columns.Add(this.CreateColumn("Edition", "VARCHAR", "50"));
            // Rows are ordered by Index, which is itself not selected. ReadIndexes reads by
            // position, with ExtraInfo at 10 and CreateTime at 11.
            this.SelectStatement = this.BuildSelect(new string[14] {
        "Ordinal",
        "CatalogName",
        "SchemaName",
        "TableName",
        "ColumnName",
        "IndexName",
        "SortOrder",
        "IsUnique",
        "IsPrimary",
        "Type",
        "ExtraInfo",
        "CreateTime",
        "Version",
        "Edition"
      }, (string[])null, (object[])null, new string[1] { "Index" });
            this.DeleteStatement = this.BuildDelete((string[])null, (object[])null);
            // Index is inserted here, so the placeholders are shifted by one against the select
            // order: @p0 is Index, @p1 is Ordinal and @p12 is CreateTime.
            this.InsertStatement = this.BuildInsert(new string[15] {
        "Index",
        "Ordinal",
        "CatalogName",
        "SchemaName",
        "TableName",
        "ColumnName",
        "IndexName",
        "SortOrder",
        "IsUnique",
        "IsPrimary",
        "Type",
        "ExtraInfo",
        "CreateTime",
        "Version",
        "Edition"
      }, new object[15] {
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
        (object) this.Version,
        (object) this.Edition
      });
        }

        /// <summary>
        /// Only the first row reaches CheckExpiration, through position 11 (CreateTime). Cells are
        /// cast directly and must hold the cast type. ggy takes indexName before column and puts
        /// ordinal near the end, which differs from the read order.
        /// </summary>
        public ggy[] ReadIndexes(Xy reader) {
            LgR result = new LgR();
            LXW extraInfo = new LXW();
            bool first = true;
            while (reader.OG()) {
                if (first) {
                    this.CheckExpiration(reader.tf(11, 6));
                    first = false;
                }
                int ordinal = (int)reader.tf(0, 11);
                string catalog = (string)reader.tf(1, 16);
                string schema = (string)reader.tf(2, 16);
                string table = (string)reader.tf(3, 16);
                string column = (string)reader.tf(4, 16);
                string indexName = (string)reader.tf(5, 16);
                string sortOrder = (string)reader.tf(6, 16);
                bool isUnique = (bool)reader.tf(7, 3);
                bool isPrimary = (bool)reader.tf(8, 3);
                int type = (int)reader.tf(9, 11);
                string extra = (string)reader.tf(10, 16);
                result.x(new ggy(catalog, schema, table, indexName, column, isUnique, isPrimary, type, sortOrder, ordinal, extraInfo.i(extra)));
            }
            return result.n();
        }
    }
}

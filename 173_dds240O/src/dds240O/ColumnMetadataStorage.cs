/*
 * Defines the layout of a table that holds one row per column description, and moves those rows
 * between SQL statements, ggg objects and a DataTable. The constructor fixes the column list and
 * builds the select, delete and insert templates once. GetSelectQuery and GetDeleteQuery build
 * fresh statements from those templates with optional catalog, schema and table filters, and wrap
 * each one in a MetadataQuery. ReadColumns turns rows in the select template's order into ggg
 * objects. ToDataTable goes the other way and builds a DataTable shaped by Columns.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace dds240O {
    /// <summary>
    /// IndexMetadataStorage derives from this class and overwrites the three template fields below.
    /// The inherited query methods then run against the index templates.
    /// </summary>
    internal class ColumnMetadataStorage : MetadataStorageBase {
        protected internal Lzs SelectStatement;
        protected internal LPg DeleteStatement;
        protected internal LPH InsertStatement;
        protected internal ColumnMetadataStorage() {
        }
        public ColumnMetadataStorage(gtt table) {
            // Initialize must run first. It sets Table and creates the Columns list that the Add
            // calls fill, and Columns is null until then. The 26 passed matches the 26 columns
            // added.
            Initialize(table, 26);
            this.Columns.Add(CreateColumn("Index", "INTEGER", "10"));
            this.Columns.Add(CreateColumn("Ordinal", "INTEGER", "10"));
            this.Columns.Add(CreateColumn("CatalogName", "VARCHAR", "512"));
            this.Columns.Add(CreateColumn("SchemaName", "VARCHAR", "512"));
            this.Columns.Add(CreateColumn("TableName", "VARCHAR", "512"));
            this.Columns.Add(CreateColumn("ColumnName", "VARCHAR", "512"));
            this.Columns.Add(CreateColumn("ColumnSize", "INTEGER", "10"));
            this.Columns.Add(CreateColumn("Precision", "INTEGER", "10"));
            this.Columns.Add(CreateColumn("Scale", "INTEGER", "10"));
            this.Columns.Add(CreateColumn("DataType", "INTEGER", "10"));
            this.Columns.Add(CreateColumn("BinaryDataType", "INTEGER", "10"));
            this.Columns.Add(CreateColumn("IsDbGenerated", "BIT", "5"));
            this.Columns.Add(CreateColumn("IsOwnedByDB", "BIT", "512"));
            this.Columns.Add(CreateColumn("IsHidden", "BIT", "5"));
            this.Columns.Add(CreateColumn("IsNullable", "BIT", "5"));
            this.Columns.Add(CreateColumn("IsReadonly", "BIT", "5"));
            this.Columns.Add(CreateColumn("IsKey", "BIT", "5"));
            this.Columns.Add(CreateColumn("IsAutoIncrement", "BIT", "5"));
            this.Columns.Add(CreateColumn("DataTypeName", "VARCHAR", "512"));
            this.Columns.Add(CreateColumn("Description", "TEXT", "5000"));
            this.Columns.Add(CreateColumn("Reference", "VARCHAR", "2000"));
            this.Columns.Add(CreateColumn("ExtraInfo", "TEXT", "10000"));

            // TableType, Index and DataTypeName are defined in the table but left out of both the
            // select and the insert lists below. ToDataTable never assigns them either.
            this.Columns.Add(CreateColumn("TableType", "VARCHAR", "50"));
            this.Columns.Add(CreateColumn("CreateTime", "TIMESTAMP", (string)null));
            this.Columns.Add(CreateColumn("Version", "VARCHAR", "50"));
            this.Columns.Add(CreateColumn("Edition", "VARCHAR", "50"));

            // ReadColumns reads these 23 columns by position: Ordinal is at 0, ExtraInfo at 19 and
            // CreateTime at 20. Reordering this array means changing those indexes. Null order
            // columns mean BuildSelect adds no ordering.
            this.SelectStatement = BuildSelect(new string[23] {
        "Ordinal",
        "CatalogName",
        "SchemaName",
        "TableName",
        "ColumnName",
        "ColumnSize",
        "Precision",
        "Scale",
        "DataType",
        "BinaryDataType",
        "IsDbGenerated",
        "IsOwnedByDB",
        "IsHidden",
        "IsNullable",
        "IsReadonly",
        "IsKey",
        "IsAutoIncrement",
        "Description",
        "Reference",
        "ExtraInfo",
        "CreateTime",
        "Version",
        "Edition"
      }, (string[])null, (object[])null, (string[])null);
            // With no filter columns, BuildDelete attaches no condition, and GetDeleteQuery adds
            // the filters for each call.
            this.DeleteStatement = this.BuildDelete((string[])null, (object[])null);
            // Ordinal through CreateTime become placeholders @p0 to @p20, with CreateTime at @p20.
            // Version and Edition are strings, so BuildInsert embeds them as literals. They are
            // already set here because the base constructor runs before this body.
            this.InsertStatement = this.BuildInsert(new string[23] { "Ordinal",
        "CatalogName",
        "SchemaName",
        "TableName",
        "ColumnName",
        "ColumnSize",
        "Precision",
        "Scale",
        "DataType",
        "BinaryDataType",
        "IsDbGenerated",
        "IsOwnedByDB",
        "IsHidden",
        "IsNullable",
        "IsReadonly",
        "IsKey",
        "IsAutoIncrement",
        "Description",
        "Reference",
        "ExtraInfo",
        "CreateTime",
        "Version",
        "Edition"
      }, new object[23] {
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
        (object) new gtV("@p18"),
        (object) new gtV("@p19"),
        (object) new gtV("@p20"),
        (object) this.Version,
        (object) this.Edition
      });
        }
        /// <summary>
        /// Each call builds a new statement and leaves SelectStatement untouched for reuse. Each
        /// non-null argument adds a comparison against a named placeholder plus a gOF value; an
        /// empty string still counts. For catalog "main", schema null and table "T", this builds
        /// two conditions and two parameters.
        /// </summary>
        public MetadataQuery GetSelectQuery(string catalog, string schema, string table) {
            Lzs select = new Lzs((XC)null);
            select.ut(this.SelectStatement.Sr());
            select.jI(this.SelectStatement.Sj());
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
            if (table != null) {
                conditions.Add(new Lye((LAy)new LPF("TableName"), (Lsy)1, (LAy)new gtV("@TableName")));
                parameters.Add(new gOF("TableName", (object)table));
            }
            // When every argument is null, no condition is attached to the select.
            if (conditions.jD() > 0) {
                select.jz(gtF.F((System.Collections.Generic.IList<Lym>)conditions, (LPn)1));
            }
            select.uL(this.SelectStatement.cH());
            // CollectParameters keeps only the parameters whose placeholder appears in the
            // condition tree, in the order the tree is walked.
            return new MetadataQuery(new LzX((LAn)select), this.CollectParameters((LAn)select, parameters));
        }
        /// <summary>
        /// Unlike GetSelectQuery, this embeds the filter values as literals, so the query carries
        /// an empty parameter collection. The template's Su() result goes first in the condition
        /// list, and jz runs even when every argument is null.
        /// </summary>
        public MetadataQuery GetDeleteQuery(string catalog, string schema, string table) {
            LPg delete = new LPg((XC)null);
            delete.ut(this.DeleteStatement.Sr());

            LCd<Lym> conditions = new LCd<Lym>();
            conditions.Add(this.DeleteStatement.Su());
            if (catalog != null) {
                conditions.Add((Lym)new Lye((LAy)new LPF("CatalogName"), (Lsy)1, (LAy)new gtV((gtB)2, catalog)));
            }
            if (schema != null) {
                conditions.Add((Lym)new Lye((LAy)new LPF("SchemaName"), (Lsy)1, (LAy)new gtV((gtB)2, schema)));
            }
            if (table != null) {
                conditions.Add((Lym)new Lye((LAy)new LPF("TableName"), (Lsy)1, (LAy)new gtV((gtB)2, table)));
            }
            delete.jz(gtF.F((System.Collections.Generic.IList<Lym>)conditions, (LPn)1));
            return new MetadataQuery(new LzX((LAn)delete), new gOC());
        }
        public LzX GetInsertQuery() {
            return new LzX((LAn)this.InsertStatement);
        }
        /// <summary>
        /// Only the first row goes to CheckExpiration, through position 20 (CreateTime). If that
        /// row is too old, LXn is thrown and reading stops. With no rows, nothing is checked.
        /// </summary>
        public ggg[] ReadColumns(Xy reader) {
            LCd<ggg> result = new LCd<ggg>();
            LXW extraInfo = new LXW();
            bool first = true;
            while (reader.OG()) {
                if (first) {
                    this.CheckExpiration(reader.tf(20, 6));
                    first = false;
                }
                // Cells are cast directly rather than through GetInt32 and the other base helpers.
                // Each cell must hold the cast type, and a DBNull cell makes the cast throw.
                int ordinal = (int)reader.tf(0, 11);
                string catalog = (string)reader.tf(1, 16);
                string schema = (string)reader.tf(2, 16);
                string table = (string)reader.tf(3, 16);
                string column = (string)reader.tf(4, 16);
                int columnSize = (int)reader.tf(5, 11);
                int precision = (int)reader.tf(6, 11);
                int scale = (int)reader.tf(7, 11);
                int dataType = (int)reader.tf(8, 11);
                int binaryDataType = (int)reader.tf(9, 11);
                bool isDbGenerated = (bool)reader.tf(10, 3);
                bool isOwnedByDb = (bool)reader.tf(11, 3);
                bool isHidden = (bool)reader.tf(12, 3);
                bool isNullable = (bool)reader.tf(13, 3);
                bool isReadonly = (bool)reader.tf(14, 3);
                bool isKey = (bool)reader.tf(15, 3);
                bool isAutoIncrement = (bool)reader.tf(16, 3);
                string description = (string)reader.tf(17, 16);
                string reference = (string)reader.tf(18, 16);
                string extra = (string)reader.tf(19, 16);
                // ggg takes dataType and binaryDataType before columnSize, precision and scale,
                // which is not the order of the reads above. One LXW instance serves every row.
                result.Add(new ggg(ordinal, catalog, schema, table, column, dataType, binaryDataType, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, extraInfo.i(extra)));
            }
            return result.l();
        }
        /// <summary>
        /// Builds the schema from all 26 entries in Columns, using the name and type string that
        /// CreateColumn stored. It then adds one row per ggg. The unassigned columns stay DBNull.
        /// An empty array gives a table with columns but no rows.
        /// </summary>
        public DataTable ToDataTable(ggg[] columns) {
            DataTable table = new DataTable();
            for (int i = 0; i < this.Columns.get_Count(); i++) {
                LyH definition = this.Columns.get_Item(i);
                int typeCode = LWU.Q(definition.r);
                table.Columns.Add(new System.Data.DataColumn(definition.ccw, en.d(typeCode)));
            }
            LXW extraInfo = new LXW();
            for (int i = 0; i < columns.Length; i++) {
                ggg column = columns[i];
                DataRow row = table.NewRow();
                row["Ordinal"] = (object)column.n();
                row["CatalogName"] = (object)column.i();
                row["SchemaName"] = (object)column.T();
                row["TableName"] = (object)column.h();
                row["ColumnName"] = (object)column.d();
                row["ColumnSize"] = (object)column.P();
                row["Precision"] = (object)column.s();
                row["Scale"] = (object)column.J();
                row["DataType"] = (object)column.C();
                row["BinaryDataType"] = (object)column.Y();
                row["IsDbGenerated"] = (object)column.o();
                row["IsOwnedByDB"] = (object)column.F();
                row["IsHidden"] = (object)column.Q();
                row["IsNullable"] = (object)column.v();
                row["IsReadonly"] = (object)column.w();
                row["IsKey"] = (object)column.Z();
                row["IsAutoIncrement"] = (object)column.rn();
                row["Description"] = (object)column.ri();
                row["Reference"] = (object)column.rT();
                row["ExtraInfo"] = (object)extraInfo.n(column);
                // CreateTime is set to the local time of this conversion, not to a value taken
                // from the ggg.
                row["CreateTime"] = (object)System.DateTime.Now;
                row["Version"] = (object)this.Version;
                row["Edition"] = (object)this.Edition;
                table.Rows.Add(row);
            }
            return table;
        }

    }
}

/*
 * Keeps catalogs, schemas, tables, procedures and functions as rows of a single metadata table,
 * told apart by the literal value written to and filtered on in the ObjectType column. The
 * constructor declares the fourteen columns and prepares one select, one delete and one insert
 * template per object type. The filter methods copy a template's pieces into a fresh statement,
 * append a condition for each non-null argument and pair the statement with its parameter list in
 * an LHy. The reader methods walk a cursor in each select's column order, pass the first row's
 * CreateTime to a, and rebuild item objects with the ExtraInfo text decoded through LXW. B goes
 * the other way, laying gOU items out as DataTable rows shaped by the declared columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using evdefen.ipworks;
using evdefen.util;
using evdefen.sql.dom;
using evdefen.sql.dom.dml;
using evdefen.sql.dom.dialect;
using evdefen.sql.common;
using evdefen.odbcm.common;
using evdefen.providers.ldap;

namespace dds240O {
    /// <summary>
    /// Every object type shares one column set, so each template pins ObjectType to its own
    /// literal; a row's kind comes only from that value.
    /// </summary>
    internal sealed class LXg : LHP {
        /// <summary>
        /// Select templates: they hold the select list, source, base ObjectType condition and Index
        /// ordering that the filter methods copy.
        /// </summary>
        private readonly Lzs catalogSelect;
        private readonly Lzs schemaSelect;
        private readonly Lzs tableSelect;
        private readonly Lzs procedureSelect;
        private readonly Lzs functionSelect;
        /// <summary>
        /// Delete templates carrying only the ObjectType condition; s() runs the catalog one
        /// unchanged, while the others are copied and narrowed.
        /// </summary>
        private readonly LPg catalogDelete;
        private readonly LPg schemaDelete;
        private readonly LPg tableDelete;
        private readonly LPg procedureDelete;
        private readonly LPg functionDelete;
        private readonly LPH catalogInsert;
        private readonly LPH schemaInsert;
        private readonly LPH tableInsert;
        private readonly LPH procedureInsert;
        private readonly LPH functionInsert;

        public LXg(gtt c) {
            // The 14 passed here matches the number of columns added below, so adding or removing
            // a column means changing this count too.
            i(c, 14);
            base.L.Add(Y("Index", "INTEGER", "10"));
            base.L.Add(Y("CatalogName", "VARCHAR", "512"));
            base.L.Add(Y("SchemaName", "VARCHAR", "512"));
            base.L.Add(Y("Name", "VARCHAR", "512"));
            base.L.Add(Y("Type", "VARCHAR", "50"));
            base.L.Add(Y("Properties", "VARCHAR", "512"));
            base.L.Add(Y("Remark", "TEXT", "5000"));
            base.L.Add(Y("IsHidden", "BIT", "5"));
            base.L.Add(Y("Description", "TEXT", "5000"));
            base.L.Add(Y("ExtraInfo", "TEXT", "10000"));
            base.L.Add(Y("ObjectType", "VARCHAR", "50"));
            base.L.Add(Y("CreateTime", "TIMESTAMP", null));
            base.L.Add(Y("Version", "VARCHAR", "50"));
            base.L.Add(Y("Edition", "VARCHAR", "50"));
            // The select list order fixes the reader indexes: CreateTime is column 0, and Name and
            // ExtraInfo are 1 and 2 for the catalog reader.
            catalogSelect = l(new string[] { "CreateTime", "Name", "ExtraInfo", "ObjectType" }, new string[] { "ObjectType" }, (object[])new string[] { "CATALOG" }, new string[] { "Index" });
            catalogDelete = m(new string[] { "ObjectType" }, (object[])new string[] { "CATALOG" });
            // Catalog row mapping: Index=@p0, Name=@p1, ExtraInfo=@p2, ObjectType is the literal
            // "CATALOG", CreateTime=@p3, and Version and Edition come from X and base.A rather
            // than from caller parameters.
            catalogInsert = J(new string[] { "Index", "Name", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new gtV("@p0"), new gtV("@p1"), new gtV("@p2"), "CATALOG", new gtV("@p3"), X, base.A });
            schemaSelect = l(new string[] { "CreateTime", "CatalogName", "Name", "ExtraInfo", "ObjectType" }, new string[] { "ObjectType" }, (object[])new string[] { "SCHEMA" }, new string[] { "Index" });
            schemaDelete = m(new string[] { "ObjectType" }, (object[])new string[] { "SCHEMA" });
            schemaInsert = J(new string[] { "Index", "CatalogName", "Name", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new gtV("@p0"), new gtV("@p1"), new gtV("@p2"), new gtV("@p3"), "SCHEMA", new gtV("@p4"), X, base.A });
            tableSelect = l(new string[] { "CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Properties", "Remark", "IsHidden", "ExtraInfo", "ObjectType" }, new string[] { "ObjectType" }, new object[] { "TABLE" }, new string[] { "Index" });
            tableDelete = m(new string[] { "ObjectType" }, new object[] { "TABLE" });
            // Table row mapping: @p0 to @p8 fill Index through ExtraInfo in order, ObjectType is
            // "TABLE" and CreateTime is @p9, so a caller binds ten values.
            tableInsert = J(new string[] { "Index", "CatalogName", "SchemaName", "Name", "Type", "Properties", "Remark", "IsHidden", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new gtV("@p0"), new gtV("@p1"), new gtV("@p2"), new gtV("@p3"), new gtV("@p4"), new gtV("@p5"), new gtV("@p6"), new gtV("@p7"), new gtV("@p8"), "TABLE", new gtV("@p9"), X, base.A });
            // Procedures and functions share the same seven-column select, so the readers d and J
            // read identical positions.
            procedureSelect = l(new string[] { "CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo" }, new string[] { "ObjectType" }, new object[] { "PROCEDURE" }, new string[] { "Index" });
            procedureDelete = m(new string[] { "ObjectType" }, new object[] { "PROCEDURE" });
            procedureInsert = J(new string[] { "Index", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new gtV("@p0"), new gtV("@p1"), new gtV("@p2"), new gtV("@p3"), new gtV("@p4"), new gtV("@p5"), new gtV("@p6"), "PROCEDURE", new gtV("@p7"), X, base.A });
            functionSelect = l(new string[] { "CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo" }, new string[] { "ObjectType" }, new object[] { "FUNCTION" }, new string[] { "Index" });
            functionDelete = m(new string[] { "ObjectType" }, new object[] { "FUNCTION" });
            functionInsert = J(new string[] { "Index", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new gtV("@p0"), new gtV("@p1"), new gtV("@p2"), new gtV("@p3"), new gtV("@p4"), new gtV("@p5"), new gtV("@p6"), "FUNCTION", new gtV("@p7"), X, base.A });
        }

        /// <summary>
        /// Catalogs take no filter, so the stored template is returned as is, with an empty
        /// parameter list.
        /// </summary>
        public LHy g() {
            return new LHy(new LzX(catalogSelect), new gOC(0));
        }

        public LHy h(string catalog) {
            Lzs query = new Lzs(null);
            query.ut(schemaSelect.Sr());
            query.jI(schemaSelect.Sj());
            gOC parameters = new gOC();
            LCd<Lym> conditions = new LCd<Lym>();
            // Only the schema select is null-checked before its base condition is added; the other
            // filter methods add their template condition directly.
            if (schemaSelect.Su() != null) {
                conditions.Add(schemaSelect.Su());
            }
            if (catalog != null) {
                conditions.Add(new Lye(new LPF("CatalogName"), Lsy.NE, new gtV("@CatalogName")));
                parameters.Add(new gOF("CatalogName", catalog));
            }
            // All collected conditions are combined into the where clause with LPn.Q; with a null
            // catalog, only the ObjectType condition remains.
            query.jz(gtF.F(conditions, LPn.Q));
            query.uL(schemaSelect.cH());
            // The parameter list built above goes to a together with the query, and its result
            // travels with the statement in the LHy.
            LHy result = new LHy(new LzX(query), a(query, parameters));
            return result;
        }

        /// <summary>
        /// Table query: catalog, schema and name each add a condition and a named parameter only
        /// when non-null, and types narrows on Type.
        /// </summary>
        public LHy d(string catalog, string schema, string name, string[] types) {
            Lzs query = new Lzs(null);
            query.ut(tableSelect.Sr());
            query.jI(tableSelect.Sj());
            gOC parameters = new gOC();
            LCd<Lym> conditions = new LCd<Lym>();
            conditions.Add(tableSelect.Su());
            if (catalog != null) {
                conditions.Add(new Lye(new LPF("CatalogName"), Lsy.NE, new gtV("@CatalogName")));
                parameters.Add(new gOF("CatalogName", catalog));
            }
            if (schema != null) {
                conditions.Add(new Lye(new LPF("SchemaName"), Lsy.NE, new gtV("@SchemaName")));
                parameters.Add(new gOF("SchemaName", schema));
            }
            if (name != null) {
                conditions.Add(new Lye(new LPF("Name"), Lsy.NE, new gtV("@Name")));
                parameters.Add(new gOF("Name", name));
            }
            // With one type, a plain @Type parameter is used; with several, as in
            // {"TABLE","VIEW","X"}, parameters Type0, Type1 and Type2 are added and @Type0..@Type2
            // form an LPI list compared with Lsy.IN. A null or empty array adds no Type condition.
            if (types != null && types.Length > 0) {
                if (types.Length == 1) {
                    conditions.Add(new Lye(new LPF("Type"), Lsy.NE, new gtV("@Type")));
                    parameters.Add(new gOF("Type", types[0]));
                }
                else {
                    LAy[] typeValues = new LAy[types.Length];
                    for (int index = 0; index < types.Length; index++) {
                        typeValues[index] = new gtV("@Type" + index);
                        parameters.Add(new gOF("Type" + index, types[index]));
                    }
                    conditions.Add(new Lye(new LPF("Type"), Lsy.IN, (LAy)(new LPI(typeValues))));
                }
            }
            query.jz(gtF.F((System.Collections.Generic.IList<Lym>)conditions, LPn.Q));
            query.uL(tableSelect.cH());
            LHy result = new LHy(new LzX(query), a(query, parameters));
            return result;
        }

        /// <summary>
        /// Unlike h and d, the filter values are placed into the statement as gtV(gtB.JI, value)
        /// nodes, so the LHy carries an empty gOC(0) instead of named parameters.
        /// </summary>
        public LHy T(string catalog, string schema, string name) {
            Lzs query = new Lzs(null);
            query.ut(procedureSelect.Sr());
            query.jI(procedureSelect.Sj());
            LCd<Lym> conditions = new LCd<Lym>();
            conditions.Add(procedureSelect.Su());
            if (catalog != null) {
                conditions.Add(new Lye(new LPF("CatalogName"), Lsy.NE, new gtV(gtB.JI, catalog)));
            }
            if (schema != null) {
                conditions.Add(new Lye(new LPF("SchemaName"), Lsy.NE, new gtV(gtB.JI, schema)));
            }
            if (name != null) {
                conditions.Add(new Lye(new LPF("Name"), Lsy.NE, new gtV(gtB.JI, name)));
            }
            query.jz(gtF.F(conditions, LPn.Q));
            query.uL(procedureSelect.cH());
            LHy result = new LHy(new LzX(query), new gOC(0));
            return result;
        }

        /// <summary>
        /// Same construction as T but based on the function templates, so rows with a different
        /// ObjectType are selected.
        /// </summary>
        public LHy U(string catalog, string schema, string name) {
            Lzs query = new Lzs(null);
            query.ut(functionSelect.Sr());
            query.jI(functionSelect.Sj());
            LCd<Lym> conditions = new LCd<Lym>();
            conditions.Add(functionSelect.Su());
            if (catalog != null) {
                conditions.Add(new Lye(new LPF("CatalogName"), Lsy.NE, new gtV(gtB.JI, catalog)));
            }
            if (schema != null) {
                conditions.Add(new Lye(new LPF("SchemaName"), Lsy.NE, new gtV(gtB.JI, schema)));
            }
            if (name != null) {
                conditions.Add(new Lye(new LPF("Name"), Lsy.NE, new gtV(gtB.JI, name)));
            }
            query.jz(gtF.F(conditions, LPn.Q));
            query.uL(functionSelect.cH());
            LHy result = new LHy(new LzX(query), new gOC(0));
            return result;
        }

        /// <summary>
        /// Removes all catalog rows, since the catalog delete has only its ObjectType condition and
        /// takes no arguments.
        /// </summary>
        public LHy s() {
            return new LHy(new LzX(catalogDelete), new gOC());
        }

        /// <summary>
        /// Schema delete: always keeps the template's ObjectType condition and narrows by catalog
        /// only when one is given; a null catalog removes every schema row.
        /// </summary>
        public LHy v(string catalog) {
            LPg statement = new LPg(null);
            statement.ut(schemaDelete.Sr());
            LCd<Lym> conditions = new LCd<Lym>();
            conditions.Add(schemaDelete.Su());
            if (catalog != null) {
                conditions.Add(new Lye(new LPF("CatalogName"), Lsy.NE, new gtV(gtB.JI, catalog)));
            }
            statement.jz(gtF.F(conditions, LPn.Q));
            LHy result = new LHy(new LzX(statement), new gOC());
            return result;
        }

        /// <summary>
        /// Table delete mirrors the filters of d, but puts values into the statement as gtV(gtB.JI,
        /// …) nodes; the Type condition is added before the name filters, which changes only the
        /// order of terms in the where clause.
        /// </summary>
        public LHy m(string catalog, string schema, string name, string[] types) {
            LPg statement = new LPg(null);
            statement.ut(tableDelete.Sr());
            LCd<Lym> conditions = new LCd<Lym>();
            conditions.Add(tableDelete.Su());
            if (types != null && types.Length > 0) {
                if (types.Length == 1) {
                    conditions.Add(new Lye(new LPF("Type"), Lsy.NE, new gtV(gtB.JI, types[0])));
                }
                else {
                    LAy[] typeValues = new LAy[types.Length];
                    for (int index = 0; index < types.Length; index++) {
                        typeValues[index] = new gtV(gtB.JI, types[index]);
                    }
                    LPI typeList = new LPI(typeValues);
                    conditions.Add(new Lye(new LPF("Type"), Lsy.IN, typeList));
                }
            }
            if (catalog != null) {
                conditions.Add(new Lye(new LPF("CatalogName"), Lsy.NE, new gtV(gtB.JI, catalog)));
            }
            if (schema != null) {
                conditions.Add(new Lye(new LPF("SchemaName"), Lsy.NE, new gtV(gtB.JI, schema)));
            }
            if (name != null) {
                conditions.Add(new Lye(new LPF("Name"), Lsy.NE, new gtV(gtB.JI, name)));
            }
            statement.jz(gtF.F(conditions, LPn.Q));
            LHy result = new LHy(new LzX(statement), new gOC());
            return result;
        }

        /// <summary>
        /// Procedure delete: each non-null argument adds one condition, so with all three null
        /// every procedure row matches.
        /// </summary>
        public LHy P(string catalog, string schema, string name) {
            LPg statement = new LPg(null);
            statement.ut(procedureDelete.Sr());
            LCd<Lym> conditions = new LCd<Lym>();
            conditions.Add(procedureDelete.Su());
            if (catalog != null) {
                conditions.Add(new Lye(new LPF("CatalogName"), Lsy.NE, new gtV(gtB.JI, catalog)));
            }
            if (schema != null) {
                conditions.Add(new Lye(new LPF("SchemaName"), Lsy.NE, new gtV(gtB.JI, schema)));
            }
            if (name != null) {
                conditions.Add(new Lye(new LPF("Name"), Lsy.NE, new gtV(gtB.JI, name)));
            }
            statement.jz(gtF.F(conditions, LPn.Q));
            LHy result = new LHy(new LzX(statement), new gOC());
            return result;
        }

        /// <summary>
        /// Function counterpart of P, differing only in the template whose ObjectType condition is
        /// reused.
        /// </summary>
        public LHy s(string catalog, string schema, string name) {
            LPg statement = new LPg(null);
            statement.ut(functionDelete.Sr());
            LCd<Lym> conditions = new LCd<Lym>();
            conditions.Add(functionDelete.Su());
            if (catalog != null) {
                conditions.Add(new Lye(new LPF("CatalogName"), Lsy.NE, new gtV(gtB.JI, catalog)));
            }
            if (schema != null) {
                conditions.Add(new Lye(new LPF("SchemaName"), Lsy.NE, new gtV(gtB.JI, schema)));
            }
            if (name != null) {
                conditions.Add(new Lye(new LPF("Name"), Lsy.NE, new gtV(gtB.JI, name)));
            }
            statement.jz(gtF.F(conditions, LPn.Q));
            LHy result = new LHy(new LzX(statement), new gOC());
            return result;
        }

        /// <summary>
        /// Each insert accessor wraps its stored template without copying it, so every call shares
        /// the same statement object.
        /// </summary>
        public LzX T() {
            return new LzX(catalogInsert);
        }

        public LzX k() {
            return new LzX(schemaInsert);
        }

        public LzX J() {
            return new LzX(tableInsert);
        }

        public LzX d() {
            return new LzX(procedureInsert);
        }

        public LzX P() {
            return new LzX(functionInsert);
        }

        /// <summary>
        /// Reads catalog rows produced by catalogSelect; the indexes follow its select list, and an
        /// empty cursor yields an empty array without a ever being called.
        /// </summary>
        public ggL[] T(Xy c) {
            LCd<ggL> items = new LCd<ggL>();
            LXW extraInfo = new LXW();
            bool firstRow = true;
            while (c.OG()) {
                if (firstRow) {
                    // Only the first row's CreateTime at index 0 is passed to a; later rows'
                    // values are skipped.
                    a(c.tf(0, 6));
                    firstRow = false;
                }
                string name = (string)c.tf(1, 16);
                string info = (string)c.tf(2, 16);
                // One LXW instance decodes the ExtraInfo text of every row read in this loop.
                items.Add(new ggL(name, extraInfo.i(info)));
            }
            ggL[] result = items.l();
            return result;
        }

        /// <summary>
        /// Schema reader: CatalogName, Name and ExtraInfo sit at 1, 2 and 3 because schemaSelect
        /// puts CatalogName before Name.
        /// </summary>
        public gOH[] w(Xy c) {
            LCd<gOH> items = new LCd<gOH>();
            LXW extraInfo = new LXW();
            bool firstRow = true;
            while (c.OG()) {
                if (firstRow) {
                    a(c.tf(0, 6));
                    firstRow = false;
                }
                string catalogName = (string)c.tf(1, 16);
                string name = (string)c.tf(2, 16);
                string info = (string)c.tf(3, 16);
                items.Add(new gOH(catalogName, name, extraInfo.i(info)));
            }
            gOH[] result = items.l();
            return result;
        }

        /// <summary>
        /// Table reader: indexes 1 through 8 follow tableSelect's list; ObjectType at 9 is selected
        /// but not read.
        /// </summary>
        public gOU[] P(Xy c) {
            LCd<gOU> items = new LCd<gOU>();
            LXW extraInfo = new LXW();
            bool firstRow = true;
            while (c.OG()) {
                if (firstRow) {
                    a(c.tf(0, 6));
                    firstRow = false;
                }
                string catalogName = (string)c.tf(1, 16);
                string schemaName = (string)c.tf(2, 16);
                string name = (string)c.tf(3, 16);
                string type = (string)c.tf(4, 16);
                string properties = (string)c.tf(5, 16);
                string remark = (string)c.tf(6, 16);
                // IsHidden is read with a different second argument than the text columns and cast
                // straight to bool.
                bool isHidden = (bool)c.tf(7, 3);
                string info = (string)c.tf(8, 16);
                items.Add(new gOU(catalogName, schemaName, name, type, properties, remark, isHidden, extraInfo.i(info)));
            }
            gOU[] result = items.l();
            return result;
        }

        /// <summary>
        /// Procedure reader over the seven columns of procedureSelect: names at 1 to 3, Type at 4,
        /// Description at 5 and ExtraInfo at 6.
        /// </summary>
        public gOV[] d(Xy c) {
            LCd<gOV> items = new LCd<gOV>();
            LXW extraInfo = new LXW();
            bool firstRow = true;
            while (c.OG()) {
                if (firstRow) {
                    a(c.tf(0, 6));
                    firstRow = false;
                }
                string catalogName = (string)c.tf(1, 16);
                string schemaName = (string)c.tf(2, 16);
                string name = (string)c.tf(3, 16);
                string type = (string)c.tf(4, 16);
                string description = (string)c.tf(5, 16);
                string info = (string)c.tf(6, 16);
                items.Add(new gOV(catalogName, schemaName, name, type, description, extraInfo.i(info)));
            }
            gOV[] result = items.l();
            return result;
        }

        /// <summary>
        /// Same positions as d, matching functionSelect, whose column list is identical.
        /// </summary>
        public gOV[] J(Xy c) {
            LCd<gOV> items = new LCd<gOV>();
            LXW extraInfo = new LXW();
            bool firstRow = true;
            while (c.OG()) {
                if (firstRow) {
                    a(c.tf(0, 6));
                    firstRow = false;
                }
                string catalogName = (string)c.tf(1, 16);
                string schemaName = (string)c.tf(2, 16);
                string name = (string)c.tf(3, 16);
                string type = (string)c.tf(4, 16);
                string description = (string)c.tf(5, 16);
                string info = (string)c.tf(6, 16);
                items.Add(new gOV(catalogName, schemaName, name, type, description, extraInfo.i(info)));
            }
            gOV[] result = items.l();
            return result;
        }

        /// <summary>
        /// Column names and types come from the declared columns, so every column in base.L exists
        /// in the table, even those this method leaves unset, such as Description.
        /// </summary>
        public DataTable B(gOU[] c) {
            System.Data.DataTable table = new System.Data.DataTable();
            for (int i = 0; i < base.L.Count; i++) {
                LyH column = base.L[i];
                // Each declared type name is turned into a number by LWU.Q and then into a column
                // type by en.d.
                int dataType = LWU.Q(column.r);
                table.Columns.Add(new System.Data.DataColumn(column.ccw, en.d(dataType)));
            }
            LXW extraInfo = new LXW();
            for (int index = 0; index < c.Length; index++) {
                gOU item = c[index];
                System.Data.DataRow row = table.NewRow();
                // Index is one-based: the item at array position 0 gets Index 1, position 4 gets
                // 5.
                row["Index"] = (index + 1);
                row["CatalogName"] = item.s();
                row["SchemaName"] = item.Q();
                row["Name"] = item.v();
                row["Type"] = item.o();
                row["Properties"] = item.P();
                row["Remark"] = item.U();
                row["IsHidden"] = item.T();
                // ExtraInfo is encoded from the whole item with the LXW instance created above.
                row["ExtraInfo"] = extraInfo.n(item);
                row["ObjectType"] = "TABLE";
                // Every row gets the current local time, so all rows built in one call carry
                // nearly identical CreateTime values.
                row["CreateTime"] = DateTime.Now;
                row["Version"] = X;
                row["Edition"] = base.A;
                table.Rows.Add(row);
            }
            System.Data.DataTable result = table;
            return result;
        }
    }
}

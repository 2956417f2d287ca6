/*
 * Stores procedure parameter descriptions as rows of one twenty-column table with no ObjectType
 * column, so its templates carry no base filter. The constructor declares the columns and prepares
 * the select, delete and insert templates. a builds a filtered select whose values are bound as
 * named parameters, l builds a delete with the values written into the statement, and T reads a
 * cursor back into gOB items in the select's column order.
 */
using System;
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
    /// Unlike LXg, this table holds one kind of row, so the select and delete templates are built
    /// with null filter arrays.
    /// </summary>
    internal sealed class LXO : LHP {
        private Lzs parameterSelect;
        private LPg parameterDelete;
        private LPH parameterInsert;

        public LXO(gtt c) {
            // 20 matches the number of columns added below and must change with them.
            i(c, 20);
            this.L.Add(Y("Index", "INTEGER", null));
            this.L.Add(Y("Ordinal", "INTEGER", null));
            this.L.Add(Y("Id", "VARCHAR", "2000"));
            this.L.Add(Y("CatalogName", "VARCHAR", "512"));
            this.L.Add(Y("SchemaName", "VARCHAR", "512"));
            this.L.Add(Y("ProcedureName", "VARCHAR", "512"));
            this.L.Add(Y("ParameterName", "VARCHAR", "512"));
            this.L.Add(Y("ParamType", "INTEGER", null));
            this.L.Add(Y("DataType", "INTEGER", null));
            this.L.Add(Y("ColumnSize", "INTEGER", null));
            this.L.Add(Y("Precision", "INTEGER", null));
            this.L.Add(Y("Scale", "INTEGER", null));
            this.L.Add(Y("IsNullable", "BIT", null));
            this.L.Add(Y("IsRequired", "BIT", null));
            this.L.Add(Y("DataTypeName", "VARCHAR", "512"));
            this.L.Add(Y("Description", "TEXT", "5000"));
            this.L.Add(Y("ExtraInfo", "TEXT", "10000"));
            this.L.Add(Y("CreateTime", "TIMESTAMP", null));
            this.L.Add(Y("Version", "VARCHAR", "50"));
            this.L.Add(Y("Edition", "VARCHAR", "50"));
            // Ordinal is column 0 and CreateTime is column 16 of this select list, which the
            // reader T depends on.
            parameterSelect = this.l(new string[] { "Ordinal", "Id", "CatalogName", "SchemaName", "ProcedureName", "ParameterName", "ParamType", "DataType", "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime" }, (string[])null, (object[])null, new string[] { "Index" });
            parameterDelete = this.m((string[])null, (object[])null);
            // @p0 to @p17 fill Index through CreateTime in order; Version and Edition come from X
            // and base.A, giving twenty values for twenty columns.
            parameterInsert = J(new string[] { "Index", "Ordinal", "Id", "CatalogName", "SchemaName", "ProcedureName", "ParameterName", "ParamType", "DataType", "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime", "Version", "Edition" }, new object[] { new gtV("@p0"), new gtV("@p1"), new gtV("@p2"), new gtV("@p3"), new gtV("@p4"), new gtV("@p5"), new gtV("@p6"), new gtV("@p7"), new gtV("@p8"), new gtV("@p9"), new gtV("@p10"), new gtV("@p11"), new gtV("@p12"), new gtV("@p13"), new gtV("@p14"), new gtV("@p15"), new gtV("@p16"), new gtV("@p17"), X, base.A });
        }

        public LHy a(string catalog, string schema, string procedure) {
            Lzs query = new Lzs(null);
            query.ut(parameterSelect.Sr());
            query.jI(parameterSelect.Sj());
            gOC parameters = new gOC();
            LCd<Lym> conditions = new LCd<Lym>();
            if (catalog != null) {
                conditions.Add(new Lye(new LPF("CatalogName"), Lsy.NE, new gtV("@CatalogName")));
                parameters.Add(new gOF("CatalogName", catalog));
            }
            if (schema != null) {
                conditions.Add(new Lye(new LPF("SchemaName"), Lsy.NE, new gtV("@SchemaName")));
                parameters.Add(new gOF("SchemaName", schema));
            }
            if (procedure != null) {
                conditions.Add(new Lye(new LPF("ProcedureName"), Lsy.NE, new gtV("@ProcedureName")));
                parameters.Add(new gOF("ProcedureName", procedure));
            }
            // With all three arguments null no condition is collected, and the where clause is set
            // only under this jD() check.
            if (conditions.jD() > 0) {
                query.jz(gtF.F(conditions, LPn.Q));
            }
            query.uL(parameterSelect.cH());
            LHy result = new LHy(new LzX(query), a(query, parameters));
            return result;
        }

        /// <summary>
        /// Every non-null argument narrows the delete by a value written into the statement; the
        /// template's Su() condition is added first, and the LHy carries an empty parameter list.
        /// </summary>
        public LHy l(string catalog, string schema, string procedure) {
            LPg statement = new LPg(null);
            statement.ut(parameterDelete.Sr());
            LCd<Lym> conditions = new LCd<Lym>();
            conditions.Add(parameterDelete.Su());
            if (catalog != null) {
                conditions.Add(new Lye(new LPF("CatalogName"), Lsy.NE, new gtV(gtB.JI, catalog)));
            }
            if (schema != null) {
                conditions.Add(new Lye(new LPF("SchemaName"), Lsy.NE, new gtV(gtB.JI, schema)));
            }
            if (procedure != null) {
                conditions.Add(new Lye(new LPF("ProcedureName"), Lsy.NE, new gtV(gtB.JI, procedure)));
            }
            statement.jz(gtF.F(conditions, LPn.Q));
            LHy result = new LHy(new LzX(statement), new gOC());
            return result;
        }

        public LzX R() {
            return new LzX(parameterInsert);
        }

        /// <summary>
        /// Column indexes follow parameterSelect; the first row's CreateTime sits at index 16, not
        /// 0 as in LXg's readers.
        /// </summary>
        public gOB[] T(Xy c) {
            LFP items = new LFP();
            LXW extraInfo = new LXW();
            bool firstRow = true;
            while (c.OG()) {
                if (firstRow) {
                    a(c.tf(16, 6));
                    firstRow = false;
                }
                // Ordinal through ExtraInfo are read by position 0 to 15, each call passing a
                // literal as its third argument.
                int ordinal = o(c, 0, 0);
                string id = n(c, 1, null);
                string catalogName = n(c, 2, null);
                string schemaName = n(c, 3, null);
                string procedureName = n(c, 4, null);
                string parameterName = n(c, 5, null);
                int paramType = o(c, 6, 0);
                int dataType = o(c, 7, 16);
                int columnSize = o(c, 8, 255);
                int precision = o(c, 9, 255);
                int scale = o(c, 10, 0);
                bool isNullable = v(c, 11, true);
                bool isRequired = v(c, 12, false);
                string dataTypeName = n(c, 13, null);
                string description = n(c, 14, null);
                string info = n(c, 15, null);
                items.x(new gOB(ordinal, id, catalogName, schemaName, procedureName, parameterName, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, extraInfo.i(info)));
            }
            gOB[] parameters = items.Y();
            gOB[] result = parameters;
            return result;
        }
    }
}

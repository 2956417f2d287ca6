/*
 * Answers meta queries against six catalog tables (tables, table columns, procedures, procedure
 * parameters, constraints and constraint columns) held in the cache's design-time database.
 * PrepareCache accepts only requests that name one of those tables. CreateResult fills the tables
 * when needed and then runs the original request against them. PopulateMetaTables rebuilds all six
 * tables from the session's table, view and procedure specs, writing rows through generated
 * parameterized INSERT statements whose @pN bindings follow the order of the static field arrays.
 */
namespace DataProvider
{
    using System;

    internal sealed class MetaQueryCommand : CacheCommandBase
    {
        private static SqlDialect2 dialect = null;
        private static string tablesTable = "asys_tables";
        private static string tableColumnsTable = "asys_tablecolumns";
        private static string constraintsTable = "asys_constraints";
        private static string constraintColumnsTable = "asys_constraintcolumns";
        private static string proceduresTable = "asys_procedures";
        private static string procedureParametersTable = "asys_procedureparameters";
        /// <summary>
        /// Lists every name that PrepareCache accepts and every table that CreateResult drops after
        /// a failure.
        /// </summary>
        protected internal static string[] SupportedTableNames = { tablesTable, tableColumnsTable, proceduresTable, procedureParametersTable, constraintsTable, constraintColumnsTable };

        private static ColumnSpec[] constraintColumnFields =
        {
					CreateField("Id", "string", false, 200),
					CreateField("ConstraintId", "string", true, 200),
					CreateField("ColumnId", "string", false, 200)
			};

        private static ColumnSpec[] constraintFields =
        {
					CreateField("Id", "string", true, 200),
					CreateField("TableName", "string", false, 200),
					CreateField("ConstraintName", "string", false, 200),
					CreateField("ConstraintType", "string", false, 40)
			};

        private static ColumnSpec[] procedureParameterFields =
        {
					CreateField("Id", "string", true, 200),
					CreateField("ParentId", "string", false, 200),
					CreateField("CatalogName", "string", false, 200),
					CreateField("SchemaName", "string", false, 200),
					CreateField("ProcedureName", "string", false, 200),
					CreateField("ParameterName", "string", false, 200),
					CreateField("Ordinal", "int", false, 200),
					CreateField("Direction", "string", false, 10),
					CreateField("DataType", "string", false, 200),
					CreateField("Scale", "int", false, 200)
			};

        private static ColumnSpec[] procedureFields =
        {
					CreateField("Id", "string", true, 200),
					CreateField("CatalogName", "string", false, 200),
					CreateField("SchemaName", "string", false, 200),
					CreateField("ProcedureName", "string", false, 200),
					CreateField("ProcedureType", "string", false, 200)
			};

        private static ColumnSpec[] tableColumnFields =
        {
					CreateField("Id", "string", true, 200),
					CreateField("ParentId", "string", false, 200),
					CreateField("CatalogName", "string", false, 200),
					CreateField("SchemaName", "string", false, 200),
					CreateField("ColumnName", "string", false, 200),
					CreateField("Ordinal", "int", false, 0),
					CreateField("IsNullable", "int", false, 0),
					CreateField("DataType", "string", false, 200),
					CreateField("IsDbGenerated", "int", false, 0),
					CreateField("IsOwnedByDB", "int", false, 0),
					CreateField("Scale", "int", false, 0)
			};

        private static ColumnSpec[] tableFields =
        {
					CreateField("Id", "string", true, 200),
					CreateField("TableName", "string", false, 200),
					CreateField("TableType", "string", false, 200),
					CreateField("CatalogName", "string", false, 200),
					CreateField("SchemaName", "string", false, 200)
			};
        protected internal override void PrepareCache()
        {
            base.PrepareCache();
            // check a table name.
            CommandText statementObj = CommandText
                .r(Request.ba().Y());
            // Requests whose parsed text yields no table reference are rejected before any name
            // check.
            if (statementObj.T() == null)
            {
                throw CacheErrors.W("MetaQueryStatement",
                    "The '{0}' is invalid meta query.",
                    Request.bO().l());
            }
            string tableName = statementObj.T().I();
            bool tableIsChecked = false;
            // Compares the requested name with each supported name through NameUtil.TF. The loop
            // does not stop at the first match, and finding no match raises an error that names
            // the table.
            for (int i = 0; i < SupportedTableNames.Length; i++)
            {
                if (NameUtil.TF(tableName, SupportedTableNames[i]))
                {
                    tableIsChecked = true;
                }
            }
            if (!tableIsChecked)
            {
                throw CacheErrors.W("MetaQueryStatement",
                    "The '{0}' table is not supported in metaquery.",
                    tableName);
            }
        }
        protected internal override IRecordCursor CreateResult()
        {
            DatabaseCache cqlAnlyzr = this.Session.GetCacheDatabase();
            // Makes sure the metadata store exists before its design-time session is opened.
            cqlAnlyzr.EnsureMetadataFile();
            // get a DataLayer object
            CacheSession dl = cqlAnlyzr.designTimeDatabase;
            try
            {
                dl.Open();
                // Fills the meta tables first so that the request below reads the populated rows,
                // using the caller's arguments.
                this.PopulateMetaTables(dl);
                // execute
                if (dl != null)
                {
                    return dl.ExecuteQuery(new CommandRequest(Request, 1), Arguments, 0);
                }
            }
            catch (Exception error)
            {
                // On any failure all six meta tables are dropped, and each drop ignores its own
                // errors, so the next call finds them missing and rebuilds them. The session is
                // then released and the error rethrown in wrapped form.
                for (int tableNumber = 0;
                    tableNumber < SupportedTableNames.Length; tableNumber++)
                {
                    try
                    {
                        dl.DropTable(new TableRef(SupportedTableNames[tableNumber]));
                    }
                    catch (Exception) { }
                }

                dl.Release();
                throw ExceptionFactory.Wrap(error);
            }
            return new EmptyResultSet2();
        }
        private void PopulateMetaTables(CacheSession b)
        {
            try
            {
                b.Open();
                // The rebuild runs only when MetaTablesExist reports a missing table; otherwise
                // the stored rows are reused as they are.
                bool cont = this.MetaTablesExist(b);
                if (!cont)
                {
                    // Recreates all six tables empty before any row is written.
                    this.DropMetaTables(b);
                    VU VUinfo = Session.GetTableSpecs(null, null, null);
                    string qName;
                    string sName;
                    string tName;
                    ScriptText oINTable;
                    // Each table spec yields one table row, its column rows and its key rows.
                    for (int i = 0; i < VUinfo.s(); i++)
                    {
                        tName = VUinfo.l(i);
                        qName = VUinfo.G(i);
                        sName = VUinfo.o(i);
                        oINTable = this.Session
                            .GetColumnSpecs(qName, sName, tName);
                        this.InsertTableMetadata(b, qName, sName, tName, false, oINTable);
                    }
                    VU VIEWinfo = this.Session
                        .GetViewSpecs(null, null, null);
                    for (int i = 0; i < VIEWinfo.s(); i++)
                    {
                        tName = VIEWinfo.l(i);
                        qName = VIEWinfo.G(i);
                        sName = VIEWinfo.o(i);
                        // Catalog and schema are passed to GetColumnSpecs in the same order
                        // as in the table loop above. The table row itself stores qName as
                        // catalog and sName as schema.
                        oINTable = this.Session.GetColumnSpecs(qName, sName, tName);
                        // Views go through the same insert path with the view flag set, so their
                        // row gets TableType VIEW.
                        this.InsertTableMetadata(b, qName, sName, tName, true, oINTable);
                    }
                    VI spInfo = Session
                        .GetProcedureSpecs(null, null, null);
                    string q;
                    Vd SPtalbeInfo;
                    // Each procedure spec yields one procedure row plus its parameter rows.
                    for (int i = 0; i < spInfo.s(); i++)
                    {
                        q = spInfo.Rd(i);
                        qName = spInfo.RR(i);
                        sName = spInfo.Ri(i);
                        SPtalbeInfo = Session
                            .GetProcedureParameterSpecs(qName, sName, q);
                        this.InsertProcedureMetadata(b, qName, sName, q, SPtalbeInfo);
                    }
                }
            }
            finally
            {
                // The session is released whether or not population succeeded.
                b.Release();
            }
        }
        private bool MetaTablesExist(CacheSession dL)
        {

            // Only two of the six tables are tested; both must exist for the cache to count as
            // populated.
            bool isTablemode = dL.TableExists(new TableRef(tablesTable)) && dL.TableExists(new TableRef(tableColumnsTable));
            return isTablemode;
        }
        /// <summary>
        /// Despite the name, each of the six tables is dropped if present and created again empty
        /// from its field array.
        /// </summary>
        public void DropMetaTables(CacheSession b)
        {
            this.CreateMetaTable(b, this.ToTableName(tablesTable), tableFields);
            this.CreateMetaTable(b, this.ToTableName(tableColumnsTable), tableColumnFields);
            this.CreateMetaTable(b, this.ToTableName(proceduresTable), procedureFields);
            this.CreateMetaTable(b, this.ToTableName(procedureParametersTable), procedureParameterFields);
            this.CreateMetaTable(b, this.ToTableName(constraintsTable), constraintFields);
            this.CreateMetaTable(b, this.ToTableName(constraintColumnsTable), constraintColumnFields);
        }
        private void CreateMetaTable(CacheSession b, TableRef k, ColumnSpec[] m)
        {
            // An existing table is dropped first, so its old rows are lost.
            if (b.TableExists(k))
            {
                this.ExecuteStatement(b, "DROP TABLE " + QuoteTableName(k), null);
            }
            CreateStatement o;
            Collection<ColumnSpec> r;
            SqlDialect2 v;
            // Builds a CREATE statement for table k with every field of m, rendered by a fresh
            // default dialect.
            o = new CreateStatement(null);
            o.RJ(k);
            r = new Collection<ColumnSpec>();
            for (int t = 0; t < m.Length; t++)
            {
                r.Add(m[t]);
            }
            o.C(r);
            v = SqlDialect2.CreateDefault();
            v.ApplyTableReference(o);
            this.ExecuteStatement(b, v.GetStatement(), null);
        }
        public void InsertTableMetadata(CacheSession b, string k, string m, string o, bool r, ScriptText t)
        {
            // Writes one row to the tables table, one column row for each column of t, then the
            // primary key rows.
            this.InsertTableRow(b, k, m, o, r ? "VIEW" : "TABLE");
            for (int v = 0; v < t.s(); v++)
            {
                InsertColumnRow(b, o, t, v);
            }
            InsertPrimaryKeys(b, o, t);
        }
        /// <summary>
        /// For each key column, writes a constraint row and a constraint-column row. Both share the
        /// id pk_{catalog}_{schema}_{table}_{column}, for example pk_c_s_orders_id, and the same id
        /// is also used as the constraint name.
        /// </summary>
        private void InsertPrimaryKeys(CacheSession b, string k, ScriptText m)
        {
            for (int o = 0; o < m.s(); o++)
            {
                if (m.tg(o))
                {
                    string r = BuildInsert(this.ToTableName(constraintsTable), BuildParameterColumns(constraintFields));
                    string t = m.p(o);
                    QueryParameters v = new QueryParameters();
                    // The id is built from the catalog, schema, table and column names, so two
                    // tables with the same name under different schemas produce different ids.
                    string w = "pk_" + m.W(o) + "_" + m.q(o) + "_" + k + "_" + t;

                    // Bindings follow constraintFields: Id and ConstraintName both get the
                    // generated id, and TableName gets the table name k.
                    v.Add(new QueryParameter("p0", 16, w));
                    v.Add(new QueryParameter("p1", 16, k));
                    v.Add(new QueryParameter("p2", 16, w));
                    v.Add(new QueryParameter("p3", 16, "PRIMARY KEY"));

                    ExecuteStatement(b, r, v);

                    // The parameter collection is emptied and reused for the second insert.
                    v.Clear();
                    r = BuildInsert(this.ToTableName(constraintColumnsTable), BuildParameterColumns(constraintColumnFields));
                    v.Add(new QueryParameter("p0", 16, w));
                    v.Add(new QueryParameter("p1", 16, w));
                    // ColumnId uses the same bracketed form as the Id that InsertColumnRow writes
                    // for this column, so the constraint column row points at that column row.
                    v.Add(new QueryParameter("p2", 16, BuildIdentifier(m.W(o), m.q(o), m.I(o), m.p(o))));

                    ExecuteStatement(b, r, v);
                }
            }
        }
        private void InsertColumnRow(CacheSession b, string k, ScriptText m, int o)
        {
            string r = BuildInsert(this.ToTableName(tableColumnsTable), BuildParameterColumns(tableColumnFields));
            QueryParameters t = new QueryParameters();
            string v = m.tt(o);
            // The check lowers the name first, so for example Decimal becomes double, while
            // unmatched names keep their original case. Only the Scale value computed below sees
            // this mapping; the DataType column is filled from a different source.
            string w = v.ToLower();
            if (w.Equals("bool")) {
                v = "boolean";
            }
            if (w.Equals("decimal")){
                v = "double";
            }

            // Id and ParentId are bracketed identifiers. For example, catalog c, schema s, table
            // orders and column id give [c][s][orders][id] and [c][s][orders]. The parent form
            // matches the Id that InsertTableRow writes, which links the column to its table.
            t.Add(new QueryParameter("p0", 16, BuildIdentifier(m.W(o), m.q(o), m.I(o), m.p(o))));
            t.Add(new QueryParameter("p1", 16, BuildIdentifier(m.W(o), m.q(o), m.I(o))));

            t.Add(new QueryParameter("p2", 16, m.W(o))); // catalog
            t.Add(new QueryParameter("p3", 16, m.q(o))); // schema
            t.Add(new QueryParameter("p4", 16, m.p(o))); // name
            t.Add(new QueryParameter("p5", 11, m.f(o)));
            t.Add(new QueryParameter("p6", 11, m.tf(o)));
            t.Add(new QueryParameter("p7", 16, RF.B(m.M(o), "varchar")));
            t.Add(new QueryParameter("p8", 11, MetaQueryCommand.IsDbGenerated(o, m)));
            t.Add(new QueryParameter("p9", 11, m.tY(o)));
            t.Add(new QueryParameter("p10", 11, ResultMapper2.K(v)));
            this.ExecuteStatement(b, r, t);
        }
        private void InsertTableRow(CacheSession b, string k, string m, string o, string r)
        {
            // Bindings p0 to p4 follow tableFields: Id, TableName, TableType, CatalogName,
            // SchemaName.
            string t = BuildInsert(this.ToTableName(tablesTable), BuildParameterColumns(tableFields));
            QueryParameters v = new QueryParameters();
            string w = BuildIdentifier(k, m, o);
            v.Add(new QueryParameter("p0", 16, w));
            v.Add(new QueryParameter("p1", 16, o));
            v.Add(new QueryParameter("p2", 16, r));
            v.Add(new QueryParameter("p3", 16, k));
            v.Add(new QueryParameter("p4", 16, m));
            this.ExecuteStatement(b, t, v);
        }
        public void InsertProcedureMetadata(CacheSession b, string k, string m, string o, Vd r)
        {
            this.InsertProcedureRow(b, k, m, o, "PROCEDURE");
            // Maps each upper-cased parameter key to the index of the entry kept for it, so keys
            // that differ only in case collapse to one row. The first entry wins unless it has
            // direction code 1, written as IN, and a later one does not. For example, id at 0 with
            // code 1 and ID at 2 with code 3 leave ID mapped to 2.
            TypedHashtable<string, int> t = new TypedHashtable<string, int>();
            for (int v = 0; v < r.s(); v++)
            {
                string w = r.f(v).ToUpper();
                if (t.ContainsKey(w))
                {
                    int x = r.C(t.Lookup(w));
                    int y = r.C(v);
                    if (x == 1
                        && y != 1
                    ) {
                        t.Replace(w, v);
                    }
                }
                else
                {
                    t.Replace(w, v);
                }
            }


            // Rows are written in the map's key order; each row's Ordinal still comes from its own
            // entry.
            ItemEnumerator z = t.KeyList();
            while (z.PR())
            {
                string ae = (string)z.Pa();
                int af = t.Lookup(ae);
                this.InsertParameterRow(b, o, r, af);
            }
        }
        private void InsertParameterRow(CacheSession b, string k, Vd m, int o)
        {
            // Bindings follow procedureParameterFields. Id takes the same value used as the dedupe
            // key, and ParentId takes the bracketed catalog, schema and procedure name, matching
            // InsertProcedureRow's Id. Scale takes the value computed from the data type text.
            string r = BuildInsert(this.ToTableName(procedureParametersTable), BuildParameterColumns(procedureParameterFields));
            QueryParameters t = new QueryParameters();
            t.Add(new QueryParameter("p0", 16, m.f(o)));
            string v = m.H(o);

            t.Add(new QueryParameter("p1", 16, BuildIdentifier(m.X(o), m.K(o), m.v(o))));
            t.Add(new QueryParameter("p2", 16, m.X(o)));
            t.Add(new QueryParameter("p3", 16, m.K(o)));
            t.Add(new QueryParameter("p4", 16, m.v(o)));
            t.Add(new QueryParameter("p5", 16, m.Y(o)));
            t.Add(new QueryParameter("p6", 11, "" + m.N(o)));
            // Direction code 1 is written as IN and any other code as INOUT.
            t.Add(new QueryParameter("p7", 16, (m.C(o) == 1) ? "IN" : "INOUT"));
            t.Add(new QueryParameter("p8", 16, v));
            t.Add(new QueryParameter("p9", 11, ResultMapper2.K(v)));
            this.ExecuteStatement(b, r, t);
        }
        private void InsertProcedureRow(CacheSession b, string k, string m,
            string o, string r)
        {
            // Bindings follow procedureFields; the procedure type is whatever the caller passes.
            string t = BuildInsert(this.ToTableName(proceduresTable), BuildParameterColumns(procedureFields));
            QueryParameters v = new QueryParameters();
            string w = BuildIdentifier(k, m, o);
            v.Add(new QueryParameter("p0", 16, w));
            v.Add(new QueryParameter("p1", 16, k));
            v.Add(new QueryParameter("p2", 16, m));
            v.Add(new QueryParameter("p3", 16, o));
            v.Add(new QueryParameter("p4", 16, r));
            this.ExecuteStatement(b, t, v);
        }
        // Executes the given query.
        private void ExecuteStatement(CacheSession b, string k, QueryParameters m)
        {
            // The text is parsed into a CommandText on every call. m may be null, as it is for the
            // DROP and CREATE statements.
            b.ExecuteQuery(
                new CommandRequest(CommandText.r(k), 1)
                , m
                , 0
            );
        }
        private TableRef ToTableName(string b)
        {
            TableRef k = new TableRef(b);
            return k;
        }

        // create a bracketed identifier from the given parts
        private static string BuildIdentifier(params string[] b)
        {
            // Wraps each part in square brackets and joins them without separators. A part for
            // which NameUtil.qp returns true is left out, so the result then has fewer segments.
            TextBuilder k = new TextBuilder();
            for (int m = 0; m < b.Length; m++)
            {
                if (!NameUtil.qp(b[m]))
                {
                    k.tx("[")
                        .tx(b[m])
                        .tx("]");
                }
            }
            string o = k.ToString();
            return o;
        }
        private static bool IsDbGenerated(int b, ScriptText k)
        {
            // Returns false only when te and tA are both true for column b, and true in every
            // other case; for example, te true with tA false gives true.
            bool m = k.te(b);
            bool o = k.tA(b);
            bool r;
            if (!o)
            {
                r = true;
            }
            else
            {
                if (!m)
                {
                    r = true;
                }
                else
                {
                    r = false;
                }
            }
            return r;
        }
        private static string QuoteTableName(TableRef b)
        {
            // The shared dialect is created on first use and then reused by every later call.
            if (dialect == null)
            {
                dialect = SqlDialect2.CreateDefault();
            }
            string k = dialect.BuildTableName(b);
            return k;
        }
        #region CreateClass
        private static ColumnSpec CreateField(string nm, string tempType,
            bool isPk, int len)
        {
            ColumnSpec k = new ColumnSpec();
            k.bai = nm;
            k.S = tempType;
            k.k = isPk;
            // A length of zero leaves the length unset, as for the int table-column fields. Any
            // other length is stored as text, so 200 becomes "200".
            if (len != 0)
            {
                k.baj = "" + len;
            }
            ColumnSpec m = k;
            return m;
        }
        private static Collection<ColumnDefinition> BuildParameterColumns(ColumnSpec[] fieldInfoAry)
        {
            Collection<ColumnDefinition> dstAry = new Collection<ColumnDefinition>();
            // The i-th field is bound to @p plus i, so tableFields maps Id to @p0 and TableName to
            // @p1. This is why the insert methods add parameters p0, p1 ... in field order.
            for (int i = 0; i < fieldInfoAry.Length; i++)
            {
                ColumnDefinition paramAnlyzr = new SourceMapping(
                        fieldInfoAry[i].bai,
                        new BindingExpression("@p" + i)
                    );
                dstAry.Add(paramAnlyzr);
            }
            Collection<ColumnDefinition> dL = dstAry;
            return dL;
        }
        private static string BuildInsert(TableRef sqlCom, Collection<ColumnDefinition> dstAry)
        {
            // Builds an insert node from the target table and the column bindings, then renders it
            // to SQL with a fresh default dialect.
            ExpressionNode curLQAnlyzr = new ExpressionNode(null);
            curLQAnlyzr.RJ(sqlCom);
            curLQAnlyzr.RP(dstAry);
            SqlDialect2 msq = SqlDialect2.CreateDefault();
            msq.ApplyTableReference(curLQAnlyzr);
            string qur = msq.GetStatement();
            return qur;
        }
        #endregion CreateClass
    }
}

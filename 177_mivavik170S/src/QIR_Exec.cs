/*
 * Executors that each override gx to turn a parsed statement, a filter or function arguments into
 * one request, read the reply and return a result set. Most of them follow one order: set the
 * inherited builder Q, call Q.gF on the statement, create a QueryRequest on IIX.R with p set to
 * -1, then copy Q.gv() and Q.gN() into bpg and H. The reply is opened with gl and closed with gg
 * on an IdF. IRE, IRb, IRk and IRg also take AHA records from a UE held by the connection, keyed
 * by the statement's select table name, and pass them back through Ids.c after the request. IRy
 * and IRV build a statement or filter from their arguments and delegate to another executor's gx.
 */
namespace mivavik170S {
    using EvdeFen.Sql;

    internal sealed class IRn : IRR {
        /// <summary>
        /// The filter supplies the table name or names through o() and is the input to both the
        /// builder and the metadata lookup.
        /// </summary>
        private readonly Idz _QUERY_FILTER;

        protected internal IRn(IDataConnection c, IIU si, Idz queryFilter) : base(c, si, null, null) {
            _QUERY_FILTER = queryFilter;
        }

        /// <summary>
        /// No statement is parsed here: the metadata comes from IOA.mJ over the filter, and the
        /// table is the filter's first entry. IRU.c turns that metadata into a select so IdU.r can
        /// derive the '.'-separated field list for Idm. Q.gF is never called, so Q is built from
        /// the filter alone.
        /// </summary>
        protected internal override IResultSet gx() {
            Q = new IAn(o, G, I, _QUERY_FILTER);
            IAI cmd = new IOA(I, o.GetCatalogName(), _QUERY_FILTER);
            EvdeFen.Sql.ColumnInfo[] metadata = cmd.mJ(y, _QUERY_FILTER);
            SqlTable t = new SqlTable(_QUERY_FILTER.o().mR(0));
            QueryRequest request = new QueryRequest(y, t.GetName(), G.w);
            SqlStatement s = IRU.c(metadata, t);
            d = new Idm(G, IdU.r(s.GetColumns(), '.'));
            request.bpg = Q.gv();
            request.H = Q.gN();
            IResultSet r1 = new IdH(metadata, new IdF(I, request, d), o);
            return r1;
        }
    }

    internal sealed class IRU {
        /// <summary>
        /// Builds a select with one plain, unaliased column per ColumnInfo, in array order, and no
        /// criteria. An empty array yields an empty column list.
        /// </summary>
        public static SqlStatement c(ColumnInfo[] columns, SqlTable t) {
            SqlSelectStatement stmt = new SqlSelectStatement(null/*dialect*/);
            SqlCollection<SqlColumn> c1 = new SqlCollection<SqlColumn>();
            for (int i = 0; i < columns.Length; i++) {
                ColumnInfo column = columns[i];
                c1.Add(new SqlGeneralColumn(column.GetColumnName()));
            }
            stmt.SetColumns(c1);
            stmt.SetTable(t);
            return stmt;
        }

        /// 
        /// Create a virtual table with view.
        /// 
        public static SqlTable h(AAE<string> dbs, string separator) {
            // Entries are appended in iteration order, with the separator written before an entry
            // only when builder.o() is above zero. With no entries, the table is named by whatever
            // the empty builder's ToString returns.
            AEV builder = new AEV();
            using (AEH<string> it = dbs.u()) {
                while (it.MoveNext()) {
                    string db = it.Current;
                    if (builder.o() > 0) {
                        builder.OJ(separator);
                    }
                    builder.OJ(db);
                }
            }
            SqlTable t = new SqlTable(builder.ToString());
            return t;
        }
    }

    internal sealed class IRJ : IRR {
        private readonly Idz _QUERY_FILTER;

        protected internal IRJ(IDataConnection c, IIU si, Idz queryFilter) : base(c, si, null, null) {
            _QUERY_FILTER = queryFilter;
        }

        /// <summary>
        /// Works like IRn.gx, but the table name joins every filter entry with G.K. Rows are read
        /// through Idy using the IOJ's B and the fields derived from the metadata select, and the
        /// request targets table.l.
        /// </summary>
        protected internal override IResultSet gx() {
            Q = new IAn(o, G, I, _QUERY_FILTER);
            IAI cmd = new IOA(I, o.GetCatalogName(), _QUERY_FILTER);
            EvdeFen.Sql.ColumnInfo[] metadata = cmd.mJ(y, _QUERY_FILTER);
            SqlTable st = IRU.h(_QUERY_FILTER.o(), G.K);
            IOJ table = IOJ.L(st);
            QueryRequest request = new QueryRequest(y, table.l, G.w);
            IOH fields = IOH.M(IRU.c(metadata, st));
            d = new Idy(G, table.B, fields.x, fields.h);
            request.bpg = Q.gv();
            request.H = Q.gN();
            IResultSet rs = new IdH(metadata, new IdF(I, request, d), o);
            return rs;
        }
    }

    internal sealed class IRH : IRR {
        /// <summary>
        /// Holds one "_id" column, and gx adds rows to it. It is created once per executor
        /// instance, not per call.
        /// </summary>
        private readonly IOO _result = new IOO(new ColumnInfo[] {
            new ColumnInfo(0, new ColumnInfo("_id", 16, 2000))
        });
        protected internal IRH(IDataConnection c, IIU si, SqlStatement s, QueryParameterCollection p) : base(c, si, s, p) { }

        /// <summary>
        /// Attached to a generated _id column so it carries the "bson:ObjectId" type name and code
        /// 16.
        /// </summary>
        private static ColumnInfo IdColumn = new ColumnInfo(0, "_id", null/*catalogName*/, null/*schemaName*/, null/*tableName*/, null/*fieldName*/, "_id", "_id", 16, 2000, 0, 0, "bson:ObjectId", false, false, false, false, false, false, false, null, null, null);
        private static SqlColumnMeta IdColumnMeta = new SqlColumnMeta(IdColumn);

        protected internal override IResultSet gx() {
            // The search for an "_id" column compares names through Rz.xo and stops at the first
            // hit.
            bool b = false;
            SqlColumn c = null;
            foreach (SqlColumn r in x.GetColumns()) {
                if (Rz.xo("_id", r.GetColumnName())) {
                    b = true;
                    c = r;
                    break;
                }
            }
            // When G.L is set and no _id was given, a column holding IdO.E()'s string is appended
            // to x itself. A later gx on the same statement therefore finds it and adds none.
            if (!b && G.L) {
                string s = IdO.E();
                c = new SqlGeneralColumn("_id"/*name*/, new SqlValueExpression(new SqlValue(SqlValueType.STRING, s)));
                c.SetMetadata(IdColumnMeta);
                x.GetColumns().Add(c);
            }
            Q = new IAJ(o, G, new AHA[0]);
            Q.gF(x);
            QueryRequest request = new QueryRequest(y, IIX.R, G.w);
            request.p = -1;
            request.bpg = Q.gv();
            request.H = Q.gN();
            AHA _id0 = PA.a();
            // The row records the _id value as a string, with "" as the fallback. When there is no
            // _id column and G.L is off, the row is added with no _id entry.
            if (c != null) {
                _id0.mm("_id", c.GetValueExpr().Evaluate().GetValueAsString(""));
            }
            _result.S.Add(_id0);
            // Reply fields map by position: 0 ok, 1 n, and 2 to 4 the first write error's index,
            // code and errmsg, which are read below.
            Idl fields = new Idm(G, IdU.n("ok, n, writeErrors.0.index, writeErrors.0.code, writeErrors.0.errmsg", "ok, n, writeErrors.0.index, writeErrors.0.code, writeErrors.0.errmsg"));
            IdF reader = new IdF(I, request, fields);
            reader.gl();
            string index = (string)reader.gR(2);
            string code = (string)reader.gR(3);
            string message = (string)reader.gR(4);
            reader.gg();
            // When Rz.bp rejects index, the formatted message goes to I.mx and the row is removed,
            // so the caller gets an empty result set rather than an exception.
            if (!Rz.bp(index)) { //writeErrors is not null.
                I.mx(IIl.o("Error Message: index:{0}, code:{1}, errmsg: \"{2}\".", new object[] { index, code, message }), 0);
                _result.S.Clear();
            }
            IResultSet r1 = new IOd(_result);
            return r1;
        }
    }

    internal sealed class IRW : IRR {
        private readonly IOO _result = new IOO(new ColumnInfo[0]);
        protected internal IRW(IDataConnection c, IIU si, SqlStatement s, QueryParameterCollection p) : base(c, si, s, p) { }

        /// <summary>
        /// Builds one record from the columns: each key is Rz.bQ of the column name, and each value
        /// is the evaluated expression as a string, with "" as the fallback. The record goes to
        /// IAE, the reply's ok and n are opened but not checked, and the result set has no columns.
        /// </summary>
        protected internal override IResultSet gx() {
            AHA o1 = PA.a();
            foreach (SqlColumn r in x.GetColumns()) {
                string f = Rz.bQ(r.GetColumnName());
                SqlValue v = r.EvaluateValue();
                o1.mm(f, v.GetValueAsString(""));
            }
            Q = new IAE(o, G, new AHA[] { o1 });
            Q.gF(x);
            QueryRequest request = new QueryRequest(y, IIX.R, G.w);
            request.p = -1;
            request.bpg = Q.gv();
            request.H = Q.gN();
            Idl o2 = new Idm(G, IdU.n("ok, n", "ok, n"));
            IdF c3 = new IdF(I, request, o2);
            c3.gl();
            c3.gg();
            IResultSet r1 = new IOd(_result);
            return r1;
        }
    }

    internal sealed class IRE : IRR {
        private readonly UE _results;
        private readonly IOO _result = new IOO(new ColumnInfo[0]);
        /// <summary>
        /// The cast to nn throws InvalidCastException when the connection is not that type, so
        /// construction fails before gx.
        /// </summary>
        protected internal IRE(IDataConnection c, IIU si, SqlStatement s) : base(c, si, s, new QueryParameterCollection()) {
            _results = ((nn)o).V();
        }

        protected internal override IResultSet gx() {
            // The four record-based executors make this call before reading records with u.
            _results.i("LastResultInfo");
            SqlInsertStatement stmt = (SqlInsertStatement)x;
            string tableName = stmt.GetSelect().GetTableName();
            AHA[] resultInfo = _results.u(tableName);
            bool b = false;
            // When G.L is set and the insert lists no _id, each record gets a fresh IdO.E() value
            // and a plain "_id" column is appended to x. Both happen before IAJ and Q.gF see the
            // records and statement.
            if (G.L) { // Auto generation.
                b = false;
                foreach (SqlColumn c in x.GetColumns()) {
                    if (Rz.xo("_id", c.GetColumnName())) {
                        b = true; break;
                    }
                }
                if (!b) {
                    for (int i = 0; i < resultInfo.Length; i++) {
                        AHA r = resultInfo[i];
                        r.mm("_id", IdO.E());
                    }
                    SqlColumn c1 = new SqlGeneralColumn("_id");
                    x.GetColumns().Add(c1);
                }
            }
            Q = new IAJ(o, G, resultInfo);
            Q.gF(x);
            QueryRequest request = new QueryRequest(y, IIX.R, G.w);
            request.p = -1;
            request.bpg = Q.gv();
            request.H = Q.gN();
            // Error.
            string s = "SELECT index, code, errmsg FROM [$cmd.writeErrors]";
            IOH fields = IOH.M(SqlParser.Parse(s).GetStatement());
            IOJ errorTable = IOJ.L(new SqlTable("$cmd.writeErrors"));
            Idl errors = new Idy(G, errorTable.B, fields.x, fields.h);
            IdF rsw = new IdF(I, request, errors);
            AAE<AHA> idQList = new AAE<AHA>();
            Ids.i(I, rsw, idQList);
            rsw.gg();
            Ids.c(_results, resultInfo, idQList);
            IResultSet r1 = new IOd(_result);
            return r1;
        }
    }

    internal sealed class IRb : IRR {
        private readonly UE _results;
        private readonly IOO _result = new IOO(new ColumnInfo[0]);
        protected internal IRb(IDataConnection c, IIU si, SqlStatement s) : base(c, si, s, new QueryParameterCollection()) {
            _results = ((nn)o).V();
        }

        protected internal override IResultSet gx() {
            _results.i("LastResultInfo");
            SqlInsertStatement stmt = (SqlInsertStatement)x;
            string tableName = stmt.GetSelect().GetTableName();
            AHA[] resultInfo = _results.u(tableName);
            // Same flow as IRE with IAE as the builder and no _id generation.
            Q = new IAE(o, G, resultInfo);
            Q.gF(x);
            QueryRequest request = new QueryRequest(y, IIX.R, G.w);
            request.p = -1;
            request.bpg = Q.gv();
            request.H = Q.gN();
            // Error.
            string s = "SELECT index, code, errmsg FROM [$cmd.writeErrors]";
            IOH fields = IOH.M(SqlParser.Parse(s).GetStatement());
            IOJ errorTable = IOJ.L(new SqlTable("$cmd.writeErrors"));
            Idl errors = new Idy(G, errorTable.B, fields.x, fields.h);
            IdF rsw = new IdF(I, request, errors);
            AAE<AHA> idQList = new AAE<AHA>();
            Ids.i(I, rsw, idQList);
            rsw.gg();
            Ids.c(_results, resultInfo, idQList);
            IResultSet r1 = new IOd(_result);
            return r1;
        }
    }

    internal sealed class IRF : IRR {
        private readonly IOO _result = new IOO(new ColumnInfo[0]);
        protected internal IRF(IDataConnection c, IIU si, SqlStatement s, QueryParameterCollection p) : base(c, si, s, p) { }

        protected internal override IResultSet gx() {
            // IAH is given no records, and the reply's ok and n are opened but not inspected.
            Q = new IAH(o, G, new AHA[0]);
            Q.gF(x);
            QueryRequest request = new QueryRequest(y, IIX.R, G.w);
            request.p = -1;
            request.bpg = Q.gv();
            request.H = Q.gN();
            Idl fields = new Idm(G, IdU.n("ok, n", "ok, n"));
            IdF reader = new IdF(I, request, fields);
            reader.gl();
            reader.gg();
            IResultSet r1 = new IOd(_result);
            return r1;
        }
    }

    internal sealed class IRk : IRR {
        private readonly UE _results;
        private readonly IOO _result = new IOO(new ColumnInfo[0]);
        protected internal IRk(IDataConnection c, IIU si, SqlStatement s) : base(c, si, s, new QueryParameterCollection()) {
            _results = ((nn)o).V();
        }

        protected internal override IResultSet gx() {
            _results.i("LastResultInfo");
            SqlDeleteStatement stmt = (SqlDeleteStatement)x;
            AHA[] metadata = _results.u(stmt.GetSelect().GetTableName());
            // Records come from the delete's select table. No write errors are read, so Ids.c gets
            // an empty list.
            Q = new IAH(o, G, metadata);
            Q.gF(x);
            QueryRequest request = new QueryRequest(y, IIX.R, G.w);
            request.p = -1;
            request.bpg = Q.gv();
            request.H = Q.gN();
            Idl fields = new Idm(G, IdU.n("ok, n", "ok, n"));
            IdF reader = new IdF(I, request, fields);
            reader.gl();
            reader.gg();
            Ids.c(_results, metadata, new AAE<AHA>());
            IResultSet r1 = new IOd(_result);
            return r1;
        }
    }

    internal sealed class IRP : IRR {
        private readonly IOO _result = new IOO(new ColumnInfo[0]);
        protected internal IRP(IDataConnection c, IIU si, SqlStatement s, QueryParameterCollection p) : base(c, si, s, p) { }

        protected internal override IResultSet gx() {

            Q = new IAW(o, G, new AHA[0]);
            Q.gF(x);
            QueryRequest request = new QueryRequest(y, IIX.R, G.w);
            request.p = -1;
            request.bpg = Q.gv();
            request.H = Q.gN();
            Idl fields = new Idm(G, IdU.n("ok, n", "ok, n"));
            IdF reader = new IdF(I, request, fields);
            reader.gl();
            // Both reply values are converted through HH.B.D. Only when ok is 1 is one empty
            // record added per n, so n=3 gives three rows and any other ok gives none. Rows build
            // up in the field across calls on one instance.
            int ok = (int)HH.B.D((string)reader.gR(0), 11, 255/*0xFF*/);
            int count = (int)HH.B.D((string)reader.gR(1), 11, 255/*0xFF*/);
            if (1 == ok) {
                for (int i = 0; i < count; i++) {
                    _result.S.Add(PA.a());
                }
            }
            reader.gg();
            IResultSet r1 = new IOd(_result);
            return r1;
        }
    }

    internal sealed class IRg : IRR {
        private readonly UE _results;
        private readonly IOO _result = new IOO(new ColumnInfo[0]);
        protected internal IRg(IDataConnection c, IIU si, SqlStatement s) : base(c, si, s, new QueryParameterCollection()) {
            _results = ((nn)o).V();
        }

        protected internal override IResultSet gx() {
            _results.i("LastResultInfo");
            SqlUpdateStatement stmt = (SqlUpdateStatement)x;
            AHA[] resultInfo = _results.u(stmt.GetSelect().GetTableName());
            // Records come from the update's select table and go to IAW. Ids.c gets an empty list,
            // since no write errors are read.
            Q = new IAW(o, G, resultInfo);
            Q.gF(x);
            QueryRequest request = new QueryRequest(y, IIX.R, G.w);
            request.p = -1;
            request.bpg = Q.gv();
            request.H = Q.gN();
            Idl fields = new Idm(G, IdU.n("ok, n", "ok, n"));
            IdF reader = new IdF(I, request, fields);
            reader.gl();
            reader.gg();
            Ids.c(_results, resultInfo, new AAE<AHA>());
            IResultSet r1 = new IOd(_result);
            return r1;
        }
    }

    internal sealed class IRl : IRR {
        private readonly IOO _result = new IOO(new ColumnInfo[0]);
        protected internal IRl(IDataConnection c, IIU si, SqlStatement s) : base(c, si, s, new QueryParameterCollection()) { }

        protected internal override IResultSet gx() {
            // IAb builds from the statement alone, with no records.
            Q = new IAb(o, G);
            Q.gF(x);
            QueryRequest request = new QueryRequest(y, IIX.R, G.w);
            request.p = -1;
            request.bpg = Q.gv();
            request.H = Q.gN();
            Idl fields = new Idm(G, IdU.n("ok, n", "ok, n"));
            IdF reader = new IdF(I, request, fields);
            reader.gl();
            reader.gg();
            IResultSet r1 = new IOd(_result);
            return r1;
        }
    }

    internal sealed class IRm : IRR {
        private readonly IOO _result = new IOO(new ColumnInfo[0]);
        protected internal IRm(IDataConnection c, IIU si, SqlStatement s) : base(c, si, s, new QueryParameterCollection()) { }

        protected internal override IResultSet gx() {
            // CREATE TABLE is sent as an insert into L with every defined column set to the null
            // value. "CREATE TABLE t (a, b)" gives one record with a and b both null, and Q.gF
            // gets this insert instead of x.
            Q = new IAJ(o, G, new AHA[0]);
            SqlInsertStatement stmt = new SqlInsertStatement(null/*dialect*/);
            SqlCollection<SqlColumn> c1 = new SqlCollection<SqlColumn>();
            SqlCreateTableStatement create = (SqlCreateTableStatement)x;
            foreach (SqlColumnDefinition r in create.GetColumnDefinitions()) {
                SqlColumn c2 = new SqlGeneralColumn(r.ColumnName, new SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance()));
                c1.Add(c2);
            }
            stmt.SetColumns(c1);
            stmt.SetTable(L);
            Q.gF(stmt);
            QueryRequest request = new QueryRequest(y, IIX.R, G.w);
            request.p = -1;
            request.bpg = Q.gv();
            request.H = Q.gN();
            Idl fields = new Idm(G, IdU.n("ok, n", "ok, n"));
            IdF reader = new IdF(I, request, fields);
            reader.gl();
            reader.gg();
            IResultSet r1 = new IOd(_result);
            return r1;
        }
    }

    internal sealed class IRX : IRR {
        protected internal IRX(IDataConnection c, IIU si, SqlStatement s, QueryParameterCollection p) : base(c, si, s, p) { }

        protected internal override IResultSet gx() {
            // A fresh empty IOO is made on each call here, not kept in a field.
            Q = new IAF(o, G);
            Q.gF(x);
            QueryRequest request = new QueryRequest(y, IIX.R, G.w);
            request.p = -1;
            request.bpg = Q.gv();
            request.H = Q.gN();
            Idl fields = new Idm(G, IdU.n("ok, n", "ok, n"));
            IdF reader = new IdF(I, request, fields);
            reader.gl();
            reader.gg();
            IOO empty = new IOO(new ColumnInfo[0]);
            IResultSet r1 = new IOd(empty);
            return r1;
        }
    }

    //----------------------------------------------
    // FUNCTIONS.
    //----------------------------------------------
    internal sealed class IRy : IRR {
        protected internal IRy(IDataConnection c, IIU si, SqlStatement s, QueryParameterCollection p) : base(c, si, s, p) { }

        /// <summary>
        /// Argument 0 is the table name, with "" as the fallback. Arguments 1 and 2 are evaluated
        /// with "{}" as the fallback given to GetValueAsString, and the three go to IOs. IRn then
        /// runs the resulting filter.
        /// </summary>
        protected internal override IResultSet gx() {
            AAE<string> dbs = new AAE<string>();
            SqlValueExpression v1 = x.GetParameterList().Get(0);
            dbs.Add(v1.Evaluate().GetValueAsString(""));// tableName at [0]

            SqlValueExpression v2 = x.GetParameterList().Get(1);
            SqlValueExpression v3 = x.GetParameterList().Get(2);
            Idz _QUERY_FILTER = new IOs(dbs, v2.Evaluate().GetValueAsString("{}"), v3.Evaluate().GetValueAsString("{}"));
            IRR rs = new IRn(o, I, _QUERY_FILTER);
            IResultSet r1 = rs.gx();
            return r1;
        }
    }

    internal sealed class IRV : IRR {
        protected internal IRV(IDataConnection c, IIU si, SqlStatement s, QueryParameterCollection p) : base(c, si, s, p) { }

        protected internal override IResultSet gx() {
            // Builds "SELECT DOCUMENT(*) FROM <argument 0> WHERE _id = <argument 1>" and runs it
            // through IRd with no parameters. The criteria keeps argument 1 as an unevaluated
            // expression.
            SqlSelectStatement ss = new SqlSelectStatement(null/*dialect*/);
            // The first node.
            SqlValueExpression v1 = x.GetParameterList().Get(0);
            ss.SetTable(new SqlTable(v1.Evaluate().GetValueAsString("")));
            // Columns.
            SqlCollection<SqlExpression> c1 = new SqlCollection<SqlExpression>();
            c1.Add(new SqlWildcardColumn());
            SqlFormulaColumn col = new SqlFormulaColumn("DOCUMENT", "DOCUMENT", c1);
            SqlCollection<SqlColumn> c2 = new SqlCollection<SqlColumn>();
            c2.Add(col);
            ss.SetColumns(c2);
            // Criteria.
            SqlValueExpression v2 = x.GetParameterList().Get(1);
            SqlConditionNode criteria = new SqlCriteria(new SqlGeneralColumn("_id"), EvdeFen.Sql.ComparisonType.EQUAL, v2);
            ss.SetCriteria(criteria);
            IRR rs = new IRd(o, I, ss, new QueryParameterCollection());
            IResultSet r1 = rs.gx();
            return r1;
        }
    }
}

/*
 * Runs a select statement as a single command request and returns a result set whose column list
 * follows the statement, with aggregate columns handled apart from plain fields. gx sets the
 * inherited state in order: the builder Q, the request h, the field reader d and the metadata
 * source k. It fills d from a copy of the select list that uses reply field names, then calls Q.gF
 * before taking bpg and H from Q. It then fetches metadata for a second copy that keeps only real
 * fields, and builds one ColumnInfo per original column, in order, from that lookup or from a
 * fixed type.
 */
namespace mivavik170S {
    using EvdeFen.Sql;

    internal sealed class IRT : IRR {
        protected internal IRT(IDataConnection c, IIU si, SqlStatement s, QueryParameterCollection p) : base(c, si, s, p) { }

        protected internal override IResultSet gx() {
            Q = new IAU(o, G);
            h = new QueryRequest(y, IIX.R, G.w);
            // The -1 here matches the other command executors that send a request on IIX.R.
            h.p = -1;
            IOJ source;
            // The reply shape depends on the server version values: below 3.5 the rows are read
            // from "result", otherwise from "cursor.firstBatch".
            if (G.E.k < 3 || (G.E.k == 3 && G.E.Y < 5)) {
                // The version test compares k before Y, so k=3, Y=4 reads "result", while k=3, Y=6
                // and k=4, Y=0 both read "cursor.firstBatch".
                source = IOJ.L(new SqlTable(IIX.R + ".result"));
            } else {
                source = IOJ.L(new SqlTable(IIX.R + ".cursor.firstBatch"));
            }
            SqlSelectStatement stmt = new SqlSelectStatement(null/*dialect*/);
            SqlCollection<SqlColumn> c0 = new SqlCollection<SqlColumn>();
            foreach (SqlColumn r in x.GetColumns()) {
                SqlColumn c2;
                if (r.HasAlias()) {
                    c2 = new SqlGeneralColumn(r.GetAlias());
                } else {
                    IdU path = IdU.S(r.GetAlias(), r.GetColumnName(), ",", G.K[0]);
                    c2 = new SqlGeneralColumn(IdU.M(path, "_"));
                }
                c0.Add(c2);
            }
            stmt.SetColumns(c0);
            stmt.SetTable(x.GetTable());
            IOH fields = IOH.M(stmt);
            d = new Idy(G, source.B, fields.x, fields.h);
            // Q.gF must see the statement before gv and gN supply the request's bpg and H parts.
            Q.gF(x);
            h.bpg = Q.gv();
            h.H = Q.gN();
            k = new IAR(I, o.GetCatalogName());
            // Second pass, for the metadata lookup only: MIN, MAX and SUM become a plain column
            // named after their first parameter that keeps the formula's alias, so "MAX(price) AS
            // top" turns into price aliased top. COUNT, COUNT_DISTINCT and AVG are dropped, and
            // non-formula columns pass through unchanged.
            SqlCollection<SqlColumn> c1 = new SqlCollection<SqlColumn>();
            foreach (SqlColumn r in x.GetColumns()) {
                SqlColumn c2 = r;
                if (r is SqlFormulaColumn) {
                    SqlFormulaColumn fc = (SqlFormulaColumn)r;
                    if (Rz.xo("MIN", r.GetColumnName()) || Rz.xo("MAX", r.GetColumnName()) ||
                        Rz.xo("SUM", r.GetColumnName())) {
                        // The cast requires the aggregate's first parameter to be a SqlColumn, or
                        // it throws InvalidCastException.
                        SqlColumn cl = (SqlColumn)fc.GetParameters().Get(0);
                        c2 = new SqlGeneralColumn(cl.GetColumnName(), fc.GetAlias()); // Change Column Name.
                    } else if (Rz.xo("COUNT", r.GetColumnName()) || Rz.xo("COUNT_DISTINCT", r.GetColumnName())) {
                        c2 = null; // Ignore.
                    } else if (Rz.xo("AVG", r.GetColumnName())) {
                        c2 = null; // Ignore.
                    }
                }
                if (c2 != null) {
                    c1.Add(c2);
                }
            }
            stmt.SetColumns(c1);
            // If every column was dropped, as with a lone COUNT(*), k.mJ is not called and every
            // lookup below falls back.
            ColumnInfo[] metadata0 = new ColumnInfo[0];
            if (c1.Size() > 0) {
                metadata0 = k.mJ(y, stmt);
            }
            // The array has one slot per original column, at its original index. AVG gets type
            // code 8 with type name "double", and COUNT or COUNT_DISTINCT gets 11 with "integer",
            // each sized by TP.U.
            ColumnInfo[] metadata1 = new ColumnInfo[x.GetColumns().Size()];
            for (int i = 0; i < metadata1.Length; i++) { // For Count or Aggregate function.
                SqlColumn c2 = x.GetColumns().Get(i);
                if (Rz.xo("AVG", c2.GetColumnName()) && c2 is SqlFormulaColumn) { // Aggregate column.
                    int[] sizes = TP.U(8, null, null);
                    ColumnInfo ci = new ColumnInfo(i, c2.GetColumnName(), o.GetCatalogName(), y, x.GetTableName(), x.GetTable().GetAlias(), c2.GetColumnName(), c2.GetAlias(), 8, sizes[0], sizes[1], sizes[2], "double", false, false, false, false, true, false, false, null, null, null);
                    metadata1[i] = ci;
                } else if ((Rz.xo("COUNT", c2.GetColumnName()) || Rz.xo("COUNT_DISTINCT", c2.GetColumnName())) && c2 is SqlFormulaColumn) { // Count column.
                    int[] sizes = TP.U(11, null, null);
                    ColumnInfo ci = new ColumnInfo(i, c2.GetColumnName(), o.GetCatalogName(), y, x.GetTableName(), x.GetTable().GetAlias(), c2.GetColumnName(), c2.GetAlias(), 11, sizes[0], sizes[1], sizes[2], "integer", false, false, false, false, true, false, false, null, null, null);
                    metadata1[i] = ci;
                } else if ((Rz.xo("MIN", c2.GetColumnName()) || Rz.xo("MAX", c2.GetColumnName()) ||
                            Rz.xo("SUM", c2.GetColumnName())) && c2 is SqlFormulaColumn) { // Dynamic column, Aggregate column
                    SqlColumn cl = (SqlColumn)((SqlFormulaColumn)c2).GetParameters().Get(0);
                    ColumnInfo ci = null;
                    foreach (ColumnInfo c3 in metadata0) {
                        if (Rz.xo(cl.GetColumnName(), c3.GetColumnName()) && Rz.xo(c2.GetAlias(), c3.GetColumnAlias())) {
                            ci = c3; break;
                        }
                    }
                    if (ci != null) {
                        metadata1[i] = new ColumnInfo(i, ci);
                    } else {
                        metadata1[i] = new ColumnInfo(i, new ColumnInfo(c2.GetColumnName(), c2.GetAlias()));
                    }
                } else {
                    ColumnInfo ci = null;
                    foreach (ColumnInfo c3 in metadata0) {
                        if (Rz.xo(c2.GetAlias(), c3.GetColumnAlias())) {
                            ci = c3; break;
                        }
                    }
                    if (ci != null) {
                        metadata1[i] = new ColumnInfo(i, ci);
                    } else {
                        metadata1[i] = new ColumnInfo(i, new ColumnInfo(c2.GetColumnName(), c2.GetAlias()));
                    }
                }
            }
            // The result set pairs metadata1 with an IdF reader that runs request h and reads rows
            // through d.
            IResultSet r1 = new IdH(metadata1, new IdF(I, h, d), o);
            return r1;
        }
    }
}

/*
 * Runs an UPDATE statement in one of three modes that preparation chooses: as a single statement
 * through the base class, as a bulk update through a temporary table, or row by row with a
 * key-based WHERE clause. Vk prepares the statement and calls Df, which stores the mode in v and
 * may set updatesFromColumns when an assignment takes its value from a column; VA later reads both
 * to pick a path. The affected rows come either from a literal list in the filter or from a SELECT
 * built by Gl. With column-sourced assignments, each selected row holds the source values first
 * and the key values after them, and both from-columns update paths depend on that order. The bulk
 * paths fall back to row-by-row when exactly one row is found and report zero when none are found.
 */
using System;
using System.Collections.Generic;

namespace dxo220r {
    internal class DnJ : Dnf {
        /// <summary>
        /// Set by Df when any assignment's value is a DMS or DMD, and read by VA to choose the
        /// from-columns paths; nothing in this class sets it back to false.
        /// </summary>
        private bool updatesFromColumns;

        /// <summary>
        /// Mode 0 hands execution to the base class. Otherwise it first reads the affected key
        /// values (or source rows) into keys, then runs mode 1 as a bulk update and any other mode
        /// row by row. The finally block closes keys on every path, including when the update
        /// throws.
        /// </summary>
        protected internal override TG VA() {
            if (this.v == 0) {
                return this.o();
            }
            TG keys = null;
            try {
                // Column-sourced assignments need the source values as well as the keys, so they
                // take SelectAffectedRows and the FromColumns variants; the null second argument
                // means no row has been read ahead.
                if (updatesFromColumns) {
                    keys = SelectAffectedRows();
                    if (this.v == 1) {
                        return BulkUpdateFromColumns(keys);
                    }
                    return UpdateRowByRowFromColumns(keys, null);
                }
                keys = SelectAffectedKeys();
                if (this.v == 1) {
                    return BulkUpdate(keys);
                }
                return UpdateRowByRow(keys, null);
            } finally {
                if (keys != null) {
                    keys.PA();
                }
            }
        }

        /// <summary>
        /// After the base checks, the UPDATE is rejected when C is set, K.rD(AT.t) is false and a
        /// statement is present.
        /// </summary>
        protected internal override void VY() {
            base.VY();
            if (this.C && !K.rD(AT.t) && ((Wr)this).S.OV() != null) {
                throw Aq.F("UpdateStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "UPDATE" });
            }
        }

        /// <summary>
        /// Preparation: when K.eU() holds, nothing is prepared and v keeps its value. Otherwise the
        /// target table axr is resolved, the column map is applied to the assignments, and then
        /// either the execution mode is computed or the statement is checked against the map.
        /// </summary>
        protected internal override void Vk() {
            if (K.eU()) {
                return;
            }
            Fw();
            // Vr also fills the column map B when it is missing, so B is available to
            // ApplyColumnMap on the next line.
            if (Vr()) {
                axr = FU();
            }
            ApplyColumnMap(K, ((Wr)this).S.OV(), this.B);
            if (H) {
                this.T();
            }
            // The option defaults to true; in that case Df picks the mode. When it is false, v is
            // not set here and the statement goes through the Lh check instead.
            if (K.uf("AllowNonKeyColumnInWhereClause", true)) {
                this.v = this.Df(Fq(), ((Wr)this).S.U());
            } else {
                if (this.B == null) {
                    this.B = K.PZ(((Wr)this).S.U());
                }
                if (new Lh(this.B, FU(), true).PV(((Wr)this).S)) {
                    base.b(((Wr)this).S);
                }
            }
        }

        /// <summary>
        /// Fills the column map B for the statement's table only on first use, so later callers see
        /// the same map.
        /// </summary>
        public override bool Vr() {
            if (null == this.B) {
                this.B = K.PZ(((Wr)this).S.U());
            }
            ln(((Wr)this).S);
            return base.Vr();
        }

        public override void ln(DPr e) {
            base.ln(e);
        }

        /// <summary>
        /// True only when the statement, its OV() part and that part's tY() source are all present;
        /// Df returns mode 0 when this is false.
        /// </summary>
        protected internal override bool CP() {
            return ((Wr)this).S != null && ((Wr)this).S.OV() != null && ((Wr)this).S.OV().tY() != null;
        }

        /// <summary>
        /// Returns the source of the statement's OV() part through CB(), or null under the same
        /// missing-part conditions that make CP false.
        /// </summary>
        protected internal override DPf CD() {
            if (((Wr)this).S == null || ((Wr)this).S.OV() == null || ((Wr)this).S.OV().tY() == null) {
                return null;
            }
            DPY source = ((Wr)this).S.OV().tY();
            return source.CB();
        }

        /// <summary>
        /// Decides between bulk mode 1 and row-by-row mode 2 in Df. Because Df already returns 2
        /// for "General" before calling this, only the nG.FK test on K.re(...) with "BULK_UPDATE"
        /// can lead to bulk mode.
        /// </summary>
        protected internal override bool Cl() {
            return nG.FI("General", K.rg((DAu)13)) || nG.FK(K.re(((Wr)this).S.U()), "BULK_UPDATE");
        }

        /// <summary>
        /// Builds the bulk statement that copies values from the temporary table into axr. Example:
        /// if writer.JV renders the assignments as "a, b" and the only key is id, the text is
        /// "UPDATE &lt;axr&gt; (a, b, [id]) (SELECT a, b, [id] FROM &lt;DLX.tt(axr)&gt;)".
        /// </summary>
        protected internal override string Dx(DkX<Dkn> e, DAO[] f) {
            Duq writer = Duq.K();
            string columns = writer.JV(e);
            Xvz builder = new Xvz(columns);
            // The key columns come after the assigned columns, which matches the temporary-table
            // layout from OrderTempColumns, where the keys are also appended last.
            foreach (DAO column in f) {
                builder.nZ(", [").nZ(column.tI()).nZ("]");
            }
            columns = builder.ToString();
            builder.W(0);
            string table = writer.Jm(axr);
            builder.nZ("UPDATE ").nZ(table).nZ(" (").nZ(columns).nZ(") (SELECT ").nZ(columns).nZ(" FROM ").nZ(writer.Jm(DLX.tt(axr))).nZ(")");
            return builder.ToString();
        }

        /// <summary>
        /// Returns the execution mode: 0 for a single pass-through statement, 1 for bulk, 2 for row
        /// by row. Each early return of 0 covers a case that needs no key lookup: no target table
        /// name, no source in the statement, the option pair (DAu)5/(DAu)6 excluding it, or a plan
        /// whose GO() is zero.
        /// </summary>
        protected internal override int Df(DGS e, Duf f) {
            if (axr == null || nG.FR(axr.i())) {
                return 0;
            }
            if (!this.CP()) {
                return 0;
            }
            // With option 5 on, the key lookup is used only when option 6 is off and the filter
            // contains a DkL predicate somewhere in its DkP/Dkk tree.
            if (K.ul((DAu)5, false)) {
                if (K.ul((DAu)6, true)) {
                    return 0;
                }
                if (((Wr)this).S.U() == null || ((Wr)this).S.U().Cq() == null) {
                    return 0;
                }
                if (!ContainsSpecialPredicate(((Wr)this).S.U().Cq())) {
                    return 0;
                }
            }
            // The plan is built from the statement and y; a zero GO() result keeps the statement
            // as a single pass-through.
            DhM plan = K.Dm().Sl(new DqT(((Wr)this).S, ((Wr)this).y, (string)null, (string)null));
            if ((DqO)0 == plan.GO()) {
                return 0;
            }
            // Any assignment whose right-hand side is a column (DMS or DMD) switches VA to the
            // from-columns paths, which also read the source values.
            DPz statement = ((Wr)this).S.OV();
            if (statement != null) {
                DkX<Dkn> assignments = statement.Cj();
                if (assignments != null) {
                    for (int i = 0; i < assignments.i(); i++) {
                        Dkr value = assignments.W(i).tl();
                        if (value is DMS || value is DMD) {
                            updatesFromColumns = true;
                            break;
                        }
                    }
                }
            }
            // Splits the table's columns into key columns and non-key columns marked valid in the
            // WHERE clause through the bjv attribute; any other column goes into neither list.
            DkX<Dkn> keyColumns = new DkX<Dkn>();
            DkX<Dkn> filterColumns = new DkX<Dkn>();
            foreach (DAO column in GV(e)) {
                string name = column.tI();
                bool validInWhere = nG.Fd(column.Hn(bjv), false);
                if (column.eC()) {
                    keyColumns.Add(new DMS(name, name));
                } else if (validInWhere) {
                    filterColumns.Add(new DMS(name, name));
                }
            }
            Dku filter = f.Cq();
            // A filter that only equates keys and allowed columns is left to run as a single
            // statement once EnsureKeyFilter has accepted it; column-sourced updates never take
            // this shortcut.
            if (!updatesFromColumns && FilterCoversKeys(filter, keyColumns, filterColumns)) {
                if (this.B == null) {
                    this.B = K.PZ(((Wr)this).S.U());
                }
                EnsureKeyFilter(((Wr)this).S.OV(), this.B);
                return 0;
            }
            if (nG.FI("General", K.rg((DAu)13))) {
                return 2;
            }
            return Cl() ? 1 : 2;
        }

        /// <summary>
        /// Walks only Dkk nodes. A DkP leaf counts only when it is a DkL, and any other node type
        /// ends that branch with false.
        /// </summary>
        private bool ContainsSpecialPredicate(Dkr e) {
            if (e is DkP) {
                return e is DkL;
            }
            if (e is Dkk) {
                Dkk binary = (Dkk)e;
                return ContainsSpecialPredicate(binary.X()) || ContainsSpecialPredicate(binary.i());
            }
            return false;
        }

        /// <summary>
        /// Computes the value once through DXk.X(K, 2) and caches it in M; a stored 0 means it has
        /// not been computed yet.
        /// </summary>
        protected internal override int CV() {
            if (this.M == 0) {
                this.M = DXk.X(K, 2);
            }
            return this.M;
        }

        /// <summary>
        /// Renders the UPDATE head (statement plus the given assignments, with R(null)) without any
        /// WHERE clause; the row-by-row path appends a key predicate for each row.
        /// </summary>
        protected internal virtual string GD(DkX<Dkn> e) {
            DPz f = ((Wr)this).J().OV();
            Duq j = Duq.K();
            j.c(f);
            j.g(e);
            j.R(null);
            string m = j.h();
            return m;
        }

        /// <summary>
        /// Builds the SELECT that reads the affected rows. It selects the given columns from the
        /// statement's table list, or from axr when that list is empty, and reuses the statement's
        /// own filter so that only matching rows are returned.
        /// </summary>
        protected internal virtual string Gl(DkX<Dkn> e) {
            // At least one column is required; for the key select an empty list means the table
            // has no key columns, so the update cannot address rows.
            if (e.i() == 0) {
                throw new Exception("This update, delete or upsert operation requires a primary key.");
            }
            Dku filter = ((Wr)this).J().U().Cq();
            DPM select = new DPM((kB)null);
            select.GZ(e);
            DPz statement = ((Wr)this).S.OV();
            if (statement != null && statement.tr() != null && statement.tr().i() > 0) {
                select.M(statement.tr());
            } else {
                select.HP(axr);
            }
            if (filter != null) {
                select.Hx(filter);
            }
            Duq writer = Duq.K();
            writer.U((Duf)select);
            return writer.h();
        }

        /// <summary>
        /// Uses the literal key list from the filter when BuildKeysFromInList can read one, which
        /// avoids a database round trip; otherwise it runs the key SELECT with the statement's
        /// parameters A.
        /// </summary>
        private TG SelectAffectedKeys() {
            TG keys = BuildKeysFromInList(((Wr)this).S.U());
            if (keys != null) {
                return keys;
            }
            return this.h(BuildKeySelectQuery(), ((Wr)this).A);
        }

        /// <summary>
        /// The result columns are ordered as the assignment source columns first and the key
        /// columns after them, each key qualified by the table it belongs to.
        /// UpdateRowByRowFromColumns and BulkUpdateFromColumns read the values by that position.
        /// </summary>
        private TG SelectAffectedRows() {
            DkX<Dkn> columns = new DkX<Dkn>();
            DkX<Dkn> assignments = ((Wr)this).S.U().Cj();
            for (int i = 0; i < assignments.i(); i++) {
                Dkr value = assignments.W(i).tl();
                if (value is DMS) {
                    columns.Add((DMS)value);
                } else if (value is DMD) {
                    columns.Add((DMD)value);
                }
            }
            foreach (DAO column in GV(Fq())) {
                string name = column.tI();
                if (column.eC()) {
                    // A key column whose table cannot be found among the statement's tables (or
                    // joins) makes the update fail with an error naming the column's table.
                    DPf table = FindSourceTable(column);
                    if (table == null) {
                        throw Aq.F("Update", "The table [{0}] does not exist.", new object[] { column.tq() });
                    }
                    columns.Add(new DMS(table, name, name));
                }
            }
            string query = Gl(columns);
            return this.h(DPr.HV(query), ((Wr)this).A);
        }

        /// <summary>
        /// Searches each table in the statement's table list in order and returns the first match;
        /// with no list it searches axr alone.
        /// </summary>
        private DPf FindSourceTable(DAO e) {
            DkX<DPf> tables = ((Wr)this).S.OV().tr();
            if (tables == null || tables.i() <= 0) {
                return FindTableByName(axr, e);
            }
            for (int i = 0; i < tables.i(); i++) {
                DPf table = FindTableByName(tables.W(i), e);
                if (table != null) {
                    return table;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first search by table name: first the table itself, then the table on the other
        /// side of its join, then L(). The first match found is returned.
        /// </summary>
        private DPf FindTableByName(DPf e, DAO f) {
            if (e == null) {
                return null;
            }
            if (nG.FI(e.i(), f.tq())) {
                return e;
            }
            DMC join = e.M();
            if (join != null && join.W() != null) {
                DPf found = FindTableByName(join.W(), f);
                if (found != null) {
                    return found;
                }
            }
            if (e.L() != null) {
                DPf found = FindTableByName(e.L(), f);
                if (found != null) {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Handles a filter that is a single DkP comparing the table's only key column with a DMh
        /// list of literals (operator (DYA)11). It turns each literal into an in-memory row and
        /// wraps the rows as a result over a "dummy" table. Any other shape, or more than one key
        /// column, yields null so the caller runs the key SELECT.
        /// </summary>
        private TG BuildKeysFromInList(Duf e) {
            JA keyColumns = new JA();
            DAO[] columns = GV(Fq());
            foreach (DAO column in columns) {
                if (column.eC()) {
                    keyColumns.y(column);
                }
            }
            DiG result = null;
            DCO<XAX> rows = new DCO<XAX>();
            Dku filter = e.Cq();
            if (filter != null && filter is DkP && ((DkP)filter).d() is DMS && ((DkP)filter).a() == (DYA)11) {
                DkP comparison = (DkP)filter;
                DMS filterColumn = (DMS)comparison.d();
                // The filter column name is compared with Equals, so it must match the key column
                // name exactly.
                if (keyColumns.o() == 1 && filterColumn.d().Equals(keyColumns.g(0).tI())) {
                    Dkr values = comparison.o();
                    if (values is DMh) {
                        foreach (Dkr item in ((DMh)values).X()) {
                            DLn literal = (DLn)item;
                            XAX row = DTL.d();
                            row.GV(filterColumn.d(), literal.U());
                            rows.Add(row);
                        }
                    }
                }
            }
            // With no literals collected the method returns null rather than an empty result, so
            // the caller falls back to querying the database.
            if (rows.Ck() > 0) {
                XTO<string, JA> columnMap = new XTO<string, JA>();
                columnMap.T("dummy", new JA(columns));
                DAO keyColumn = keyColumns.d(0);
                Duf select = new DPM((kB)null);
                DPf table = new DPf("dummy");
                select.HP(table);
                DkX<Dkn> selectColumns = new DkX<Dkn>();
                selectColumns.Add(new DMS(table, keyColumn.tI()));
                select.GZ(selectColumns);
                result = new DiG(K, select, rows);
                result.GG(columnMap);
            }
            return result;
        }

        /// <summary>
        /// Selects only the key columns, through Gl, so that it applies the statement's filter and
        /// tables.
        /// </summary>
        private DPr BuildKeySelectQuery() {
            DkX<Dkn> columns = new DkX<Dkn>();
            foreach (DAO column in GV(Fq())) {
                string name = column.tI();
                if (column.eC()) {
                    columns.Add(new DMS(name, name));
                }
            }
            return DPr.HV(Gl(columns));
        }

        /// <summary>
        /// Runs before a statement is allowed to execute directly. Statements with a source or
        /// subquery, and types other than DPz and Dkv, are not checked. Otherwise the statement
        /// must have a filter, and the table's map must contain at least one key column, each
        /// passing columns.Q; if not, Lu.o(405) is thrown.
        /// </summary>
        private static void EnsureKeyFilter(Duf e, XTO<string, JA> f) {
            if (e == null || f == null) {
                return;
            }
            bool hasSource = e is DPz && ((DPz)e).tY() != null;
            bool hasSubquery = e is Dkv && ((Dkv)e).o() != null;
            if (hasSource || hasSubquery) {
                return;
            }
            if (!(e is DPz) && !(e is Dkv)) {
                return;
            }
            // The map is keyed by lower-cased table names, so the lookup lower-cases tl() to
            // match.
            JA columns = f.T(e.tl().ToLower());
            if (e.Cq() == null) {
                throw Lu.o(405);
            }
            int keyCount = 0;
            bool allKeysFiltered = true;
            // The loop stops at the first key column that fails Q. Example: keys id and code with
            // code failing gives keyCount 2 and allKeysFiltered false, so Lu.o(405) is thrown.
            for (int i = 0; i < columns.o(); i++) {
                if (columns.dt(i)) {
                    keyCount++;
                    string name = columns.a(i);
                    if (!columns.Q(name)) {
                        allKeysFiltered = false;
                        break;
                    }
                }
            }
            if (keyCount == 0 || !allKeysFiltered) {
                throw Lu.o(405);
            }
        }

        /// <summary>
        /// Passes each assignment of a statement with no source through Wr.b together with the
        /// mapped columns of its target table. When the statement, the map or the table's entry is
        /// missing, nothing changes.
        /// </summary>
        private static void ApplyColumnMap(LX e, DPz f, XTO<string, JA> j) {
            if (f == null || j == null) {
                return;
            }
            if (f.tY() != null) {
                return;
            }
            JA columns = j.T(f.tl().ToLower());
            if (columns == null) {
                return;
            }
            DkO<Dkn> assignments = f.Cj().b();
            try {
                while (assignments.MoveNext()) {
                    Wr.b(e, assignments.Current, columns);
                }
            } finally {
                if (assignments != null) {
                    ((IDisposable)assignments).Dispose();
                }
            }
        }

        /// <summary>
        /// True when every Dkk node in the tree uses operator f; leaves of any other type do not
        /// affect the result. Example: (a AND b) AND c with f as that operator is true, while a
        /// single OR node makes it false.
        /// </summary>
        private static bool UsesOnlyOperator(Dkr e, DMP f) {
            if (!(e is Dkk)) {
                return true;
            }
            Dkk binary = (Dkk)e;
            if (binary.K() != f) {
                return false;
            }
            return UsesOnlyOperator(binary.i(), f) && UsesOnlyOperator(binary.X(), f);
        }

        /// <summary>
        /// True when every DkP leaf under the Dkk nodes uses comparison f; node types other than
        /// Dkk and DkP count as true.
        /// </summary>
        private static bool UsesOnlyComparison(Dkr e, DYA f) {
            if (e is Dkk) {
                Dkk binary = (Dkk)e;
                if (!(UsesOnlyComparison(binary.i(), f) && UsesOnlyComparison(binary.X(), f))) {
                    return false;
                }
            } else if (e is DkP) {
                if (((DkP)e).a() != f) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Allows direct execution only when the filter joins comparisons of kind (DYA)1 with
        /// operator (DMP)1, names every key column, and names no column outside the keys and the
        /// allowed filter columns. Example: keys {id}, allowed {status}; a filter on id and status
        /// gives 1 + 1 == 2, so the result is true. A filter on id and note gives 1 + 0 != 2, so
        /// the result is false.
        /// </summary>
        private bool FilterCoversKeys(Dku e, DkX<Dkn> f, DkX<Dkn> j) {
            if (!UsesOnlyOperator(e, (DMP)1)) {
                return false;
            }
            if (!UsesOnlyComparison(e, (DYA)1)) {
                return false;
            }
            // A table without key columns passes once the operator and comparison checks succeed.
            if (f.i() == 0) {
                return true;
            }
            // Names are lower-cased into a map, so repeated references to one column count once in
            // the final size check.
            DCO<Dkn> filterColumns = Dii.L(e);
            if (filterColumns == null || filterColumns.Ck() == 0) {
                return false;
            }
            XTO<string, Dkn> byName = new XTO<string, Dkn>();
            XvM<Dkn> items = filterColumns.N();
            try {
                while (items.MoveNext()) {
                    Dkn column = items.Current;
                    byName.T(column.d().ToLower(), column);
                }
            } finally {
                if (items != null) {
                    ((IDisposable)items).Dispose();
                }
            }
            DkO<Dkn> keys = f.b();
            try {
                while (keys.MoveNext()) {
                    if (!byName.ContainsKey(keys.Current.d().ToLower())) {
                        return false;
                    }
                }
            } finally {
                if (keys != null) {
                    ((IDisposable)keys).Dispose();
                }
            }
            int extraCount = 0;
            DkO<Dkn> others = j.b();
            try {
                while (others.MoveNext()) {
                    if (byName.ContainsKey(others.Current.d().ToLower())) {
                        extraCount++;
                    }
                }
            } finally {
                if (others != null) {
                    ((IDisposable)others).Dispose();
                }
            }
            return f.i() + extraCount == byName.o();
        }

        /// <summary>
        /// Orders the temporary-table columns as the assigned non-key columns in table order, then
        /// the key columns. Columns that are neither key nor assigned are left out. Example: table
        /// (id key, a, b, c) with assignments c and a gives [a, c, id].
        /// </summary>
        private DAO[] OrderTempColumns(DkX<Dkn> e, DAO[] f) {
            DCO<DAO> ordered = new DCO<DAO>();
            DCO<DAO> keys = new DCO<DAO>();
            foreach (DAO column in f) {
                if (column.eC()) {
                    keys.Add(column);
                } else if (e != null) {
                    DkO<Dkn> assignments = e.b();
                    try {
                        while (assignments.MoveNext()) {
                            if (XvA.T(assignments.Current.d(), column.tI())) {
                                ordered.Add(column);
                                break;
                            }
                        }
                    } finally {
                        if (assignments != null) {
                            ((IDisposable)assignments).Dispose();
                        }
                    }
                }
            }
            ordered.X((ICollection<DAO>)keys);
            return ordered.U(typeof(DAO));
        }

        /// <summary>
        /// Builds the per-row value template for the bulk path: one literal per assignment in
        /// assignment order, plus a name-to-index map where the keys take the positions after the
        /// assignments. The key values themselves are appended to each row later, by BulkUpdate.
        /// </summary>
        private void FillValueTemplate(DkX<Dkn> e, DAO[] f, Xvu j, XvO m) {
            int index = 0;
            if (e != null) {
                Av formatter = K.DO();
                DkO<Dkn> assignments = e.b();
                try {
                    while (assignments.MoveNext()) {
                        Dkn column = assignments.Current;
                        DLr value = column.p();
                        // A missing value becomes the text NULL, a value of type (DLi)1 becomes
                        // DXk.i(null, CV()), and any other value is formatted by K.DO().
                        if (value == null) {
                            m.Add("NULL");
                        } else if ((DLi)1 == value.tY()) {
                            m.Add(DXk.i(null, CV()));
                        } else {
                            m.Add(formatter.du(value.tA()));
                        }
                        // Assignment names are lower-cased in the map, while key column names are
                        // stored as given.
                        j.F(column.d().ToLower(), index++);
                    }
                } finally {
                    if (assignments != null) {
                        ((IDisposable)assignments).Dispose();
                    }
                }
            }
            if (f != null) {
                foreach (DAO column in f) {
                    j.F(column.tI(), index++);
                }
            }
        }

        /// <summary>
        /// Same index layout as FillValueTemplate, but it writes by position and leaves the slots
        /// of column-sourced assignments and of the keys unset. BulkUpdateFromColumns fills those
        /// slots from each selected row.
        /// </summary>
        private void SetValueTemplate(DkX<Dkn> e, DAO[] f, Xvu j, XvO m) {
            int index = 0;
            if (e != null) {
                Av formatter = K.DO();
                for (int i = 0; i < e.i(); i++) {
                    Dkn column = e.W(i);
                    j.F(column.d().ToLower(), index++);
                    // Only literal assignments get a fixed value; DMS and DMD values differ per
                    // row.
                    if (!(column.tl() is DMS) && !(column.tl() is DMD)) {
                        DLr value = column.p();
                        if (value == null) {
                            m.Gm(i, "NULL");
                        } else if ((DLi)1 == value.tY()) {
                            m.Gm(i, DXk.i(null, CV()));
                        } else {
                            m.Gm(i, formatter.du(value.tA()));
                        }
                    }
                }
            }
            if (f != null) {
                foreach (DAO column in f) {
                    j.F(column.tI(), index++);
                }
            }
        }

        /// <summary>
        /// Removes assignments that target a key column of f. It returns null rather than an empty
        /// list when nothing remains, so callers on the from-columns paths substitute an empty
        /// list.
        /// </summary>
        private DkX<Dkn> ExcludeKeyColumns(DkX<Dkn> e, DAO[] f) {
            if (e == null) {
                return null;
            }
            DkX<Dkn> result = new DkX<Dkn>();
            DkO<Dkn> assignments = e.b();
            try {
                while (assignments.MoveNext()) {
                    Dkn column = assignments.Current;
                    string name = column.d();
                    bool isKey = false;
                    foreach (DAO key in f) {
                        isKey = key.eC() && XvA.T(name, key.tI());
                        if (isKey) {
                            break;
                        }
                    }
                    if (!isKey) {
                        result.Add(column);
                    }
                }
            } finally {
                if (assignments != null) {
                    ((IDisposable)assignments).Dispose();
                }
            }
            return result.i() == 0 ? null : result;
        }

        /// <summary>
        /// Loads every key row of e into a temporary table shaped by OrderTempColumns, then runs a
        /// single statement from Dx. The finally block drops the temporary table and releases the
        /// temporary-table handle on every path.
        /// </summary>
        private TG BulkUpdate(TG e) {
            GE tempTables = K.DI();
            try {
                DAO[] keyColumns = e.PB();
                DkX<Dkn> assignments;
                // Unless option (DAu)7 is on, assignments to key columns are dropped, so key
                // values are only used to locate rows.
                if (K.ul((DAu)7, false)) {
                    assignments = ((Wr)this).J().U().Cj();
                } else {
                    assignments = ExcludeKeyColumns(((Wr)this).J().U().Cj(), keyColumns);
                }
                DAO[] tempColumns = OrderTempColumns(assignments, K.fZ(axr.h(), axr.X(), axr.i()));
                tempTables.Q(axr, tempColumns);
                Av formatter = K.DO();
                Xvu columnIndexes = new Xvu();
                XvO template = new XvO();
                FillValueTemplate(assignments, keyColumns, columnIndexes, template);
                DCO<object> lastRow = new DCO<object>();
                int rowCount = 0;
                // Each temporary row starts as a copy of the literal template with the key values
                // appended. lastRow keeps the raw values of the most recent row for the single-row
                // fallback.
                while (e.Pr()) {
                    lastRow.Clear();
                    XAX row = DTL.d();
                    row.ne(true);
                    XvO values = (XvO)template.Clone();
                    for (int i = 0; i < e.Pj(); i++) {
                        object value = e.PG(i);
                        lastRow.Add(value);
                        values.Add(formatter.du(value));
                    }
                    row.nO(columnIndexes);
                    row.nm(values);
                    tempTables.c(axr, row);
                    rowCount++;
                }
                // No affected keys: the result reports 0 rows and no statement runs.
                if (rowCount == 0) {
                    return new DiP(K, null).W(0).p();
                }
                // With one key row the temporary table is dropped and the update is done by key.
                // lastRow is passed along because e has already been read to its end.
                if (rowCount == 1) {
                    tempTables.tt(axr);
                    return UpdateRowByRow(e, lastRow);
                }
                return this.o(DPr.HV(Dx(assignments, keyColumns)), (DqS)null);
            } finally {
                tempTables.tt(axr);
                tempTables.U();
            }
        }

        /// <summary>
        /// Bulk variant for column-sourced assignments. Key columns come from the table's metadata,
        /// and each selected row fills the template slots left unset, in order, with the source
        /// values first and the keys after them.
        /// </summary>
        private TG BulkUpdateFromColumns(TG e) {
            GE tempTables = K.DI();
            try {
                DAO[] tableColumns = K.fZ(axr.h(), axr.X(), axr.i());
                DAO[] keyColumns = GetKeyColumns(tableColumns);
                DkX<Dkn> assignments;
                if (K.ul((DAu)7, false)) {
                    assignments = ((Wr)this).J().U().Cj();
                } else {
                    // Falls back to an empty list so that the template size and the loops below
                    // also work when every assignment targets a key.
                    assignments = ExcludeKeyColumns(((Wr)this).J().U().Cj(), keyColumns) ?? new DkX<Dkn>();
                }
                DAO[] tempColumns = OrderTempColumns(assignments, tableColumns);
                tempTables.Q(axr, tempColumns);
                Av formatter = K.DO();
                Xvu columnIndexes = new Xvu();
                XvO template = new XvO();
                // The template has one slot per remaining assignment and per key column, which is
                // what lets SetValueTemplate and the slot loop below write by position.
                template.nZ(assignments.i() + keyColumns.Length);
                SetValueTemplate(assignments, keyColumns, columnIndexes, template);
                DCO<object> lastRow = new DCO<object>();
                int rowCount = 0;
                while (e.Pr()) {
                    lastRow.Clear();
                    XAX row = DTL.d();
                    row.ne(true);
                    XvO values = (XvO)template.Clone();
                    int slot = 0;
                    for (int i = 0; i < e.Pj(); i++) {
                        object value = e.PG(i);
                        lastRow.Add(value);
                        string formatted = formatter.du(value);
                        // Skips slots already holding a literal, so the n-th selected value goes
                        // into the n-th unset slot. Example: literal, column-sourced, key gives
                        // row values [src, key] at slots 1 and 2.
                        while (values.kP(slot) != null) {
                            slot++;
                        }
                        values.Gm(slot, DXk.i(formatted, CV()));
                        slot++;
                    }
                    row.nO(columnIndexes);
                    row.nm(values);
                    tempTables.c(axr, row);
                    rowCount++;
                }
                if (rowCount == 0) {
                    return new DiP(K, null).W(0).p();
                }
                // One row goes through UpdateRowByRowFromColumns, with lastRow holding the source
                // values followed by the keys.
                if (rowCount == 1) {
                    tempTables.tt(axr);
                    return UpdateRowByRowFromColumns(e, lastRow);
                }
                return this.o(DPr.HV(Dx(assignments, keyColumns)), (DqS)null);
            } finally {
                tempTables.tt(axr);
                tempTables.U();
            }
        }

        /// <summary>
        /// Returns the columns whose eC() is true, in their original order.
        /// </summary>
        private DAO[] GetKeyColumns(DAO[] e) {
            JA keys = new JA();
            foreach (DAO column in e) {
                if (column.eC()) {
                    keys.y(column);
                }
            }
            return keys.h();
        }

        /// <summary>
        /// Runs one UPDATE per key row. The SQL from GD gets a WHERE clause joining the key columns
        /// with AND; null keys become IS NULL and others become numbered parameters. The method
        /// returns the sum of the affected counts.
        /// </summary>
        private TG UpdateRowByRow(TG e, DCO<object> f) {
            DAO[] keyColumns = e.PB();
            DkX<Dkn> assignments;
            // With option (DAu)7 on, the assignments come from S rather than J(), unlike the other
            // branch.
            if (K.ul((DAu)7, false)) {
                assignments = ((Wr)this).S.U().Cj();
            } else {
                assignments = ExcludeKeyColumns(((Wr)this).J().U().Cj(), keyColumns);
            }
            string updateSql = this.GD(assignments);
            int affected = 0;
            DqS parameters = ((Wr)this).A;
            DCO<object[]> rows = new DCO<object[]>();
            // A row already read by a bulk path goes first, followed by any rows left in e.
            if (f != null && f.Ck() > 0) {
                rows.Add(f.b());
            }
            while (e.Pr()) {
                object[] row = new object[keyColumns.Length];
                for (int i = 0; i < keyColumns.Length; i++) {
                    row[i] = e.PG(i);
                }
                rows.Add(row);
            }
            for (int r = 0; r < rows.Ck(); r++) {
                Xvz sql = new Xvz(updateSql).nZ(" WHERE ");
                DqS rowParameters = new DqS();
                // New parameter names continue after the statement's own parameters. Example: with
                // 2 existing parameters the first key is bound as "3" and written as [T].[id]=@3.
                // Numbering restarts for each row because each row gets its own parameter set.
                int nextParameter = parameters.i() + 1;
                DkO<DqX> existing = parameters.b();
                try {
                    while (existing.MoveNext()) {
                        rowParameters.Add(existing.Current);
                    }
                } finally {
                    if (existing != null) {
                        ((IDisposable)existing).Dispose();
                    }
                }
                object[] keyValues = rows.Ge(r);
                for (int i = 0; i < e.Pj(); i++) {
                    object value = keyValues[i];
                    if (i > 0) {
                        sql.nZ(" AND ");
                    }
                    // The column is prefixed with its table, in brackets, only when nG.FR of the
                    // table name is false; DLz.M is applied to both names with the bracket pair.
                    if (!nG.FR(keyColumns[i].tq())) {
                        sql.nZ("[").nZ(DLz.M(keyColumns[i].tq(), "[", "]")).nZ("].");
                    }
                    sql.nZ("[").nZ(DLz.M(keyColumns[i].tI(), "[", "]")).nZ("]");
                    if (value == null) {
                        sql.nZ(" IS NULL");
                    } else {
                        string name = (nextParameter++).ToString();
                        rowParameters.Add(new DqX(name, keyColumns[i].tZ(), value));
                        sql.nZ("=").nZ("@" + name);
                    }
                }
                TG result = null;
                // Each row's result is closed as soon as its count is added, even when reading the
                // count throws.
                try {
                    result = this.h(DPr.HV(sql.ToString()), rowParameters);
                    affected += result.Pq();
                } finally {
                    if (result != null) {
                        result.PA();
                    }
                }
            }
            return new DiP(K, null).W(affected).p();
        }

        /// <summary>
        /// Row-by-row variant that turns each column-sourced assignment into a numbered parameter
        /// placeholder. Each row's leading values bind to those placeholders and the remaining
        /// values become the key predicates.
        /// </summary>
        private TG UpdateRowByRowFromColumns(TG e, DCO<object> f) {
            DAO[] tableColumns = K.fZ(axr.h(), axr.X(), axr.i());
            DAO[] keyColumns = GetKeyColumns(tableColumns);
            DkX<Dkn> assignments;
            if (K.ul((DAu)7, false)) {
                assignments = ((Wr)this).S.U().Cj();
            } else {
                assignments = ExcludeKeyColumns(((Wr)this).J().U().Cj(), keyColumns) ?? new DkX<Dkn>();
            }
            JA allColumns = new JA(tableColumns);
            JA parameterColumns = new JA();
            DqS parameters = ((Wr)this).A;
            int nextParameter = parameters.i() + 1;
            DkX<Dkn> rewritten = new DkX<Dkn>();
            // parameterColumns holds one table column for each placeholder, in placeholder order,
            // followed by the key columns. Column i of a selected row therefore binds with the
            // type of parameterColumns.g(i).
            for (int i = 0; i < assignments.i(); i++) {
                Dkn assignment = assignments.W(i);
                if (assignment.tl() is DMS || assignment.tl() is DMD) {
                    DLn placeholder = new DLn("@" + nextParameter, (DLr)null);
                    nextParameter++;
                    rewritten.Add(new DMS(assignment.tD(), assignment.d(), assignment.o(), placeholder, assignment.tH()));
                    // The assignment target must be a column of the table, or the update fails
                    // with an error naming it.
                    int index = allColumns.i(assignment.d(), assignment.d());
                    if (index == -1) {
                        throw Aq.F("Update", "The column [{0}] does not exist.", new object[] { assignment.d() });
                    }
                    parameterColumns.y(allColumns.g(index));
                } else {
                    rewritten.Add(assignment);
                }
            }
            Duq writer = Duq.K();
            DPz update = new DPz((kB)null);
            update.HP(axr);
            update.GZ(rewritten);
            string updateSql = writer.Jo(update);
            foreach (DAO key in keyColumns) {
                parameterColumns.y(key);
            }
            int affected = 0;
            DCO<object[]> rows = new DCO<object[]>();
            if (f != null && f.Ck() > 0) {
                rows.Add(f.b());
            }
            while (e.Pr()) {
                object[] row = new object[e.PB().Length];
                for (int i = 0; i < e.PB().Length; i++) {
                    row[i] = e.PG(i);
                }
                rows.Add(row);
            }
            for (int r = 0; r < rows.Ck(); r++) {
                Xvz sql = new Xvz(updateSql).nZ(" WHERE ");
                DqS rowParameters = new DqS();
                int parameterNumber = parameters.i() + 1;
                // Number of placeholders created above. Example: with 1 existing parameter and one
                // column-sourced assignment, nextParameter is 3, so assignedCount is 1; the row
                // [a, id] binds @2 to a and writes [T].[id]=@3.
                int assignedCount = nextParameter - parameters.i() - 1;
                DkO<DqX> existing = parameters.b();
                try {
                    while (existing.MoveNext()) {
                        rowParameters.Add(existing.Current);
                    }
                } finally {
                    if (existing != null) {
                        ((IDisposable)existing).Dispose();
                    }
                }
                object[] values = rows.Ge(r);
                int column = 0;
                for (; column < assignedCount; column++) {
                    string name = (parameterNumber++).ToString();
                    rowParameters.Add(new DqX(name, parameterColumns.g(column).tZ(), values[column]));
                }
                // The remaining positions are the key columns; " AND " goes before every key
                // predicate except the first.
                for (; column < e.Pj(); column++) {
                    object value = values[column];
                    if (column > assignedCount) {
                        sql.nZ(" AND ");
                    }
                    if (!nG.FR(parameterColumns.g(column).tq())) {
                        sql.nZ("[").nZ(DLz.M(parameterColumns.g(column).tq(), "[", "]")).nZ("].");
                    }
                    sql.nZ("[").nZ(DLz.M(parameterColumns.g(column).tI(), "[", "]")).nZ("]");
                    if (value == null) {
                        sql.nZ(" IS NULL");
                    } else {
                        string name = (parameterNumber++).ToString();
                        rowParameters.Add(new DqX(name, parameterColumns.g(column).tZ(), value));
                        sql.nZ("=").nZ("@" + name);
                    }
                }
                TG result = null;
                try {
                    result = this.h(DPr.HV(sql.ToString()), rowParameters);
                    affected += result.Pq();
                } finally {
                    if (result != null) {
                        result.PA();
                    }
                }
            }
            return new DiP(K, null).W(affected).p();
        }

        public DnJ() {
        }

        /// <summary>
        /// Attribute name read from each column in Df to decide whether a non-key column may appear
        /// in a filter that runs as a single statement; nG.Fd receives false as its fallback.
        /// </summary>
        public static string bjv = "IsValidInWhere";
    }
}

/*
 * Runs an UPDATE statement by one of three paths chosen by the integer buq: 0 hands control to
 * i(), 1 caches the selected key rows and then issues one set-based UPDATE built by eh, and any
 * other value issues one parameterized UPDATE per key row. uu validates the statement and, when
 * non-key WHERE columns are allowed, sets buq from n(). ev computes a 0/1/2 mode and records
 * hasColumnReferenceValues, which uP reads to decide whether the key SELECT must also carry the
 * values of columns referenced in SET. Key rows arrive through an lF reader that uP always closes
 * with eD.
 */
using System;

namespace dpp230u {
    internal class GlV : GKz {
        /// <summary>
        /// Set only by ev, and only ever to true, when it meets a GFF or GFE SET value before any
        /// GXp. uP then selects those values together with the keys.
        /// </summary>
        private bool hasColumnReferenceValues;
        /// <summary>
        /// Filled once by oQ and returned unchanged on later calls.
        /// </summary>
        private GOn<GOT> keyColumns;
        public GlV() {
            f = (Gza)66;
        }
        protected internal override lF uP() {
            lF reader, result;
            // A buq of 0 delegates to i(). Any other value first opens a key reader; 1 then takes
            // the bulk path and every other value updates row by row.
            if (buq == 0) {
                result = i();
            } else {
                // Starts as null so the finally block can tell whether a reader was opened before
                // a failure.
                reader = null;
                try {
                    // Column-reference values must be read from the table together with the keys,
                    // so these paths select both and bind them per row.
                    if (hasColumnReferenceValues) {
                        reader = SelectKeysAndColumnValues();
                        if (buq == 1) {
                            result = BulkUpdateWithColumnValues(reader);
                        } else {
                            result = UpdateRowsWithColumnValues(reader, null);
                        }
                    } else {
                        // Without column references only the keys are selected, using
                        // BuildKeySelect's shortcuts when they apply.
                        reader = SelectKeys();
                        if (buq == 1) {
                            result = BulkUpdate(reader);
                        } else {
                            result = UpdateRows(reader, null);
                        }
                    }
                } finally {
                    // The reader is closed whichever path ran, including when that path threw.
                    if (reader != null) {
                        reader.eD();
                    }
                }
            }
            return result;
        }
        protected internal override void uy() {
            base.uy();
            // The base checks run first. The UPDATE is then rejected when P is set, o.XC(JE.E) is
            // false and the statement has a Ji() part.
            if (P && !o.XC(JE.E) && bkk.Ji() != null) {
                throw zG.m("UpdateStatement", "The provider does not allow the \"{0}\" operation.", new object[] {"UPDATE"});
            }
        }
        protected internal override void uu() {
            string[] names;
            bool allowNonKeyColumns;
            // Every check below is skipped when o.Jt() is true.
            if (!o.Jt()) {
                ((sr) this).i();
                if (uo()) {
                    bkn = ((sr) this).V();
                }
                // bko maps lowercase table names to column entries, as the Verify methods read it.
                // It is fetched once from o.et and reused here, later in this method and by ev.
                if (null == bko) {
                    bko = o.et(bkk.J());
                }
                // The check names come from setting GKt.DZ, with {"ReadOnly"} passed to Qz. A null
                // or empty result skips VerifyUpdatableColumns.
                names = o.Qz(GKt.DZ, new string[] {"ReadOnly"});
                if (names != null && names.Length > 0) {
                    VerifyUpdatableColumns(o, bkk.Ji(), bko, names);
                }
                if (t) {
                    q();
                }
                // When GKt.Ea is on and the parameter collection bkh exists but is empty, GKz.E
                // checks the Ji() statement against the table columns.
                if (o.Kb(GKt.Ea, false) && bkh != null && bkh.B() == 0) {
                    GKz.E(bkk.Ji(), LP(O()));
                }
                // When non-key WHERE columns are disallowed, XV must accept bkk or F(bkk) is
                // called, and buq keeps its previous value. Otherwise buq is taken from n().
                allowNonKeyColumns = o.Qh("AllowNonKeyColumnInWhereClause", true);
                if (! allowNonKeyColumns) {
                    if (null == bko) {
                        bko = o.et(bkk.J());
                    }
                    if (! new XV(bko, ((sr) this).V(), true).ef(bkk)) {
                        F(bkk);
                    }
                } else {
                    buq = n();
                }
            }
        }


        public override bool uo() {
            bool r = base.uo();
            return r;
        }
        public override void Lo(GTh r) {
            base.Lo(r);
        }
        protected internal override bool Dx() {
            // A subquery is present when Ji().d() is non-null. Dz returns that subquery's oM()
            // under the same condition, and null otherwise.
            bool hasSubQuery = bkk != null && bkk.Ji() != null && bkk.Ji().d() != null;
            return hasSubQuery;
        }
        protected internal override GXr Dz() {
            if (bkk != null && bkk.Ji() != null && bkk.Ji().d() != null) {
                GTz subQuery = bkk.Ji().d();
                return subQuery.oM();
            }
            return null;
        }
        protected internal override bool ob() {
            // True for the "General" value of setting GKt.Ec, or when YW.QD accepts o.Xp for the
            // table together with "BULK_UPDATE".
            bool r = YW.QK("General", o.Xe(GKt.Ec)) || YW.QD(o.Xp(bkk.J()), "BULK_UPDATE");
            return r;
        }
        /// <summary>
        /// Builds the set-based statement run after rows are cached. Each key column is added in
        /// brackets after writer.LH's list, named by Pt() unless YW.AW reports Pt() empty, in which
        /// case i() is used. The same list is repeated inside a SELECT. If LH yields X and the key
        /// is id, the text is UPDATE &lt;table&gt; (X, [id]) (SELECT X, [id] FROM &lt;GXO.Z(bkn)
        /// table&gt;).
        /// </summary>
        protected internal override string eh(GOn<GOT> r, GzG[] u) {
            GOr writer = GOr.s();
            string columnList = writer.LH(r);
            BBB builder = new BBB(columnList);
            foreach (GzG column in u) {
                builder.Mj(", [").Mj(YW.AW(column.Pt()) ? column.i() : column.Pt()).Mj("]");
            }
            columnList = builder.ToString();
            builder.i(0);
            string tableName = writer.Ld(bkn);
            builder.Mj("UPDATE ").Mj(tableName).Mj(" (").Mj(columnList).Mj(") (SELECT ").Mj(columnList).Mj(" FROM ").Mj(writer.Ld(GXO.Z(bkn))).Mj(")");
            string query = builder.ToString();
            return query;
        }
        /// <summary>
        /// Chooses the mode for the buq values that uP tests: 0 is the direct i() branch, 1 the
        /// bulk path and 2 the row-by-row path. Every early rule yields 0. Only a statement that is
        /// not a plain key lookup can reach 1 or 2.
        /// </summary>
        protected internal override int ev(JB r, GOU u) {
            int mode;
            // With no bkn, or a bkn whose F() name is empty by YW.AW, the mode is 0.
            if (bkn == null || YW.AW(bkn.F())) {
                mode = 0;
            } else if (o.Kb(GKt.Au, false) && ! o.XM("in") && ContainsInCriteria(u.oa())) {
                mode = 0;
            } else {
                GBX support = o.Cf().GC(new dVW(bkk, L, null, null));
                // If the support lookup for this statement answers dVV.e, the mode is 0.
                if (dVV.e == support.yG()) {
                    mode = 0;
                } else {
                    GXn statement = bkk.Ji();
                    if (statement != null) {
                        GOn<GOT> setColumns = statement.oS();
                        if (setColumns != null) {
                            // Scans SET values in order and stops at the first value that is
                            // either a GFF/GFE column reference, which sets the flag, or a GXp
                            // subquery, which returns 0 at once. A GXp that comes after a column
                            // reference is not reached by this loop.
                            for (int index = 0; index < setColumns.B(); index++) {
                                GOT setColumn = setColumns.c(index);
                                GOF value = setColumn.Pf();
                                if (value is GFF || value is GFE) {
                                    hasColumnReferenceValues = true;
                                    break;
                                } else if (value is GXp) {
                                    return 0;
                                }
                            }
                        }
                    }
                    // Key columns are resolved once by oQ and cached.
                    GOn<GOT> keys = oQ();
                    GOn<GOT> validColumns = new GOn<GOT>();
                    // validColumns holds the table columns whose DP(v) property, with v being
                    // "IsValidInWhere", is true by YW.Qb. IsKeyLookup accepts these as extra WHERE
                    // columns beside the keys.
                    GzG[] columns = LP(r);
                    foreach (GzG column in columns) {
                        string name = column.i();
                        if (YW.Qb(column.DP(v), false)) {
                            validColumns.Add(new GFF(name, name));
                        }
                    }
                    GOJ where = u.oa();
                    // A WHERE that matches only keys plus valid columns, with no column-reference
                    // SET values, stays on mode 0, provided VerifyWhereUsesKeys does not throw.
                    if (!hasColumnReferenceValues && IsKeyLookup(where, keys, validColumns)) {
                        if (null == bko) {
                            bko = o.et(bkk.J());
                        }
                        VerifyWhereUsesKeys(bkk.Ji(), bko);
                        mode = 0;
                    } else {
                        // This "General" test repeats ob()'s first clause, so at this point ob()
                        // can only choose 1 through its BULK_UPDATE check.
                        if (YW.QK("General", o.Xe(GKt.Ec))) {
                            mode = 2;
                        } else if (ob()) {
                            mode = 1;
                        } else {
                            mode = 2;
                        }
                    }
                }
            }
            return mode;
        }
        /// <summary>
        /// Caches GWO.s(o, 2) in G. A G of 0 counts as not yet computed, so a 0 result is
        /// recomputed on every call.
        /// </summary>
        protected internal override int of() {
            int r;
            if (0 == G) {
                G = GWO.s(o, 2);
            }
            r = G;
            return r;
        }
        /// <summary>
        /// Key columns are obtained once from the GBs service via base.j.er for O(), then cached
        /// for ev, BuildKeySelect and later calls.
        /// </summary>
        protected internal virtual GOn<GOT> oQ() {
            if (null == keyColumns) {
                GBs provider = (GBs) base.j.er(typeof(GBs));
                keyColumns = provider.eD(O(), this);
            }
            GOn<GOT> r = keyColumns;
            return r;
        }
        /// <summary>
        /// Renders the Ji() statement with the given SET columns and null passed to c. UpdateRows
        /// appends its own WHERE text to this result for each key row.
        /// </summary>
        protected internal virtual string yf(GOn<GOT> columns) {
            GOr writer = GOr.s();
            GXn statement = ((sr) this).n().Ji();
            writer.F(statement);
            writer.V(columns);
            writer.c(null);
            string query = writer.i();
            return query;
        }
        /// <summary>
        /// Builds the key SELECT from the given columns. It reads from the statement's own table
        /// list when that list is non-empty, and from bkn otherwise. The statement's WHERE is
        /// copied unchanged. An empty column list throws, because no row could be identified.
        /// </summary>
        protected internal virtual string yQ(GOn<GOT> columns) {
            if (columns.B() == 0) {
                throw new Exception("This update, delete or upsert operation requires a primary key.");
            }
            GOJ where = ((sr) this).n().J().oa();
            GXd select = new GXd(null);
            select.yh(columns);
            GXn statement = bkk.Ji();
            if (statement != null && statement.B() != null && statement.B().B() > 0) {
                select.V(statement.B());
            } else {
                select.Db(bkn);
            }
            if (where != null) {
                select.yv(where);
            }
            GOr writer = GOr.s();
            writer.B(select);
            string query = writer.i();
            return query;
        }
        /// <summary>
        /// Recurses through both branches, U() and H(), of each GOz node. It returns true at the
        /// first GFG whose comparison is GEp.E; other node types and null give false.
        /// </summary>
        private bool ContainsInCriteria(GOF where) {
            if (where is GOz) {
                GOz condition = (GOz) where;
                if (ContainsInCriteria(condition.U())) {
                    return true;
                }
                if (ContainsInCriteria(condition.H())) {
                    return true;
                }
            } else if (where is GFG) {
                GFG criteria = (GFG) where;
                if (criteria.Y() == GEp.E) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Opens the key reader with the query and parameters that BuildKeySelect chose.
        /// </summary>
        private lF SelectKeys() {
            GlV.KeySelect keySelect = BuildKeySelect();
            lF reader = T(keySelect.GetQuery(), keySelect.GetParameters());
            return reader;
        }
        /// <summary>
        /// Selects the column-reference SET values first, in SET order, and then every key column
        /// of the table. Both column-value update methods rely on this order: leading values feed
        /// SET slots or parameters, and the rest feed the key WHERE.
        /// </summary>
        private lF SelectKeysAndColumnValues() {
            GOn<GOT> columns = new GOn<GOT>();
            GOn<GOT> setColumns = bkk.J().oS();
            for (int index = 0; index < setColumns.B(); index++) {
                GOF value = setColumns.c(index).Pf();
                if (value is GFF) {
                    columns.Add((GFF) value);
                } else if (value is GFE) {
                    columns.Add((GFE) value);
                }
            }
            GzG[] tableColumns = LP(O());
            foreach (GzG column in tableColumns) {
                string name = column.i();
                // Each key column is qualified by the table whose F() matches its p(). Without
                // such a table the key cannot be bound, and the method throws.
                if (column.hY()) {
                    GXr table = FindTableForColumn(column);
                    if (table == null) {
                        throw zG.m("Update", "The table [{0}] does not exist.", new object[] {column.p()});
                    }
                    columns.Add(new GFF(table, name, name));
                }
            }
            string query = yQ(columns);
            lF reader = T(GTh.i(query), bkh);
            return reader;
        }
        /// <summary>
        /// Searches the statement's own table list in order when it has one, and otherwise only
        /// bkn. The first match wins.
        /// </summary>
        private GXr FindTableForColumn(GzG column) {
            GOn<GXr> tables = bkk.Ji().B();
            GXr table;
            if (tables != null && tables.B() > 0) {
                for (int index = 0; index < tables.B(); index++) {
                    table = FindTable(tables.c(index), column);
                    if (table != null) {
                        return table;
                    }
                }
            } else {
                return FindTable(bkn, column);
            }
            return null;
        }
        /// <summary>
        /// Searches depth first: the table itself, then the table reached through i().n(), then
        /// Y(). A null table ends that branch.
        /// </summary>
        private GXr FindTable(GXr table, GzG column) {
            GXr found;
            GFJ join;
            if (table == null) {
                return null;
            }
            if (YW.QK(table.F(), column.p())) {
                return table;
            }
            join = table.i();
            if (join != null && join.n() != null) {
                found = FindTable(join.n(), column);
                if (found != null) {
                    return found;
                }
            }
            if (table.Y() != null) {
                found = FindTable(table.Y(), column);
                if (found != null) {
                    return found;
                }
            }
            return null;
        }
        /// <summary>
        /// Shortcut: when WHERE is a single GEp.E comparison on a GFF column whose name equals the
        /// only key column's name (case-sensitive Equals), the key rows come from the comparison's
        /// values instead of the table. Any other shape, including two or more key columns, falls
        /// back to yQ with parameters bkh.
        /// </summary>
        private GlV.KeySelect BuildKeySelect() {
            GOn<GOT> columns = oQ();
            GOJ where = bkk.J().oa();
            if (where != null && where is GFG) {
                GFG criteria = (GFG) where;
                if (criteria != null && criteria.q() is GFF && criteria.Y() == GEp.E && 1 == columns.B() && (((GFF) criteria.q()).i()).Equals(columns.c(0).i())) {
                    string columnName = columns.c(0).i();
                    GOF values = criteria.W();
                    // A GFq value list becomes a derived table and a GXp subquery is wrapped as a
                    // nested query. Any other value shape falls through to yQ.
                    if (values is GFq) {
                        return BuildValuesSelect((GFq) values, columnName);
                    } else if (values is GXp) {
                        return BuildNestedSelect((GXp) values, columnName);
                    }
                }
            }
            string query = yQ(columns);
            GlV.KeySelect keySelect = new GlV.KeySelect(GTh.i(query), bkh);
            return keySelect;
        }
        /// <summary>
        /// Copies the listed values into a one-column derived table named VALUES_DERIVED_TABLE,
        /// whose column takes the key name, and selects that column. The values 1, 2, 3 for key id
        /// therefore yield three rows of id. The statement parameters bkh are kept.
        /// </summary>
        private GlV.KeySelect BuildValuesSelect(GFq valueList, string columnName) {
            GXd select = new GXd(null);
            GOn<GOF> values = new GOn<GOF>();
            foreach (GOF value in valueList.J()) {
                values.Add(value);
            }
            GOn<GOF> derivedColumns = new GOn<GOF>();
            derivedColumns.Add(new GFF(columnName));
            GXY derivedTable = new GXY("VALUES_DERIVED_TABLE", bkn.R(), values, derivedColumns);
            GXr table = new GXr(bkn.c(), bkn.J(), "VALUES_DERIVED_TABLE", bkn.R(), null, null, null, derivedTable);
            GOn<GOT> columns = new GOn<GOT>();
            columns.Add(new GFF(table, columnName));
            select.Db(table);
            select.yh(columns);
            GOr writer = GOr.s();
            writer.B(select);
            GlV.KeySelect keySelect = new GlV.KeySelect(GTh.i(writer.i()), bkh);
            return keySelect;
        }
        /// <summary>
        /// Selects the subquery's first column, renamed to the key column, from the subquery
        /// wrapped as NESTED_QUERY. Only the subquery's own parameters are bound: each one with J()
        /// true is looked up in bkh by its F() name. A missing one throws unless AllowUserVariables
        /// is true, in which case it is left out.
        /// </summary>
        private GlV.KeySelect BuildNestedSelect(GXp nestedQuery, string columnName) {
            GTz subQuery = nestedQuery.m();
            GOn<GOT> columns = nestedQuery.m().oS();
            // An empty select list leaves no column to use as key values, so the method throws.
            if (columns == null || columns.B() == 0) {
                throw zG.m("Core", "There should be at least one column for the IN criteria.", new object[0]);
            }
            GXd select = new GXd(null);
            GOn<GOT> selectColumns = new GOn<GOT>();
            selectColumns.Add(new GFF(columns.c(0).W(), columnName));
            select.yh(selectColumns);
            GXr table = new GXr(subQuery, "NESTED_QUERY", bkn.F());
            select.Db(table);
            Gzz boundParameters = new Gzz();
            GOn<GXs> parameters = subQuery.q();
            if (parameters != null) {
                foreach (GXs param in parameters) {
                    if (! param.J()) {
                        continue;
                    }
                    GzJ value = ha.Y(bkh, param.F());
                    if (value == null) {
                        if ( ! base.j.Qh("AllowUserVariables", false)) {
                            throw new rB("EvdeFenStatement", zG.c("Unable to bind the parameter: {0}.", param.F()));
                        }
                    } else {
                        boundParameters.Add(value);
                    }
                }
            }
            GlV.KeySelect keySelect = new GlV.KeySelect(GTh.i(GOr.s().LV(select)), boundParameters);
            return keySelect;
        }
        /// <summary>
        /// Checks only GXn or GFK statements that have neither a subquery nor a join. WHERE must
        /// exist, the table entry found by lowercase H() must have at least one Pa column, and each
        /// such column must satisfy B; otherwise XI.U(405) is thrown. Null input, other statement
        /// types and subquery or join statements pass without checks.
        /// </summary>
        private static void VerifyWhereUsesKeys(GOU statement, dna<string, mJ> tables) {
            if (statement == null || tables == null) {
                return;
            }
            bool hasSubQuery = statement is GXn && ((GXn) statement).d() != null;
            bool hasJoinQuery = statement is GFK && ((GFK) statement).J() != null;
            if (!hasSubQuery && !hasJoinQuery) {
                if (statement is GXn || statement is GFK) {
                    mJ tabPermission = tables.l(statement.H().ToLower());
                    if (statement.oa() != null) {
                        int keyCount = 0;
                        bool allKeysFound = true;
                        for (int index = 0; index < tabPermission.c(); index++) {
                            if (tabPermission.Pa(index)) {
                                keyCount++;
                                string columnName = tabPermission.q(index);
                                if (! tabPermission.B(columnName)) {
                                    allKeysFound = false;
                                    break;
                                }
                            }
                        }
                        if (keyCount == 0 || !allKeysFound) {
                            throw XI.U(405);
                        }
                    } else {
                        throw XI.U(405);
                    }
                }
            }
        }
        /// <summary>
        /// Each check runs only when its name is in checks. ReadOnly rejects SET columns marked by
        /// PL unless allowreadonlycolumnsinupdate is true. Nullable rejects a GXh.Y() value for a
        /// column whose PN is false. NotExists rejects columns missing from the table entry.
        /// Nothing is checked when the statement has a subquery or there is no entry for the
        /// lowercase table name.
        /// </summary>
        private static void VerifyUpdatableColumns(Xd settings, GXn statement, dna<string, mJ> tables, string[] checks) {
            if (statement == null || tables == null) {
                return;
            }
            if (statement.d() != null) {
                return;
            }
            mJ tabPermission = tables.l(statement.H().ToLower());
            if (tabPermission != null) {
                bool read = YW.Qc(checks, "ReadOnly") > -1;
                bool nullable = YW.Qc(checks, "Nullable") > -1;
                bool notExists = YW.Qc(checks, "NotExists") > -1;
                foreach (GOT column in statement.oS()) {
                    bool exists = tabPermission.B(column.i());
                    if (read && exists && tabPermission.PL(column.i()) && !settings.Qh("allowreadonlycolumnsinupdate", false)) {
                        throw zG.m("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[] {column.i()});
                    }
                    if (nullable && exists && !tabPermission.PN(column.i()) && column.Pf().oz() == GXh.Y()) {
                        throw zG.m("NullableException", "Column [{0}] could not be updated. This column can`t be null.", new object[] {column.i()});
                    }
                    if (notExists && ! exists) {
                        throw zG.m("NotExistsException", "Column [{0}] could not be updated. This column doesn't exist.", new object[] {column.i()});
                    }
                }
            }
        }
        /// <summary>
        /// True when every GOz node in the tree uses logicalOperator. Non-GOz leaves, including
        /// null, count as true, so a lone comparison passes.
        /// </summary>
        private static bool UsesOnlyOperator(GOF criteria, GTB logicalOperator) {
            GOz condition;
            if (criteria is GOz) {
                condition = (GOz) criteria;
                if (condition.A() != logicalOperator) {
                    return false;
                }
                if (!UsesOnlyOperator(condition.U(), logicalOperator) || ! UsesOnlyOperator(condition.H(), logicalOperator)) {
                    return false;
                }
                return true;
            }
            return true;
        }
        /// <summary>
        /// True when every GFG leaf reached through GOz nodes uses comparison. Other leaf types are
        /// not inspected and pass.
        /// </summary>
        private static bool UsesOnlyComparison(GOF criteria, GEp comparison) {
            GOz condition;
            GFG comparisonCriteria;
            if (criteria is GOz) {
                condition = (GOz) criteria;
                if (!UsesOnlyComparison(condition.U(), comparison) || !UsesOnlyComparison(condition.H(), comparison)) {
                    return false;
                }
            } else if (criteria is GFG) {
                comparisonCriteria = (GFG) criteria;
                if (comparisonCriteria.Y() != comparison) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Accepts a WHERE built only from GTB.c nodes and GEp.c comparisons whose columns are
        /// exactly the keys plus columns from validColumns. Example: keys {id}, valid {status}. A
        /// WHERE on id and status gives 1 + 1 == 2 names, so true. Adding name gives 3 names
        /// against 2, so false. Leaving out id is false.
        /// </summary>
        private bool IsKeyLookup(GOJ where, GOn<GOT> keys, GOn<GOT> validColumns) {
            if (!UsesOnlyOperator(where, GTB.c)) {
                return false;
            }
            if (!UsesOnlyComparison(where, GEp.c)) {
                return false;
            }
            // With no key columns known, any WHERE that passes the two shape checks counts as a
            // key lookup.
            if (keys.B() == 0) {
                return true;
            }
            Gnn<GOT> whereColumns = GlO.F(where);
            if (whereColumns == null || whereColumns.oP() == 0) {
                return false;
            }
            // Names are lowercased into a map, so a column repeated, or differing only by case, is
            // counted once.
            dna<string, GOT> columnsByName = new dna<string, GOT>();
            foreach (GOT column in whereColumns.q()) {
                string name = column.i();
                columnsByName.H(name.ToLower(), column);
            }
            foreach (GOT column in keys.T()) {
                if (!columnsByName.ContainsKey(column.i().ToLower())) {
                    return false;
                }
            }
            int validCount = 0;
            foreach (GOT column in validColumns.T()) {
                if (columnsByName.ContainsKey(column.i().ToLower())) {
                    validCount++;
                }
            }
            // Every key was already found in the map, so the counts match only when each remaining
            // WHERE name is a valid column.
            if (keys.B() + validCount == columnsByName.c()) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Walks table columns in table order. Key columns (hY) are set aside, and non-key columns
        /// named in SET, compared by Bdz.l, go to matched. matched.T(keys) then combines the two
        /// before conversion to the GzG array given to cache.m. Non-key table columns that are not
        /// in SET are dropped.
        /// </summary>
        private GzG[] ArrangeColumns(GOn<GOT> setColumns, GzG[] tableColumns) {
            Gnn<GzG> matched = new Gnn<GzG>();
            Gnn<GzG> keys = new Gnn<GzG>();
            foreach (GzG column in tableColumns) {
                if (column.hY()) {
                    keys.Add(column);
                    continue;
                }
                if (setColumns != null) {
                    foreach (GOT setColumn in setColumns.T()) {
                        string name = setColumn.i();
                        if (Bdz.l(name, column.i())) {
                            matched.Add(column);
                            break;
                        }
                    }
                }
            }
            matched.T(keys);
            GzG[] arranged = matched.n(typeof (GzG));
            return arranged;
        }
        /// <summary>
        /// Builds the per-row value prefix for BulkUpdate. Each SET column gets one entry: its
        /// formatted constant, GWO.W(null, of()) for GXC.E constants, or "NULL" when it has no
        /// constant. indexes maps each lowercase SET name, then each key name (Pt(), or i() when
        /// Pt() is empty), to consecutive positions. Example: SET a, b with key id gives a→0, b→1,
        /// id→2.
        /// </summary>
        private void FillValueTemplate(GOn<GOT> columns, GzG[] keys, BdO indexes, Bda values) {
            int n = 0;
            if (columns != null) {
                zd formatter = o.Cb();
                foreach (GOT column in columns.T()) {
                    GOF value = column.Pf();
                    // Subquery values cannot be placed in the template, so they throw.
                    if (value is GXp) {
                        throw zG.m("UpdateStatement", "SubQuery is not supported in a Update statement.", new object[0]);
                    }
                    GXh constant = column.F();
                    if (constant != null) {
                        if (GXC.E == constant.F()) {
                            values.Add(GWO.W(null, of()));
                        } else {
                            values.Add(formatter.wC(constant.i()));
                        }
                    } else {
                        values.Add("NULL");
                    }
                    indexes.V(column.i().ToLower(), n++);
                }
            }
            if (keys != null) {
                foreach (GzG key in keys) {
                    indexes.V(YW.AW(key.Pt()) ? key.i() : key.Pt(), n++);
                }
            }
        }
        /// <summary>
        /// Variant for statements with column-reference SET values. Slots are written with X(index,
        /// ...) only for constants, which leaves column-reference slots for
        /// BulkUpdateWithColumnValues to fill per row. Key positions use i() only.
        /// </summary>
        private void FillIndexedValueTemplate(GOn<GOT> columns, GzG[] keys, BdO indexes, Bda values) {
            int n = 0;
            if (columns != null) {
                zd formatter = o.Cb();
                for (int index = 0; index < columns.B(); index++) {
                    GOT column = columns.c(index);
                    indexes.V(column.i().ToLower(), n++);
                    if (!(column.Pf() is GFF || column.Pf() is GFE)) {
                        if (column.Pf() is GXp) {
                            throw zG.m("UpdateStatement", "SubQuery is not supported in a Update statement.", new object[0]);
                        }
                        GXh constant = column.F();
                        if (constant != null) {
                            if (GXC.E == constant.F()) {
                                values.X(index, GWO.W(null, of()));
                            } else {
                                values.X(index, formatter.wC(constant.i()));
                            }
                        } else {
                            values.X(index, "NULL");
                        }
                    }
                }
            }
            if (keys != null) {
                foreach (GzG key in keys) {
                    indexes.V(key.i(), n++);
                }
            }
        }
        /// <summary>
        /// Removes SET columns whose name matches, by Bdz.l, the Pt() of a key column flagged hY.
        /// It returns null rather than an empty collection, and callers test for null to detect a
        /// SET list made only of keys.
        /// </summary>
        private GOn<GOT> RemoveKeyColumns(GOn<GOT> columns, GzG[] keys) {
            GOn<GOT> remaining;
            if (columns == null) {
                return null;
            }
            remaining = new GOn<GOT>();
            foreach (GOT columnData in columns.T()) {
                string name = columnData.i();
                bool isKey = false;
                foreach (GzG key in keys) {
                    isKey = key.hY() && Bdz.l(name, key.Pt());
                    if (isKey) {
                        break;
                    }
                }
                if (isKey) {
                    continue;
                }
                remaining.Add(columnData);
            }
            return remaining.B() == 0 ? null : remaining;
        }
        /// <summary>
        /// Caches every key row under bkn with its SET values, then issues one eh statement. Zero
        /// rows return a result built from a count of 0. A single row, when f's setting is not
        /// BULK, goes through UpdateRows instead. The cache entry is released with k and F in
        /// finally.
        /// </summary>
        private lF BulkUpdate(lF reader) {
            hz cache = o.Co();
            try {
                GzG[] keys = reader.eo();
                GOn<GOT> columns;
                // With GKt.BZ on, key columns are stripped from SET. A SET list left empty throws
                // when n().i() is GXz.W.
                if (! o.Kb(GKt.BZ, false)) {
                    columns = ((sr) this).n().J().oS();
                } else {
                    columns = RemoveKeyColumns(((sr) this).n().J().oS(), keys);
                    if (((sr) this).n().i() == GXz.W && columns == null) {
                        throw zG.m("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                    }
                }
                GzG[] tableColumns = ArrangeColumns(columns, o.QL(bkn.c(), bkn.J(), bkn.F()));
                cache.m(bkn, tableColumns);
                zd formatter = o.Cb();
                BdO indexes = new BdO();
                Bda template = new Bda();
                FillValueTemplate(columns, keys, indexes, template);
                Gnn<object> lastRow = new Gnn<object>();
                int rowCount = 0;
                while (reader.ey()) {
                    lastRow.Clear();
                    BVp bVp = GIJ.c();
                    bVp.Mb(true);
                    // Each row starts from a clone of the template. The reader's values are
                    // appended after the SET entries, matching the key positions in indexes.
                    Bda clone = (Bda) template.Clone();
                    for (int index = 0; index < reader.eP(); index++) {
                        object value = reader.eK(index);
                        lastRow.Add(value);
                        string formatted = formatter.wC(value);
                        clone.Add(formatted);
                    }
                    bVp.Mf(indexes);
                    bVp.MQ(clone);
                    cache.d(bkn, bVp);
                    rowCount++;
                }
                if (rowCount == 0) {
                    return new Glm(o, null).H(0).V();
                }
                bool isBulk = YW.QK(o.Xe(f), "BULK");
                // The reader is already used up by this point, so the single row is passed to
                // UpdateRows as lastRow. The cache entry is released first.
                if (rowCount == 1 && !isBulk) {
                    cache.k(bkn);
                    return UpdateRows(reader, lastRow);
                }
                return H(GTh.i(eh(columns, keys)), null);
            } finally {
                cache.k(bkn);
                cache.F();
            }
        }
        /// <summary>
        /// Same flow as BulkUpdate, except that keys are the table's hY columns and each row fills
        /// the template's unset slots instead of appending.
        /// </summary>
        private lF BulkUpdateWithColumnValues(lF reader) {
            hz cache = o.Co();
            try {
                GzG[] tableColumns = o.QL(bkn.c(), bkn.J(), bkn.F());
                GzG[] keys = KeyColumns(tableColumns);
                GOn<GOT> columns;
                if (! o.Kb(GKt.BZ, false)) {
                    columns = ((sr) this).n().J().oS();
                } else {
                    columns = RemoveKeyColumns(((sr) this).n().J().oS(), keys);
                    if (((sr) this).n().i() == GXz.W && columns == null) {
                        throw zG.m("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                    }
                }
                GzG[] arranged = ArrangeColumns(columns, tableColumns);
                cache.m(bkn, arranged);
                zd formatter = o.Cb();
                BdO indexes = new BdO();
                Bda template = new Bda();
                // Sizing the template to the SET count plus the key count gives every slot an
                // index that X can write.
                template.R((columns == null ? 0 : columns.B()) + keys.Length);
                FillIndexedValueTemplate(columns, keys, indexes, template);
                Gnn<object> lastRow = new Gnn<object>();
                int rowCount = 0;
                while (reader.ey()) {
                    lastRow.Clear();
                    BVp bVp = GIJ.c();
                    bVp.Mb(true);
                    Bda clone = (Bda) template.Clone();
                    for (int index = 0, slot = 0; index < reader.eP(); index++, slot++) {
                        object value = reader.eK(index);
                        lastRow.Add(value);
                        string formatted = formatter.wC(value);
                        // Skips slots that already hold a constant. Example: SET a = b, c = 5 with
                        // key id gives slots [_, 5, _]. Row (bval, idval) places bval in slot 0,
                        // then skips slot 1 and places idval in slot 2.
                        while (clone.H(slot) != null) {
                            slot++;
                        }
                        clone.X(slot, GWO.W(formatted, of()));
                    }
                    bVp.Mf(indexes);
                    bVp.MQ(clone);
                    cache.d(bkn, bVp);
                    rowCount++;
                }
                if (rowCount == 0) {
                    return new Glm(o, null).H(0).V();
                }
                // A single row always goes through UpdateRowsWithColumnValues here; unlike
                // BulkUpdate, there is no BULK check.
                if (rowCount == 1) {
                    cache.k(bkn);
                    return UpdateRowsWithColumnValues(reader, lastRow);
                }
                return H(GTh.i(eh(columns, keys)), null);
            } finally {
                cache.k(bkn);
                cache.F();
            }
        }
        /// <summary>
        /// Collects the columns flagged hY into an mJ and returns them as an array.
        /// </summary>
        private GzG[] KeyColumns(GzG[] columns) {
            mJ keys = new mJ();
            for (int index = 0; index < columns.Length; index++) {
                GzG column = columns[index];
                if (column.hY()) {
                    keys.n(column);
                }
            }
            GzG[] result = keys.H();
            return result;
        }
        /// <summary>
        /// Issues one UPDATE per key row: the yf text plus a WHERE that joins each key with AND.
        /// Each key is qualified by Pr(), or by p() when Pr() is empty, and compared to a numbered
        /// parameter, or written as IS NULL for a null value. When row is given, it was already
        /// read from the reader and is processed first.
        /// </summary>
        private lF UpdateRows(lF reader, Gnn<object> row) {
            GzG[] keys = reader.eo();
            GOn<GOT> columns;
            if (! o.Kb(GKt.BZ, false)) {
                columns = bkk.J().oS();
            } else {
                columns = RemoveKeyColumns(((sr) this).n().J().oS(), keys);
                if (((sr) this).n().i() == GXz.W && columns == null) {
                    throw zG.m("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                }
            }
            string update = yf(columns);
            int affected = 0;
            Gzz baseParameters = bkh;
            Gnn<object[]> rows = new Gnn<object[]>();
            if (row != null && row.oP() > 0) {
                rows.Add(row.k());
            }
            while (reader.ey()) {
                // Only the first keys.Length reader columns are taken; they line up with keys by
                // position.
                object[] rowValues = new object[keys.Length];
                for (int index = 0; index < keys.Length; index++) {
                    rowValues[index] = reader.eK(index);
                }
                rows.Add(rowValues);
            }
            for (int rowIndex = 0; rowIndex < rows.oP(); rowIndex++) {
                BBB sql = new BBB(update).Mj(" WHERE ");
                Gzz parameters = new Gzz();
                // New parameter numbers continue after bkh's parameters. Example: two base
                // parameters and key values (5, null) give WHERE [id]=@3 AND [region] IS NULL, and
                // only parameter "3" is added.
                int parameterIndex = baseParameters.B() + 1;
                foreach (GzJ param in baseParameters) {
                    parameters.Add(param);
                }
                object[] values = rows.yy(rowIndex);
                for (int index = 0; index < keys.Length; index++) {
                    object value = values[index];
                    if (index > 0) {
                        sql.Mj(" AND ");
                    }
                    if (! YW.AW(keys[index].Pr())) {
                        sql.Mj("[").Mj(Ghq.n(keys[index].Pr(), "[", "]")).Mj("].");
                    } else if (! YW.AW(keys[index].p())) {
                        sql.Mj("[").Mj(Ghq.n(keys[index].p(), "[", "]")).Mj("].");
                    }
                    sql.Mj("[").Mj(Ghq.n(YW.AW(keys[index].Pt()) ? keys[index].i() : keys[index].Pt(), "[", "]")).Mj("]");
                    if (value == null) {
                        sql.Mj(" IS NULL");
                    } else {
                        string parameterName = (parameterIndex++).ToString();
                        GzJ parameter = new GzJ(parameterName, keys[index].m(), value);
                        parameters.Add(parameter);
                        sql.Mj("=").Mj("@" + parameterName);
                    }
                }
                string query = sql.ToString();
                lF command = null;
                // Each command is closed before the next row, even when it fails, and its ej()
                // counts are summed into affected.
                try {
                    command = T(GTh.i(query), parameters);
                    affected += command.ej();
                } finally {
                    if (command != null) {
                        command.eD();
                    }
                }
            }
            lF result = new Glm(o, null).H(affected).V();
            return result;
        }
        /// <summary>
        /// Rewrites SET so that each column-reference value becomes a numbered parameter. It then
        /// runs one UPDATE per row, binding the leading row values to those parameters and using
        /// the remaining values for the key WHERE.
        /// </summary>
        private lF UpdateRowsWithColumnValues(lF reader, Gnn<object> row) {
            GzG[] tableColumns = o.QL(bkn.c(), bkn.J(), bkn.F());
            GzG[] keys = KeyColumns(tableColumns);
            GOn<GOT> columns;
            if (! o.Kb(GKt.BZ, false)) {
                columns = bkk.J().oS();
            } else {
                columns = RemoveKeyColumns(((sr) this).n().J().oS(), keys);
                if (((sr) this).n().i() == GXz.W && columns == null) {
                    throw zG.m("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                }
            }
            mJ allColumns = new mJ(tableColumns);
            mJ boundColumns = new mJ();
            Gzz baseParameters = bkh;
            int nextParameter = baseParameters.B() + 1;
            GOn<GOT> setColumns = new GOn<GOT>();
            for (int index = 0; columns != null && index < columns.B(); index++) {
                GOT column = columns.c(index);
                if (column.Pf() is GFF || column.Pf() is GFE) {
                    GXs parameter = new GXs("@" + nextParameter, null);
                    nextParameter++;
                    GOT boundColumn = new GFF(column.Pb(), column.i(), column.W(), parameter, column.PC());
                    setColumns.Add(boundColumn);
                    // The matching table column supplies the parameter's m() for binding. A SET
                    // column that is missing from the table throws.
                    int position = allColumns.T(column.i(), column.i());
                    if (position == -1) {
                        throw zG.m("The column [{0}] does not exist.", column.i(), new object[0]);
                    }
                    boundColumns.n(allColumns.T(position));
                } else {
                    setColumns.Add(column);
                }
            }
            GOr writer = GOr.s();
            GXn statement = new GXn(null);
            statement.Db(bkn);
            statement.yh(setColumns);
            string query = writer.LV(statement);
            // boundColumns lists the SET-parameter columns first and then the keys, so its indexes
            // match the row value indexes used in the loops below.
            for (int index = 0; index < keys.Length; index++) {
                boundColumns.n(keys[index]);
            }
            int affected = 0;
            Gnn<object[]> rows = new Gnn<object[]>();
            if (row != null && row.oP() > 0) {
                rows.Add(row.k());
            }
            while (reader.ey()) {
                object[] rowValues = new object[reader.eo().Length];
                for (int index = 0; index < reader.eo().Length; index++) {
                    rowValues[index] = reader.eK(index);
                }
                rows.Add(rowValues);
            }
            for (int rowIndex = 0; rowIndex < rows.oP(); rowIndex++) {
                BBB sql = new BBB(query).Mj(" WHERE ");
                Gzz parameters = new Gzz();
                int parameterIndex = baseParameters.B() + 1;
                // setCount is the number of SET parameters. Example: one base parameter with SET a
                // = b, c = 5 gives a the placeholder @2 and a setCount of 1. Row (bval, 9) then
                // binds "2"=bval and adds WHERE [id]=@3.
                int setCount = nextParameter - baseParameters.B() - 1;
                foreach (GzJ param in baseParameters) {
                    parameters.Add(param);
                }
                object[] values = rows.yy(rowIndex);
                for (int index = 0; index < setCount; index++) {
                    object value = values[index];
                    string parameterName = (parameterIndex++).ToString();
                    GzJ parameter = new GzJ(parameterName, boundColumns.T(index).m(), value);
                    parameters.Add(parameter);
                }
                for (int index = setCount; index < reader.eP(); index++) {
                    object value = values[index];
                    if (index > setCount) {
                        sql.Mj(" AND ");
                    }
                    if (! YW.AW(boundColumns.T(index).p())) {
                        sql.Mj("[").Mj(Ghq.n(boundColumns.T(index).p(), "[", "]")).Mj("].");
                    }
                    sql.Mj("[").Mj(Ghq.n(boundColumns.T(index).i(), "[", "]")).Mj("]");
                    if (value == null) {
                        sql.Mj(" IS NULL");
                    } else {
                        string parameterName = (parameterIndex++).ToString();
                        GzJ parameter = new GzJ(parameterName, boundColumns.T(index).m(), value);
                        parameters.Add(parameter);
                        sql.Mj("=").Mj("@" + parameterName);
                    }
                }
                string rowQuery = sql.ToString();
                lF command = null;
                try {
                    command = T(GTh.i(rowQuery), parameters);
                    affected += command.ej();
                } finally {
                    if (command != null) {
                        command.eD();
                    }
                }
            }
            lF result = new Glm(o, null).H(affected).V();
            return result;
        }
        /// <summary>
        /// Property name read through DP in ev to mark columns that may appear in WHERE beside the
        /// keys.
        /// </summary>
        public static string v = "IsValidInWhere";
        /// <summary>
        /// Pairs a key SELECT with the parameters it must run with. Both are fixed at construction.
        /// </summary>
        internal sealed class KeySelect {
            private GTh query;
            private Gzz parameters;
            public KeySelect(GTh query, Gzz parameters) {
                this.query = query;
                this.parameters = parameters;
            }
            public GTh GetQuery() {
                GTh r = query;
                return r;
            }
            public Gzz GetParameters() {
                Gzz r = parameters;
                return r;
            }
        }
    }
}

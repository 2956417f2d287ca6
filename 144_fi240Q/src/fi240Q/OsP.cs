/*
 * Runs an INSERT statement, and the other statement kinds that P.g() selects, through one of four
 * execution paths chosen after preparation. The lifecycle is: Xf reads options, XS validates the
 * tree, XR and XY prepare and convert it and fix the policy in bzr, XG dispatches on that policy,
 * fR turns the result into an affected-row count, and Xt and XU clean up. C() runs the statement
 * as one prepared command. ExecuteWithBulk stages rows in a temporary table and copies them with
 * INSERT...SELECT, ExecuteWithBatchManager queues one parameterized command per row, and
 * ExecuteRowByRow executes them one at a time. The shared state includes the target K, the cached
 * column metadata bzt and the prepared command bxs. The result table NM.i is rebuilt by n() and
 * filled by C on failure and by fR on success.
 */
using System;
using fi240Q;
using jsp240Q;

namespace fi240Q
{
    /// <summary>
    /// The lightweight implementation of INSERT.
    /// </summary>
    internal class OsP : OAe
    {
        /// <summary>
        /// The execution policy chosen for this statement.
        /// </summary>
        protected internal int bzr;
        /// <summary>
        /// The option that holds the user-defined execution policy.
        /// </summary>
        protected internal FFe bzs;
        /// <summary>
        /// If true, the parameters of every row are cleared once the row has been queued in the batch.
        /// Set when the options contain 'PreBuildBatchParameters'.
        /// </summary>
        protected internal bool u = false;
        /// <summary>
        /// The index for pseudo columns.
        /// </summary>
        protected internal int bzu = 0;
        /// <summary>
        /// The column metadata of the target table, cached after the first lookup.
        /// </summary>
        protected internal FFt[] bzt;
        /// <summary>
        /// The result kept open after execution, closed when the statement is closed.
        /// </summary>
        private PY openResult;

        /// <summary>
        /// If true, fall back to column info built from the statement when the table metadata cannot be retrieved.
        /// </summary>
        protected internal bool t = false;
        /// <summary>
        /// Construct a new OsP instance.
        /// </summary>
        public OsP()
        {
            // Policy 0 routes XG to C(). XY overwrites this value with w() once the statement has
            // been prepared and converted.
            bzr = 0;
            // bzs is the option key that w() reads through E.dw to find a policy named by the
            // user. It is set only here.
            bzs = (FFe)69;
        }
        /// <summary>
        /// Perform initialization checks.
        /// </summary>
        public override void Xf() {
            base.Xf();
            // When option 152 is true, ExecuteWithBulk, ExecuteWithBatchManager and
            // ExecuteRowByRow build column info from the statement's own values with
            // BuildColumnsFromValues if fG throws. Without it, the fG error is rethrown.
            this.t = E.qW((FFe)152, false);
            // The option list from key 84 may be null because null is the default passed. u
            // becomes true only when jF.ob returns true for that list and
            // "PreBuildBatchParameters", and u is read only by ExecuteWithBatchManager.
            string[] options = E.qq((FFe)84, null);
            bool skip = !jF.ob(options, "PreBuildBatchParameters");
            if (!skip) {
                u = true;
            }
        }
        /// <summary>
        /// Perform close actions.
        /// </summary>
        public override void XU() {
            NM tempTables;
            FBO sourceId;
            // This is the same source-query cleanup that C's finally block performs. It runs only
            // for an INSERT...SELECT with bya set. The m check means an id that was already
            // removed is not passed to Q a second time.
            bool skip = !Xa();
            if (!skip) {
                skip = !bya;
                if (!skip) {
                    tempTables = E.dZ();
                    sourceId = Xi();
                    skip = sourceId == null || !tempTables.m(sourceId);
                    if (!skip) {
                        tempTables.Q(sourceId);
                    }
                }
            }
            // openResult is set only by fR when bit 32 of W is on. Errors while closing it are
            // swallowed so that the field is still cleared and base.XU still runs.
            skip = openResult == null;
            if (!skip) {
                try {
                    openResult.Wa();
                } catch (System.Exception) {
                }
                openResult = null;
            }
            base.XU();
        }
        /// <summary>
        /// Execute the INSERT statement without parameters.
        /// </summary>
        /// <returns> The result set produced by the execution. </returns>
        protected internal override PY XG() {
            PY result;
            // bzr is the policy fixed by w(): 0 goes to C, 1 to ExecuteWithBulk and 3 to
            // ExecuteWithBatchManager. Every other value, including 2 (from "MULTIPLE" or the
            // automatic choice in dG), ends in ExecuteRowByRow.
            bool skip = !(bzr == 0);
            if (!skip) {
                result = C();
            }
            else {
                skip = !(bzr == 1);
                if (!skip) {
                    result = this.ExecuteWithBulk();
                }
                else {
                    skip = !(bzr == 3);
                    if (!skip) {
                        result = this.ExecuteWithBatchManager();
                    }
                    else {
                        result = ExecuteRowByRow();
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Execute the NonQuery.
        /// </summary>
        /// <returns> The result set produced by the execution. </returns>
        protected internal PY C() {
            jL executor = this.B();
            PY result;
            Fhs command;
            System.Exception error;
            NM tempTables;
            int columnCount;
            hts row;
            FBO sourceId;
            PY returned;
            bool skip;
            try {
                try {
                    // A command prepared by an earlier call is reused only while both bxs and bxt
                    // are set. Otherwise K is recomputed, a new Fhs is built from P, bxv and
                    // base.C(), and it is prepared through dR. The result is stored in bxs, so a
                    // later call takes the reuse branch.
                    skip = bxs == null || bxt == null;
                    if (!skip) {
                        result = executor.MU(bxs, bxr, this.W);
                    }
                    else {
                        K = kn();
                        command = new Fhs(this.P, bxv, (string)null, base.C());
                        bxs = dR(executor, command);
                        result = executor.MU(bxs, bxr, this.W);
                    }
                }
                catch (System.Exception ex) {
                    error = ex;
                    // When the "UpdateLastResultInfo" option is on and the statement has no source
                    // query, the failure is recorded before being rethrown. n() first empties
                    // NM.i, so the table holds only this failure. The row begins with "false", the
                    // text from jF.na(error) as its third field and "0" as its fifth, which
                    // mirrors the "true" rows fR writes.
                    skip = !E.qc("UpdateLastResultInfo", false);
                    if (!skip) {
                        skip = Xa();
                        if (!skip) {
                            tempTables = E.dZ();
                            n();
                            columnCount = tempTables.C().fU();
                            row = new hts();
                            row.Add((object)"false");
                            row.Add((object)null);
                            row.Add((object)jF.na(error));
                            row.Add((object)null);
                            row.Add((object)"0");
                            // The row is padded with nulls up to the width of tempTables.C(). For
                            // example, with 8 columns the loop adds three nulls after the five
                            // fixed values.
                            for (; row.B() < columnCount; ) {
                                row.Add((object)null);
                            }
                            tempTables.v(NM.i, row);
                        }
                    }
                    // A bare throw keeps the original exception and its stack after the failure
                    // row has been written.
                    throw;
                }
            } finally {
                // This runs whether execution succeeded or threw. After an INSERT...SELECT with
                // bya set, it removes the object registered under the source query's id from
                // E.dZ(), if one is present.
                skip = !bya || !Xa();
                if (!skip) {
                    tempTables = E.dZ();
                    sourceId = Xi();
                    skip = sourceId == null || !tempTables.m(sourceId);
                    if (!skip) {
                        tempTables.Q(sourceId);
                    }
                }
            }
            try {
                // If the post-execution step throws, the result is closed before the exception is
                // rethrown, so the open result is not left behind when the caller never receives
                // it.
                RefreshSchemaCache();
                returned = result;
            }
            catch (System.Exception ex) {
                error = ex;
                skip = result == null;
                if (!skip) {
                    try {
                        result.Wa();
                    }
                    catch (System.Exception) {
                    }
                }
                throw;
            }
            return returned;
        }
        /// <summary>
        /// Perform any actions necessary after executing a statement.
        /// </summary>
        protected internal override void Xt()
        {
            // The last-result table is emptied through n() only when byb is set and the statement
            // has a source query. After that, the base post-processing runs.
            bool skip = !byb || !Xa();
            if (!skip) {
                n();
            }
            base.Xt();
        }
        /// <summary>
        /// Perform any initialization necessary prior to executing a statement.
        /// </summary>
        protected internal override void XR()
        {
            // E.RX() short-circuits the preparation. XY applies the same test before doing more
            // work.
            bool skip = E.RX();
            if (!skip) {
                z();
            }
        }
        /// <summary>
        /// Perform any post-initialization necessary prior to executing a statement.
        /// </summary>
        protected internal override void XY()
        {
            string[] checks;
            OxP insert;
            bool skip = E.RX();
            if (!skip) {
                z();
                // XO returns true when any conversion changed the tree. K is then recomputed from
                // the changed tree, because every later step and execution path reads K.
                skip = !XO();
                if (!skip) {
                    K = kn();
                }
                // The check that the target is an updatable table, rather than a view, is skipped
                // when E.RR().h() is true or byc is false.
                skip = E.RR().h() || !byc;
                if (!skip) {
                    r();
                }
                // Option 186 holds the list of checks for CheckInsertColumns, which looks for
                // "ReadOnly", "Nullable" and "NotExists". A null or empty list skips the checks
                // entirely.
                checks = E.qq((FFe)186, null);
                skip = E.RR().h() || checks == null || !(checks.Length > 0);
                if (!skip) {
                    CheckInsertColumns(this.P.tW(), fG(base.s()), checks);
                }
                // Literal-type validation in I() runs only when option 188 is true and bxr exists
                // with zero entries. Both I() and CheckInsertColumns take the target's column
                // metadata from fG.
                skip = E.RR().h() || !E.qW((FFe)188, false) || bxr == null || bxr.B() != 0;
                if (!skip) {
                    I(this.P.tW(), fG(base.s()));
                }
                // For INSERT...SELECT, a non-empty column list must match the select's column
                // count. For example, INSERT INTO t (a, b) SELECT x gives 2 against 1 and throws.
                // An empty column list (count 0) skips the check.
                skip = !Xa();
                if (!skip) {
                    insert = this.P.tW();
                    skip = insert.bX().B() <= 0 || insert.bX().B() == insert.s().bX().B();
                    if (!skip) {
                        throw xG.C("Core", "Column count does not match value count.", new object[0]);
                    }
                }
                // The policy is chosen last because w() and dG read the converted tree, including
                // the row list that XO may have rewritten.
                bzr = w();
            }
        }
        /// <summary>
        /// Validate that the statement contains the required elements.
        /// </summary>
        protected internal override void XS()
        {
            base.XS();
            // Unless byd is false or E.du(LL.s) is true, a statement without an insert node is
            // rejected with an error naming INSERT.
            bool skip = !byd || E.du(LL.s) || this.P.tW() == null;
            if (!skip) {
                throw j("InsertStatement", "INSERT");
            }
            skip = E.RX();
            if (!skip) {
                // An INSERT...SELECT is rejected when XN() reports the bulk settings. Non-select
                // inserts are not affected by this check.
                skip = !Xa() || XN();
                if (!skip) {
                    throw xG.C("", xG.I("Batch operations are not supported.", new object[0]), new object[0]);
                }
            }
        }
        /// <summary>
        /// The base post-processing runs first, and then the writer from E.dV() is fed K, P and the
        /// result. It supplies the per-row data (T()) and the count (o()) used for the last-result
        /// rows. The caller receives a new result that carries only the affected count, taken
        /// before the original result is closed or handed over.
        /// </summary>
        protected internal override PY fR(PY result) {
            result = base.fR(result);
            OhY writer = E.dV();
            writer.L(K, this.P, result);
            NM tempTables;
            OGI<hIA> rows;
            int rowIndex;
            hIA row;
            hts info;
            OGI<FFt> columns;
            int columnIndex, affected;
            PY countResult;
            // One "true" row is written per writer row, with the writer's count as its fifth
            // value. Columns from index 5 onward are filled by looking up each column's name in
            // the writer row. Every row therefore repeats the same count, and only those trailing
            // columns vary between rows.
            bool skip = !E.qc("UpdateLastResultInfo", false);
            if (!skip) {
                skip = Xa();
                if (!skip) {
                    n();
                    tempTables = E.dZ();
                    rows = writer.T();
                    for (rowIndex = 0; rowIndex < rows.fU(); rowIndex++) {
                        row = rows.US(rowIndex);
                        info = new hts();
                        info.Add((object)"true");
                        info.Add((object)null);
                        info.Add((object)null);
                        info.Add((object)null);
                        info.Add((object) (writer.o() + ""));
                        columns = tempTables.C();
                        for (columnIndex = 5; columnIndex < columns.fU(); columnIndex++) {
                            info.Add((object)row.OU(columns.US(columnIndex).D()));
                        }
                        tempTables.v(NM.i, info);
                    }
                }
            }
            affected = result.WZ();
            // When bit 32 of W is set, the writer's h() result is kept in openResult for XU to
            // close later. Otherwise the original result is closed here.
            skip = (this.W & 32) <= 0;
            if (!skip) {
                openResult = writer.h();
            }
            else {
                result.Wa();
            }
            countResult = new OtM(E, null).e(affected).j();
            return countResult;
        }
        /// <summary>
        /// Perform query converting.
        /// </summary>
        public override bool XO()
        {
            OWF normalizer;
            bool changed;
            string[] rules;
            OYd converter;
            OxP insert;
            bool result;
            // Normalization of the tree is done only when E.RX() is false. Column metadata is
            // given to the normalizer only when "AllowNormalizeBitAsBool" is on. D(P) is applied
            // only when Wl reports that it altered P.
            bool skip = E.RX();
            if (!skip) {
                normalizer = new OWF(E);
                skip = !E.qc("AllowNormalizeBitAsBool", false);
                if (!skip) {
                    normalizer.n(fG(base.s()));
                }
                skip = !normalizer.Wl(this.P);
                if (!skip) {
                    D(this.P);
                }
            }
            changed = this.NormalizeSourceQuery();
            // The conversion rules come from option 79 of base.S when Xb() is true, and otherwise
            // from the built-in OYd.cbx. The "changed" flag collects every step's report, so any
            // single change makes XO return true.
            rules = Xb() ? (string[])base.S.dP((FFe)79) : OYd.cbx;
            converter = OYd.Q(rules);
            D(this.P, converter);
            changed |= converter.ee();
            changed |= base.XO();
            // Column expansion applies only to statement kind (FBA)4 with no column list and no
            // source query. This is the form INSERT INTO t VALUES (...), where
            // ExpandDefaultColumns supplies the column names from the table metadata.
            skip = !(this.P.g() == (FBA)4);
            if (!skip) {
                insert = this.P.tW();
                skip = E.RR().h() || insert.bX().B() != 0 || insert.s() != null;
                if (!skip) {
                    changed |= this.ExpandDefaultColumns(insert);
                }
            }
            result = changed;
            return result;
        }
        /// <summary>
        /// return true if source query of a insert statement parse tree exits.
        /// </summary>
        /// <returns> bool value</returns>
        protected internal virtual bool Xa() {
            // Each link of the chain P, tW() and s() is null-checked. The method is true only for
            // an insert whose source query exists.
            bool result = this.P != null && this.P.tW() != null && this.P.tW().s() != null;
            return result;
        }
        /// <summary>
        /// The id of the source query of an 'Insert...Select' statement.
        /// </summary>
        /// <returns> The id of the source query, or null if there is none. </returns>
        protected internal virtual FBO Xi() {
            OZA source;
            FBO id;
            bool skip = this.P == null || this.P.tW() == null || this.P.tW().s() == null;
            if (!skip) {
                source = this.P.tW().s();
                id = source.bf();
            }
            else {
                id = null;
            }
            return id;
        }
        /// <summary>
        /// whether or not this query can use bulk copy.
        /// </summary>
        /// <returns> bool value</returns>
        protected internal virtual bool XN() {
            // XN is true when jF.on matches option 15's value with "General", or when jF.ob finds
            // "BULK_INSERT" in E.dC for the statement.
            bool result = jF.on("General", E.dw((FFe)15)) || jF.ob(E.dC(this.P.B()), "BULK_INSERT");
            return result;
        }
        /// <summary>
        /// Build the 'Insert ... Select' statement that copies the given columns from the temporary table
        /// into the target table.
        /// </summary>
        /// <param name="columns"> Columns involved in this statement. </param>
        /// <param name="insertColumns">The potential insert columns. </param>
        /// <returns> The statement text.</returns>
        protected internal virtual string dO(OLd<OYZ> columns, FFt[] insertColumns) {
            // For example, with target t and columns a, b this produces "INSERT INTO t (a, b)
            // SELECT a, b FROM x", where x is the name formatted from FBG.@if(K). ExecuteWithBulk
            // runs this text after staging the rows in that temporary object.
            OLF formatter = OLF.L();
            string columnList = formatter.RP(columns);
            hdR builder = new hdR();
            builder.GM("INSERT INTO ").GM(formatter.Rb(K)).GM(" (").GM(columnList).GM(") ").GM("SELECT ").GM(columnList).GM(" FROM " + formatter.Rb
            (FBG.@if(K)));
            string sql = builder.ToString();
            return sql;
        }
        /// <summary>
        /// find the corresponding execution policy.
        /// </summary>
        /// <returns> a final policy execution to excuting the insert statement. </returns>
        protected internal int w()
        {
            int policy;
            string configured;
            int result;
            // An INSERT...SELECT always gets policy 0. Otherwise dG's automatic choice is
            // overridden by the configured text when it is not empty: NONE gives 0, BULK 1,
            // MULTIPLE 2 and BATCH_MANAGER 3, and other text keeps the automatic value. For
            // example, "BULK" on a one-row insert gives 1 although dG returned 0.
            bool skip = !Xa();
            if (!skip) {
                result = 0;
            }
            else {
                policy = this.dG(base.s(), this.P.B());
                configured = E.dw(bzs);
                skip = jF.oI(configured);
                if (!skip) {
                    skip = !jF.on(configured, "NONE");
                    if (!skip) {
                        policy = 0;
                    }
                    else {
                        skip = !jF.on(configured, "BULK");
                        if (!skip) {
                            policy = 1;
                        }
                        else {
                            skip = !jF.on(configured, "MULTIPLE");
                            if (!skip) {
                                policy = 2;
                            }
                            else {
                                skip = !jF.on(configured, "BATCH_MANAGER");
                                if (!skip) {
                                    policy = 3;
                                }
                            }
                        }
                    }
                }
                result = policy;
            }
            return result;
        }
        /// <summary>
        /// decide automatically whether to optimize the insert statement as bulk. A policy set by the user overrides it.
        /// </summary>
        /// <returns> The execution policy. </returns>
        protected internal virtual int dG(LV metadata, OYN statement)
        {
            OxP insert;
            OLd<OYx[]> rows;
            int policy;
            // A statement that is not an OxP, or that has at most one value row, gets 0. For more
            // than one row, option 15 matching "General" gives 3. Otherwise XN() gives 1, and
            // failing that the policy is 2. Because "General" is already tested first, XN here can
            // succeed only through "BULK_INSERT". For example, a three-row VALUES with neither
            // setting gets 2.
            bool skip = !((object)statement is OxP);
            if (!skip) {
                insert = (OxP) (object) statement;
                rows = insert.n();
                skip = rows.B() > 1;
                if (!skip) {
                    policy = 0;
                }
                else {
                    skip = !jF.on("General", E.dw((FFe)15));
                    if (!skip) {
                        policy = 3;
                    }
                    else {
                        skip = !XN();
                        if (!skip) {
                            policy = 1;
                        }
                        else {
                            policy = 2;
                        }
                    }
                }
            }
            else {
                policy = 0;
            }
            return policy;
        }
        /// <summary>
        /// check if the target object is a table.
        /// </summary>
        protected internal void r() {
            FhY[] tables;
            string operation, property;
            // Nothing is checked when K is null. Unless E.dr(8) is true, any VIEW match for the
            // target throws. The IsInsertable-style property is then checked only when exactly one
            // TABLE match exists, so zero or several matches pass silently.
            bool skip = K == null;
            if (!skip) {
                skip = E.dr((FFe)8);
                if (!skip) {
                    tables = this.h(base.s(), "VIEW");
                    skip = tables == null || !(tables.Length > 0);
                    if (!skip) {
                        throw xG.C("Statement", "Views cannot be inserted, updated or deleted.", new object[0]);
                    }
                }
                tables = this.h(base.s(), "TABLE");
                skip = tables == null || !(tables.Length == 1);
                if (!skip) {
                    operation = null;
                    property = null;
                    skip = !(this.P.g() == (FBA)4);
                    if (!skip) {
                        property = "IsInsertable";
                        operation = "INSERT";
                    }
                    else {
                        skip = !(this.P.g() == (FBA)6);
                        if (!skip) {
                            property = "IsUpdateable";
                            operation = "UPDATE";
                        }
                        else {
                            skip = !(this.P.g() == (FBA)3);
                            if (!skip) {
                                property = "IsDeletable";
                                operation = "DELETE";
                            }
                            else {
                                skip = !(this.P.g() == (FBA)5);
                                if (!skip) {
                                    property = "IsUpsertable";
                                    operation = "UPSERT";
                                }
                            }
                        }
                    }
                    // Statement kinds other than 4, 6, 3 and 5 leave the property null and skip
                    // the check. The check throws when jF.oc returns false for the table's
                    // property value, with true given as its default.
                    skip = property == null || jF.oc(tables[0].XG(property), true);
                    if (!skip) {
                        string category = "ExecutionException";
                        string message = "Unable to perform '{0}' operation on '{1}' table.";
                        object[] args = new object[2];
                        args[0] = operation;
                        args[1] = K.u();
                        throw xG.C(category, message, args);
                    }
                }
            }
        }
        /// <summary>
        /// The index for pseudo columns, looked up on first use.
        /// </summary>
        protected internal virtual int XZ() {
            int index;
            bool skip;
            // A value of 0 means the index has not been looked up yet. If OCI.r itself returns 0,
            // the lookup is repeated on every call.
            skip = !(bzu == 0);
            if (!skip) {
                bzu = OCI.r(E, 1);
            }
            index = bzu;
            return index;
        }
        /// <summary>
        /// Get the column metadata of the target table, cached after the first call.
        /// </summary>
        /// <param name="metadata"> The database metadata. </param>
        /// <returns> The columns of the target table. </returns>
        protected internal override FFt[] fG(LV metadata) {
            FFt[] columns;
            // The lookup uses K's e(), j() and u() parts only on the first call. Later calls
            // return the cached array and ignore the metadata argument, so a change of K after
            // that point does not change the columns returned.
            bool skip = !(bzt == null);
            if (!skip) {
                bzt = metadata.JO(K.e(), K.j(), K.u());
            }
            columns = bzt;
            return columns;
        }
        /// <summary>
        /// Normal implement for batch insert.
        /// </summary>
        protected internal PY B(OZW query, FhU parameters)
        {
            // The tree is rendered back to text through OLF.L().Rf and parsed again, so fO and
            // preparation see the current tree. Parameters are bound only when the collection is
            // non-empty. Every call prepares a new command and replaces bxs, and it executes with
            // base.r().
            OYN statement = query.B();
            query = OZW.y(OLF.L().Rf(statement));
            fO(query);
            jL executor;
            Fhs command;
            PY result;
            bool skip = parameters == null || !(parameters.B() > 0);
            if (!skip) {
                r(query, parameters, base.S.df());
            }
            executor = this.B();
            command = new Fhs(query, this.I(), (string)null, (string)null);
            bxs = dR(executor, command);
            result = executor.MU(bxs, parameters, base.r());
            return result;
        }
        /// <summary>
        /// The NM.i table is removed if present, and then tempTables.L() is called. C and fR call
        /// this before writing, so NM.i holds rows for the current execution only.
        /// </summary>
        protected internal void n()
        {
            NM tempTables = E.dZ();
            bool skip = !tempTables.m(NM.i);
            if (!skip) {
                tempTables.Q(NM.i);
            }
            tempTables.L();
        }
        protected internal PY F(OZW query, FhU parameters)
        {
            // The statement's own result is closed at once. The outcome is read instead from the
            // rows it leaves in NM.i, which n() emptied beforehand.
            n();
            this.B(query, parameters).Wa();
            NM tempTables = E.dZ();
            NU reader = tempTables.x(NM.i);
            int affected = 0;
            int successIndex = reader.EO("Success");
            int affectedIndex = reader.EO("AffectedRows");
            int messageIndex = reader.EO("ErrorMessage");
            int statusIndex = reader.EO("ErrorStatusCode");
            while (reader.lc()) {
                // AffectedRows defaults to 1 through jF.oX, and a negative count is also counted
                // as 1. For example, rows reporting 2, -1 and 3 give 6. The first row whose
                // Success is false throws, using ErrorStatusCode (default "BatchException") and
                // the message, or a generic text when the message is empty.
                int rows = jF.oX(reader.EH(affectedIndex), 1);
                bool success = jF.oc(reader.EH(successIndex), false);
                if (!success) {
                    string statusCode = jF.oG(reader.EH(statusIndex), "BatchException");
                    string message = reader.EH(messageIndex);
                    if (!jF.oI(message)) {
                        throw xG.C(statusCode, message, new object[0]);
                    }
                    else {
                        throw xG.C(statusCode, "An unknown exception occurred.", new object[0]);
                    }
                }
                else {
                    affected += (rows >= 0) ? rows : 1;
                }
            }
            PY result = new OtM(E, null).e(affected).j();
            return result;
        }
        /// <summary>
        /// Get table or view columns.
        /// </summary>
        /// <param name="metadata"> The database metadata. </param>
        /// <param name="type"> A Table or View. </param>
        /// <returns> An array of columns. </returns>
        protected internal FhY[] h(LV metadata, string type)
        {
            string catalog, schema;
            FhY[] result;
            // The result is null when K is null. Catalog and schema come from K when jF.oI does
            // not flag them. Otherwise they come from base.S.dc() and base.S.dM(), where an empty
            // string is turned into null and a non-empty value is kept. "TABLE" queries JG, and
            // any other type queries JH.
            bool skip = !(K == null);
            if (!skip) {
                result = null;
            }
            else {
                skip = jF.oI(K.e());
                if (!skip) {
                    catalog = K.e();
                }
                else {
                    catalog = base.S.dc();
                    skip = catalog == null || catalog.Length != 0;
                    if (!skip) {
                        catalog = null;
                    }
                }
                skip = jF.oI(K.j());
                if (!skip) {
                    schema = K.j();
                }
                else {
                    schema = base.S.dM();
                    skip = schema == null || schema.Length != 0;
                    if (!skip) {
                        schema = null;
                    }
                }
                skip = !jF.on(type, "TABLE");
                if (!skip) {
                    result = metadata.JG(catalog, schema, K.u());
                }
                else {
                    result = metadata.JH(catalog, schema, K.u());
                }
            }
            return result;
        }
        /// <summary>
        /// Batched implement for batch insert.
        /// </summary>
        private PY ExecuteWithBatchManager()
        {
            // The batch comes from E.dQ for this statement. The rows are read from tW() for kind
            // (FBA)4 and from tU() for other kinds. The same choice is made in ExecuteWithBulk and
            // ExecuteRowByRow.
            VB batch = E.dQ(this.P.B());
            OxV source;
            if (this.P.g() != (FBA)4) {
                source = this.P.tU();
            }
            else {
                source = this.P.tW();
            }
            OxV statement = source;
            OLd<OYZ> columns = statement.bX();
            FFt[] metadata = null;
            System.Exception error;
            FFt[] matched;
            OLd<OYx[]> rows;
            hdR builder;
            OLF formatter;
            int index;
            OZW query;
            int affected, rowCount;
            FhU parameters;
            OYx[] values;
            int valueIndex;
            object value;
            int[] counts;
            PY result;
            bool skip;
            try {
                metadata = fG(base.s());
            }
            catch (System.Exception ex) {
                error = ex;
                skip = !this.t;
                if (!skip) {
                    try {
                        metadata = this.BuildColumnsFromValues(statement.bX());
                    }
                    catch (System.Exception) {
                        throw error;
                    }
                }
                else {
                    throw error;
                }
            }
            // matched is built in statement-column order, and entry i supplies the type for
            // parameter @p i.
            matched = MatchColumns(columns, metadata);
            rows = statement.n();
            builder = new hdR();
            formatter = OLF.L();
            // For target t with columns a, b this builds "<kind> INTO t (a, b) VALUES (@p0, @p1)",
            // where the kind text comes from NB.ts(P.g()). The single query text is shared by
            // every queued row.
            builder.GM(NB.ts(this.P.g())).GM(" INTO ").GM(K.h()).GM(" (").GM(formatter.RP(columns)).GM(") VALUES (");
            for (index = 0; index < columns.B(); index++) {
                skip = index == 0;
                if (!skip) {
                    builder.GM(", ");
                }
                builder.GM("@p" + index);
            }
            builder.GM(")");
            query = OZW.y(builder.ToString());
            affected = 0;
            rowCount = rows.B();
            for (index = 0; index < rowCount; index++) {
                // A fresh parameter collection is made for each row, and rowCount is passed as the
                // constructor argument.
                parameters = new FhU(rowCount);
                values = rows.Q(index);
                for (valueIndex = 0; valueIndex < values.Length; valueIndex++) {
                    value = values[valueIndex].bS().A();
                    parameters.Add(new FhW("@p" + valueIndex, matched[valueIndex].k(), value));
                }
                batch.MX(null, query, parameters);
                // After a row is queued, its slot is set to null, and the row list is cleared
                // after the loop, so the statement's values are not kept once the batch holds
                // them.
                rows.j(index, null);
                skip = !u;
                if (!skip) {
                    parameters.Clear();
                }
            }
            rows.Clear();
            try {
                // qc returns one count per queued command. When it returns null, the affected
                // count stays 0. Counts are summed in order until qP reports an error for an
                // index, and that error is thrown. JZ runs in the finally block whether or not an
                // error occurred.
                counts = batch.qc();
                skip = counts == null;
                if (!skip) {
                    for (index = 0; index < counts.Length; index++) {
                        error = batch.qP(index);
                        skip = !(error == null);
                        if (!skip) {
                            affected += counts[index];
                        }
                        else {
                            throw error;
                        }
                    }
                }
            }
            finally {
                batch.JZ();
            }
            result = new OtM(E, null).e(affected).j();
            return result;
        }
        /// <summary>
        /// Bulk implement for batch insert.
        /// </summary>
        private PY ExecuteWithBulk()
        {
            OxV source;
            if (this.P.g() != (FBA)4) {
                source = this.P.tU();
            }
            else {
                source = this.P.tW();
            }
            OxV statement = source;
            FBO table = K;
            OLd<OYZ> columns = statement.bX();
            NM tempTables = E.dZ();
            xV converter = E.dX();
            FFt[] metadata = null;
            OLd<OYx[]> rows;
            int rowIndex;
            OYx[] values;
            hts row;
            int valueIndex;
            FBW literal;
            PY result;
            bool skip;
            try {
                // With t set, a failure to read the table metadata falls back to column info built
                // from the statement. If the fallback also fails, the original metadata error is
                // rethrown.
                metadata = fG(base.s());
            }
            catch (System.Exception ex) {
                skip = !this.t;
                if (!skip) {
                    try {
                        metadata = this.BuildColumnsFromValues(statement.bX());
                    }
                    catch (System.Exception) {
                        throw ex;
                    }
                }
                else {
                    throw ex;
                }
            }
            try {
                // The temporary table is keyed by the target K and created with the matched
                // columns. Each value must be an FBU node, and any other node throws an error
                // naming the column at that position.
                tempTables.y(table, MatchColumns(statement.bX(), metadata));
                rows = statement.n();
                for (rowIndex = 0; rowIndex < rows.B(); rowIndex++) {
                    values = rows.Q(rowIndex);
                    row = new hts();
                    for (valueIndex = 0; valueIndex < values.Length; valueIndex++) {
                        skip = !((object) values[valueIndex] is FBU);
                        if (!skip) {
                            literal = values[valueIndex].bS();
                            // A literal of kind (FBQ)1 becomes OCI.j(null, XZ()) using the
                            // pseudo-column index. An hFP value is stored unchanged. Every other
                            // value is passed through E.dX().lJ first.
                            skip = !((FBQ) 1 == literal.j());
                            if (!skip) {
                                row.Add(OCI.j((Object)null, XZ()));
                            }
                            else {
                                skip = !(literal.A() is hFP);
                                if (!skip) {
                                    row.Add(literal.A());
                                }
                                else {
                                    row.Add((object)converter.lJ(literal.A()));
                                }
                            }
                        }
                        else {
                            string category = "Core";
                            string message = "Invalid value for the insert column '{0}'";
                            object[] args = new object[1];
                            args[0] = columns.Q(valueIndex).C();
                            throw xG.C(category, message, args);
                        }
                    }
                    tempTables.v(table, row);
                }
                // The staged rows are copied into the target by the text from dO, and F turns the
                // outcome rows into the affected count.
                result = this.F(OZW.y(this.dO(columns, null)), (FhU) null);
            }
            finally {
                // The temporary table for K is removed, and tempTables.A() is called, even when
                // staging or the copy threw.
                tempTables.Q(table);
                tempTables.A();
            }
            return result;
        }
        /// <summary>
        /// Default implement for batch insert.
        /// </summary>
        private PY ExecuteRowByRow()
        {
            OxV source;
            if (this.P.g() != (FBA)4) {
                source = this.P.tU();
            }
            else {
                source = this.P.tW();
            }
            OxV statement = source;
            OLd<OYZ> columns = statement.bX();
            FFt[] matched = null;
            OLd<OYx[]> rows;
            hdR builder;
            OLF formatter;
            int index, affected;
            OYx[] values;
            FhU parameters;
            int valueIndex;
            object value;
            PY rowResult, result;
            bool skip;
            try {
                // Column matching and the fallback work as in the other paths. When the fallback
                // is used, matched is built directly from the statement columns.
                matched = MatchColumns(columns, fG(base.s()));
            }
            catch (System.Exception ex) {
                skip = !this.t;
                if (!skip) {
                    try {
                        matched = this.BuildColumnsFromValues(columns);
                    }
                    catch (System.Exception) {
                        throw ex;
                    }
                }
                else {
                    throw ex;
                }
            }
            rows = statement.n();
            builder = new hdR();
            formatter = OLF.L();
            builder.GM(NB.ts(this.P.g())).GM(" INTO ").GM(K.h()).GM(" (").GM(formatter.RP(columns)).GM(") VALUES (");
            for (index = 0; index < columns.B(); index++) {
                skip = index == 0;
                if (!skip) {
                    builder.GM(", ");
                }
                builder.GM("@p" + index);
            }
            builder.GM(")");
            affected = 0;
            // Each row gets its own parameters and its own call to B, which prepares a new command
            // every time. A failure stops the loop, and rows already executed stay executed. Each
            // row's result is closed in the finally block after its count has been added.
            for (index = 0; index < rows.B(); index++) {
                values = rows.Q(index);
                parameters = new FhU();
                for (valueIndex = 0; valueIndex < values.Length; valueIndex++) {
                    value = values[valueIndex].bS().A();
                    parameters.Add(new FhW("@p" + valueIndex, matched[valueIndex].k(), value));
                }
                rowResult = null;
                try {
                    rowResult = this.B(OZW.y(builder.ToString()), parameters);
                    affected += rowResult.WZ();
                }
                finally {
                    skip = rowResult == null;
                    if (!skip) {
                        rowResult.Wa();
                    }
                }
            }
            result = new OtM(E, null).e(affected).j();
            return result;
        }
        /// <summary>
        /// Match the statement columns with the column info of the table.
        /// </summary>
        /// <param name="columns"> Column meta data defined. </param>
        /// <param name="metadata"> Column info retrieved from the backend. </param>
        /// <returns> Column info merged. </returns>
        private FFt[] MatchColumns(OLd<OYZ> columns, FFt[] metadata)
        {
            // When option 62 is true, column info is built from each statement column's C() and
            // L(), and metadata is not read. Otherwise every metadata entry whose D() matches the
            // column's C() through jF.on is appended. For example, columns (b, a) against metadata
            // [a, b, c] give [b, a].
            bool useStatementColumns = E.qW((FFe)62, false);
            LK matched = new LK();
            OYZ column;
            FFt candidate;
            FFt[] result;
            OLj<OYZ> iterator = columns.n();
            bool skip;
            try {
                for (; iterator.MoveNext(); ) {
                    column = iterator.get_Current();
                    skip = useStatementColumns;
                    if (!skip) {
                        FFt[] candidates = metadata;
                        int index = 0;
                        for (; index < candidates.Length; index++) {
                            candidate = candidates[index];
                            skip = !jF.on(column.C(), candidate.D());
                            if (!skip) {
                                matched.g(candidate);
                            }
                        }
                    }
                    else {
                        matched.g(new FFt(column.C(), column.L()));
                    }
                }
            }
            finally {
                // The enumerator is disposed whether or not matching threw.
                skip = iterator == null;
                if (!skip) {
                    ((System.IDisposable) iterator).Dispose();
                }
            }
            result = matched.B();
            return result;
        }
        /// <summary>
        /// Build column info from the statement columns and their values.
        /// </summary>
        /// <param name="columns"> Column meta data defined. </param>
        /// <returns> Column info built. </returns>
        private FFt[] BuildColumnsFromValues(OLd<OYZ> columns)
        {
            // Each column must carry a value node through bO(). Its literal's D() supplies the
            // type, which is passed through E.ER().A() as well. The column's A() supplies the name
            // fields, and its C() supplies the label fields.
            LK built = new LK();
            eP types = E.ER();
            for (int index = 0; index < columns.B(); index++) {
                OYZ column = columns.Q(index);
                FBW literal = column.bO().bS();
                string name = column.A();
                string label = column.C();
                built.g(new FFt(name, name, label, label, literal.D(), types.A(literal.D())));
            }
            FFt[] result = built.B();
            return result;
        }
        /// <summary>
        /// Update cached schema if necessary.
        /// </summary>
        private void RefreshSchemaCache()
        {
            // When E.dl().n(false) returns null, nothing is done. Otherwise the entry named by
            // jF.ts(K.u()) is passed to the cache. Any exception is logged at level 4 and not
            // rethrown, so a cache failure does not fail the statement.
            try {
                Ne cache = E.dl().n(false);
                bool skip = cache == null;
                if (!skip) {
                    cache.n(jF.ts(K.u()));
                }
            }
            catch (System.Exception ex) {
                sV connection = E;
                int level = 4;
                dW category = dW.tU;
                string format = "Cache failed: {0}";
                object[] args = new object[1];
                args[0] = jF.na(ex);
                connection.Md(level, category, xd.WM(format, args), new object[0]);
            }
        }
        /// <summary>
        /// This applies only when P.B() is an OxP whose source query reports A(). The source is
        /// normalized through Nh.s, and when normalized.I().A() is false the normalized query
        /// replaces the source through k and true is returned.
        /// </summary>
        private bool NormalizeSourceQuery()
        {
            bool changed = false;
            OYN statement = this.P.B();
            OZW source, normalized;
            bool result;
            bool skip = !((object)statement is OxP) || ((OxP) (object) statement).s() == null;
            if (!skip) {
                skip = !((OxP) (object) statement).s().A();
                if (!skip) {
                    source = new OZW((OYN) ((OxP) (object) statement).s());
                    normalized = Nh.s(source, this);
                    changed = !normalized.I().A();
                    skip = !changed;
                    if (!skip) {
                        ((OxP) (object) this.P.B()).k(normalized.I());
                    }
                }
            }
            result = changed;
            return result;
        }
        private static void CheckInsertColumns(OxP statement, FFt[] columns, string[] checks)
        {
            bool checkReadOnly, checkNullable, checkExists;
            OYZ column;
            bool found;
            FFt candidate;
            // Nothing is checked when either the statement or the column array is null. For each
            // statement column, every metadata entry with a matching name is checked: the
            // read-only check first, then the nullable check. A column with no match throws only
            // when "NotExists" is requested. For example, checks {"NotExists"} with column zz
            // absent from the table throws NotExistsException.
            bool skip = statement != null && columns != null;
            if (!skip) {
            }
            else {
                checkReadOnly = jF.oE(checks, "ReadOnly") > -1;
                checkNullable = jF.oE(checks, "Nullable") > -1;
                checkExists = jF.oE(checks, "NotExists") > -1;
                OLj<OYZ> iterator = statement.bX().n();
                try {
                    for (; iterator.MoveNext();) {
                        column = iterator.get_Current();
                        found = false;
                        FFt[] candidates = columns;
                        int index = 0;
                        for (; index < candidates.Length; index++) {
                            candidate = candidates[index];
                            skip = !jF.on(column.C(), candidate.D());
                            if (!skip) {
                                found = true;
                                skip = !checkReadOnly || !candidate.RP();
                                if (!skip) {
                                    string category = "ReadOnlyException";
                                    string message = "Column [{0}] could not be inserted. This column is read-only.";
                                    object[] args = new object[1];
                                    args[0] = column.C();
                                    throw xG.C(category, message, args);
                                }
                                // The nullable check fires only when the column's RN() is false
                                // and its value literal is the very instance returned by FBW.h(),
                                // compared by reference.
                                skip = !checkNullable || candidate.RN() || !((object)column.bO().bS() == (object)FBW.h());
                                if (!skip) {
                                    string category = "NullableException";
                                    string message = "Column [{0}] could not be inserted. This column can`t be null.";
                                    object[] args = new object[1];
                                    args[0] = column.C();
                                    throw xG.C(category, message, args);
                                }
                            }
                        }
                        skip = !checkExists ? true : found;
                        if (!skip) {
                            string category = "NotExistsException";
                            string message = "Column [{0}] could not be inserted. This column doesn't exist.";
                            object[] args = new object[1];
                            args[0] = column.C();
                            throw xG.C(category, message, args);
                        }
                    }
                }
                finally {
                    skip = iterator == null;
                    if (!skip) {
                        ((System.IDisposable) iterator).Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Validate that the columns values are valid and correct types.
        /// </summary>
        protected internal static void I(OYN statement, FFt[] columns)
        {
            OYZ column;
            FFt candidate;
            OYx value;
            FBW literal;
            FBQ valueType;
            int columnType;
            // For each statement column, only the first metadata entry with a matching name is
            // checked, because the break after the switch leaves the candidate loop. A literal
            // whose kind does not fit the column's type code throws, with the value, the column
            // name and OIA.g's text for the code.
            bool skip = statement != null && columns != null;
            if (!skip) {
            }
            else {
                OLj<OYZ> iterator = statement.bX().n();
                try {
                    for (; iterator.MoveNext();) {
                        column = iterator.get_Current();
                        FFt[] candidates = columns;
                        int index = 0;
                        for (; index < candidates.Length; index++) {
                            candidate = candidates[index];
                            skip = !jF.on(column.C(), candidate.D());
                            if (!skip) {
                                value = column.bO();
                                literal = value.bS();
                                valueType = literal.j();
                                columnType = candidate.k();
                                FBQ kind = valueType;
                                object[] args;
                                switch (kind) {
                                case (FBQ)2:
                                    // Type codes 16, 23, 9 and 13 accept kind 2 without consulting
                                    // FOe.XG. For example, code 5 passes when FOe.XG returns false
                                    // and throws when it returns true.
                                    skip = 16 == columnType || 23 == columnType || 9 == columnType || 13 == columnType;
                                    if (!skip) {
                                        // When FOe.XG flags the value (true), it is rejected for
                                        // every column type here.
                                        skip = FOe.XG(value);
                                        if (!skip) {
                                            // When FOe.XG does not flag the value, types 17, 5 and 6
                                            // accept it; any other column type is rejected.
                                            skip = 17 != columnType && 5 != columnType && !(6 == columnType);
                                            if (!skip) {
                                                break;
                                            }
                                        }
                                        string category = "";
                                        string message = "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.";
                                        args = new object[3];
                                        args[0] = literal.XU(null);
                                        args[1] = candidate.D();
                                        args[2] = OIA.g(columnType);
                                        throw xG.C(category, message, args);
                                    }
                                    else {
                                        break;
                                    }
                                case (FBQ)3:
                                    // Kind 3 passes only for type codes 3 and 13.
                                    skip = 3 == columnType || 13 == columnType;
                                    if (!skip) {
                                        string category = "";
                                        string message = "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.";
                                        args = new object[3];
                                        args[0] = literal.XU(null);
                                        args[1] = candidate.D();
                                        args[2] = OIA.g(columnType);
                                        throw xG.C(category, message, args);
                                    }
                                    break;
                                case (FBQ)4:
                                    // Kind 4 passes when OIA.h or OIA.D returns true for the code,
                                    // or when the code is 13.
                                    skip = (OIA.h(columnType) || OIA.D(columnType)) || 13 == columnType;
                                    if (!skip) {
                                        string category = "";
                                        string message = "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.";
                                        args = new object[3];
                                        args[0] = literal.XU(null);
                                        args[1] = candidate.D();
                                        args[2] = OIA.g(columnType);
                                        throw xG.C(category, message, args);
                                    }
                                    break;
                                case (FBQ)5:
                                    // Kind 5 passes only for type codes 17, 5, 6 and 13.
                                    skip = 17 == columnType || 5 == columnType || 6 == columnType || 13 == columnType;
                                    if (!skip) {
                                        string category = "";
                                        string message = "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.";
                                        args = new object[3];
                                        args[0] = literal.XU(null);
                                        args[1] = candidate.D();
                                        args[2] = OIA.g(columnType);
                                        throw xG.C(category, message, args);
                                    }
                                    break;
                                case (FBQ)6:
                                    // Kind 6 passes only for type codes 1 and 13.
                                    skip = 1 == columnType || 1 == columnType || 1 == columnType || 1 == columnType || 13 == columnType;
                                    if (!skip) {
                                        string category = "";
                                        string message = "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.";
                                        args = new object[3];
                                        args[0] = literal.XU(null);
                                        args[1] = candidate.D();
                                        args[2] = OIA.g(columnType);
                                        throw xG.C(category, message, args);
                                    }
                                    break;
                                // Literal kinds 0 and 1 are accepted for any column type.
                                case (FBQ)0:
                                    break;
                                case (FBQ)1:
                                    break;
                                }
                                break;
                            }
                        }
                    }
                }
                finally {
                    skip = iterator == null;
                    if (!skip) {
                        ((System.IDisposable) iterator).Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// With several value rows, every row must have the same width as row 0, and only column
        /// names are added while the values stay in the rows. With one row, each value is moved
        /// into its column node. An empty row 0 returns false and leaves the statement unchanged.
        /// </summary>
        private bool ExpandDefaultColumns(OxP insert)
        {
            OLd<OYZ> expanded = new OLd<OYZ>();
            bool withValues = true;
            OLd<OYx[]> rows = insert.n();
            int width, rowIndex;
            OYx[] values;
            FFt[] metadata;
            int valueIndex, columnIndex;
            FFt column;
            string name;
            bool result;
            bool skip = rows.B() <= 1;
            if (!skip) {
                width = rows.Q(0).Length;
                for (rowIndex = 0; rowIndex < rows.B(); rowIndex++) {
                    values = rows.Q(rowIndex);
                    skip = values.Length == width;
                    if (!skip) {
                        throw xG.C("", xG.I("The number of columns for each row in a table value constructor must be the same.", new object[0]), new object[0]);
                    }
                }
                withValues = false;
            }
            skip = rows.Q(0).Length <= 0;
            if (!skip) {
                metadata = fG(base.s());
                values = rows.Q(0);
                // The walk skips columns that are not writable and continues while values remain,
                // or while the current column is not writable, so trailing non-writable columns
                // are consumed. For example, table (id not writable, a, b) with VALUES (1, 2)
                // gives a←1, b←2 and ends at index 3.
                for (valueIndex = 0, columnIndex = 0; columnIndex < metadata.Length && (valueIndex < values.Length || !IsWritable(metadata[columnIndex])); columnIndex++) {
                    column = metadata[columnIndex];
                    skip = !IsWritable(column);
                    if (!skip) {
                        name = column.D();
                        skip = !withValues;
                        if (!skip) {
                            expanded.Add(new OxG(name, values[valueIndex++]));
                        }
                        else {
                            expanded.Add(new OxG(name));
                        }
                    }
                }
                // Both counts must line up. For example, table (a, b, c) with VALUES (1, 2) stops
                // at c with columnIndex 2 against a length of 3 and throws. Too many values leave
                // expanded shorter than the row and also throw.
                skip = values.Length != expanded.B() || !(columnIndex == metadata.Length);
                if (!skip) {
                    insert.Xc(expanded);
                    result = true;
                }
                else {
                    throw xG.C("", xG.I("Column name or number of supplied values does not match table definition.", new object[0]), new object[0]);
                }
            }
            else {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// A column is writable when both RE() and RP() are false. RP() is also the flag that
        /// CheckInsertColumns reports as read-only.
        /// </summary>
        private static bool IsWritable(FFt column)
        {
            bool result = !column.RE() && !column.RP();
            return result;
        }
    }
}

/*
 * Produces readers for the query parts pushed down to an underlying source, choosing per query how
 * to run them. no picks what to push for the pivot or unpivot, join, table-valued-function and
 * sub-query cases. It then sends the result either to j, which binds parameters and runs it
 * through the connection, or to ExecuteQuery. ExecuteQuery handles the bDh and bRI special cases,
 * expected-empty results, multi-slice unions read by bDT, vertical partitioning and plain single
 * commands. The remaining overrides position readers, copy their rows into bST rows and read
 * counts, with rowsPending tracking whether rows are still to be fetched.
 */
using System;
using System.Collections.Generic;

namespace eg220n {
    internal class bDX : bDa<chI> {
        #region Fields

        /// <summary>
        /// Default target for pushed commands; chronological queries use connection.dz() instead.
        /// </summary>
        private cSc driver;
        private bJE connection;
        /// <summary>
        /// True only for GetChronologicallyOrderedData; passed to table.qv when slicing, and it
        /// also chooses the execution target.
        /// </summary>
        private bool chronological;
        /// <summary>
        /// Connection property AdvanceSchemaFull, default false; passed into every bSK built by CP.
        /// </summary>
        private bool fullSchema;

        /// <summary>
        /// Set by hk and hu once a reader is positioned and cleared by CP when rows run out; CP
        /// returns nothing while it is false.
        /// </summary>
        private bool rowsPending = false;

        #endregion Fields

        #region Constructors

        internal bDX(cSc driver, bJE connection, ERZ query, EnS behavior, bSn schemaProvider) : base(query, behavior, schemaProvider) {
            this.driver = driver;
            this.connection = connection;

            chronological = behavior == EnS.GetChronologicallyOrderedData;
            fullSchema = connection.dG().qo(Eyq.AdvanceSchemaFull, false);
        }

        #endregion Constructors

        #region Implementations

        protected override Eyh[] CX(chI reader, bSZ table) {
            Eyh[] columns = reader.JE();
            return columns;
        }

        /// <summary>
        /// Closes the reader when there is one; null is ignored.
        /// </summary>
        protected override void Pz(chI reader) {
            bool isNull = reader == null;
            if (!isNull) {
                reader.Jr();
            }
        }

        /// <summary>
        /// Checks the shape of query in order: a pivot or unpivot (Y), a join (j), a table-valued
        /// function (Ve), else a sub-query (t). Only an ERm, ERV or boR pushed query goes to j;
        /// anything else, including a null pushed query, goes to ExecuteQuery with the original
        /// query. The info text is used only for tracing.
        /// </summary>
        protected override chI no(bSZ table, ERZ query, Eyh[] columns, bST filter, int behavior) {
            string info = bJb.ezm ? string.Concat(new object[]{
                "Composing query to push into '",
                driver,
                "'"
            }) : "";
            bool pushJoin = false;
            ERR pushed = null;
            if (query.Y() != null) {
                // The first slice's query is rewritten by table.qX with the resolved column names,
                // which are null when no wildcard is involved.
                pushed = table.qv(chronological, query, this.connection.dG())[0].a();
                string[] names = this.ResolveColumnNames(pushed.Xz(), query, table, columns, filter);
                pushed = table.qX(pushed, query, names);
                if (pushed != null && bJb.ezm) {
                    info = string.Concat(new object[]{
                        "*** Construct and execute internal ",
                        (query.Y().i() == Eno.PIVOT) ? "pivot" : "unpivot",
                        " query ***\n\t",
                        pushed
                    });
                }
            } else if (query.j() != null) {
                string alias = query.x();
                // An alias with this prefix marks a join pushed as a whole, leaving pushed null so
                // ExecuteQuery runs it; otherwise the first slice's query is pushed.
                if (!bRh.c(alias) && alias.StartsWith("mj1234567890")) {
                    pushJoin = true;
                } else {
                    pushed = table.qv(chronological, query, this.connection.dG())[0].a();
                }
                if (bJb.ezm) {
                    info = (pushJoin ? "*** Pushing join ***" : "*** Executing nested join ***");
                }
            } else if (query.Ve()) {
                if (bJb.ezm) {
                    info = "*** Executing TVF-query ***";
                }
            } else {
                pushed = query.t();
                if (pushed != null) {
                    if (bJb.ezm) {
                        info = string.Concat(new object[]{
                            "*** Executing sub-query ***\n\t",
                            pushed.ToString()
                        });
                    }
                    // Behavior 2 is the one the trace texts call schema-only; a sub-query that
                    // table.Po flags after Pq is switched to it.
                    if (behavior != 2) {
                        table.Pq(query);
                        if (table.Po(query)) {
                            behavior = 2;
                            if (bJb.ezm) {
                                info = string.Concat(new object[]{
                                    "*** Executing sub-query (schema-only detected) ***\n\t",
                                    pushed.ToString()
                                });
                            }
                        }
                    }
                }
            }
            chI result = null;
            Exception error = null;
            try {
                bJb.O(info);
                // The error is captured only so the finally block can report it through bJb.e; it
                // is rethrown unchanged.
                result = pushed != null && (pushed is ERm || pushed is ERV || pushed is boR) ? j(pushed, filter, behavior, table) : this.ExecuteQuery(query, table, behavior);
            } catch (Exception ex) {
                error = ex;
                throw;
            } finally {
                bJb.e(error, result);
            }
            return result;
        }

        /// <summary>
        /// Returns names only when a wildcard is involved, meaning a PIVOT or any requested column
        /// that is an EqI or named *; otherwise it returns null. Names come from the table schema
        /// when VV holds, else from the columns of a copy of the query run through no with behavior
        /// 2.
        /// </summary>
        private string[] ResolveColumnNames(EIT<EIJ> requested, ERZ query, bSZ table, Eyh[] columns, bST filter) {
            bool wildcard = query.Y().i() == Eno.PIVOT;
            if (!wildcard) {
                EIS<EIJ> enumerator = requested.Q();
                try {
                    while (enumerator.MoveNext()) {
                        EIJ column = enumerator.get_Current();
                        if (column is EqI || bRh.s(column.K(), "*")) {
                            wildcard = true;
                            break;
                        }
                    }
                } finally {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null) {
                        disposable.Dispose();
                    }
                }
            }

            Eyh[] resolved = null;
            if (wildcard) {
                if (query.VV()) {
                    resolved = this.connection.dG().yo(query.e(), query.V(), query.x());
                } else {
                    // Same query with the last constructor argument null, executed schema-only
                    // just to learn its columns.
                    ERZ schemaQuery = new ERZ(query.e(), query.V(), query.x(), query.i(), query.L(), query.j(), query.t(), query.O(), query.f(), (ERn)null);
                    chI schemaReader = this.no(table, schemaQuery, columns, filter, 2);
                    resolved = schemaReader.JE();
                }
            }
            string[] result = null;
            if (resolved != null) {
                result = new string[resolved.Length];
                HashSet<string> usedNames = new HashSet<string>();
                for (int i = 0; i < resolved.Length; i++) {
                    Eyh column = resolved[i];
                    // PE is preferred, and B is used when bRh.c holds for PE. Names are compared
                    // lowercased, so Amount and amount count as a repeat and are passed to boJ.D
                    // together with the pivot's p() part.
                    string correct_col_name = bRh.c(column.PE()) ? column.B() : column.PE();
                    string hashKey = correct_col_name.ToLower();
                    if (usedNames.Contains(hashKey)) {
                        boJ.D(correct_col_name, new ERZ(query.Y().p()));
                    }
                    usedNames.Add(hashKey);

                    result[i] = correct_col_name;
                }
            }
            return result;
        }

        /// <summary>
        /// Tries the bDh and bRI special cases first. Otherwise it slices the query through
        /// table.qv and takes one path: expected-empty handling, a union of several slices,
        /// vertical partitioning, or one pushed command.
        /// </summary>
        private chI ExecuteQuery(ERZ query, bSZ table, int behavior) {
            chI result;
            if (bDh.D(query)) {
                result = bDh.Q();
            } else if (bRI.j(query)) {
                result = bRI.D(query.O());
            } else {
                cnX properties = this.connection.dG();
                ERD[] slices = table.qv(this.chronological, query, properties);
                // When table.Po expects an empty result, a query with VV true gets a reader
                // holding only the table's columns and nothing is executed; other queries run with
                // behavior 2.
                if (table.Po(query)) {
                    if (query.VV()) {
                        if (bJb.ezm) {
                            string info = (slices.Length <= 1) ? "!!! Pushed query suppressed because the empty resultset is expected. Metadata request only !!! -> \n\t" + slices[0].a() : "!!! Sliced pushed query suppressed because the empty resultset is expected. Metadata request only !!!";
                            bJb.B(info);
                        }
                        Eyh[] cols = properties.yo(query.e(), query.V(), query.x());
                        result = this.CreateSchemaReader((Eyh[])EyG.f(cols));
                        return result;
                    }
                    behavior = 2;
                    if (bJb.ezm) {
                        string info = "!!! Pushed query assigned with CCmdBehavior.SCHEMA_ONLY because the empty resultset is expected !!! -> \n\t" + slices[0].a();
                        bJb.B(info);
                    }
                }
                EGw filters = table.Pk(query);
                bool direct = table.PC(query);
                // With more than one slice, each slice's query joins one boq union and bDT runs
                // them batch by batch.
                if (slices.Length > 1) {
                    boR union = new boq();
                    if (bJb.ezm) {
                        bJb.B("*** Sliced! Composing united resultset with ");
                    }
                    for (int i = 0; i < slices.Length; i++) {
                        ERD slice = slices[i];
                        if (bJb.ezm) {
                            Console.Out.WriteLine("\t\tslice (" + i + ") >>> " + slice.R());
                        }
                        union.K(slice.a());
                    }
                    result = this.CreateSlicedReader(union, filters, behavior, table, direct);
                    return result;
                }
                // Vertical slicing is tried only when behavior is not 2. When it yields null, the
                // single command below runs instead, and the warning is logged whether or not
                // tracing is on.
                if (behavior != 2) {
                    object partitioning = table.bE().rP().N(query);
                    boI vertical = partitioning as boI;
                    if (vertical != null && vertical.e()) {
                        boR verticalQuery = new bol(vertical.a());

                        verticalQuery.K(slices[0].a());
                        if (bJb.ezm) {
                            bJb.B(string.Concat(new object[]{
                                "*** Slicing the pushed query vertically *** -> \n\t",
                                slices[0].a()
                            }));
                        }

                        chI sliced = ExecuteVertically(verticalQuery, filters, behavior, table, direct);
                        if (sliced != null) {
                            result = sliced;
                            return result;
                        }
                        bJb.B(string.Concat(new object[] {
                            "*** (Warning!) Slicing the pushed query vertically did not succeed *** -> \n\t",
                            slices[0].a()
                        }));
                    }
                }

                bJP command = this.connection.qE(table.bE().rA(), slices[0], table.bE().rh());
                if (bJb.ezm) {
                    ERR pushedQuery = slices[0].a();
                    string info = "*** Pushed query " + (behavior == 2 ? "(schema only) " : "") + "*** -> \n\t" +
                        (pushedQuery == null ? slices[0].Y() : pushedQuery.ToString());
                    bJb.B(info);
                }
                // connection.hA receives the command before any of the execution paths below.
                this.connection.hA(command);
                // Direct queries run on the connection itself, skipping the target choice.
                if (direct) {
                    result = this.connection.uI(command, filters, behavior);
                    return result;
                }
                cSc target;
                if (chronological) {
                    target = this.connection.dz();
                } else {
                    target = driver;
                }
                // A table-valued function either gets command.Fl(true) and runs on target or,
                // depending on properties.qn, runs through a new EDl built from the connection
                // properties.
                if (query.Ve()) {
                    if (boJ.U(query)) {
                        command.Fl(true);
                    } else if (!properties.qn("", false)) {
                        cSc reader = new EDl(properties, properties.FI());
                        result = reader.uI(command, filters, behavior);
                        return result;
                    }
                }
                result = target.uI(command, filters, behavior);
            }
            return result;
        }

        private chI CreateSchemaReader(Eyh[] columns) {
            chI result = new bDX.SchemaOnlyReader(columns);
            return result;
        }

        /// <summary>
        /// Calls K at once, so the first slice's queries run before the reader is returned.
        /// </summary>
        private chI CreateSlicedReader(boR union, EGw filters, int behavior, bSZ table, bool direct) {
            bDT reader = new bDT(union.i(), driver, this.connection, filters, behavior, table, direct);
            reader.K();
            chI result = reader;
            return result;
        }

        /// <summary>
        /// Sends the whole union as one command to the partitioning object's H, which may return
        /// null; ExecuteQuery then falls back to a single command.
        /// </summary>
        private chI ExecuteVertically(boR union, EGw filters, int behavior, bSZ table, bool direct) {
            bJP command = this.connection.qE(table.bE().rA(), new ERD((EnZ)union), null);
            chI result = table.bE().rP().H(command, filters, behavior, this.connection, this.connection.dG());
            return result;
        }

        /// <summary>
        /// Both binding helpers return null when table.Pl has no binding for the query; BindTable
        /// attaches the table, BindFilter the filter row.
        /// </summary>
        private bha BindTable(ERR query, bSZ table) {
            bha binding = table.Pl(query);
            if (binding != null) {
                binding.Y(table);
            }
            bha result = binding;
            return result;
        }

        private bha BindFilter(ERR query, bSZ table, bST filter) {
            bha binding = table.Pl(query);
            if (binding != null) {
                binding.s(filter);
            }
            bha result = binding;
            return result;
        }

        /// <summary>
        /// Exposes the AdvanceSchemaFull setting read in the constructor.
        /// </summary>
        protected bool i() {
            bool result = fullSchema;
            return result;
        }

        /// <summary>
        /// Copies the query's assignments into an EGw list, then runs the command through
        /// connection.uS. When LA holds, the table or filter binding is attached and the run is
        /// marked bound. A mocked boo query whose R is false goes straight to the driver with the
        /// assignments and behavior 0; with R true it is only marked bound.
        /// </summary>
        protected chI j(ERR query, bST filter, int behavior, bSZ table) {
            EGw assignments = new EGw();
            EIS<EqJ> enumerator = ((EnZ)query).c().Q();
            try {
                while (enumerator.MoveNext()) {
                    EqJ assignment = enumerator.get_Current();
                    EGT item = new EGT(assignment.Y(), assignment.s(), assignment.M());
                    assignments.Add(item);
                }
            } finally {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
            bJP command = this.connection.qE(table.bE().rA(), new ERD((EnZ)query), null);
            bool bound = false;
            chI result;
            object node = query;
            boo mocked = node as boo;
            if (LA()) {
                bha binding = filter == null ? this.BindTable(query, table) : this.BindFilter(query, table, filter);
                if (binding != null) {
                    command.hW(binding);
                }
                bound = true;
            } else if (mocked != null) {
                if (!mocked.R()) {
                    if (bJb.ezm) {
                        bJb.B(string.Concat("*** Part of the mocked query pushed directly to provider  -> \n\t",
                            query));
                    }
                    result = driver.uI(command, assignments, 0);
                    return result;
                }
                bound = true;
            }
            result = this.connection.uS(command, assignments, behavior, bound);
            return result;
        }

        /// <summary>
        /// Positions the reader at boa.B and allows CP to fetch rows.
        /// </summary>
        protected override void hk(chI reader) {
            reader.JF(boa.B);
            rowsPending = true;
        }

        /// <summary>
        /// Fills row with one bSK per column of the next reader row, carrying the value, the
        /// column's Q and fullSchema. Returns null, and stops fetching until hk or hu runs again,
        /// when there is no reader, no rows are pending or the reader is exhausted.
        /// </summary>
        protected override bST CP(chI reader, bST row) {
            if (reader == null || !rowsPending || !reader.Jd()) {
                rowsPending = false;
                return null;
            }
            Eyh[] cols = reader.JE();
            int i = 0;
            while (i < cols.Length) {
                row.XX(new bSK(reader.Jm(i), cols[i].Q(), fullSchema));
                i++;
            }
            return row;
        }

        /// <summary>
        /// The reader must implement cGV or the cast throws InvalidCastException; returns Ah once
        /// TX(-1) succeeds, otherwise -1.
        /// </summary>
        protected override int hn(chI reader) {
            int result;
            if (((cGV)reader).TX(-1)) {
                result = ((cGV)reader).Ah();
            } else {
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Like hn, but also requires Ar, and on success lets CP fetch rows again.
        /// </summary>
        protected override int hu(chI reader) {
            int result;
            if (((cGV)reader).Ar() && ((cGV)reader).TX(-1)) {
                rowsPending = true;

                result = ((cGV)reader).Ah();
            } else {
                result = -1;
            }
            return result;
        }

        protected override void Ch(chI reader, cGf source) {
            reader.JT(source);
        }

        #endregion Implementations

        #region Nested Classes

        /// <summary>
        /// Reader with columns but no rows, used when only metadata is returned.
        /// </summary>
        private sealed class SchemaOnlyReader : chI {
            private Eyh[] columns;

            public SchemaOnlyReader(Eyh[] columns) {
                this.columns = columns;

                // Null becomes an empty column list. Otherwise columns whose IsPseudoColumn
                // attribute is true are dropped, and the array is replaced only when at least one
                // was removed.
                if (columns == null) {
                    this.columns = new Eyh[0];
                } else {
                    EDh<Eyh> visible = new EDh<Eyh>();
                    int i = 0;
                    while (i < columns.Length) {
                        Eyh col = columns[i];
                        if (!bRh.s(col.vb("IsPseudoColumn"), "true")) {
                            visible.Add(col);
                        }
                        i++;
                    }
                    if (visible.Xb() < this.columns.Length) {
                        this.columns = visible.R(typeof(Eyh));
                    }
                }
            }

            public bool Jb() {
                return false;
            }

            public bool Jd() {
                return false;
            }

            public bool JF(int position) {
                return false;
            }

            public void Jr() {
            }

            public Eyh[] JE() {
                Eyh[] result = this.columns;
                return result;
            }

            public object Jm(int column) {
                return null;
            }

            public object yr(int column, int table) {
                return null;
            }

            public int JS() {
                int result = this.columns.Length;
                return result;
            }

            public int JG() {
                return 0;
            }

            public void JT(cGf source) {
            }
        }

        #endregion Nested Classes
    }
}

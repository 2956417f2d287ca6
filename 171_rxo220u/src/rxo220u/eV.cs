/*
 * Base class for statements: it holds the connection, the command N, parameters s, timeout r,
 * fetch size B, max rows H and the prepared object a. Hv is the execution template: it logs the
 * command and parameters, runs the setup hooks yc, yF and yJ only while a is null, then runs yM,
 * the subclass's yt and Hk, and wraps failures that are not already Af in Af. ye prepares ahead of
 * time, which sets a so that later Hv calls skip setup. yJ binds parameter markers through d and
 * O, then rewrites the command through yB. The nested gb checks the catalog and schema names of
 * tables in the command.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace rxo220u {
    internal abstract class eV {

        /// <summary>
        /// K assigns the same connection to bew and bex; bex is used for logging and settings.
        /// </summary>
        protected internal tB   bew;
        protected internal XV   bex;
        /// <summary>
        /// A non-null value means setup has already run; yr clears it.
        /// </summary>
        protected internal XZ   a;
        protected internal JGW  bey;
        protected internal Ou   bez;

        /// <summary>
        /// 0 means unset, and yB adds its own row limit only in that case.
        /// </summary>
        protected internal int      H;
        protected internal JMV      N;
        /// <summary>
        /// Used as the timeout in JGh and as the option in j through BE, where 1 selects the
        /// qualified-table branch.
        /// </summary>
        protected internal int      r;
        /// <summary>
        /// Pushed to the prepared object by i and by WB.
        /// </summary>
        protected internal int      B;
        protected internal bool     h;
        protected internal JMk      o;

        protected internal clp<string, OY> k;

        protected internal JGp s = new JGp();

        /// <summary>
        /// Checked by eh.yc before the operation check.
        /// </summary>
        protected internal bool           bfb  = true;
        /// <summary>
        /// Returned by yu.
        /// </summary>
        protected internal int            bfa  = 6;
        /// <summary>
        /// True only while ye runs; d skips binding while it is set.
        /// </summary>
        protected internal bool           bfc  = false;

        protected internal bool      W    = true;
        protected internal bool      y    = true; /* whether a result set is expected */

        /// <summary>
        /// Taken from connection.It() in K. Y() gates logging, w() turns off rating, and O() turns
        /// off rewriting.
        /// </summary>
        protected internal Od     l;

        /// <summary>
        /// Only ever cleared, in yr.
        /// </summary>
        private clp<string, object> cachedValues;

        private string  label;
        private JId     identifier;

        /// <summary>
        /// Set by yo and cleared at the start of Hv; A reads it.
        /// </summary>
        internal volatile bool  bff;

        /// <summary>
        /// Start time recorded by yM on each execution.
        /// </summary>
        public long  J;

        protected internal eV() {
            H = 0;
            bfb = true;
            B = 0;
        }

        protected internal abstract lO  yt();

        public virtual lO Hv(JGp parameters) {
            bez = bex.IH();
            s = parameters;
            bff = false;
            // Used by IV.T as the start of the logged duration.
            long startTime = cuW.i();
            // At level 2 or higher the command text is logged; IV.f(N) is used when bez is set,
            // otherwise N.m().
            if (this.l.Y() >= 2) {
                string commandText = bez != null ? IV.f(N) : N.m();
                IV.K(bex, commandText, H);

                // Builds a "name = value" list, using the index for an unnamed parameter. For
                // example, @a=5 followed by an unnamed null gives "@a = 5, 1 = null".
                if (s != null && s.w() > 0) {
                    ckS   builder = new ckS();
                    int index = 0;
                    for (; index < s.w(); index++) {
                        JGB parameter = s.w(index);
                        if (index != 0) {
                            builder.Mg(", ");
                        }

                        builder.Mg(parameter.i() == null ? "" + index : parameter.i());
                        builder.Mg(" = ");

                        object value = parameter.w();
                        if (value == null) {
                            builder.Mg("null");
                        } else if (value is AG) {
                            builder.Mg(((AG)value).sc(pO.L));
                        } else {
                            builder.Mg(value);
                        }
                    }


                    bex.g(GY.Y("Parameter: {0}", builder.ToString()), 2, "EXEC", "Parsed");
                }
            }
            try {
                // Once a is set, by ye or by a subclass, later runs skip yc, yF and yJ but still
                // run yM.
                if (a == null) {
                    yc();
                    yF();
                    yJ();
                }
                yM();
                lO result = yt();
                // A null from yt is reported as an unsupported command type, using N.Y().
                if (result == null) {
                    string errorCode = "ExecuteException";
                    string message = "The query cannot be executed: {0} is not supported.";
                    throw GJ.b(errorCode, message, N.Y());
                }
                try {
                    result = Hk(result);
                } catch (Exception) {
                    if (result != null) {
                        try {
                            result.Dt();
                        } catch (Exception) { }
                    }
                    throw;
                }
                // Results for which SkipsLogging is true skip the level-1 completion log.
                bool skipLogging = SkipsLogging(result);
                if(!skipLogging ){
                    if (this.l.Y() >= 1) {
                        IV.T(bex, N, H, -1L /*number of records unknown*/, startTime);
                    }
                }
                
                return result;
            } catch (Exception ex) {
                // Logs the message at level 0, then the lines from pO.R(6) at level 5, before
                // rethrowing.
                string commandText = N == null ? "<NULL>" : N.m();
                bex.g("Query Failed: [" + commandText + "]. Error: " + ckk.i(ex), 
                        0, "SQL ", "Messag");
                string[] stackLines = pO.R(6);
                for (int lineIndex = 0 ; lineIndex < stackLines.Length ; lineIndex++) {
                    string line = stackLines[lineIndex];
                    bex.g(line, 5, "SQL ", "Messag");
                }
                ((XQ)bex).WL(ex, 0);

                // An Af passes through unchanged; anything else is wrapped so callers always get
                // an Af.
                if (ex is Af) {
                    throw;
                } else {
                    throw new Af("EvdeFenStatement", ckk.i(ex), ex);
                }
            }
        }



        /// <summary>
        /// Prepares the statement.
        /// </summary>
        /// <returns></returns>
        public virtual XZ ye() {

            // bfc stays true for the whole prepare so that d, called through yJ, skips binding;
            // the finally block resets it even on failure.
            bfc = true;
            try
            {
                dd factory = G();

                // Unless AllowPreparedStatement is set, nothing is prepared and the current a is
                // returned, which may be null.
                if (pO.QH(bex.DJ("AllowPreparedStatement"), false))
                {
                    yc();
                    yF();
                    yJ();

                    JGh query = new JGh(N, r
                            , null, null);
                    a = factory.sZ(query);
                    a.IH(this.f());

                    bey = factory.WL(a);
                }

                return a;
            } finally {
                bfc = false;
            }
        }


        /// <summary>
        /// Returns the properties associated with this statement.
        /// </summary>
        /// <returns></returns>
        public JGW E() {
            return bey;
        }

        /// <summary>
        /// Returns the connection which created this statement.
        /// </summary>
        /// <returns></returns>
        public tB m() {
            return bew;
        }

        /// <summary>
        /// Sets the connection which created this statement.
        /// </summary>
        /// <param name="connection">the connection</param>
        public void K(tB connection) {
            // K must be called before Hv, because Hv dereferences l and bex.
            bew = connection;
            bex = connection;
            this.l = connection.It();
        }

        /// <summary>
        /// Returns the command to be executed by this statement.
        /// @return the command to be executed
        /// </summary>
        public JMV C() {
            return N;
        }

        /// <summary>
        /// Sets the command to be executed by this statement.
        /// @param command the command to be executed
        /// </summary>
        public virtual void Hu(JMV command) {
            N = command;
        }

        /// <summary>
        /// Returns the query timeout.
        /// @return the query timeout
        /// </summary>
        public int j() {
            return r;
        }

        /// <summary>
        /// Sets the query timeout.
        /// @param timeoutSeconds the query timeout
        /// </summary>
        public void G(int timeoutSeconds) {
            r = timeoutSeconds;
        }

        /// <summary>
        /// Returns the fetch size.
        /// @return the fetch size
        /// </summary>
        public int n() {
            return B;
        }

        /// <summary>
        /// Sets the fetch size.
        /// @param fetchSize the fetch size
        /// </summary>
        public void i(int fetchSize) {
            B = fetchSize;
            // A prepared object gets the new fetch size at once; otherwise WB applies B later.
            if (a != null) {
                a.IW(fetchSize);
            }
        }

        /// <summary>
        /// Returns the max rows to be read by this statement.
        /// @return max rows
        /// </summary>
        public int V() { 
            return H; 
        }

        /// <summary>
        /// Sets the max rows to be read by this statement.
        /// @param maxRows the max rows to be read by this statement
        /// </summary>
        public void m(int maxRows) { 
            H = maxRows; 
        }

        /// <summary>
        /// Returns all the parameters added to this statement.
        /// @return the parameters set
        /// </summary>
        public JGp f() {
            return s;
        }

        /// <summary>
        /// Sets the parameters for this statement.
        /// @param parameters the parameters
        /// </summary>
        public void Y(JGp parameters) {
            if (parameters != null) {
                Jhl<JGB> iterator = parameters.m();
                try {
                    while (iterator.MoveNext()) {
                        JGB parameter = iterator.Current; 
                        // DateTime values in parameters of type 6 or 5 are replaced by local-time
                        // strings, with UTC values converted first. The replacement changes the
                        // parameter objects themselves.
                        if ((parameter.b() == 6 || parameter.b() == 5) && parameter.w() is System.DateTime) {
                            /* convert to a local date string */
                            try {
                                System.DateTime date = (System.DateTime)parameter.w();
                                string text = "";
                                if (date.Kind == System.DateTimeKind.Utc) {
                                    text = date.ToLocalTime().ToString();
                                } else {
                                    text = date.ToString();
                                }
                                parameter.A((object)text);
                            } catch (System.Exception ex) {
                                // A conversion failure is reported as an Af naming the parameter.
                                throw new Af("Error", GJ.i("Error parsing date value in parameter [{0}]", parameter.i()), ex);
                            }
                        }
                    }
                } finally {
                    if (iterator != null) {
                        iterator.Dispose();
                    }
                }
            }
            this.s = parameters;
        }

        public void T(bool value) {
            W = value;
        }

        /// <summary>
        /// Sets the boolean flag for whether a query has a result set.
        /// </summary>
        public void E(bool value) {
            y = value;
        }

        /// <summary>
        /// Sets bff, then passes a, which may be null, to the factory's WD.
        /// </summary>
        public virtual void yo() {
            bff = true;
            dd factory = G();
            factory.WD(a);
        }

        /// <summary>
        /// Closes the prepared statement.
        /// </summary>
        public virtual void yr() {
            // Releasing and clearing a makes the next Hv run the setup hooks again.
            if (a != null) {
                a.HN();
                a = null;
            }
            cachedValues = null;
        }

        public virtual void yv() {
            o = BE();
        }

        public virtual int yu() {
            return bfa;
        }

        public virtual bool yk() {
            return true;
        }

        public JGh i() {
            return a == null ? null : a.Hy();
        }

        public void f(string value) {
            label = value;
        }

        public string O() {
            return label;
        }

        public bool A() {
            return bff;
        }

        public dd G() {
            return bex.Ia();
        }

        internal JId w() {
            if (identifier == null) {
                identifier = new JIl(bex);
            }
            return identifier;
        }

        #region Common methods

        /// <summary>
        /// Resolves the target table. Without a parsed part the result is an empty JMk; with
        /// It().O() it is og(); with option 1 or a non-null GY() it is og() passed through h(),
        /// which can be null; with a non-null Gv() it is og(); otherwise it is empty.
        /// </summary>
        public static JMk j(XV connection, JMV command, int option) {
            JMk table;
            if (command.O() == null) {
                table = new JMk("");
            } else {
                if (connection.It().O()) {
                    if (command.O() != null) {
                        table = command.O().og();
                    } else {
                        table = new JMk("");
                    }
                } else {
                    if (option == 1 || command.GY() != null) {
                        JMk qualified = command.O().og();
                        if (qualified != null) {
                            qualified = qualified.h();
                        }
                        table = qualified;
                    } else {
                        if (command.Gv() != null) {
                            table = command.O().og();
                        } else {
                            table = new JMk("");
                        }
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// A null setting gives "Sqlite" and an hl value goes through JhJ.f. Any other value is
        /// cast to string, and a failed cast is wrapped in an Af.
        /// </summary>
        protected internal static JhJ p() {
            try {
                object driverType = WhY.H.E((JOt)46);
                if (null == driverType) {
                    return JhJ.m("Sqlite");
                }
                
                if (driverType is hl){
                    return JhJ.f((hl)driverType);
                }

                return JhJ.m((string)driverType);
            } catch (System.Exception ex) {
                throw new Af("", ckk.i(ex), ex);
            }
        }

        /// <summary>
        /// Records J and, unless l.w(), reports to the rater by command type: type 1 reports 1, and
        /// types 4, 6 and 3 report 2.
        /// </summary>
        protected internal virtual void yM() {
            /* save start time */
            this.J = cuW.i(); 

            if (this.l.w()) {
            } else {

                JQf rater = rxo220u.f.L();
                if (rater != null) {
                    if (N != null) {
                        Jtt type = N.Y();
                        if ((Jtt)1 == type) {
                            /* SELECT */
                            rater.U(bex, 1, 1);
                        } else if ((Jtt)4 == type || (Jtt)6 == type || (Jtt)3 == type) {
                            rater.U(bex, 2, 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The row count comes from Dg, and errors there count as 0; a positive count is reported.
        /// XO plus Xu is tested first, so a result implementing both gets JlA and not one of the
        /// single wrappers.
        /// </summary>
        protected internal virtual lO Hk(lO result) {
            if (this.l.w()) {
                return result;
            }

            JQf rater = rxo220u.f.L();
            if (rater != null) {
                int rows = 0;
                if (result != null) {
                    try {
                        rows = result.Dg();
                    } catch (Exception) { }
                }

                if (rows > 0) {
                    rater.U(bex, 4, rows);
                }
                
                if (result is XO && result is Xu) {
                    return new JlA(bex, result, rater);
                } else if (result is XO) {
                    return new JlW(bex, result, rater);
                } else if (result is Xu) {
                    return new JlS(bex, result, rater);
                } else if (result != null) {
                    return new Jlc(bex, result, rater);
                }
            }
            return result;
        }

        /// <summary>
        /// Binding runs before yB; o is refreshed only when yB reports a change.
        /// </summary>
        protected internal virtual void yJ() {
            this.d();

            if (yB()) {
                o = BE();
            }
        }

        protected internal virtual void yF() {
            // nop
        }

        protected internal virtual void yc() {
            // nop
        }

        #endregion


        /// <summary>
        /// Skipped when l.O() is true or there is no parsed part. It applies the JBA limiter, tA
        /// when setting 42 is on, a dialect translation when setting 9 is on, and BB. The return
        /// value is true when any step changed the command.
        /// </summary>
        public virtual bool yB() {

            bool changed = false;

            if (!(this.l.O() || N.O() == null)) {
                JBA  limiter = JBA.w((JBA)bex.DQ((JOt) 28));
                if (limiter == null) {
                    limiter = new JBA();
                }

                limiter.R(bex);
                changed |= limiter.Dy(N);

                if (bex.WH((JOt)42, false)) {
                    tA distinct = new tA(bex);
                    changed |= distinct.Dy(N);
                }

                if (bex.WH((JOt)9, false)) {
                    string translated = p().mT(N.O());
                    // V replaces N and binds parameters again on the new command.
                    V(new JMV(translated, (JXk)N.O().oQ(), N.Y()));
                    changed = true;
                }

                if (N.O() != null) {
                    changed |= BB();
                }
            }

            // MaxRows defaults to -1, which disables the limit. For example, MaxRows "500" with H
            // 0 on a type-1 command whose x() is at most 0 appends a JtX limit of 500 when fQ
            // accepts the command.
            int maxRows = pO.Qw(bex.DJ("MaxRows"), -1);
            if (H == 0 && !N.p() && !this.l.O() && N.Y() == (Jtt)1 && (maxRows >= 0)) {
                JMt       query   = N.E();
                if (query.x() <= 0) {
                    fQ       scalars = new fQ();
                    scalars.Dy(N);
                    if (scalars.p()) {
                        N.E().E(new JtX((Jth)4, "" + maxRows));
                        changed = true;
                    }
                }

            }
            return changed;
        }

        public virtual void HM(JMV query) {
            // When yk() is false, JXV.C is used instead of the connection's translations.
            string[] translations = yk() ? (string[])bex.DQ((JOt)70) : JXV.C;
            JXV translator = JXV.d(translations);
            JMV.n(query, bex, translator);
        }

        public void d() {
            // Binding is skipped during ye and when RR.i(H) is true.
            bool bind = !bfc && !RR.i(H);
            if (bind) {
                O(N, s, bex.Ir());
            }
        }

        protected internal JMk BE() {
            JMk table = j(bex, N, r);
            return table;
        }

        protected internal virtual clp<string, OY> yP() {
            // k is loaded once, and only after o has been set by yJ or yv.
            if (k == null && o != null) {
                k = bex.DZ(N.O());
            }
            return k;
		}

        protected internal void V(JMV command) {
            N = command;
            d();
        }

        protected internal static void w(tB connection, JhX column, OY columns) {
            // Throws when T and MP are both true for the column and allowreadonlycolumnsinupdate
            // is false.
            bool allowReadOnly = (bool)connection.Ws("allowreadonlycolumnsinupdate", false);
            bool readOnly = columns.T(column.G()) && columns.MP(column.G());
            if (readOnly && !allowReadOnly) {
                throw GJ.b("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", column.G());
            }
        }

        protected internal bool BB() {
            JBc     evaluator = new JBc(m());
            try {
                return evaluator.Dy(N);
            } catch (Exception ex) {
                // Any evaluation error is wrapped as an Af with code preEvaluate.
                throw new Af("preEvaluate", pO.Fh(ex), ex);
            }     
        }

        protected internal void Bm() {
            // Each check is turned off when its skip flag is set or its name is not listed; with
            // both skip flags set, nothing is verified.
            string[]    filterArguments = bex.WI((JOt)167, new string[] { "catalog", "schema"});
            if (!this.l.G() && filterArguments.Length > 0) {
                bool skipCatalog = bex.WH((JOt)142, false);
                bool skipSchema = bex.WH((JOt)143, false);
                if (N != null && N.O() != null && (!skipCatalog || !skipSchema)) {
                    eV.gb verifier = new eV.gb(bex);
                    if (skipCatalog || !pO.Qs(filterArguments, "catalog")) {
                        verifier.G(false);
                    }
                    if (skipSchema || !pO.Qs(filterArguments, "schema")) {
                        verifier.q(false);
                    }
                    new JQd((Xl)bex, (JXk)null).n(N.O(), verifier); 
                }
            }
        }

        /// <summary>
        /// Only markers whose rt() is true are bound. A marker with no matching parameter throws
        /// unless AllowUserVariables is set, in which case it is left unbound.
        /// </summary>
        protected internal void O(JMV command, JGp parameters, JGQ context) {
            if (command != null && command.O() != null) {
                Jhp<JtX>   markers = command.O().T();
                if (markers != null) {
                    Jhl<JtX> iterator = markers.m();
                    try {
                        while (iterator.MoveNext()) {
                            JtX marker = iterator.Current; 
                            if (!marker.rt()) {
                                continue;
                            }
                            JGB   parameter = FindParameter(parameters, marker.rP());
                            if (parameter == null) {
                                if (!bex.Ws("AllowUserVariables", false)) {
                                    throw new Af("EvdeFenStatement", GJ.i("Unable to bind the parameter: {0}.", marker.rP()));
                                }
                            } else {
                                marker.A(new JtV(parameter.b(), parameter.w(), context));
                            }
                        }
                    } finally {
                        if (iterator != null) {
                            iterator.Dispose();
                        }
                    }
                }
            }
        }

		protected internal virtual XZ WB(dd factory, JGh query) {
            XZ prepared = factory.sZ(query);
            // The fetch size is applied only when the factory returns an object.
            if (prepared != null) {
                prepared.IW(B);
            }
            return prepared;
        }

        /// <summary>
        /// Runs RESET SCHEMA CACHE through a separate fd statement with option 1 and closes the
        /// result in the finally block; if Hv throws, result stays null.
        /// </summary>
        protected internal void BX() {
            lO result = null;
            try {
                fd statement = new fd();
                statement.K(bew);
                statement.Hu(JMV.R("RESET SCHEMA CACHE"));
                statement.G(1);
                result = statement.Hv(new JGp());
            } finally {
                if (result != null) {
                    result.Dt();
                }
            }
        }

        /// <summary>
        /// A Jlc wrapper is unwrapped one level before the GO.at() test.
        /// </summary>
        private static bool SkipsLogging(lO result) {
            lO inner;
            if (result is Jlc) {
                inner = ((Jlc)result).G();
            } else {
                inner = result;
            }
            if (inner is GO && ((GO)inner).at()) {
                return true;
            }
            return false;
        }

        private JGB FindParameter(JGp parameters, string name) {
            // Returns the first match, skipping null entries and unnamed parameters. Each name
            // goes to pO.h with offset 1 when it starts with @ and 0 otherwise.
            int index = 0; 
            for (; index < parameters.w(); index++) {
                JGB parameter = parameters.w(index); 
                if (parameter == null) {
                    continue;
                }
                bool nameHasPrefix = name.StartsWith("@");
                string parameterName  =  parameter.i();
                if (parameterName == null) {
                    continue;
                }
                bool parameterHasPrefix = parameterName.StartsWith("@");
                if (pO.h(name, nameHasPrefix ? 1 : 0, parameterName, parameterHasPrefix ? 1 : 0)) {
                    return parameter;
                }
            }
            return null;
        }

        internal sealed class gb : eX {
            private XV  source;
            private bool checkCatalog;
            private bool checkSchema;

            private bool caseSensitive;

            private string catalogName;
            private string schemaName;

            public gb(XV b) {
                source = b; 
                checkCatalog = true;
                checkSchema = true;
            }

            public void G(bool b) {
                checkCatalog = b; 
            }

            public void q(bool b) {
                checkSchema = b; 
            }

            public void Wt(JQp parser, JMk table) {
                // Tables for which Au() is false are not checked.
                if (!table.Au()) {
                    return;
                }

                if (checkCatalog) {
                    // A null catalog on the table passes; otherwise it must match source.Is().
                    if (table.f() != null && !Matches(this.CatalogName(), table.f())) {
                        throw GJ.b("Verification", GJ.i("The catalog name '{0}' is invalid.", table.f()));
                    }
                }

                if (checkSchema) {
                    // The schema may match either the connection's schema or UserViews.
                    if (table.A() != null && !Matches(SchemaName(), table.A()) && !Matches("UserViews", table.A())) {
                        throw GJ.b("Verification", GJ.i("The schema name '{0}' is invalid.", table.A()));
                    }
                }
            }

            private bool Matches(string expected, string actual) {
                // Two nulls match; a single null never does.
                if (expected == null || actual == null) {
                    return expected == null && actual == null;
                }
                if (caseSensitive) {
                    return expected != null && expected.Equals(actual);
                } else {
                    return pO.QN(expected, actual);
                }
            }

            private string CatalogName() {
                if (catalogName == null) {
                    // Cached after the first non-null value; a null from source.Is() is fetched
                    // again on the next call.
                    catalogName = source.Is();
                }
                return catalogName;
            }

            private string SchemaName() {
                if (schemaName == null) {
                    schemaName = source.IW();
                }
                return schemaName;
            }
        }
    }
}

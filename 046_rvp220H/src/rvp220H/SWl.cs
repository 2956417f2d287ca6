/*
 * Base pipeline for statements run on a connection. m attaches the connection, Xi or b set the
 * parsed statement, and e or Xv supply parameters. Xv(Cel) calls Yj, YR and YQ only while no
 * prepared statement M exists, then YE, the subclass's YZ and XL, logging parameters and failures
 * and turning errors into SFC. YX prepares ahead of time through the same three steps, YO signals
 * the provider about M, and YM releases it. YQ binds parameters and runs the Ys rewrites, which
 * may replace the statement, add a row limit or pre-evaluate it, and MU checks catalog and schema
 * names for hI.
 */
using EvdeFen.Raldebex.SDK.CSV;
using EvdeFen.Raldebex.SDK.Core;
using System;
using System.Data;
using System.Linq;

namespace rvp220H {
    internal abstract class SWl{
        /// <summary>
        /// Set together with n by m(Stu) to the same connection object; most members need m to have
        /// been called first.
        /// </summary>
        protected internal Stu efe;

        protected internal SgW n;

        /// <summary>
        /// The provider statement once prepared; while it is null, Xv runs the validation and setup
        /// steps on every call.
        /// </summary>
        protected internal SYn M;

        protected internal CSo eff;

        protected internal eSd efg;

        /// <summary>
        /// Passed to the provider on execution and logged with the query; when it is non-zero, Ys
        /// adds no MaxRows limit.
        /// </summary>
        protected internal int efh;

        protected internal etC k;

        protected internal int E;

        /// <summary>
        /// Applied to M through wX when tk creates a statement, or when M already exists at the
        /// time A(int) is called.
        /// </summary>
        protected internal int j;

        protected internal bool R;

        protected internal Cel G = new Cel();

        protected internal etK efi;

        /// <summary>
        /// Column map cached by Xv() once efi is known.
        /// </summary>
        protected internal Cdl<string, eld> o;

        protected internal bool w;

        /// <summary>
        /// True only while YX is preparing, which makes hS skip parameter binding.
        /// </summary>
        protected internal bool s;

        /// <summary>
        /// The value YB reports unless a subclass overrides it.
        /// </summary>
        protected internal int Y = 6;

        protected internal bool efj = true;

        protected internal bool efk = true;

        protected internal eSl L;

        /// <summary>
        /// Created on first use by hg and kept afterwards.
        /// </summary>
        protected internal elr efl;

        private Cdl<string, object> properties;

        private string label;

        /// <summary>
        /// Set by YO, cleared at the start of each Xv and read through K(); volatile so a write
        /// from one thread is seen by others.
        /// </summary>
        internal volatile bool efn;

        /// <summary>
        /// Timestamp from Ieo.F() taken at the start of YE.
        /// </summary>
        public long N;

        protected internal SWl() {
            this.efh = 0;
            this.w = true;
            this.j = 0;
        }

        protected internal abstract SdX YZ();
        /// <summary>
        /// Parameters passed here replace G directly, without the DateTime conversion that e(Cel)
        /// performs.
        /// </summary>
        public virtual SdX Xv(Cel parameters){
            this.efg = this.n.hN();
            this.G = parameters;
            this.efn = false;
            long startTime = Ieo.F();
            // Parameter logging needs L.P() of at least 2. Example: a parameter named @a holding
            // 5, followed by an unnamed one holding null, prints as "@a = 5, 1 = null", with the
            // unnamed parameter shown by its index.
            bool logQuery = this.L.P() >= 2;
            if (logQuery)
            {
                string queryText = this.efg != null ? SoS.K(this.k) : this.k.b();
                SoS.x(this.n, queryText, this.efh);
                if (this.G != null && this.G.J() > 0) {
                    ICu builder = new ICu();
                    for (int index = 0; index < this.G.J(); ++index) {
                        CSZ parameter = this.G.Gd(index);
                        if (index != 0) {
                            builder.sw(", ");
                        }
                        builder.sw((parameter.u() == null ? index.ToString() : parameter.u()));
                        builder.sw(" = ");
                        object value = parameter.J();
                        if (value == null) {
                            builder.sw("null");
                            continue;
                        }
                        if (value is SFP) {
                            builder.sw(((SFP)value).cf(ShP.dsy));
                            continue;
                        }
                        builder.sw(value);
                    }
                    this.n.Lh(eSY.o("Parameter: {0}", builder.ToString()), 2, "EXEC", "Parsed");
                }
            }
            try {
                // A statement prepared by YX has already gone through Yj, YR and YQ, so they are
                // not repeated.
                if (this.M == null) {
                    this.Yj();
                    this.YR();
                    this.YQ();
                }
                this.YE();
                SdX result = this.YZ();
                if (result == null) {
                    throw MessageFormatter.u("ExecuteException", "The query cannot be executed: {0} is not supported.", new object[]{this.k.W()});
                }
                // If XL fails, the result is closed with cs() and any close error is ignored, so
                // the original exception is the one that propagates.
                try {
                    result = this.XL(result);
                }
                catch (Exception) {
                    if (result != null) {
                        try {
                            result.cs();
                        }
                        catch (Exception) {
                        }
                    }
                    throw;
                }
                // The completion log needs L.P() of at least 1 and is skipped for results that
                // IsFlaggedResult marks.
                if (!IsFlaggedResult(result) && this.L.P() >= 1) {
                    SoS.m(this.n, k, efh, -1L, startTime);
                }
                return result;
            }
            catch (Exception ex) {
                string failedQuery = this.k == null ? "<NULL>" : this.k.b();
                this.n.Lh("Query Failed: [" + failedQuery + "]. Error: " + IIY.H(ex), 0, "SQL ", "Messag");
                string[] stackLines = ShP.cM(6);
                for (int index = 0; index < stackLines.Length; ++index) {
                    string line = stackLines[index];
                    this.n.Lh(line, 5, "SQL ", "Messag");
                }
                this.n.fY(ex, 0);
                if (ex is SFC) {
                    throw;
                }
                throw new SFC("EvdeFenStatement", IIY.H(ex), ex);
            }
        }

        /// <summary>
        /// s is raised for the duration so that the hS call inside YQ does not bind parameters.
        /// Preparation only happens when the AllowPreparedStatement setting is true; otherwise the
        /// current M, possibly null, is returned.
        /// </summary>
        public virtual SYn YX(){
            this.s = true;
            try {
                ShY provider = this.F();
                if (ShP.yO(this.n.wL("AllowPreparedStatement"), false)) {
                    this.Yj();
                    this.YR();
                    this.YQ();
                    CeX command = new CeX(this.k, this.E, null, null);
                    this.M = this.tk(provider, command);
                    // The current parameters are attached to the prepared statement before the
                    // provider's cw is asked for eff.
                    this.M.wG(this.l());
                    this.eff = provider.cw(this.M);
                }
                return this.M;
            }
            finally {
                this.s = false;
            }
        }

        public CSo g() {
            CSo value = this.eff;
            return value;
        }

        public Stu J() {
            Stu value = this.efe;
            return value;
        }

        /// <summary>
        /// Xv reads n and L, so this must run before any execution.
        /// </summary>
        public void m(Stu connection) {
            this.efe = connection;
            this.n = connection;
            this.L = connection.hs();
        }

        public etC S() {
            etC value = this.k;
            return value;
        }

        public virtual void Xi(etC statement) {
            this.k = statement;
        }

        public int m() {
            int value = this.E;
            return value;
        }

        public void K(int value) {
            this.E = value;
        }

        public int A() {
            int value = this.j;
            return value;
        }

        /// <summary>
        /// Storing the value and pushing it to an existing M, together with tk applying j to new
        /// statements, means this call works whether it comes before or after preparation.
        /// </summary>
        public void A(int value) {
            this.j = value;
            if (this.M != null) {
                this.M.wX(value);
            }
        }

        public int I() {
            int value = this.efh;
            return value;
        }

        public void P(int value) {
            this.efh = value;
        }

        public Cel l() {
            Cel value = this.G;
            return value;
        }

        /// <summary>
        /// Parameters whose n() is 5 or 6 and whose value is a DateTime are rewritten as text. A
        /// UTC value is first converted to local time and then formatted with ToString under the
        /// current culture. Any failure is reported as an SFC naming the parameter, and a null
        /// collection is simply stored.
        /// </summary>
        public void e(Cel parameters) {
            if (parameters != null) {
                eQS<CSZ> enumerator = parameters.l();
                try {
                    while (enumerator.MoveNext()) {
                        CSZ parameter = enumerator.get_Current();
                        if ((parameter.n() == 6 || parameter.n() == 5) && (parameter.J() is DateTime)) {
                            try {
                                DateTime date = (DateTime)parameter.J();
                                string text = "";
                                if (date.Kind == DateTimeKind.Utc) {
                                    text = date.ToLocalTime().ToString();
                                }
                                else {
                                    text = date.ToString();
                                }
                                parameter.W(text);
                            }
                            catch (Exception ex) {
                                throw new SFC("Error", MessageFormatter.F("Error parsing date value in parameter [{0}]", new object[]{parameter.u()}), ex);
                            }
                        }
                    }
                }
                finally {
                    if (enumerator != null) {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            this.G = parameters;
        }

        public void u(bool value) {
            this.efj = value;
        }

        public void T(bool value) {
            this.efk = value;
        }

        /// <summary>
        /// Sets the flag that K() reports before asking the provider's cO to act on M; the next Xv
        /// clears the flag again.
        /// </summary>
        public virtual void YO(){
            this.efn = true;
            this.F().cO(this.M);
        }

        /// <summary>
        /// Releasing M also means the next Xv runs Yj, YR and YQ again.
        /// </summary>
        public virtual void YM(){
            if (this.M != null) {
                this.M.ww();
                this.M = null;
            }
            if (this.properties != null) {
                this.properties = null;
            }
        }

        public virtual void YG(){
            this.efi = this.hm();
        }

        public virtual int YB()
        {
            int value = this.Y;
            return value;
        }

        public virtual bool Yd()
        {
            bool value = true;
            return value;
        }

        public void x(string value) {
            this.label = value;
        }

        public string r() {
            string value = this.label;
            return value;
        }

        public bool K() {
            bool value = this.efn;
            return value;
        }

        public ShY F() {
            ShY provider = this.n.hh();
            return provider;
        }

        /// <summary>
        /// The choice between elu and elt follows the (CSj)50 setting at first use only; later
        /// calls return the cached factory.
        /// </summary>
        internal elr hg() {
            if (this.efl == null) {
                if (this.efe.fB((CSj)50, false)) {
                    this.efl = new elu(this.efe);
                }
                else {
                    this.efl = new elt(this.efe);
                }
            }
            elr factory = this.efl;
            return factory;
        }

        /// <summary>
        /// Picks the target table: an empty etK when there is no D() part, and D().BU() directly
        /// when connection.hs().S() is true. When mode is 1 or DE() is present, BU() is passed
        /// through P(); when DN() is present, BU() is returned as is; otherwise the result is an
        /// empty etK.
        /// </summary>
        public static etK y(SgW connection, etC statement, int mode)
        {
            if (statement.D() == null)
            {
                return new etK("");
            }
            if (connection.hs().S())
            {
                if (statement.D() != null)
                {
                    return statement.D().BU();
                }
                return new etK("");
            }
            if (mode == 1 || statement.DE() != null)
            {
                etK table = statement.D().BU();
                if (table != null)
                {
                    table = table.P();
                }
                return table;
            }
            if (statement.DN() != null)
            {
                return statement.D().BU();
            }
            return new etK("");
        }

        /// <summary>
        /// Resolves the dialect from the (CSj)46 setting. Null selects the "Sqlite" name, an SYu is
        /// used directly, and anything else is cast to string, so a value of another type raises an
        /// InvalidCastException that is wrapped in SFC.
        /// </summary>
        protected internal static eYQ hJ() {
            eYQ result;
            try {
                object setting = PCl.A.T((CSj)46);
                if (null == setting) {
                    result = eYQ.GB("Sqlite");
                }
                else if (setting is SYu) {
                    result = eYQ.Gd((SYu)setting);
                }
                else {
                    result = eYQ.GB((string)setting);
                }
            }
            catch (Exception ex) {
                throw new SFC("", IIY.H(ex), ex);
            }
            return result;
        }

        /// <summary>
        /// N is always recorded; counting follows only when L.K() is false, a tracker exists and a
        /// statement is set. Kind (eub)1 counts under 1, kinds 3, 4 and 6 count under 2, and other
        /// kinds are not counted.
        /// </summary>
        protected internal virtual void YE(){
            this.N = Ieo.F();
            if (this.L.K()) {
                return;
            }
            eKh tracker = SaP.T();
            if (tracker == null) {
                return;
            }
            if (this.k == null) {
                return;
            }
            eub kind = this.k.W();
            if ((eub)1 == kind) {
                tracker.F(this.n, 1, 1);
                return;
            }
            if ((eub)4 == kind || (eub)6 == kind || (eub)3 == kind) {
                tracker.F(this.n, 2, 1);
            }
        }

        /// <summary>
        /// Row counts from hi() are recorded only when positive, and an exception from hi() counts
        /// as zero. The wrapper is chosen by the interfaces the result has, testing the combined
        /// SYb and SYM case first so that such a result gets evW and not evo; a null result is
        /// returned as is.
        /// </summary>
        protected internal virtual SdX XL(SdX result){
            if (this.L.K()) {
                return result;
            }
            eKh tracker = SaP.T();
            if (tracker == null) {
                return result;
            }
            int rowCount = 0;
            if (result != null) {
                try {
                    rowCount = result.hi();
                }
                catch (Exception) {
                }
            }
            if (rowCount > 0) {
                tracker.F(this.n, 4, rowCount);
            }
            if (result is SYb && result is SYM) {
                SdX wrappedBoth = new evW(this.n, result, tracker);
                return wrappedBoth;
            }
            if (result is SYb) {
                SdX wrappedReader = new evo(this.n, result, tracker);
                return wrappedReader;
            }
            if (result is SYM) {
                SdX wrappedMeta = new evu(this.n, result, tracker);
                return wrappedMeta;
            }
            if (result != null) {
                SdX wrapped = new evt(this.n, result, tracker);
                return wrapped;
            }
            return result;
        }

        /// <summary>
        /// Parameters are bound first; when Ys reports that the statement changed, the target table
        /// efi is recomputed from it.
        /// </summary>
        protected internal virtual void YQ(){
            this.hS();
            if (this.Ys())
            {
                this.efi = this.hm();
            }
        }

        protected internal virtual void YR(){
        }

        protected internal virtual void Yj(){
        }

        /// <summary>
        /// Each rewrite step is combined with a non-short-circuit |, so every enabled step runs
        /// even after an earlier one has changed the statement.
        /// </summary>
        public virtual bool Ys(){
            bool modified = false;
            if (!this.L.S() && this.k.D() != null) {
                eFW evaluator = eFW.I((eFW)this.n.wa((CSj)28));
                if (evaluator == null) {
                    evaluator = new eFW();
                }
                evaluator.T(this.n);
                modified = modified | evaluator.hB(this.k);
                if (this.n.fB((CSj)42, false)) {
                    Stt rewriter = new Stt(this.n);
                    modified = modified | rewriter.hB(this.k);
                }
                if (this.n.fB((CSj)9, false)) {
                    // With (CSj)9 set, the statement is regenerated as SQL text in the hJ dialect
                    // and installed through b, which binds the parameters again.
                    string sql = hJ().BX(this.k.D());
                    this.b(new etC(sql, (eYK)this.k.D().BL(), this.k.W()));
                    modified = true;
                }
                if (this.k.D() != null) {
                    modified = modified | this.hA();
                }
            }
            // A negative value, including the -1 passed as the default to ShP.yR, disables the
            // limit. Example: with MaxRows 100 and efh 0, a statement of kind (eub)1 whose P().H()
            // is 0 and that passes the SZZ check gets an euI limit built from the text "100".
            int maxRows = ShP.yR(this.n.wL("MaxRows"), -1);
            if (this.efh == 0 && !this.k.o() && !this.L.S() && this.k.W() == (eub)1 && maxRows >= 0) {
                etb clause = this.k.P();
                if (clause.H() <= 0) {
                    SZZ checker = new SZZ();
                    checker.hB(this.k);
                    if (checker.V()) {
                        euI limit = new euI((euP)4, string.Concat((object)maxRows));
                        this.k.P().K((eQC)limit);
                        modified = true;
                    }
                }
            }
            return modified;
        }

        /// <summary>
        /// Option names come from the (CSj)71 setting when Yd() is true, which the base always
        /// returns, and otherwise from eYC.eyr.
        /// </summary>
        public virtual void XU(etC statement){
            string[] names = this.Yd() ? ((string[])this.n.wa((CSj)71)) : eYC.eyr;
            eYC options = eYC.P(names);
            etC.o(statement, (Sgu)this.n, this.hg(), options);
        }

        protected internal void e(etC statement, eYC options){
            etC.o(statement, (Sgu)this.n, this.hg(), options);
        }

        /// <summary>
        /// Binding is skipped while YX is preparing or when SZb.Xc accepts efh.
        /// </summary>
        public void hS(){
            bool skip = this.s || SZb.Xc(this.efh);
            if (!skip) {
                this.b(this.k, this.G, this.n.hO());
            }
        }

        protected internal etK hm()
        {
            etK table = y(this.n, this.k, this.E);
            return table;
        }

        /// <summary>
        /// Returns null until efi has been set; after that, the map from n.wh is fetched once and
        /// reused.
        /// </summary>
        protected internal virtual Cdl<string, eld> Xv()
        {
            if (this.o == null && this.efi != null)
            {
                this.o = this.n.wh(this.k.D());
            }
            Cdl<string, eld> columns = this.o;
            return columns;
        }

        protected internal void b(etC statement){
            this.k = statement;
            this.hS();
        }

        /// <summary>
        /// A column counts as read-only only when eld knows it and uu marks it, so unknown columns
        /// pass. The allowreadonlycolumnsinupdate setting lets read-only columns through as well.
        /// </summary>
        protected internal static void u(Stu connection, eQI column, eld columns){
            bool allowReadOnly = connection.fX("allowreadonlycolumnsinupdate", false);
            bool readOnly = columns.I(column.F()) && columns.uu(column.F());
            bool updatable = !readOnly || allowReadOnly;
            if (!updatable) {
                throw MessageFormatter.u("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[]{column.F()});
            }
        }

        /// <summary>
        /// Exceptions from the pre-evaluation are rethrown as SFC with the message from ShP.YR.
        /// </summary>
        protected internal bool hA(){
            eFt evaluator = new eFt(this.J());
            try {
                return evaluator.hB(this.k);
            }
            catch (Exception ex) {
                throw new SFC("preEvaluate", ShP.YR(ex), ex);
            }
        }

        /// <summary>
        /// The list of checks comes from (CSj)168 and defaults to catalog and schema, while
        /// (CSj)143 and (CSj)144 switch off the catalog and schema checks. Example: a list holding
        /// only schema, with both flags false, leaves just the schema check on for the eKS walk.
        /// </summary>
        protected internal void hI(){
            string[] checks;
            checks = this.n.fG((CSj)168, new string[]{"catalog", "schema"});
            if (this.L.o() || !(checks.Length > 0)) {
                return;
            }
            bool catalogFlag = this.n.fB((CSj)143, false);
            bool schemaFlag = this.n.fB((CSj)144, false);
            if (this.k != null && this.k.D() != null) {
                if (catalogFlag && schemaFlag) {
                    return;
                }
                SWl.MU verifier = new SWl.MU(this.n);
                if (catalogFlag || !ShP.yt(checks, "catalog")) {
                    verifier.l(false);
                }
                if (schemaFlag || !ShP.yt(checks, "schema")) {
                    verifier.S(false);
                }
                new eKS(this.n, null).A(this.k.D(), verifier);
            }
        }

        /// <summary>
        /// Only variables whose n() is true are bound. A name with no matching parameter is an
        /// error unless AllowUserVariables is true, in which case the variable stays unbound.
        /// </summary>
        protected internal void b(etC statement, Cel parameters, CeC context){
            if (statement == null || statement.D() == null) {
                return;
            }
            eYZ<euI> variables = statement.D().D();
            if (variables == null) {
                return;
            }
            eQS<euI> enumerator = variables.l();
            try {
                while (enumerator.MoveNext()) {
                    euI variable = enumerator.get_Current();
                    if (!variable.n()) {
                        continue;
                    }
                    CSZ parameter = this.FindParameter(parameters, variable.D());
                    if (parameter == null)
                    {
                        if (!this.n.fX("AllowUserVariables", false))
                        {
                            throw new SFC("EvdeFenStatement", MessageFormatter.F("Unable to bind the parameter: {0}.", new object[]{variable.D()}));
                        }
                    }
                    else {
                        variable.C(new euC(parameter.n(), parameter.J(), context));
                    }
                }
            }
            finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }

        /// <summary>
        /// Every statement created through here receives the current j value.
        /// </summary>
        protected internal virtual SYn tk(ShY provider, CeX command){
            SYn statement = provider.ch(command);
            if (statement != null) {
                statement.wX(this.j);
            }
            SYn result = statement;
            return result;
        }

        /// <summary>
        /// Runs a separate SZo statement with the RESET SCHEMA CACHE text and mode 1 on the same
        /// connection; its result is discarded but always closed in finally.
        /// </summary>
        protected internal void hl(){
            SdX result = null;
            try {
                SZo statement = new SZo();
                statement.m(this.efe);
                statement.Xi(etC.o("RESET SCHEMA CACHE"));
                statement.K(1);
                result = statement.Xv(new Cel());
            }
            finally {
                if (result != null) {
                    result.cs();
                }
            }
        }

        /// <summary>
        /// Only an evt wrapper is looked through via D(); the result counts as flagged when the
        /// inner object is an eeh whose XZ() is true.
        /// </summary>
        private static bool IsFlaggedResult(SdX result) {
            SdX inner;
            if (result is evt) {
                inner = ((evt)result).D();
            }
            else {
                inner = result;
            }
            return inner is eeh && ((eeh)inner).XZ();
        }

        private CSZ FindParameter(Cel parameters, string name) {
            for (int index = 0; index < parameters.J(); ++index) {
                CSZ parameter = parameters.Gd(index);
                if (parameter == null || parameter.u() == null) {
                    continue;
                }
                int nameOffset = name.StartsWith("@") ? 1 : 0;
                string parameterName = parameter.u();
                int parameterOffset = parameterName.StartsWith("@") ? 1 : 0;
                if (ShP.P(name, nameOffset, parameterName, parameterOffset)) {
                    return parameter;
                }
            }
            return null;
        }

        /// <summary>
        /// Name verifier used by hI. tp rejects a table whose catalog differs from the connection's
        /// ht(), or whose schema matches neither hk() nor the user views schema name. Both checks
        /// are on until hI turns them off.
        /// </summary>
        internal sealed class MU : SWS {
            private SgW connection;

            private bool verifyCatalog = true;

            private bool verifySchema = true;

            private bool caseSensitive;

            private string catalog;

            private string schema;

            private string viewsSchema;

            public MU(SgW connection) {
                this.connection = connection;
            }

            public void l(bool value) {
                this.verifyCatalog = value;
            }

            public void S(bool value) {
                this.verifySchema = value;
            }

            /// <summary>
            /// Tables for which un() is false, and table parts that are null, are not checked.
            /// </summary>
            public void tp(eKl context, etK table){
                if (!table.un()) {
                    return;
                }
                if (this.verifyCatalog && table.u() != null && !this.NamesEqual(this.CatalogName(), table.u())) {
                    throw MessageFormatter.u("Verification", MessageFormatter.F("The catalog name '{0}' is invalid.", new object[]{table.u()}), new object[0]);
                }
                if (this.verifySchema && table.n() != null && this.NamesEqual(this.SchemaName(), table.n()) == false  && this.NamesEqual(this.UserViewsSchema(), table.n()) == false) {
                    throw MessageFormatter.u("Verification", MessageFormatter.F("The schema name '{0}' is invalid.", new object[]{table.n()}), new object[0]);
                }
            }

            /// <summary>
            /// Two nulls are equal, and a null never equals a value; otherwise Equals or ShP.yW
            /// decides, depending on caseSensitive.
            /// </summary>
            private bool NamesEqual(string first, string second){
                if (first == null || second == null) {
                    return first == null && second == null;
                }
                if (this.caseSensitive) {
                    return first != null && first.Equals(second);
                }
                return ShP.yW(first, second);
            }

            /// <summary>
            /// The connection is asked once and the value reused, unless it returned null.
            /// </summary>
            private string CatalogName(){
                if (this.catalog == null) {
                    this.catalog = this.connection.ht();
                }
                string value = this.catalog;
                return value;
            }

            private string SchemaName(){
                if (this.schema == null) {
                    this.schema = this.connection.hk();
                }
                string value = this.schema;
                return value;
            }

            /// <summary>
            /// Read from the UserViewsSchemaName setting, with UserViews used when ShP.wL rejects
            /// the configured value.
            /// </summary>
            private string UserViewsSchema(){
                if (this.viewsSchema == null) {
                    this.viewsSchema = this.connection.wL("UserViewsSchemaName");
                    if (ShP.wL(this.viewsSchema)) {
                        this.viewsSchema = "UserViews";
                    }
                }
                return this.viewsSchema;
            }

        }

    }

}

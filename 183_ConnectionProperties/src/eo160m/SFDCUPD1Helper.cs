using System;
using System.Timers;
using System.Management;
using System.Security;
using Microsoft.VisualBasic;
using System.Resources;
using System.Windows.Forms;

namespace eo160m
{
    /// <summary>
    /// pM() returns null here, so P() never sets q and oo always takes CUC's direct path; oT also
    /// skips BindColumns, and pa() tests k.F().x().
    /// </summary>
    internal sealed class CUI : CUE
	{
        protected internal override void oT()
        {
            this.F();

            if (oi())
            {
                j = c();
            }

            P();
        }

        protected internal override bool pa()
        {
            return k != null && k.F() != null && k.F().x() != null;
        }

        protected internal override CJH pM()
        {
            return null;
        }

        protected internal override string Co(Cod<Con> f, CAI[] a)
        {
            return null;
        }

        protected internal override string ph(Cod<Con> f)
        {
            return null;
        }
    }

    /// <summary>
    /// Matches CUI except that pa() tests k.q().K().
    /// </summary>
    internal sealed class CUU : CUE
	{
        protected internal override void oT()
        {
            this.F();

            if (oi())
            {
                j = c();
            }

            P();
        }

        protected internal override bool pa()
        {
            return k != null && k.q() != null && k.q().K() != null;
        }

        protected internal override CJH pM()
        {
            return null;
        }

        protected internal override string Co(Cod<Con> f, CAI[] a)
        {
            return null;
        }

        protected internal override string ph(Cod<Con> f)
        {
            return null;
        }
    }

	/// <summary>
	/// oT attaches a CEA adapter, filled from k by a fresh CyZ, to k.P(); oo returns the rows
	/// stored on the CCl from d.R(), or an empty CyH when d holds none.
	/// </summary>
	internal sealed class CUJ : Zy
    {
        private CyZ metadata;
        protected internal override void oT()
        {
            base.oT();

            metadata = new CyZ(this.d);
            metadata.F(k, null);

            // k.P() is used without a null check, so oT requires a statement that has a P() part.
            CJS statement = k.P();
            CEA adapter = new CEA(d, metadata, null, null, null, null);
            statement.pX(adapter);
        }

        protected internal override Fr oo()
        {
            CCl info = this.d.R();
            Fr ff;
            if (info == null) {
                ff = new CyH();
            }
            else {
                CGr<CFH> rows = info.O();
                ff = new CEX(rows, k.D(), this.d, this);
            }

            return ff;
        }
    }

	internal sealed class CUy : CEZ
	{
        private CmI sourceTable;
        private string targetName;
        private string scheme;
        private string connection;

        protected internal override void oT()
        {
            // The URL comes from info.e(), falling back in turn to the table's e(), l() and x()
            // while each earlier value is empty.
            Cmy info = k.t();
            sourceTable = info.O();
            targetName = info.e();
            string url = targetName;
            CmI table = sourceTable;
            if (WI.pm(url)) {
                url = table.e();
            }

            if (WI.pm(url)) {
                url = table.l();
            }

            if (WI.pm(url)) {
                url = table.x();
            }

            string[] parts = SplitUrl(url);
            if (parts != null && parts.Length == 2) {
                scheme = parts[0];
                connection = parts[1];
            }

            // Without a scheme, the invalid URL error is thrown unless option 55 is on; in that
            // case k is left as it is and oo returns the plain base result.
            if (WI.pm(scheme)) {
                if (!EBQ.j.N((CAm)55)) {
                    throw new HK(
                        "", CyE.F("Invalid database URL: '{0}'", new object[] { url }));
                }
            }
            else {
                // With a scheme, k is rebuilt from template option 16 applied to info.F() before
                // base.oT runs, so the CEZ preparation sees the rewritten query.
                CoU template = CoU.K(EBQ.j.t((CAm)16));
                k = CJH.j(template.KI(info.F()));
            }

            base.oT();
        }

        protected internal override Fr oo()
        {
            Fr result = base.oo();

            if (WI.pm(scheme)) {
                return result;
            }

            CyJ target = OpenTarget(scheme, connection);
            target.@or();

            // The column list of the source result drives the CREATE, the INSERT and the parameter
            // list alike, so all three stay in the same order.
            CAI[] columns = result.@if();
            CJH createQuery = CJH.j(BuildCreateTable(sourceTable, columns));
            target.J(new CAK(createQuery, 1), null, 0);

            CJH insertQuery = CJH.j(BuildInsert(sourceTable, columns));
            CAK insertCommand = new CAK(insertQuery, 1);
            target.of(insertCommand);

            CGr<CAA> parameters = BuildParameters(columns);
            int count = 0;
            // Each source row fills the parameters by position and reruns the prepared insert;
            // count adds up iw() over all inserts and becomes the CIA result.
            while (result.iG()) {
                for (int index = 0; index < parameters.O(); index++) {
                    parameters.EB(index).S(result.iJ(index));
                }

                Fr inserted = target.J(insertCommand, parameters, 0);
                count += inserted.iw();
            }

            target.oB();
            return new CIA(count);
        }

        /// <summary>
        /// Each CoG takes t(), P() and R() converted to strings, Z() with null replaced by an empty
        /// string, and Fv().
        /// </summary>
        private static string BuildCreateTable(CmI table, CAI[] columns)
        {
            CoU builder = CoU.F();
            builder.Y(new CJy(null));
            builder.R(table);

            Cod<CoG> definitions = new Cod<CoG>();
            for (int index = 0; index < columns.Length; index++) {
                CAI column = columns[index];
                CoG definition = new CoG();
                definition.h = column.t();
                definition.t = column.P() + "";
                definition.c = column.R() + "";
                definition.E = column.Z() ?? "";
                definition.C = column.Fv();
                definitions.Add(definition);
            }

            builder.q(definitions);
            return builder.W();
        }

        /// <summary>
        /// Every column becomes a CJJ that pairs t() with a ? placeholder, and the same list goes
        /// to both F and P; the placeholders are positional and match BuildParameters' order.
        /// </summary>
        private static string BuildInsert(CmI table, CAI[] columns)
        {
            CoU builder = CoU.F();
            builder.g(new CJp(null));
            builder.R(table);

            Cod<Con> values = new Cod<Con>();
            for (int index = 0; index < columns.Length; index++) {
                CAI column = columns[index];
                values.Add(new CJJ(column.t(), new Cmp("?")));
            }

            builder.F(values);
            builder.P(values);
            return builder.W();
        }

        /// <summary>
        /// Values start null and are filled for each row in oo.
        /// </summary>
        private static CGr<CAA> BuildParameters(CAI[] columns)
        {
            CGr<CAA> parameters = new CGr<CAA>();
            for (int index = 0; index < columns.Length; index++) {
                parameters.Add(new CAA(columns[index].t(), columns[index].O(), null));
            }

            return parameters;
        }

        /// <summary>
        /// Only the kind csv, checked with ECB.U, is accepted; any other kind throws the invalid
        /// URL error. The whole settings string is stored as _connection, and each pair from ZF is
        /// then added, stopping at the first null pair or exception but keeping pairs already read.
        /// </summary>
        private static CyJ OpenTarget(string kind, string settings)
        {
            CyJ engine;
            if (ECB.U(kind, "csv")) {
                engine = new Cym(null);
            }
            else {
                throw new HK(
                    "", CyE.F("Invalid database URL: '{0}'", new object[] { kind }));
            }

            Xo options = new XA("Data Export Provider");
            options.LX("_connection", settings);

            ZF reader = new ZF(settings);
            while (true) {
                try {
                    ZS pair = reader.c();
                    if (pair == null) {
                        break;
                        }
                    options.LX(pair.Q, pair.R);
                } catch (System.Exception) {
                    break;
                }
            }

            engine.oM(options);
            return engine;
        }

        private static string[] SplitUrl(string url)
        {
            if (url != null) {
                string lower = url.ToLower();
                int position = lower.IndexOf("://");
                if (position > -1) {
                    string[] parts = new string[2];
                    parts[0] = ECB.v(url, 0, position);
                    parts[1] = ECB.v(url, position + 3, url.Length);
                    return parts;
                }
            }

            return null;
        }
    }

    internal class CUE : CUC
    {
        /// <summary>
        /// q holds the key query from P(); RunKeyQuery clears it in its finally block, so each key
        /// query runs at most once.
        /// </summary>
        private CJH q;

        protected internal override Fr oo()
        {
            if (q != null) {
                return RunKeyQuery();
            }
            else {
                return base.oo();
            }
        }

        /// <summary>
        /// Order matters here: j is refreshed from c() when oi() reports a change, columns are
        /// bound next, and P() then reads j and r to build the key query.
        /// </summary>
        protected internal override void oT()
        {
            this.F();

            if (oi())
            {
                base.j = c();
            }

            BindColumns(this.d, k.R(), r);
            P();
        }

        /// <summary>
        /// When pa() is true, P() builds no key query, and CUC.ok uses the same test to decide
        /// whether stored LastResultInfo rows replace the result.
        /// </summary>
        protected internal override bool pa()
        {
            return k != null && k.R() != null && k.R().l() != null;
        }

        /// <summary>
        /// Builds the column list from U(f) plus every key column in brackets, then UPDATE
        /// &lt;table&gt; (&lt;list&gt;) (SELECT &lt;list&gt; FROM &lt;j.x()&gt;#TEMP); sb.j(0)
        /// empties the buffer so the list text can be written twice.
        /// </summary>
        protected internal virtual string Co(Cod<Con> f, CAI[] i)
        {
            CoU act = CoU.F();
            string tmp = act.U(f);
            ECv sb = new ECv(tmp);
            foreach (CAI column in i)
            {
                sb.da(", [").da(column.S()).da("]");
            }

            tmp = sb.ToString();
            sb.j(0);

            string tableName = act.KK(j);
            sb.da("UPDATE ").da(tableName).da(" (").da(tmp).da(") (SELECT ")
                .da(tmp).da(" FROM ").da(j.x() + "#TEMP").da(")");
            return sb.ToString();
        }

        /// <summary>
        /// The R() statement of iJ() is reused with its columns set from f; UpdateByRows appends a
        /// WHERE clause to this text for each key row.
        /// </summary>
        protected internal virtual string ph(Cod<Con> f)
        {
            CmJ statement = iJ().R();
            CoU act = CoU.F();
            act.m(statement);
            act.c(f);
            act.b(null);

            string tmp = act.W();
            return tmp;
        }

        /// <summary>
        /// Only columns for which both no(index) and S(name) hold become keys; an empty j.x(), or
        /// no such column, gives null.
        /// </summary>
        protected internal virtual CJH pM()
        {
            string tableName = j.x();
            if (WI.pm(tableName)) {
                return null;
            }
            ZW table = r.K(tableName.ToLower());
            Cod<Con> keys = new Cod<Con>();
            for (int index = 0; index < table.oE(); index++) {
                if (table.no(index)) {
                    string name = table.j(index);
                    if (table.S(name)) {
                        keys.Add(new CJJ(name, name));
                    }
                }
                }

            if (keys.e() == 0) {
                return null;
            }

            return BuildKeyQuery(keys);
        }

        /// <summary>
        /// With pa() false and option 4 off, a key query is attempted; if none results, SX may
        /// rewrite k through O, and CheckKeys then demands usable keys.
        /// </summary>
        protected internal void P()
        {
            if (!pa() && !EBQ.j.v((CAm)4, false)) {
                q = pM();
                if (q == null) {
                    if (new SX(r, c(), true).m(k)) {
                        O(k);
                        }

                    CheckKeys(k.R(), r);
                }
            }
        }

        /// <summary>
        /// The query is regenerated from its D() statement through CoU.KI before it runs, and iz()
        /// and on() apply as for other commands.
        /// </summary>
        private Fr Execute(CJH query, CGr<CAA> parameters)
        {
            CoC statement = query.D();
            query = CJH.j(CoU.F().KI(statement));
            CyJ engine = this.d.K();
            CAK command = new CAK(query, iz());
            Fr result = engine.J(command, parameters, this.on());
            return result;
        }

        /// <summary>
        /// Statements that are neither CmJ nor CJC, or that already carry l() or K(), pass
        /// unchecked. Otherwise error 405 is thrown when pX() is null, when no column of the table
        /// satisfies no(), or when any such column fails S().
        /// </summary>
        private static void CheckKeys(CoC statement, ClW<string, ZW> tables)
        {
            if (statement == null || tables == null) {
                return;
            }

            bool hasSelect = statement is CmJ && ((CmJ)statement).l() != null;
            bool hasQuery = statement is CJC && ((CJC)(object)statement).K() != null;
            if (hasSelect || hasQuery) {
                return;
            }

            if (!(statement is CmJ) && !(statement is CJC)) {
                return;
            }

            ZW table = tables.K(statement.Y().ToLower());
            if (statement.pX() == null) {
                throw XB.c(405);
            }

            int keyCount = 0;
            bool allKeys = true;
            for (int index = 0; index < table.oE(); index++) {
                if (table.no(index)) {
                    keyCount++;
                    string name = table.j(index);
                    if (!table.S(name)) {
                        allKeys = false;
                        break;
                    }
                }
            }

            if (keyCount == 0 || !allKeys) {
                throw XB.c(405);
            }
        }

        /// <summary>
        /// Only a CmJ without l() whose table is found in tables under its lowercased Y() has its
        /// columns passed to Zy.N, one by one.
        /// </summary>
        private static void BindColumns(Xo connection, CmJ statement, ClW<string, ZW> tables)
        {
            if (statement == null || tables == null || statement.l() != null) {
                return;
            }

            ZW table = tables.K(statement.Y().ToLower());
            if (table != null) {
                foreach (Con column in statement.pf())
                {
                    Zy.N(connection, column, table);
                }
            }
        }

        /// <summary>
        /// Returns null when the existing condition names exactly the key columns, which sends P()
        /// on to SX and CheckKeys. Example: keys {id} with condition id=1 give null, while id=1 AND
        /// name='x' give SELECT id FROM the table of j with that condition as WHERE.
        /// </summary>
        private CJH BuildKeyQuery(Cod<Con> keys)
        {
            if (keys.e() == 0) {
                throw new System.Exception("There is no PK to use by update, delete or upsert operation");
            }

            CoU builder = CoU.F();
            Cor condition = iJ().D().pX();
            string where = null;
            if (condition != null) {
                if (CoversKeys(condition, keys)) {
                    return null;
                }

                where = builder.Z(condition);
            }

            ECv sb = new ECv();
            sb.da("SELECT ").da(builder.U(keys)).da(" FROM ").da(j.l('[', ']'));
            if (where != null) {
                sb.da(" WHERE ").da(where);
            }

            return CJH.j(sb.ToString());
        }

        private bool CoversKeys(Cor condition, Cod<Con> keys)
        {
            // Names are lowercased, so a column that appears twice in the condition counts once.
            // Example: keys {id} with id>1 AND id<5 give a byName size of 1 and true; adding
            // name='x' raises the size to 2 and gives false.
            CGr<Con> conditionColumns = CUK.c(condition);
            ClW<string, Con> byName = new ClW<string, Con>();
            foreach (Con column in conditionColumns)
            {
                string name = column.D();
                byName.m(name.ToLower(), column);
            }

            foreach (Con key in keys)
            {
                if (!byName.ContainsKey(key.D().ToLower())) {
                    return false;
                }
            }

            return keys.e() == byName.l();
        }

        /// <summary>
        /// A field is kept when Fv() holds or its S() matches the D() of any entry in keys; the
        /// order of Fields is preserved, and a null keys list keeps only the Fv() fields.
        /// </summary>
        private CAI[] KeepColumns(Cod<Con> keys, CAI[] Fields) {
            CGr<CAI> kept = new CGr<CAI>();

            foreach (CAI field in Fields)
            {
                bool q3;
                if (field.Fv())
                {
                    kept.Add(field);
                    continue;
                }
                if (keys != null) {
                    foreach (Con key in keys) {
                        String name = key.D();
                        q3 = ECB.U(name, field.S());
                        if (q3) {
                           kept.Add(field);
                           break;
                        }
                    }
                }
            }

            return kept.e(typeof(CAI));
        }

        /// <summary>
        /// Each column's b() value, formatted through d.Y(), becomes its text, with NULL used when
        /// b() is null or the formatter returns null; names pass through WI.px.
        /// </summary>
        private CFH AddKeyValues(Cod<Con> keys, CFH cols)
        {
            if (keys != null)
            {
                CyU formatter = this.d.Y();
                foreach (Con key in keys)
                {
                    CmA ge = key.b();
                    string text = ge == null ? "NULL" : formatter.g(ge.Y());
                    String name = WI.px(key.D());
                    cols.kM(name, text == null ? "NULL" : text);
                }
            }

            return cols;
        }

        /// <summary>
        /// Drops each column whose D() matches S() of a key field; null comes back both for a null
        /// source and when nothing remains, so callers may receive null.
        /// </summary>
        private Cod<Con> ExcludeColumns(Cod<Con> source, CAI[] ds)
        {
            {
                Cod<Con> remaining = new Cod<Con>();
                if (source == null)
                {
                    return null;
                }

                foreach (Con column in source)
                {
                    String name = column.D();
                    bool q3 = false;
                    foreach (CAI field in ds)
                    {
                        q3 = ECB.U(name, field.S());
                        if (q3)
                        {
                            break;
                        }
                    }

                    if (q3)
                    {
                        continue;
                    }
                    else
                    {
                        remaining.Add(column);
                    }
                }

                return remaining.e() == 0 ? null : remaining;
            }
        }

        /// <summary>
        /// Option 23 selects the temp-table path; the key result is closed and q cleared in
        /// finally, whether or not the update succeeds.
        /// </summary>
        private Fr RunKeyQuery()
        {
            Fr tc = null;
            try {
                tc = this.Execute(q, this.G);
                return EBQ.j.N((CAm)23) ? UpdateFromTemp(tc) : UpdateByRows(tc);
            }
            finally {
                if (tc != null) {
                    tc.@is();
                    }

                q = null;
            }
        }

        /// <summary>
        /// Rows go to a store table named &lt;j.x()&gt;#TEMP, whose columns KeepColumns limits to
        /// the set columns and the Fv() fields among j's full column list. Each row starts as a
        /// copy of a template holding the formatted set values and then receives the formatted key
        /// values; store.l() runs in finally even if the statement fails.
        /// </summary>
        private Fr UpdateFromTemp(Fr keys)
        {
            FQ store = this.d.S();
            try {
                CAI[] columns = keys.@if();
                Cod<Con> setColumns = ExcludeColumns(iJ().D().pf(), columns);
                CAI[] tempColumns = KeepColumns(setColumns, this.d.w(j.e(), j.l(), j.x()));

                string tempTable = j.x() + "#TEMP";
                store.l(tempTable, tempColumns);

                CyU formatter = this.d.Y();
                CFH template = AddKeyValues(setColumns, CUH.I());

                while (keys.iG()) {
                    CFH row = CUH.l(template);
                    for (int index = 0; index < keys.iX(); index++) {
                        object value = keys.iJ(index);
                        string text = formatter.g(value);
                        String name = WI.px(columns[index].S());
                        row.kM(name, text);
                    }

                    store.R(tempTable, row);
                }

                string tmp = Co(setColumns, columns);
                return Execute(CJH.j(tmp), null);
            }
            finally {
                store.l();
            }
        }

        private Fr UpdateByRows(Fr keys)
        {
            CAI[] columns = keys.@if();
            Cod<Con> setColumns = ExcludeColumns(iJ().D().pf(), columns);

            string tmp = ph(setColumns);
            int rowCount = 0;
            CGr<CAA> parameters = this.G;
            while (keys.iG()) {
                ECv sb = new ECv(tmp).da(" WHERE ");
                CGr<CAA> rowParameters = new CGr<CAA>();
                int i = parameters.O() + 1;
                foreach (CAA existing in parameters)
                {
                    rowParameters.Add(existing);
                }

                for (int index = 0; index < keys.iX(); index++) {
                    object value = keys.iJ(index);
                    if (index > 0) {
                        sb.da(" AND");
                    }

                    sb.da("[").da(columns[index].S()).da("]");
                    if (value == null) {
                        sb.da(" IS NULL");
                    }
                    else {
                        String name = (i++).ToString();
                        CAA added = new CAA(name, columns[index].O(), value);
                        rowParameters.Add(added);
                        sb.da("=").da("@" + name);
                    }
                }

                string query = sb.ToString();
                Fr updated = Execute(CJH.j(query), rowParameters);
                rowCount += updated.iw();
            }

            Fr tc = new CIA(rowCount);
            return tc;
        }
    }

    /// <summary>
    /// CUo overrides only ph, using the same engine call as CEZ.ph.
    /// </summary>
    internal sealed class CUo : CEZ
    {
        protected internal override Fr ph()
        {
            CyJ engine = this.d.K();
            CAK s = new CAK(k, iz());

            int max_rows = this.on();
            Fr rs = engine.J(s, this.G, max_rows);
            return rs;
        }
    }

    internal class CUC : Zy
    {
        private int affectedRows = 0;
        protected internal override Fr oo()
        {
            // A data source flagged readonly refuses this path unless d.H() holds.
            if (this.d.H("readonly", false) && !this.d.H()) {
                throw CyE.I("ExecuteException",
                    "The read-only data source supports only SELECT queries.", new object[0]);
            }

            Fr rs;
            CyJ engine = this.d.K();
            // A prepared bgw runs as it is; otherwise j is refreshed from c() and a new CAK is
            // built from k and bgv, and both paths pass G and p.
            if (bgw != null) {
                rs = engine.J(bgw, G, p);
            }
            else {
                j = c();
                CAK command = new CAK(k, bgv);

                rs = engine.J(command, G, p);
            }

            // The count is taken and the cache entry for j.x() dropped before the rows are
            // converted.
            affectedRows = rs == null ? 0 : rs.iw();
            InvalidateCache();

            try {
                return new CIA(rs == null ? new CGr<CFH>() : ToRows(rs), affectedRows);
            }
            finally {
                // The close sits in its own try, so a failing close, or a null rs, cannot replace
                // the CIA being returned.
                try {
                    rs.@is();
                } catch (System.Exception) {
                    /* Nop */
                }
            }
        }

        protected internal override void oT()
        {
            F();
            if (oi())
            {
                j = c();
            }
        }

        protected internal override void ok()
        {
            base.ok();
        }

        /// <summary>
        /// When pa() holds and the store has LastResultInfo, the rows saved there replace those of
        /// a while its iw() count is kept. A copy of any CIA goes onto a new CCl, and that CCl is
        /// registered on d even when a is not a CIA.
        /// </summary>
        protected internal override Fr ok(Fr a)
        {
            a = base.ok(a);
            CCl info = new CCl(this.d, j.x(), k);
            if (pa() && a is CIA) {
                FQ store = this.d.S();
                if (store.S("LastResultInfo")) {
                    CGr<CFH> rows = new CGr<CFH>();
                    CFH[] saved = this.d.S().m("LastResultInfo");
                        if (saved != null) {
                        foreach (CFH row in saved)
                        {
                            rows.Add(row);
                        }
                      }

                    a = new CIA(rows, a.iw());
                }
            }

            if (a is CIA) {
                info.D(new CIA((CIA)a));
            }

            this.d.U(info);

            return a;
        }

        /// <summary>
        /// r is loaded only once; when FI changes k, O(k) is applied, but only base.oi's result is
        /// returned, so FI's change alone does not make oi return true.
        /// </summary>
        public override bool oi()
        {
            if (null == r) {
                r = this.d.b(c(), (Cod<CmI>)null, (Cod<CJd>)null);
            }

            bool a = new FI(this.d).m(k);
            if (a) {
                O(k);
                }

            bool i = base.oi();
            return i;
        }

        protected internal virtual bool pa()
        {
            bool a = this.k != null && this.k.x() != null && this.k.x().x() != null;
            return a;
        }

        /// <summary>
        /// A CEX already holds its rows and returns them directly; other results are read by each
        /// column's F() index into rows keyed by S(), and null values stay null text.
        /// </summary>
        private CGr<CFH> ToRows(Fr result)
        {
            if (result is CEX) {
                return ((CEX)result).t();
                }
            CGr<CFH> rows = new CGr<CFH>();
            while (result.iG()) {
                CFH row = CUH.I();
                foreach (CAI column in result.@if())
                {
                    object value = result.iJ(column.F());
                    String name = column.S();
                    string text = null;
                    if (value != null) {
                        text = value.ToString();
                        }
                    row.kM(name, text);
                }

                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// Nothing happens when no cache exists.
        /// </summary>
        private void InvalidateCache()
        {
            FK provider = this.d.FF();
            if (provider.bgc != null) {
                provider.bgc.P(j.x());
                }
        }
    }
}

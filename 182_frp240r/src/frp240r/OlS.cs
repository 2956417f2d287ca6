/*
 * Holds one SQL statement with its parameters, kind and source, and keeps the rows and named
 * column values produced after it runs. Server-side statement and portal names are created lazily
 * from V(). HZ hands the statement name back and clears it. Fm turns a textual result or error
 * message into a pseudo result set of string columns and derives an affected-row number from it.
 * Several overrides pass through to source or return fixed values. The executed flag set by vN and
 * Jv lets BuildColumnValues avoid running the statement again.
 */
using System;
using System.Text.RegularExpressions;

namespace frp240r {
        internal abstract class OlS : OlF, qX {
                private int kind;
                private string sql;
                private TOV parameters;
                private OSW source;
                private string statementName;
                private string portalName;
                private bool executed;
                private TNV<string, OlS.uS> columnValues;
                private JMJ<TOr> rows;

                protected internal OlS(string sql, OGV owner, OSW source) : this(sql, null, 0, owner, source) { }

                protected internal OlS(string sql, TOV parameters, int kind, OGV owner, OSW source) : base(owner) {
                        this.sql = sql;
                        this.parameters = parameters;
                        this.kind = kind;
                        this.source = source;
                }

                /// <summary>
                /// Runs only once rows are set and no map exists yet. If the statement has not been
                /// executed, vN() is called first. The map is keyed by each column's R() in lower
                /// case, so lX can look up names without regard to case.
                /// </summary>
                private void BuildColumnValues() {
                        if (rows == null || columnValues != null) {
                                return;
                        }
                        if (!executed) {
                                vN();
                        }
                        columnValues = new TNV<string, OlS.uS>();
                        TJz[] columns = Je();
                        for (int i = 0; i < columns.Length; i++) {
                                TJz column = columns[i];
                                object value = Ge(column.x(), column.W());
                                columnValues.u(column.R().ToLower(), new OlS.uS(value, column.W()));
                        }
                }

                /// <summary>
                /// Pairs a column value with the W() index it was read from.
                /// </summary>
                protected internal sealed class uS {
                        private int index;
                        private object value;

                        public uS(object value, int index) {
                                this.index = index;
                                this.value = value;
                        }

                        public object B() {
                                return value;
                        }
                }

                protected internal void B() {
                        this.parameters = new TOV();
                }

                /// <summary>
                /// Creates "ST" plus V().AF() only when asked, when no name exists and when
                /// V().ew() holds. Otherwise it returns the current name, which may be null. After
                /// HZ(true) the next request creates a fresh name.
                /// </summary>
                protected internal string x(bool create) {
                        if (statementName == null && create && V().ew()) {
                                statementName = "ST" + V().AF();
                        }
                        return statementName;
                }

                /// <summary>
                /// Doubles embedded double quotes so a name can sit inside a quoted identifier:
                /// my"tab becomes my""tab. A null name throws NullReferenceException from Replace.
                /// </summary>
                protected internal static string P(string name) {
                        return name.Replace("\"", "\"\"");
                }

                /// <summary>
                /// Works like the statement-name method, but uses the prefix "P" and requires
                /// V().el() to be 0.
                /// </summary>
                protected internal string k(bool create) {
                        if (portalName == null && create && V().el() == 0) {
                                portalName = "P" + V().AF();
                        }
                        return portalName;
                }

                protected internal void Y(string sql) {
                        this.sql = sql;
                }

                protected internal string x() {
                        return sql;
                }

                protected internal TOV W() {
                        return this.parameters;
                }

                protected internal void R(int kind) {
                        this.kind = kind;
                }

                protected internal int g() {
                        return this.kind;
                }

                /// <summary>
                /// Rows must be stored before BuildColumnValues runs, because that method returns
                /// early when rows is null. Passing null keeps any map already built, since
                /// BuildColumnValues also returns early when a map exists.
                /// </summary>
                protected internal void x(JMJ<TOr> rows, TNV<string, OlS.uS> columnValues) {
                        this.rows = rows;
                        if (columnValues == null) {
                                BuildColumnValues();
                        } else {
                                this.columnValues = columnValues;
                        }
                }

                protected internal TNV<string, OlS.uS> h() {
                        return columnValues;
                }

                public override bool vw() {
                        return this.source.ei() == (OSl)1;
                }

                protected internal override bool vN() {
                        executed = true;
                        return base.vN();
                }

                public override bool Jv() {
                        executed = true;
                        return base.Jv();
                }

                /// <summary>
                /// Both checks return false when no source is set.
                /// </summary>
                protected internal override bool vC() {
                        return this.source != null && this.source.DA(V().ep().FF());
                }

                protected internal override bool vm() {
                        return this.source != null && this.source.eG();
                }

                protected internal override void DK(long[] values) { }

                protected internal override int[] vb() {
                        return null;
                }

                /// <summary>
                /// Runs only when Je() is null, so an existing column set is never replaced. The
                /// first column takes firstName and later ones are "Tip1", "Tip2" and so on: three
                /// names with "Operation" give Operation, Tip1, Tip2. Every flag stays 0.
                /// </summary>
                private void AddPseudoColumns(string[] names, string table, string firstName) {
                        if (Je() != null) {
                                return;
                        }
                        TTz[] columns = new TTz[names.Length];
                        short[] flags = new short[names.Length];
                        for (int i = 0; i < names.Length; i++) {
                                string name = i == 0 ? firstName : "Tip" + i;
                                columns[i] = new TTz(i, "", "", table, table, name, name, 16, 0, 100, 0, 0, false, false, false, false, false, false, false, "", "", null);
                        }
                        k(OlF.s(columns, true), flags);
                }

                /// <summary>
                /// Needs at least two parts. The pattern is unanchored, so any last part that
                /// contains a digit is passed to int.Parse. ["INSERT", "0", "5"] gives 5, while
                /// ["SELECT"] gives the fallback. A last part such as "x5" makes int.Parse throw,
                /// and Fm's catch then returns 0.
                /// </summary>
                private int ParseTrailingNumber(string[] parts, int fallback) {
                        if (parts.Length > 1) {
                                string last = parts[parts.Length - 1];
                                if (Regex.IsMatch(last, "\\d+")) {
                                        return int.Parse(parts[parts.Length - 1]);
                                }
                        }
                        return fallback;
                }

                /// <summary>
                /// Checks results first, then error, then neither. When M() holds and update is
                /// false, it returns -1 without building columns. Any exception raised while
                /// building columns or parsing gives 0.
                /// </summary>
                protected internal override int Fm(string[] results, string error, bool update) {
                        try {
                                if (results != null) {
                                        if (M() && !update) {
                                                return -1;
                                        }
                                        AddPseudoColumns(results, "pseudo", "Operation");
                                        return ParseTrailingNumber(results, 0);
                                }
                                if (error != null) {
                                        AddPseudoColumns(new string[] { error }, "pseudo", "Error");
                                        return 0;
                                }
                                if (Je() == null) {
                                        k(OlF.s(new TTz[0], true), new short[0]);
                                }
                                return 0;
                        } catch (Exception) {
                                return 0;
                        }
                }

                protected internal override int vT() {
                        return -1;
                }

                /// <summary>
                /// The name is passed to V().t and then cleared, so x(true) can create a new one
                /// later.
                /// </summary>
                protected internal override void HZ(bool release) {
                        if (release) {
                                V().t(statementName, this);
                                statementName = null;
                        }
                }

                /// <summary>
                /// Returns an empty array instead of null when no rows are stored.
                /// </summary>
                public TOr[] QG() {
                        return rows == null ? new TOr[0] : rows.W();
                }

                /// <summary>
                /// Returns null for a name rejected by cJ.vm, when no map exists, or when the
                /// lower-cased name is absent.
                /// </summary>
                public object lX(string name, int type) {
                        if (cJ.vm(name) || columnValues == null) {
                                return null;
                        }
                        name = name.ToLower();
                        OlS.uS entry = null;
                        if (columnValues.ContainsKey(name)) {
                                entry = columnValues.t(name);
                        }
                        return entry == null ? null : entry.B();
                }

                public override bool Qr() {
                        return true;
                }

                /// <summary>
                /// Type 13 goes to FF(0). Every other type reads column 0 through Ge.
                /// </summary>
                public object FD(int type) {
                        return type == 13 ? this.FF(0) : Ge(0, type);
                }

                protected internal override string vU() {
                        return this.source.eK();
                }

                protected internal override string vo() {
                        return this.source.eJ();
                }

                protected internal override int vS() {
                        return this.source.el();
                }

                protected internal override YJS TS(bool first, bool second) {
                        return null;
                }

                protected internal override void vX() { }

                protected internal override void vy() {
                        if (bJ.h(this.kind)) {
                                z();
                        }
                }

                /// <summary>
                /// Only when register is set and bJ.h accepts the kind is an OSc built from this
                /// and the connection handed to connection.Fo().u.
                /// </summary>
                protected internal override void Hp(bool register) {
                        if (register && bJ.h(this.kind)) {
                                qY connection = V().ep();
                                OSc cleanup = new OSc(this, connection);
                                connection.Fo().u((El)cleanup);
                        }
                }
        }
}

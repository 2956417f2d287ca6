/*
 * Holds per-run state for a query through dOO. dTT copies values out of a dEF once at construction
 * and creates its function handler and helper with itself as the argument. It lazily caches two zd
 * values and a Tracker, which keeps dXV values per GXp in first-insertion order and is stepped
 * recursively from Mu. Nw reports the command type, but returns 0 for CO.W types whose statement
 * has certain features or a dXa.V-accepted column. jx resolves a parameter by name after
 * normalizing its prefix. dTO is an empty dTW subclass.
 */
using System;
using System.Collections.Generic;
namespace dpp230u {
    internal sealed class dTO : dTW {
        public dTO(dTB b) : base(b) {
        }
    }
    internal class dTT : dOO {
        private dEF context;
        private Gzz parameters;
        private dTB query;
        private int commandType;
        private HashSet<GXr> tables;
        private dnB source;
        private GXr table;
        private bool optionEnabled;
        private bool state;
        private dFI functionHandler;
        private dFq helper;
        private EG settings;
        private GzO primaryWrapper;
        private GzO secondaryWrapper;
        private bool caseSensitive;
        private Tracker tracker;
        private zd primaryValue;
        private zd secondaryValue;
        /// <summary>
        /// Writes the message at the given level through logger.D, with the category from
        /// rJ.z.p("EM") and an empty argument array; B uses level 6.
        /// </summary>
        public static void s(int level, string message, rG logger) {
            logger.D(level, (rm)rJ.z.p("EM"), message, new object[0]);
        }
        public static void B(string message, rG logger) {
            s(6, message, logger);
        }
        /// <summary>
        /// optionEnabled and caseSensitive are read once here, and both default to false when
        /// unset.
        /// </summary>
        public dTT(dEF context, int commandType, dTB query) {
            this.context = context;
            this.query = query;
            parameters = context.CI();
            this.commandType = commandType;
            source = context.NK();
            table = context.NC();
            // The handler and helper receive this instance, so they can call back into it.
            functionHandler = new dFn.DG(this);
            helper = new dFE.De(this);
            settings = (EG)context.Ct();
            optionEnabled = settings.Kb((Gza)176, false);
            caseSensitive = settings.Qh("QueryEngineCaseSensitive", false);
            primaryWrapper = new dWr(settings.ez());
            secondaryWrapper = new dWr(settings.Cb());
        }
        public EG Na() {
            EG result = settings;
            return result;
        }
        /// <summary>
        /// Computes d() on the first request for each flag and returns the stored value after that.
        /// A null d() result is computed again on the next call.
        /// </summary>
        public zd rb(bool primary) {
            zd result;
            if (primary) {
                if (primaryValue == null) {
                    primaryValue = settings.ez().d();
                }
                result = primaryValue;
            } else {
                if (secondaryValue == null) {
                    secondaryValue = settings.Cb().d();
                }
                result = secondaryValue;
            }
            return result;
        }
        public GzO rf(bool primary) => primary ? primaryWrapper : secondaryWrapper;
        public bool MQ() => optionEnabled;
        public bool ML() => state;
        public void rQ(bool value) {
            state = value;
        }
        public void ub(GXp key, dXV value) {
            if (tracker == null) {
                tracker = new Tracker();
            }
            tracker.Set(key, value);
        }
        /// <summary>
        /// False until ub has created the tracker; otherwise it steps the tracker starting from its
        /// first key.
        /// </summary>
        public bool Mu() => tracker != null && tracker.Advance(0);
        public bool MG() => tracker != null && tracker.HasAny();
        public dFI MK() => functionHandler;
        public dFq Me() => helper;
        /// <summary>
        /// Inverted: returns true when the QueryEngineCaseSensitive setting is off.
        /// </summary>
        public bool MC() => !caseSensitive;
        public dTB Nh() => query;
        public Gzz NI() => parameters;
        /// <summary>
        /// Command type 0, or any type that CO.T accepts or CO.W rejects, passes through unchanged.
        /// Only types that pass CO.W are checked against the current statement.
        /// </summary>
        public int Nw() {
            int result;
            if (commandType == 0 || CO.T(commandType)) {
                result = commandType;
            } else if (!CO.W(commandType)) {
                result = commandType;
            } else {
                GTz statement = context.Ca().p().d();
                // Any of these features, or a GFE column accepted by dXa.V below, turns the result
                // into 0. For example, a CO.W type whose statement has a non-empty Po list yields
                // 0.
                if (statement.oa() != null || statement.oI() || statement.V() || statement.Po().B() > 0 || statement.PG().B() > 0) {
                    result = 0;
                } else {
                    GOE<GOT> columnEnumerator = statement.oS().T();
                    try {
                        while (columnEnumerator.MoveNext()) {
                            GOT column = columnEnumerator.Current;
                            if (column is GFE && dXa.V(column.i())) {
                                result = 0;
                                return result;
                            }
                        }
                    } finally {
                        ((IDisposable)columnEnumerator).Dispose();
                    }
                    result = commandType;
                }
            }
            return result;
        }
        public dnB Nv() => source;
        public GXr Nx() => table;
        public dFB Nz() => query.W();
        public dEX Mb() => query.O();
        public HashSet<GXr> Mf() => tables;
        public void jz(HashSet<GXr> value) {
            tables = value;
        }
        public dEF NS() => context;
        /// <summary>
        /// With no parameters, CO.T command types get a default GzJ(name, 16, "0"); every other
        /// type throws.
        /// </summary>
        public GzJ jx(string name) {
            Gzz parameterList = NI();
            if (parameterList == null || parameterList.Count == 0) {
                if (CO.T(commandType)) {
                    return new GzJ(name, 16, (object)"0");
                }
                throw new Exception("Parameters not assigned");
            }
            // A leading '@', or a '?' followed by more text, sends the name through Bdz.V(…, 1).
            // Each parameter's U() gets the same treatment before dhW.ut compares them, so prefix
            // handling is symmetric.
            if (name[0] == '@' || (name[0] == '?' && name.Length > 1)) {
                name = Bdz.V(name, 1);
            }
            GOE<GzJ> parameterEnumerator = parameterList.T();
            try {
                while (parameterEnumerator.MoveNext()) {
                    GzJ result = parameterEnumerator.Current;
                    string text = result.U();
                    if (text[0] == '@' || (text[0] == '?' && text.Length > 1)) {
                        text = Bdz.V(text, 1);
                    }
                    if (dhW.ut(name, text)) {
                        return result;
                    }
                }
            } finally {
                ((IDisposable)parameterEnumerator).Dispose();
            }
            // Reached only when no parameter matched.
            throw new Exception("Parameter '" + name + "' not found");
        }
        /// <summary>
        /// Keeps dXV values keyed by GXp, plus a key list in first-insertion order that Advance
        /// walks by index.
        /// </summary>
        private sealed class Tracker {
            private dna<GXp, dXV> values = new dna<GXp, dXV>();
            private Gnn<GXp> keys = new Gnn<GXp>();
            /// <summary>
            /// Setting an existing key again replaces the value but keeps the key's original
            /// position.
            /// </summary>
            public void Set(GXp key, dXV value) {
                if (!values.ContainsKey(key)) {
                    keys.Add(key);
                }
                values.H(key, value);
            }
            /// <summary>
            /// Tries the key at index with s(false). If that refuses, it tries the later keys, and
            /// when one of them succeeds it calls s(true) on this key. Past the last key it returns
            /// false. For example, with keys A, B and C where A and B refuse and C accepts, C
            /// returns true, then B and A each get s(true).
            /// </summary>
            public bool Advance(int index) {
                bool result;
                if (index >= keys.oP()) {
                    result = false;
                } else {
                    GXp key = keys.yy(index);
                    dXV value = values.l(key);
                    if (value.s(false)) {
                        result = true;
                    } else if (Advance(index + 1)) {
                        value.s(true);
                        result = true;
                    } else {
                        result = false;
                    }
                }
                return result;
            }
            /// <summary>
            /// True as soon as any stored value reports Ny(); false when there are no keys.
            /// </summary>
            public bool HasAny() {
                BdT<GXp> keyEnumerator = keys.q();
                try {
                    while (keyEnumerator.MoveNext()) {
                        if (values.l(keyEnumerator.Current).Ny()) {
                            return true;
                        }
                    }
                } finally {
                    ((IDisposable)keyEnumerator).Dispose();
                }
                return false;
            }
        }
    }
}

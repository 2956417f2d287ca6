/*
 * Abstract dialect front end: each instance owns one CxJ generator built around itself, and most
 * instance calls pass straight to it and return its strings or arrays. Instances come from the
 * static factories. j looks a dialect up by its upper-cased name in CxJ.J and asks the found
 * prototype for an instance through nJ. o builds a CsO from settings. Only the settings are stored
 * beside the generator.
 */
using System;

namespace dds220b {
    internal abstract class CsC {
        public abstract CsC nJ();
        /// <summary>
        /// generator is created before settings is stored, so a U() call made from inside CxJ's
        /// constructor would return null.
        /// </summary>
        protected CsC(sv settings) { this.generator = new CxJ(this);
            this.settings = settings;
        }
        public virtual string nL() {
            string result = "Sqlite";
            return result;
        }
        public static CsC W() {
            CsC result = j("Sqlite");
            return result;
        }
        public static CsC j(string dialectName) {
            // A null name becomes the empty key, and other names are upper-cased, so j("sqlite")
            // and j("Sqlite") both look up SQLITE.
            string key = (dialectName == null) ? "" : dialectName.ToUpper(); CsC prototype, result;
            bool missing = !CxJ.J.ContainsKey((object) key);
            if (!missing) {
                prototype = CxJ.J.j(key);
                // The caller gets what the registered prototype's nJ returns, not the stored
                // prototype itself. CsO.nJ builds a new CsO.
                result = prototype.nJ();
            } else {
                // Unknown names fall back to the SQLITE entry, so this call ends only if CxJ.J
                // contains that key. For example, j("abc") looks up ABC, misses, and then looks up
                // SQLITE.
                result = j("Sqlite");
            }
            return result;
        }
        public static CsC o(sv settings) {
            // A null settings is replaced by CMk.S() before the CsO is built, so the result is
            // always a CsO.
            CsC result; bool present = !(null == settings);
            if (!present) {
                settings = CMk.S();
            }
            result = new CsO(settings);
            return result;
        }
        /// <summary>
        /// This forwards to the generator's F overload for a table list. The two-expression R below
        /// uses a different F overload.
        /// </summary>
        public void l(CsH<CMd> tables) {
            generator.F(tables);
        }
        public void e(CGd statement) {
            generator.h(statement);
        }
        public void x(Csz value) {
            generator.dY(value);
        }
        public void i(CfJ value) {
            generator.de(value);
        }
        public void P(CMf query) {
            generator.dv(query);
        }
        /// <summary>
        /// The two R overloads reach different generator methods: this one reaches F with two
        /// expressions, and the column-list one reaches YA.
        /// </summary>
        public void R(Csk left, Csk right) {
            generator.F(left, right);
        }
        public void U(Csx value) {
            generator.dL(value);
        }
        public void D(CsH<CsG> columns) {
            generator.dR(columns);
        }
        public void F(CsH<CsG> columns) {
            generator.@do(columns);
        }
        public void V(CsH<Css> columns) {
            generator.YB(columns);
        }
        public void R(CsH<CsG> columns) {
            generator.YA(columns);
        }
        public void Z(CMd table) {
            generator.Ye(table);
        }
        public void jk(CGx value) {
            generator.Ym(value);
        }
        public CGx o() {
            CGx result = generator.R();
            return result;
        }
        public string jj(CsH<CsG> columns) {
            string result = generator.Ah(columns);
            return result;
        }
        public string jo(Csx value) {
            string result = generator.hk(value);
            return result;
        }
        public string jl(Csk expression) {
            string result = generator.hp(expression);
            return result;
        }
        public string je(CMd table) {
            string result = generator.hQ(table);
            return result;
        }
        public string jC(Cfi value) {
            string result = generator.hB(value);
            return result;
        }
        public string jm(CwC value) {
            string result = generator.hJ(value);
            return result;
        }
        public string jH(CsH<CMv> values) {
            string result = generator.AB(values);
            return result;
        }
        public string jn(CsH<Csk> expressions) {
            string result = generator.Yo(expressions);
            return result;
        }
        public string g() {
            string result = generator.o();
            return result;
        }
        public string jG(CGd statement) {
            string result = generator.YI(statement);
            return result;
        }
        public string[] e() {
            string[] result = generator.U();
            return result;
        }
        public sv U() {
            sv result = settings;
            return result;
        }
        private sv settings;
        private CxJ generator;
    }
}

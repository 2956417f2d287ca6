/*
 * Parses a view definition: an optional LOCAL, then VIEW, the view name kept in cah and cag, an
 * optional column list between CfC.n and CfC.W, and finally AS and a query. kd clones through the
 * private constructor and ru. ru assigns the source's column list, LOCAL flag and query by
 * reference.
 */
using System;

namespace dds220b {
    public class Csi : CGd {
        /// <summary>
        /// columns stays null when no column list is given, and kI then returns null.
        /// </summary>
        private CsH<CsG> columns = null; private bool isLocal;
        private CMf query = null; private Csi(sv settings) : base(settings) {
            
        }
        public Csi(CfO parser, sv settings) : base(settings) {
            Parse(parser);
        }
        private void Parse(CfO parser) {
            // isLocal stays false unless LOCAL is present.
            CfC token = parser.i(); bool skip = !token.P("LOCAL");
            if (!skip) {
                isLocal = true; parser.h();
            }
            parser.y("VIEW"); this.cah = CnR.dF(parser, this.cae); this.cag = this.cah.y();
            token = parser.i(); skip = !token.Equals((object) CfC.n);
            if (!skip) {
                parser.h(); this.columns = CnR.a(parser, (CGd) this); parser.y(CfC.W.N);
            }
            parser.y("AS"); this.query = CnR.db(parser, this.cae);
        }
        public override void rL(CGv visitor) {
            
        }
        public override object kd() {
            // The copy is built with this object's cae, and ru then assigns its fields from this
            // one.
            Csi copy = new Csi(cae); copy.ru(this); object result = (object) copy;
            return result;
        }
        protected override void ru(CGd source) {
            base.ru(source); Csi other = (Csi) source;
            columns = other.kI(); isLocal = other.S(); this.query = other.Q();
        }
        public override CsH<CsG> kI() {
            CsH<CsG> result = columns;
            return result;
        }
        public bool S() {
            bool result = isLocal;
            return result;
        }
        public CMf Q() {
            CMf result = query;
            return result;
        }
    }
}

/*
 * Parses a statement that names a stored procedure, optionally followed by a parameter list opened
 * by a CfC.n token and closed by CfC.W. The parsed name sets cag and cah, and each accepted
 * parameter must be a CfG, which is added to cai.
 */
using dds220b;

namespace dds220b {
    public class CsU : CGd {
        public CsU(CfO parser, sv settings) : base(settings) {
            // The parameter list is parsed only when the next token's text matches CfC.n.N.
            parser.h(); ParseName(parser); CfC token = parser.i(); bool skip = !token.P(CfC.n.N);
            if (!skip) {
                parser.h(); ParseParameters(parser);
            }
        }
        private CsU(sv settings) : base(settings) {
            
        }
        private void ParseName(CfO parser) {
            // If Hq.gk returns true for the parsed name's y(), parsing stops with the
            // premature-end error.
            CMd procedure = CnR.dd(parser, this.cae); bool present = !Hq.gk(procedure.y());
            if (!present) {
                throw parser.D(CqO.l("Expected stored procedure name but statement ended prematurely.", new object[0]));
            }
            this.cag = procedure.y(); this.cah = new CMd(procedure.j(), procedure.W(), this.cag, this.cag);
        }
        private void ParseParameters(CfO parser) {
            while (true) {
                // A null from CnR.o ends the list, so an empty list goes straight to the closing
                // CfC.W check.
                Csk parameter = CnR.o(parser, (CGd) this);
                if (parameter == null) {
                    break;
                }
                // Parameters for which CnR.y returns true are left out of cai without error. All
                // others must be CfG.
                bool skip = CnR.y(parameter);
                if (!skip) {
                    if (parameter is CfG) {
                        this.cai.Add((CfG) parameter);
                    } else {
                        throw parser.D(CqO.l("Expected '?' but found: {0}.", new object[] { parser.P().N }));
                    }
                }
                CfC token = parser.i();
                // Any token other than a comma after a parameter ends the list.
                if (!token.P(",")) {
                    break;
                }
                parser.h();
            }
            parser.y(CfC.W.N);
        }
        public override void rL(CGv visitor) {
            cah.rL(visitor);
        }
        public string l() {
            string result = cag;
            return result;
        }
        public override object kd() {
            // The copy is built with null settings and holds only what base.ru copies.
            CsU copy = new CsU((sv) null);
            copy.ru(this); object result = (object) copy;
            return result;
        }
        protected override void ru(CGd source) {
            base.ru(source);
        }
    }
}

/*
 * Holds and parses one table-alteration statement: the parsing constructor reads the table name,
 * an if-exists flag and one alteration, and the other members read, replace and clone that state.
 * The alteration is first requested from settings.GY. ParseAlteration runs only when that yields
 * null, so a non-null GY result takes precedence. ParseAlteration branches on the leading keyword
 * and returns a different Ckn subclass for each form.
 */
using System;
using dds220b;

namespace dds220b {
    public class CGz : CGd {
        /// <summary>
        /// The alteration for this statement. It stays null until a constructor, ParseAlteration or
        /// M sets it.
        /// </summary>
        private Ckn alteration;
        private bool ifExists = false;
        public CGz(sv settings) : base(settings)
        {
            return;
        }
        /// <summary>
        /// Builds the statement from parts already known, with null settings. No table name or cah
        /// is assigned here.
        /// </summary>
        public CGz(bool ifExists, Ckn alteration) : base((sv) null) {
            this.ifExists = ifExists; this.alteration = alteration;
        }
        public CGz(CfO parser, sv settings) : base(settings) {
            parser.y("TABLE");
            this.ifExists = CnR.x(parser);
            CMd table = CnR.dd(parser, this.cae);
            this.cag = table.y();
            // cah is rebuilt from the parsed name's j() and W() parts, with cag in both remaining
            // positions, instead of keeping the parsed CMd itself.
            this.cah = new CMd(table.j(), table.W(), this.cag, this.cag); bool skip = settings == null;
            // When settings is present, settings.GY gets the first chance to produce the
            // alteration. The cast means GY must return a Ckn or null, or an InvalidCastException
            // is thrown.
            if (!skip) {
                this.alteration = (Ckn) settings.GY(parser);
            }
            // ParseAlteration runs only when settings is null or GY returned null.
            skip = null == this.alteration;
            if (!skip) {
                return;
            }
            this.alteration = ParseAlteration(parser);
        }
        public override void rL(CGv visitor) {
        }
        public bool V() {
            bool result = this.ifExists;
            return result;
        }
        public Ckn D() {
            Ckn result = alteration;
            return result;
        }
        public void M(Ckn value) {
            alteration = value;
        }
        public override object kd() {
            // The copy gets null settings. ru then copies the base state, the flag and the
            // alteration, which is assigned by reference rather than cloned through kd.
            CGz copy = new CGz((sv) null);
            copy.ru(this); object result = (object) copy;
            return result;
        }
        protected override void ru(CGd source) {
            base.ru(source); CGz other = (CGz) source; this.ifExists = other.ifExists;
            this.alteration = other.alteration;
        }
        private Ckn ParseAlteration(CfO parser) {
            // The flags and the columns list are filled by whichever branch runs. token holds the
            // keyword that selects the branch, read through parser.i.
            bool ifNotExists = false; bool isColumn = false; bool dropIfExists = false; Css column; CsH<Css> columns = new CsH<Css>(); CfC token = parser.i();
            if (token.P("ADD")) {
                parser.h(); token = parser.i();
                // After ADD COLUMN, token is read again, so the checks below see the token after
                // COLUMN. Without COLUMN, they see the token right after ADD.
                if (token.P("COLUMN")) {
                    parser.h(); token = parser.i(); isColumn = true;
                } else if (token.P("FOREIGN")) {
                    // FOREIGN KEY form: the key columns and the referenced columns are each read
                    // between CfC.n and CfC.W tokens, with REFERENCES and the referenced table
                    // between them, giving a CkY.
                    parser.h(); parser.y("KEY"); parser.y(CfC.n.N); CsH<CsG> keyColumns = CnR.N(parser, (CGd) this); parser.y(CfC.W.N); parser.y("REFERENCES");
                    CMd referencedTable = CnR.dF(parser, this.cae); parser.y(CfC.n.N);
                    CsH<CsG> referencedColumns = CnR.N(parser, (CGd) this); parser.y(CfC.W.N); return new CkY(keyColumns, referencedTable, referencedColumns);
                } else if (token.P("CONSTRAINT")) {
                    // Named constraint: the name comes from CnR.dF before the constraint body
                    // comes from CnR.dT.
                    parser.h(); CMd constraintName = CnR.dF(parser, this.cae); CkT constraint = CnR.dT(parser, this); return new Ckq(constraintName, constraint);
                } else if (token.P("PRIMARY") || token.P("UNIQUE") || token.P("CHECK")) {
                    // Unlike the CONSTRAINT branch, no parser.h call comes before CnR.dT here, and
                    // the resulting Ckq has no name.
                    CkT constraint = CnR.dT(parser, this); return new Ckq(constraint);
                }
                // A token equal to CfC.n starts a column list that is handed to CnR.W. Otherwise
                // exactly one column is read. IF NOT EXISTS is recognised only on this
                // single-column path, so a list form always has ifNotExists false.
                if (token.Equals((object) CfC.n)) {
                    CnR.W(parser, columns, this.cae);
                } else {
                    if (token.P("IF")) {
                        parser.h(); parser.y("NOT"); parser.y("EXISTS"); ifNotExists = true;
                    }
                    // A column produced by cae.GT wins. CnR.dc is the fallback when cae is null or
                    // GT returns null.
                    column = (null != this.cae) ? this.cae.GT(parser) : null;
                    if (null == column) {
                        column = CnR.dc(parser, this.cae);
                    }
                    columns.Add(column);
                }
                return new CkP(columns, isColumn, ifNotExists);
            }
            if (token.P("DROP")) {
                // kind is the token that chooses between COLUMN and CONSTRAINT below. Any other
                // kind throws, quoting its text.
                parser.h(); CfC kind = parser.h();
                if (kind.P("COLUMN")) {
                    dropIfExists = CnR.x(parser);
                    token = parser.i();
                    CsH<CsG> names;
                    // The names may appear with or without surrounding CfC.n and CfC.W tokens.
                    // Each name becomes a new Css whose b holds only name.y().
                    if (token.Equals((object) CfC.n)) {
                        parser.h(); names = CnR.N(parser, (CGd) this); parser.y(CfC.W.N);
                    } else {
                        names = CnR.N(parser, (CGd) this);
                    }
                    foreach (CsG name in names) {
                        column = new Css();
                        column.b = name.y();
                        columns.Add(column);
                    }
                    return new CGB(columns, dropIfExists);
                }
                if (kind.P("CONSTRAINT")) {
                    CMd constraintName = CnR.dF(parser, this.cae);
                    return new CGJ(constraintName);
                }
                throw parser.D(CqO.l("Unrecognized keyword: {0}", new object[] { kind.N }));
            }
            // ALTER must be followed by COLUMN, and the resulting Cka always carries exactly one
            // column.
            if (token.P("ALTER")) {
                parser.h(); parser.y("COLUMN");
                column = CnR.dc(parser, this.cae);
                columns.Add(column);
                return new Cka(columns);
            }
            if (token.P("RENAME")) {
                parser.h(); token = parser.i();
                // RENAME COLUMN old TO new yields a CGP. Any other token after RENAME must begin
                // TO plus a new table name, which yields a CGq.
                if (token.P("COLUMN")) {
                    parser.y("COLUMN");
                    string oldName = parser.h().N;
                    parser.y("TO");
                    string newName = parser.h().N;
                    return new CGP(new Cwv(oldName), new Cwv(newName));
                }
                parser.y("TO");
                CMd newTable = CnR.dd(parser, this.cae);
                // The new table name is rebuilt from the three parts j(), W() and y() of the
                // parsed CMd.
                return new CGq(new CMd(newTable.j(), newTable.W(), newTable.y()));
            }
            throw parser.D(CqO.l("Unrecognized keyword: {0}", new object[] { token.N }));
        }
    }
}

/*
 * Holds a query made of measures (dkq), characteristics (dkp) and variables (dkr) and turns it
 * into query text when asked. Event callbacks go to Q under different method names, with Og going
 * to L and Qt to Q, and are dropped when Q is null. gy clears every query list, counter and flag
 * before the base reset. Reading the GenerateMDX setting rebuilds the text into the shared buffer
 * U with BuildMdx and returns it.
 */
using rys220G;

namespace rys220G {
    internal partial class Hdb : HRl {
        public override void Og(int code, string message) {
            if (Q != null) {
                Q.L(code, message);
            }
        }

        public override void Qt(string message) {
            if (Q != null) {
                Q.Q(message);
            }
        }

        public override void QE(string message) {
            if (Q != null) {
                Q.QE(message);
            }
        }

        public override void P(byte[] data, string name, string type, string value, bool[] flags) {
            if (Q != null) {
                Q.P(data, name, type, value, flags);
            }
        }

        /// <summary>
        /// dkx is cleared and then given a(false); the counters go back to 0 and dky, dla and dlb
        /// go back to false.
        /// </summary>
        private void ResetQueryState() {
            this.y.gx();
            U.gx();
            dkp.Clear();
            dkq.Clear();
            dkr.Clear();
            dkx.S();
            dkx.a(false);
            dko.gx();
            i.gx();
            dks = 0;
            dkt = 0;
            dku = 0;
            dkv = 0;
            this.F = 0;
            this.d = 0;
            dkw = 0;
            this.o = 0;
            dlc = 0;
            T = 0;
            dky = false;
            dla = false;
            dlb = false;
            dkz.I();
            B.I();
            this.e.I();
            a.I();
            S.I();
        }

        public override int gy() {
            ResetQueryState();
            return base.gy();
        }

        /// <summary>
        /// Appends an MDX-style SELECT to query in a fixed order: column set, optional row set,
        /// dimension properties, ON ROWS, FROM the cube, and then the variable clauses. Only
        /// entries whose p() is true are used, so with no measure selected the column set is just
        /// {}.
        /// </summary>
        private void BuildMdx(HgW query) {
            HgW cubeName = new HgW();
            // A $ is put in front of the name held in y unless y.xe("/") or y.xC("$") holds.
            if (!this.y.xe("/") && !this.y.xC("$")) {
                cubeName.e("$");
            }
            cubeName.q(this.y.gE());
            query.e("SELECT {");
            bool added = false;
            // Selected measures are joined with commas inside the braces; for example, measures A
            // and B give SELECT {A,B} ON COLUMNS.
            for (int index = 0; index < dkq.G(); index++) {
                Hdy measure = (Hdy)dkq.N(index);
                if (measure.p()) {
                    if (added) {
                        query.q(",");
                    }
                    query.q(measure.K());
                    added = true;
                }
            }
            query.q("} ON COLUMNS ");
            HgW rows = new HgW();
            added = false;
            // The first selected characteristic X gives X.[LEVEL01].MEMBERS. Each later one, Y,
            // wraps everything so far, giving CROSSJOIN(X.[LEVEL01].MEMBERS,Y.[LEVEL01].MEMBERS);
            // a third characteristic nests one level deeper.
            for (int index = 0; index < dkp.G(); index++) {
                Hdy characteristic = (Hdy)dkp.N(index);
                if (characteristic.p()) {
                    if (!added) {
                        rows.q(characteristic.K());
                        rows.q(".[LEVEL01].MEMBERS");
                    } else {
                        HgW crossJoin = new HgW();
                        crossJoin.q("CROSSJOIN(");
                        crossJoin.q(rows.gE());
                        crossJoin.q(",");
                        crossJoin.q(characteristic.K());
                        crossJoin.q(".[LEVEL01].MEMBERS) ");
                        rows.e(crossJoin.gE());
                    }
                    added = true;
                }
            }
            // The row set follows the column clause after a comma and NON EMPTY, and is left out
            // when no characteristic is selected.
            if (added) {
                query.q(", NON EMPTY ");
                query.q(rows.gE());
            }
            added = false;
            // Each property whose K() is true adds characteristic.K() + "." + property.I(). The
            // first one opens the DIMENSION PROPERTIES clause, which also names MEMBER_CAPTION
            // when this.d is above 0, and later ones follow after a comma.
            for (int index = 0; index < dkp.G(); index++) {
                Hdy characteristic = (Hdy)dkp.N(index);
                if (characteristic.p()) {
                    Pbo properties = characteristic.b();
                    for (int propertyIndex = 0; propertyIndex < properties.G(); propertyIndex++) {
                        HdT property = (HdT)properties.N(propertyIndex);
                        if (property.K()) {
                            if (!added) {
                                query.q(this.d > 0 ? " DIMENSION PROPERTIES MEMBER_CAPTION, " : " DIMENSION PROPERTIES ");
                                query.q(characteristic.K());
                                query.q(".");
                                query.q(property.I());
                            } else {
                                query.q(", ");
                                query.q(characteristic.K());
                                query.q(".");
                                query.q(property.I());
                            }
                            added = true;
                        }
                    }
                }
            }
            // ON ROWS comes after the property list and is written only when the row set has text.
            if (rows.gd() > 0) {
                query.q(" ON ROWS ");
            }
            query.q("FROM [");
            query.q(cubeName.gE());
            query.q("] ");
            // firstVariable makes the variables keyword appear once, before the first variable
            // that writes anything.
            bool firstVariable = true;
            for (int index = 0; index < dkr.G(); index++) {
                Hdu variable = (Hdu)dkr.N(index);
                // A variable whose D() is 0 or 3 writes each range in its X() list. Any other D()
                // uses the single range U() and is skipped when U of its low value is 0. Only the
                // single-range branch writes the bracketed variable.K() name.
                if (variable.D() == 0 || variable.D() == 3) {
                    Pbo ranges = variable.X();
                    if (ranges.G() > 0) {
                        if (firstVariable) {
                            query.q(" SAP VARIABLES ");
                        }
                        for (int rangeIndex = 0; rangeIndex < ranges.G(); rangeIndex++) {
                            Hdg range = (Hdg)ranges.N(rangeIndex);
                            // An h() of 0 writes INCLUDING; any other value writes EXCLUDING.
                            if (range.h() == 0) {
                                query.q(" INCLUDING ");
                            } else {
                                query.q(" EXCLUDING ");
                            }
                            // A T() of 6 writes an interval from o() to j(). For example, with G()
                            // of 0, r() of V, o() of 1 and j() of 5, it gives V.[1]:V.[5]; with
                            // any other G() the bare values are written.
                            if (range.T() == 6) {
                                if (variable.G() == 0) {
                                    query.q(variable.r());
                                    query.q(".[");
                                    query.q(range.o());
                                    query.q("]:");
                                    query.q(variable.r());
                                    query.q(".[");
                                    query.q(range.j());
                                    query.q("] ");
                                } else {
                                    query.q(" ");
                                    query.q(range.o());
                                    query.q(":");
                                    query.q(range.j());
                                }
                            } else {
                                // Any other T() puts an operator before one value: 2 gives >, 3 <,
                                // 4 >=, 5 <=, 1 <>, and any remaining value writes no operator.
                                if (range.T() == 2) {
                                    query.q(" > ");
                                }
                                if (range.T() == 3) {
                                    query.q(" < ");
                                }
                                if (range.T() == 4) {
                                    query.q(" >= ");
                                }
                                if (range.T() == 5) {
                                    query.q(" <= ");
                                }
                                if (range.T() == 1) {
                                    query.q(" <> ");
                                }
                                if (variable.G() == 0) {
                                    query.q(variable.r());
                                    query.q(".[");
                                    query.q(range.o());
                                    query.q("] ");
                                } else {
                                    query.q(" ");
                                    query.q(range.o());
                                    query.q(" ");
                                }
                            }
                        }
                        firstVariable = false;
                    }
                } else {
                    Hdg singleRange = variable.U();
                    if (((HRx)this).U(singleRange.o()) != 0) {
                        if (firstVariable) {
                            query.q(" SAP VARIABLES ");
                        }
                        query.q("[");
                        query.q(variable.K());
                        query.q("]");
                        if (singleRange.h() == 0) {
                            query.q(" INCLUDING ");
                        } else {
                            query.q(" EXCLUDING ");
                        }
                        if (singleRange.T() == 6) {
                            if (variable.G() == 0) {
                                query.q(variable.r());
                                query.q(".[");
                                query.q(singleRange.o());
                                query.q("]:");
                                query.q(variable.r());
                                query.q(".[");
                                query.q(singleRange.j());
                                query.q("] ");
                            } else {
                                query.q(" ");
                                query.q(singleRange.o());
                                query.q(":");
                                query.q(singleRange.j());
                                query.q(" ");
                            }
                        } else {
                            if (singleRange.T() == 2) {
                                query.q(" > ");
                            }
                            if (singleRange.T() == 3) {
                                query.q(" < ");
                            }
                            if (singleRange.T() == 4) {
                                query.q(" >= ");
                            }
                            if (singleRange.T() == 5) {
                                query.q(" <= ");
                            }
                            if (singleRange.T() == 1) {
                                query.q(" <> ");
                            }
                            if (variable.G() == 0) {
                                query.q(variable.r());
                                query.q(".[");
                                query.q(singleRange.o());
                                query.q("] ");
                            } else {
                                query.q(" ");
                                query.q(singleRange.o());
                                query.q(" ");
                            }
                        }
                        firstVariable = false;
                    }
                }
            }
        }

        /// <summary>
        /// UseNewOLAPBAPI reads or sets dky. GenerateMDX can only be read: U is cleared so earlier
        /// text is not carried over, then it is rebuilt and returned. A write to GenerateMDX
        /// returns an empty string.
        /// </summary>
        protected internal override string Qy(HdN setting) {
            if (setting.D("UseNewOLAPBAPI")) {
                if (setting.N()) {
                    return dky + "";
                }

                dky = setting.K();
            }
            else if (setting.D("GenerateMDX")) {
                if (setting.N()) {
                    U.gx();
                    BuildMdx(U);
                    return U.gE() + "";
                }
            }
            else {
                return base.Qy(setting);
            }
            return "";
        }
    }
}

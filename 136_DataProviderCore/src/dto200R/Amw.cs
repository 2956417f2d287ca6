/*
 * Statement execution layer between Ame and Amp. cI applies IY, gathers column metadata for the
 * referenced tables from the first AYf in the provider chain, and applies Ic with it. gJ runs the
 * statement, reusing the prepared command in axz when its text matches, and Yw records each result
 * through the tracker from R.Ue(). cv applies rewrites and reports whether the statement changed,
 * and ch returns false for the table-less select that Ame.cx answers with wJ.
 */
using System;

namespace dto200R
{
    internal class Amw : Ame
    {
        #region 方法

        protected internal override void cI()
        {
            base.cI();
            // Metadata work happens only when ayf.M() is false and the statement has at least one
            // of these parts.
            if (!ayf.M()
                && (ayb.s() != null || ayb.Z() != null || ayb.oo() != null || ayb.H() != null || ayb.oe() != null || ayb.oT() != null))
            {
                new IY(this.R).C(this.ayb);
                Oh provider = this.V();
                mmc<string, Sn> tableColumns = new mmc<string, Sn>();
                // Walks the chain through AY() and stops at the first AYf. Its per-table columns
                // are keyed by H(), and tables whose z() returns null are skipped. Any exception
                // is swallowed, leaving the map partial, and Ic still runs even on an empty map.
                while (provider != null)
                {
                    if (provider is AYf)
                    {
                        try
                        {
                            AYf metadata = new AYf(this.R, null);
                            AOn<AfI> tables = Afw.N(ayb.i());
                            if (tables != null)
                            {
                                Agl<AfI> enumerator = tables.V();
                                try
                                {
                                    while (enumerator.MoveNext())
                                    {
                                        AfI table = enumerator.Current;
                                        AST[] columns = metadata.z(table.M(), table.q(), table.H());
                                        if (columns != null)
                                        {
                                            tableColumns.W(table.H(), new Sn(columns));
                                        }
                                    }
                                }
                                finally
                                {
                                    if (enumerator != null)
                                    {
                                        ((IDisposable)enumerator).Dispose();
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        break;
                    }

                    provider = provider.AY();
                }

                new Ic(this.R, tableColumns).C(this.ayb);
            }
        }

        /// <summary>
        /// The base result is recorded with ayc and ayb before it is returned.
        /// </summary>
        protected internal override Tp Yw(Tp result)
        {
            result = base.Yw(result);
            JI tracker = this.R.Ue();
            tracker.i(this.ayc, this.ayb, result);
            Tp output = result;
            return output;
        }

        /// <summary>
        /// axz is reused only when o is set and its command text equals ayb.N() ordinally.
        /// Otherwise a new command is prepared and stored in axz, so a later call with the same
        /// text reuses it.
        /// </summary>
        protected internal override Tp gJ()
        {
            int options = M();
            Oh provider = this.V();
            Tp result;
            if (this.axz != null && ((kc)this).o != null && String.Equals(this.axz.cJ().u().N(), this.ayb.N(), StringComparison.Ordinal))
            {
                result = provider.AU(this.axz, this.axx, options);
            }
            else
            {
                Avh command = new Avh(this.ayb, this.K(), (string)null, (string)null);
                axz = provider.AR(command);
                result = provider.AU(this.axz, this.axx, options);
            }

            return result;
        }

        public override bool cv()
        {
            bool changed = false;
            if (this.ayb.s() != null)
            {
                Afw.y(ayb.s());
            }

            // Kept to detect, by reference, whether any rewrite below replaced ayb.i().
            PELBEDOR original = this.ayb.i();
            this.Yp(this.ayb);
            // With option 45 on and a non-blank ayc.H(), the statement is replaced by its Ih.b
            // rewrite when that differs.
            if (!this.ayf.M() &&
                this.R.ml((ASv)45, false) &&
                this.ayc != null && !Bn.yM(ayc.H()))
            {
                AfA rewritten = Ih.b(ayb, this);
                if (!rewritten.Equals(this.ayb))
                {
                    changed = true;
                    H(rewritten);
                }
            }

            if (R.ml((ASv)8, true) &&
                ayb.s() != null && ayb.s().Tv() != null && ayb.s().Tv().Tp())
            {
                Afn condition = ayb.s().Tv().TR();
                // A condition of kind 3 whose t(true) is false sets Q to 2. A condition equal to
                // true is rebuilt without it via s(null).
                if (condition.X() == (Ahl)3 && !condition.t(true))
                {
                    this.Q = 2;
                }
                else
                {
                    if (condition.Equals(true))
                    {
                        AOD builder = AOD.s();
                        builder.j(this.ayb.s());
                        builder.s(null);
                        AfA simplified = AfA.o(builder.X());
                        this.H(simplified);
                        changed = true;
                    }
                }
            }

            // Any replacement of ayb.i() counts as a change and triggers i().
            if (original != this.ayb.i())
            {
                changed = true;
                this.i();
            }

            // base.cv() always runs, because the compound OR does not short-circuit.
            changed |= base.cv();
            bool result = changed;
            return result;
        }

        public override bool ch()
        {
            bool optionEnabled = this.R.ml((ASv)120, false);
            bool result;
            // Same condition that makes Ame.cx return the wJ result without a query.
            if (!this.ayf.M() && !optionEnabled && ayb.s() != null && ayb.s().F().Equals(""))
            {
                result = false;
            }
            else
            {
                result = true;
            }

            return result;
        }

        #endregion
    }
}

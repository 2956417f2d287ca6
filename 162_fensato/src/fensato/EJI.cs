/*
 * Runs a select query whose columns may carry a path setting, and writes the schema and rows to
 * the output held in e. MG first does the shared setup in S, then loads per-column settings into
 * u. It then rewrites the query with X so each path column selects the field its path starts at,
 * runs the rewritten query through dfm and hands the reader to K. K writes one schema entry per
 * column, then converts each row, applying the full path to the fetched value before turning it
 * into text. Errors in each stage are rethrown as rr tagged with the stage name.
 */
using System;
using System.Data.Common;

namespace fensato
{
    internal class EJI : EJU, XS
    {
        /// <summary>
        /// Always returns the empty string.
        /// </summary>
        public string Oi()
        {
            string result = "";
            return result;
        }

        /// <summary>
        /// Setup must come first, because S fills F, dfl, dfm, w, e and the base output object used
        /// below. The fields s and u declared in this class hide the base fields of the same names.
        /// base.s is the output object from S, while this.s becomes the value read from it under
        /// the key "table". base.u stays the boolean flag that X passes to EUM.j.
        /// </summary>
        public void MG(OAh a)
        {
            this.S(a);
            VMP dg = this.F.I().dG();
            this.u = fS.b(this.dfl, dg.V(), dg.Q(), dg.h());
            this.s = base.s.GJ(EJU.V);
            // X rebuilds the query text, which is wrapped for execution with 1 as the second OWT
            // argument; the parameters in A are passed on as given.
            OWT a2 = new OWT(VCN.f(this.X(this.F.I(), this.s)), 1);
            try
            {
                Edf edf = (Edf)this.dfm.tO(new Id(this.dfl, a2), this.A, 0);
                this.K(edf);
            }
            catch (Exception e)
            {
                throw new rr("ExecuteSelect", PP.BV(e));
            }
        }

        /// <summary>
        /// Writes the result set. c maps each lowercased column name to its position and is handed
        /// to the row writer, so output order follows the column list of the query; for columns
        /// Name and Age, name maps to 0 and age to 1.
        /// </summary>
        private void K(Edf a)
        {
            try
            {
                EEV c = new EEV();
                int num = 0;
                VTd<VTf> vtd = this.F.I().dy().a();
                try
                {
                    while (vtd.MoveNext())
                    {
                        VTf current = vtd.get_Current();
                        EWd eWd = this.e.yM();
                        eWd.AO("@isschema", "true");
                        // The alias is used instead of the plain name when Hk() is true.
                        string aI = current.Hk() ? current.U() : current.S();
                        eWd.AO("ColumnName", aI);
                        c.f(aI.ToLower(), num++);
                    }
                }
                finally
                {
                    bool flag = vtd != null;
                    if (flag)
                    {
                        ((IDisposable)vtd).Dispose();
                    }
                }
                EWd eWd2 = this.e.yM();
                eWd2.GA(true);
                int num2 = 0;
                // num2 counts the rows read so far and is compared with a.JR() below.
                while (a.JA())
                {
                    num2++;
                    EOM row = new EOM();
                    eWd2.GB(c);
                    int num3 = c.X();
                    for (int i = 0; i < num3; i++)
                    {
                        // Each cell starts empty, so a null value is written as the empty string.
                        object key = "";
                        string rowdata = "";
                        key = a.yx(i);
                        VTf j = this.F.I().dy().j(i);
                        // Path settings are matched on the plain name S(), not the alias, the same
                        // way X matches them.
                        Vzb vzb = EJI.w(this.u, j.S());
                        bool flag = vzb != null;
                        if (flag)
                        {
                            string vz = vzb.Bv(EJU.O);
                            // The path is applied only when PP.sz does not flag it and the value
                            // passes EIO.r; otherwise the raw value is kept.
                            bool flag2 = PP.sz(vz) || !EIO.r(key);
                            if (!flag2)
                            {
                                key = EIO.r(base.w.D(vz), key);
                            }
                        }
                        // Values that pass EIO.r are formatted by EIO.e with the D setting from
                        // the connection; other non-null values use ToString.
                        bool flag3 = EIO.r(key);
                        if (flag3)
                        {
                            rowdata = EIO.e(key, false, this.D);
                        }
                        else
                        {
                            bool flag4 = key != null;
                            if (flag4)
                            {
                                rowdata = key.ToString();
                            }
                        }
                        row.Add(rowdata);
                    }
                    // When the row count reaches a.JR() and a.m() is true, a "rows@next" column is
                    // added to c at the next free index and this row gets a.w() as its extra cell;
                    // with JR() = 100, only the 100th row gets it. The key is the same one S reads
                    // through a.sG.
                    bool flag5 = num2 == a.JR();
                    if (flag5)
                    {
                        bool flag6 = a.m();
                        if (flag6)
                        {
                            int num4 = c.X();
                            c.f("rows@next", num4);
                            row.Add(a.w());
                        }
                    }
                    // GB is called again after the row is built so that a column added above is
                    // included.
                    eWd2.GB(c);
                    eWd2.Gd(row);
                    this.e.yA();
                }
            }
            catch (Exception e)
            {
                throw new rr("outputQueryResult", PP.BV(e));
            }
        }

        /// <summary>
        /// Builds the query text sent for execution. Each column with a non-empty path is replaced
        /// by a VdM named after the field the path starts at, and the alias or original name goes
        /// in as the second argument, so output names stay the same. Columns with no setting, or
        /// with an empty path, are copied as they are.
        /// </summary>
        private string X(VTh a, string c)
        {
            VTI<VTf> vti = a.dy();
            VTI<VTf> vti2 = new VTI<VTf>();
            VTd<VTf> vtd = vti.a();
            try
            {
                while (vtd.MoveNext())
                {
                    VTf current = vtd.get_Current();
                    Vzb vzb = EJI.w(this.u, current.S());
                    bool flag = vzb != null;
                    if (flag)
                    {
                        string text = vzb.Bv(EJU.O);
                        bool flag2 = !PP.sz(text);
                        if (!flag2)
                        {
                            vti2.Add(current);
                        }
                        else
                        {
                            string text2 = current.S();
                            try
                            {
                                // Parses the path with w.D. A result such as {"$", "addr"} skips
                                // the leading "$" and uses addr, and {"addr"} also gives addr. A
                                // lone "$", an empty array or null leaves the column with its
                                // plain name.
                                object[] array = base.w.D(text);
                                bool flag3 = array != null && array.Length != 0;
                                if (flag3)
                                {
                                    bool flag4 = array[0].Equals("$");
                                    if (flag4)
                                    {
                                        bool flag5 = array.Length > 1;
                                        if (flag5)
                                        {
                                            text2 = array[1].ToString();
                                        }
                                    }
                                    else
                                    {
                                        text2 = array[0].ToString();
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Any failure while parsing is reported as an unknown column,
                                // naming the path text.
                                throw EUU.h("ExecuteSelect", "The column name '{0}' is unknown.", new object[]
                                {
                                    text
                                });
                            }
                            vti2.Add(current.Hk() ? new VdM(text2, current.U()) : new VdM(text2, current.S()));
                        }
                    }
                    else
                    {
                        vti2.Add(current);
                    }
                }
            }
            finally
            {
                bool flag6 = vtd != null;
                if (flag6)
                {
                    ((IDisposable)vtd).Dispose();
                }
            }
            // When c is non-empty and PP.xc does not match it against the table in the query's
            // VMP, a copy of the VMP is built with c in the third position and every other value
            // carried over.
            VMP vmp = a.dG();
            bool flag7 = !PP.sz(c);
            if (flag7)
            {
                bool flag8 = PP.xc(c, vmp.h());
                if (!flag8)
                {
                    vmp = new VMP(vmp.V(), vmp.Q(), c, vmp.r(), vmp.L(), vmp.P(), vmp.K(), vmp.S());
                }
            }
            string text3;
            try
            {
                // The builder gets the base flag u, then the original query, the rewritten column
                // list and the possibly replaced VMP, before o() produces the text.
                VTP vtp = EUM.j(base.u, false);
                vtp.e(a);
                vtp.j(vti2);
                vtp.n(vmp);
                text3 = vtp.o();
            }
            catch (Exception e2)
            {
                throw new rr("rebuildQuery", PP.BV(e2));
            }
            return text3;
        }

        /// <summary>
        /// Returns the first setting whose K() matches c under EEK.S, or null when the array is
        /// null, c is null or nothing matches.
        /// </summary>
        private static Vzb w(Vzb[] a, string c)
        {
            bool flag = a != null;
            Vzb result;
            if (flag)
            {
                foreach (Vzb vzb in a)
                {
                    flag = (c != null && EEK.S(c, vzb.K()));
                    if (flag)
                    {
                        result = vzb;
                        return result;
                    }
                }
            }
            result = null;
            return result;
        }

        private string s;

        /// <summary>
        /// Per-column settings loaded in MG from the query's VMP; a null array makes every lookup
        /// in w return null.
        /// </summary>
        private Vzb[] u;
    }
}

/*
 * Translates a parsed condition tree into the filter nodes of FilterNodes and records the columns
 * and values it meets. V walks the tree recursively: LBA wrappers switch on negation for their
 * subtree, LBK nodes become WAi lists joined by AND or OR, and LBF comparisons become row, prefix
 * or column filters through CreateFilter. o is the filter-building entry point, while Q(LOA, tCx)
 * runs V with value collection on and reads the collected values back. K(LGK, …) fills a map of
 * column names. The connection set through Q(ef) is used by WAy.g to format values, and the
 * postFilter set through K(WMK) receives the conditions that CreateFilter does not turn into a
 * filter node.
 */
using System;
using System.Collections.Generic;





namespace rho230R
{
    internal class WAA : UE
    {
        private ef connection = null;
        private WMK postFilter = null;
        public void Q(ef a)
        {
            connection = a;
        }
        public void K(WMK a)
        {
            postFilter = a;
        }
        /// <summary>
        /// An LGE returns the rendered values from a.H(WiL.U, WiL.U), or null when there are none.
        /// For anything else, V runs without column metadata, with the strict AND/OR checks on and
        /// with a fresh WWL collecting values. The text stored under the WiL.x key is then handed
        /// to KO.KG with a comma.
        /// </summary>
        public string[] Q(LOA a, tCx b)
        {
            LOj<LBt> d;
            string[] e;
            WWL h;
            if (a is LGE)
            {
                d = a.H(WiL.U, WiL.U);
                if (d.x() > 0)
                {
                    e = new string[d.x()];
                    for (int f = 0; f < d.x(); f++)
                    {
                        e[f] = d.L(f).aC().Wz().s(null);
                    }
                    return e;
                }
                return null;
            }
            h = new WWL();
            this.V(a.WR(), false, b, null, null, h, true);
            return KO.KG((string)h.H(WiL.x), ",");
        }
        /// <summary>
        /// Does nothing when a.Wq() is null or a.T() is true. It stops at the first LUp entry and
        /// skips any entry whose lower-cased name equals WiL.x.
        /// </summary>
        public void K(LGK a, Er b, WCB c, WWL d)
        {
            LOj<LBt> e;
            string h, i;
            if (a.Wq() == null || a.T())
            {
                return;
            }
            e = a.Wq();
            for (int f = 0; f < e.x(); f++)
            {
                if (e.L(f) is LUp)
                {
                    break;
                }
                if (!e.L(f).N().ToLower().Equals(WiL.x))
                {
                    h = e.L(f).N();
                    i = "";
                    // When b knows the column, h becomes its mapped name and i its
                    // "other:sourcefield" value.
                    if (b != null && b.L(h))
                    {
                        h = b.K(e.L(f).N());
                        i = b.pR(e.L(f).N(), "other:sourcefield");
                    }
                    // The source field becomes the key when KO.jj(i) is false and i is not yet a
                    // key. Otherwise the name is keyed to itself, and for both keys the first
                    // entry added wins.
                    if (!KO.jj(i) && !d.ContainsKey((object)i))
                    {
                        d.J(i, h);
                    }
                    else if (!d.ContainsKey((object)h))
                    {
                        d.J(h, h);
                    }
                }
            }
        }
        /// <summary>
        /// Passes column metadata c, so an unknown column throws. The strict AND/OR checks are off
        /// and no values are collected.
        /// </summary>
        public WAM o(LOA a, tCx b, Er c, WWL d)
        {
            WAM e = this.V(a.WR(), false, b, c, d, null, false);
            return e;
        }
        /// <summary>
        /// The parameters are: b is the negation flag passed down the tree, c holds query
        /// parameters, d is column metadata, e collects referenced columns, f collects values per
        /// column and h turns on the AND/OR column checks.
        /// </summary>
        public WAM V(LBL a, bool b, tCx c, Er d, WWL e, WWL f, bool h)
        {
            LBK i;
            WAM k;
            LBL l;
            string m;
            LBL n;
            string q;
            WAi r;
            string s, u;
            WAM v;
            LBF w;
            LBt y;
            LBL aa;
            string ab, ac;
            int ad, ae;
            string af, ag;
            LBE ah;
            WWM ai;
            WAM aj;
            int ak;
            LUD al;
            System.Exception am;
            if (a == null)
            {
                return null;
            }
            // A wrapper sets b for the whole subtree beneath it. This makes CreateFilter use !=
            // for wildcard values and makes value lists use MUST_PASS_ALL.
            if (a is LBA)
            {
                b = true;
                a = ((LBA)a).J();
            }
            if (a is LBK)
            {
                i = (LBK)a;
                // The first operand is converted before the operator is checked, so its errors
                // surface first.
                k = this.V(i.g(), b, c, d, e, f, h);
                // The loops walk down the two operands to one comparison each. m and q receive the
                // column names of those comparisons, taken from whichever side is an LBt.
                l = i.g();
                while (l is LBK)
                {
                    l = ((LBK)l).J();
                }
                if (l is LBA)
                {
                    l = ((LBA)l).J();
                }
                m = "";
                if (((LBF)l).H() is LBt)
                {
                    m = ((LBF)l).A();
                }
                else if (((LBF)l).I() is LBt)
                {
                    m = ((LBF)l).y();
                }
                n = i.J();
                while (n is LBK)
                {
                    n = ((LBK)n).g();
                }
                if (n is LBA)
                {
                    n = ((LBA)n).J();
                }
                q = "";
                if (((LBF)n).H() is LBt)
                {
                    q = ((LBF)n).A();
                }
                else if (((LBF)n).I() is LBt)
                {
                    q = ((LBF)n).y();
                }
                r = new WAi();
                // For AND (case 1), with h set, the same column (ignoring case) may not be used
                // with equal operators or with "=" on either side. For example, a > 1 AND a < 5
                // passes, while a = 1 AND a > 0 throws. OR (case 2) with h set requires the same
                // column, so a = 1 OR b = 2 throws. AND builds MUST_PASS_ALL and OR builds
                // MUST_PASS_ONE.
                switch (i.y())
                {
                    case (LHA)1:
                        if (h && q.Length > 0 && m.ToLower().Equals(q.ToLower()))
                        {
                            s = ((LBF)l).x();
                            u = ((LBF)n).x();
                            if (s.Equals(u) || s.Equals("=") || u.Equals("="))
                            {
                                throw new pA("ApacheHBaseAttributeBuilder", "Invalid use of AND operator.  An AND cannot be performed on the same column using the specified operators: " + m + " AND " + q);
                            }
                        }
                        r.f(0);
                        break;
                    case (LHA)2:
                        if (h && !m.ToLower().Equals(q.ToLower()))
                        {
                            throw new pA("ApacheHBaseAttributeBuilder", "Invalid use of OR operator.  An OR cannot be performed on different columns: " + m + " OR " + q);
                        }
                        r.f(1);
                        break;
                    default:
                        throw new pA("ApacheHBaseAttributeBuilder", "Invalid logical operator.  Only the AND and OR operators are supported.");
                }
                r.u(k);
                v = this.V(i.J(), b, c, d, e, f, h);
                r.u(v);
                return r;
            }
            if (!(a is LBF))
            {
                return null;
            }
            w = (LBF)a;
            // The column may be on either side of the comparison, and the other side is the value.
            // When neither side is an LBt the comparison yields null, which WAi.u skips.
            if (w.H() is LBt)
            {
                y = (LBt)w.H();
                aa = w.I();
            }
            else if (w.I() is LBt)
            {
                y = (LBt)w.I();
                aa = w.H();
            }
            else
            {
                return null;
            }
            ab = y.N();
            ac = ab;
            // These are the type and scale used when there is no column metadata. With type 16,
            // WAy.g takes none of its special branches and formats the value with the invariant
            // culture.
            ad = 16;
            ae = 0;
            // With metadata, a known column is renamed through d.K, and its source field, type and
            // scale are read using the renamed name. An unknown column throws. Without metadata,
            // no check is made.
            if (d != null && d.L(ab))
            {
                ab = d.K(ab);
                ac = KO.RA(d.pR(ab, "other:sourcefield"), ab);
                ad = d.e(ab);
                ae = d.f(ab);
            }
            else if (d != null)
            {
                throw new pA("ApacheHBaseAttributeBuilder", "'" + ab + "' is not a valid column.");
            }
            // The lower-cased name is what CreateFilter compares with WiL.x and what AppendValue
            // uses as a key.
            ab = ab.ToLower();
            af = w.x();
            // IN becomes "=". NOT IN becomes "!=" and also sets b, so col IN (1,2) gives two equal
            // filters under MUST_PASS_ONE, while col NOT IN (1,2) gives two not-equal filters
            // under MUST_PASS_ALL.
            if (af.ToUpper().Equals("IN"))
            {
                af = "=";
            }
            else if (af.ToUpper().Equals("NOT IN"))
            {
                af = "!=";
                b = true;
            }
            ag = "";
            if (aa is LBE)
            {
                ah = (LBE)aa;
                ai = new WWM();
                aj = null;
                r = null;
                // A WAi is created only for two or more values. With one value the single node
                // from the loop is returned directly.
                if (ah.I().Length > 1)
                {
                    r = new WAi();
                    r.f(b ? 0 : 1);
                }
                for (ak = 0; ak < ah.I().Length; ak++)
                {
                    try
                    {
                        // A failure while reading a value is rethrown as pA carrying the message
                        // from WDK.y.
                        al = ah.I()[ak].Wz();
                    }
                    catch (System.Exception at)
                    {
                        am = at;
                        throw new pA("ApacheHBaseAttributeBuilder", WDK.y(am));
                    }
                    ag = WAy.g(ad, al, ae, connection);
                    aj = CreateFilter(a, ab, ac, ag, af, b, e);
                    if (r != null)
                    {
                        r.u(aj);
                    }
                    // Values are joined with commas so that AppendValue records the whole list as
                    // one entry.
                    if (ai.K() > 0)
                    {
                        ai.kW(",");
                    }
                    ai.kW(ag.Trim());
                }
                AppendValue(f, ab, ai.ToString());
                if (r != null)
                {
                    return r;
                }
                return aj;
            }
            try
            {
                // For a parameter reference (LUS with A() true), the value is taken from y() when
                // w() is set. Otherwise the parameters in c are searched for a name equal to D(),
                // or to D() without a leading '@'. If no parameter matches, ag stays empty.
                if (aa is LUS && ((LUS)aa).A())
                {
                    if (((LUS)aa).w() != null)
                    {
                        ag = ((LUS)aa).y();
                    }
                    else
                    {
                        for (ak = 0; ak < c.x(); ak++)
                        {
                            if (c.L(ak).s().Equals(((LUS)aa).D()))
                            {
                                ag = c.L(ak).u();
                                break;
                            }
                            if (((LUS)aa).D().IndexOf('@') == 0 && c.L(ak).s().Equals(((LUS)aa).D().Substring(1)))
                            {
                                ag = c.L(ak).u();
                                break;
                            }
                        }
                    }
                }
                else
                {
                    ag = WAy.g(ad, aa.Wz(), ae, connection);
                }
                AppendValue(f, ab, ag);
                return CreateFilter(a, ab, ac, ag, af, b, e);
            }
            catch (System.Exception aw)
            {
                am = aw;
                throw new pA("ApacheHBaseAttributeBuilder", WDK.y(am));
            }
        }
        /// <summary>
        /// A null value creates no node and passes the condition to postFilter instead. Columns
        /// equal to WiL.x become row or prefix filters. Columns accepted by KO.JK with WiL.S only
        /// go to postFilter and yield null. All other columns become WAG filters on the source name
        /// c. An unrecognised operator leads to NO_OP and a null result.
        /// </summary>
        private WAM CreateFilter(LBL a, string b, string c, string d, string e, bool f, WWL h)
        {
            WAH i;
            WAG k;
            if (d == null)
            {
                if (postFilter != null)
                {
                    postFilter.s((tCF)2);
                    postFilter.u(a);
                }
                return null;
            }
            if (WWx.o(b, WiL.x))
            {
                // For the WiL.x column, "%abc%" gives a substring row filter on "abc" with no
                // postFilter call. "%abc" gives the same filter and is also passed to postFilter.
                // "abc%" gives a prefix filter on "abc".
                if (d.StartsWith("%"))
                {
                    if (postFilter != null && !d.EndsWith("%"))
                    {
                        postFilter.s((tCF)2);
                        postFilter.u(a);
                    }
                    d = KO.Jt(d, "%", "");
                    i = new WAH(d);
                    i.A("SubstringComparator");
                    i.y(f ? ToCompareOperation("!=") : ToCompareOperation("="));
                    return i;
                }
                if (d.EndsWith("%"))
                {
                    return new WAB(WWx.x(d, 0, d.Length - 1));
                }
                if (!ToCompareOperation(e).Equals("NO_OP"))
                {
                    i = new WAH(d);
                    i.A("BinaryComparator");
                    i.y(ToCompareOperation(e));
                    return i;
                }
            }
            else if (KO.JK(b, WiL.S, true))
            {
                if (postFilter != null)
                {
                    postFilter.s((tCF)2);
                    postFilter.u(a);
                }
            }
            else
            {
                // Column b is recorded with a null value only when h already holds entries
                // according to h.N().
                if (h != null && h.N() > 0 && !h.ContainsKey((object)b))
                {
                    h.J(b, null);
                }
                // A '%' anywhere in the value turns it into a substring match after all '%'
                // characters are removed. Only = or != is used, depending on f.
                if (d.IndexOf('%') >= 0)
                {
                    d = KO.Jt(d, "%", "");
                    k = new WAG();
                    k.s(c);
                    k.B(f ? ToCompareOperation("!=") : ToCompareOperation("="));
                    k.T(true);
                    k.H("SubstringComparator");
                    ((WAM)k).H(d);
                    return k;
                }
                if (!ToCompareOperation(e).Equals("NO_OP"))
                {
                    k = new WAG();
                    k.s(c);
                    k.B(ToCompareOperation(e));
                    k.T(true);
                    k.H("BinaryComparator");
                    ((WAM)k).H(d);
                    return k;
                }
            }
            return null;
        }
        /// <summary>
        /// Appends to an existing entry with a comma: recording "1" and then "2" for one column
        /// leaves "1,2". A null map or a null value does nothing.
        /// </summary>
        private void AppendValue(WWL a, string b, string c)
        {
            string d, e;
            bool f = a == null || c == null;
            if (!f)
            {
                d = b;
                f = !a.ContainsKey((object)d);
                if (!f)
                {
                    e = (string)a.H(d);
                    a.Remove(d);
                    a.J(d, e + "," + c);
                }
                else
                {
                    a.J(d, c);
                }
            }
        }
        /// <summary>
        /// Maps the same six symbols as WAM.J, but any other text, such as "IN" or "LIKE", gives
        /// "NO_OP", which callers test for.
        /// </summary>
        private string ToCompareOperation(string a)
        {
            string b;
            bool c = !a.Equals("=");
            if (!c)
            {
                b = "EQUAL";
            }
            else
            {
                c = !a.Equals(">");
                if (!c)
                {
                    b = "GREATER";
                }
                else
                {
                    c = !a.Equals(">=");
                    if (!c)
                    {
                        b = "GREATER_OR_EQUAL";
                    }
                    else
                    {
                        c = !a.Equals("<");
                        if (!c)
                        {
                            b = "LESS";
                        }
                        else
                        {
                            c = !a.Equals("<=");
                            if (!c)
                            {
                                b = "LESS_OR_EQUAL";
                            }
                            else
                            {
                                c = !a.Equals("!=");
                                if (!c)
                                {
                                    b = "NOT_EQUAL";
                                }
                                else
                                {
                                    b = "NO_OP";
                                }
                            }
                        }
                    }
                }
            }
            return b;
        }
    }
}

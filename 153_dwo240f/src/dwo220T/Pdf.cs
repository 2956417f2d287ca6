/*
 * Represents single comparisons on a column value as Pdf objects, each holding a relation, a
 * support level and the compared operand. Pdf objects are grouped into AND-joined lists (PdM),
 * which are collected into OR-joined lists (Pdl). Pairs of conditions are simplified through a 6×6
 * table of combiner singletons, indexed by the two relations. Each combiner returns no condition
 * (a contradiction), one condition that implies both, or both conditions unchanged. PdM.b sorts a
 * group's mergeable conditions and folds them pairwise through that table. Pdl filters groups by
 * support level, unions or cross-multiplies lists, and renders a list as an expression string
 * through a().
 */
namespace dwo220T
{
    /// <summary>
    /// A condition pairs the operand held by the base class (read back through r()) with a relation
    /// and a support level; the relation picks the table row or column in pairwise merging.
    /// </summary>
    internal class Pdf : PdC<PdH>
    {
        /// <summary>
        /// Read through U() and k(); relations outside LT, LE, Equal, GE and GT map to index 5,
        /// which never merges.
        /// </summary>
        private giu relation;
        /// <summary>
        /// Compared against a requested level in U(Pdo); a new condition built by a merge always
        /// gets Pdo.GE.
        /// </summary>
        private Pdo support;

        /// <summary>
        /// Base of the pairwise combiners. Each subclass keeps one static instance in table b. vd
        /// returns an empty array when the two conditions contradict, one element when a single
        /// condition implies both, and two when both must stay.
        /// </summary>
        protected abstract class lD
        {
            /// <summary>
            /// p0 is the condition whose relation selected the table row and p1 the one that
            /// selected the column; mirrored subclasses swap them before calling their base.
            /// </summary>
            protected abstract Pdf[] vd(Pdf p0, Pdf p1);

            /// <summary>
            /// Merges a with c and returns the surviving conditions; the result is never null.
            /// Example: a is "GE 5" and c is "LE 5", so k() gives 3 and 1, b[3][1] is lO, and the
            /// result is one new Equal condition on 5.
            /// </summary>
            public static Pdf[] J(Pdf a, Pdf c, int d, PiE e)
            {
                Pdf[] f;
                // int.MinValue skips both the D calls and the table, so both conditions come back
                // unmerged in the order a, c.
                if (d == int.MinValue)
                {
                    Pdf[] i = new Pdf[2];
                    Pdf[] m = i;
                    int n = 0;
                    Pdf local = a;
                    m[n] = local;
                    i[1] = c;
                    f = i;
                }
                else
                {
                    // Both operands get D(d, e) before the table lookup, so the vd comparison runs
                    // after these calls.
                    a.r().D(d, e);
                    c.r().D(d, e);
                    // Row index comes from a and column index from c, so swapping the arguments
                    // selects the mirrored cell.
                    f = Pdf.b[a.k()][c.k()].vd(a, c);
                }
                return f;
            }
        }

        /// <summary>
        /// Orders conditions by operand value and, on equal values, by relation index, so that
        /// PdM.b can fold neighbours in order.
        /// </summary>
        public sealed class ln : Pdb, System.Collections.Generic.IComparer<Pdf>
        {
            /// <summary>
            /// Comparison context handed to every SZ call; fixed at construction and exposed by
            /// iR().
            /// </summary>
            private PiE T;

            public PiE iR()
            {
                PiE obj = T;
                return obj;
            }

            public ln(PiE a)
            {
                T = a;
            }

            /// <summary>
            /// Equal references give 0 at once; otherwise the Pay values of both operands decide,
            /// and only a tie falls back to relation order.
            /// </summary>
            public int Compare(Pdf a, Pdf c)
            {
                int obj;
                if (object.ReferenceEquals(a, c))
                {
                    obj = 0;
                }
                else
                {
                    Pdf pdf = a;
                    Pay left = ((PdC<Pay>)pdf.r()).Q();
                    Pdf pdf2 = c;
                    Pay right = ((PdC<Pay>)pdf2.r()).Q();
                    // A nonzero SZ result is returned as is; the same SZ call is made again to
                    // produce it.
                    int num = left.SZ(right, T);
                    if (num != 0)
                    {
                        obj = left.SZ(right, T);
                    }
                    else
                    {
                        Pdf pdf3 = a;
                        // Tie-break by k() difference. Example: on the same value, a is LT (0) and
                        // c is GT (4), giving -4, so LT sorts before LE, Equal, GE, GT.
                        int left2 = pdf3.k();
                        Pdf pdf4 = c;
                        obj = left2 - pdf4.k();
                    }
                }
                return obj;
            }
        }

        /// <summary>
        /// a becomes the operand held by the base class; c is the relation and d the support level.
        /// </summary>
        public Pdf(PdH a, giu c, Pdo d) : base(a)
        {
            relation = c;
            support = d;
        }

        public giu U()
        {
            giu obj = relation;
            return obj;
        }

        /// <summary>
        /// True when this condition's support level is at least a; PdM.H keeps only conditions that
        /// pass this test.
        /// </summary>
        public bool U(Pdo a)
        {
            return support.CompareTo(a) >= 0;
        }

        /// <summary>
        /// Operand accessor used by every combiner and comparer; it returns the base class's Q()
        /// value.
        /// </summary>
        public PdH r()
        {
            PdH obj = Q();
            return obj;
        }

        /// <summary>
        /// This condition supplies the table row and a the column; c and d are passed on to lD.J
        /// unchanged.
        /// </summary>
        public Pdf[] H(Pdf a, int c, PiE d)
        {
            Pdf[] obj = lD.J(this, a, c, d);
            return obj;
        }

        /// <summary>
        /// Builds the right-hand operand expression that Pdl.a() puts into the comparison. Null
        /// means the condition cannot be rendered, and a() then returns null for the whole list.
        /// </summary>
        public gHW D()
        {
            gHW gHW4;
            gHW gHW2;
            Pay pay = ((PdC<Pay>)r()).Q();
            // When Bh() is false there is no operand expression and the method returns null.
            if (pay.Bh())
            {
                // An expression already held by the Pay value is used directly; the two gMa
                // wrappers below are built only when hR() gives null.
                gHW2 = pay.hR();
                if (gHW2 != null)
                {
                    gHW4 = gHW2;
                }
                else
                {
                    // Bw() chooses the gMa built from gMW.U(); otherwise gMW is built from BP()
                    // and BX() with a null third argument.
                    if (pay.Bw())
                    {
                        gHW2 = new gMa(gMW.U());
                        gHW4 = gHW2;
                    }
                    else
                    {
                        gHW2 = new gMa(new gMW(pay.BP(), pay.BX(), (guS)null));
                        gHW4 = gHW2;
                    }
                }
            }
            else
            {
                gHW4 = null;
            }
            return gHW4;
        }

        /// <summary>
        /// Table index of the relation: LT 0, LE 1, Equal 2, GE 3, GT 4. Any other relation gives
        /// 5, whose whole row and column hold lF, so such conditions pass through unmerged.
        /// </summary>
        public int k()
        {
            int obj;
            switch (relation)
            {
                case giu.LT:
                    obj = 0;
                    break;
                case giu.LE:
                    obj = 1;
                    break;
                case giu.Equal:
                    obj = 2;
                    break;
                case giu.GE:
                    obj = 3;
                    break;
                case giu.GT:
                    obj = 4;
                    break;
                default:
                    obj = 5;
                    break;
            }
            return obj;
        }

        /// <summary>
        /// Pass-through combiner: both conditions stay. Table b uses it for every pair that
        /// involves index 5.
        /// </summary>
        protected class lF : lD
        {
            public static lD W = new lF();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                Pdf[] obj = new Pdf[2]
                {
                a,
                c
                };
                return obj;
            }
        }

        /// <summary>
        /// Equal with Equal: the same value keeps a, and different values contradict and give
        /// nothing. Example: "= 3" with "= 4" returns an empty array.
        /// </summary>
        protected sealed class lb : lD
        {

                        public static lD O = new lb();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                int num = a.r().gS(c.r());
                Pdf[] obj;
                if (num != 0)
                {
                    obj = new Pdf[0];
                }
                else
                {
                    obj = new Pdf[1]
                    {
                    a
                    };
                }
                return obj;
            }
        }

        /// <summary>
        /// Two lower bounds of the same kind keep the larger value. Example: "GE 3" with "GE 5"
        /// keeps "GE 5"; on a tie a is kept.
        /// </summary>
        protected class lh : lF
        {

                        public static lD h = new lh();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                int num = a.r().gS(c.r());
                Pdf[] obj = new Pdf[1]
                {
                    (num >= 0) ? a : c
                };
                return obj;
            }
        }

        /// <summary>
        /// Two upper bounds of the same kind keep the smaller value. Example: "LE 3" with "LE 5"
        /// keeps "LE 3"; on a tie a is kept.
        /// </summary>
        protected class le : lF
        {

                        public static lD o = new le();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                int num = a.r().gS(c.r());
                Pdf[] obj = new Pdf[1]
                {
                    (num <= 0) ? a : c
                };
                return obj;
            }
        }

        /// <summary>
        /// GT with GT reuses lh's keep-the-larger rule, which holds for strict bounds too.
        /// </summary>
        protected sealed class ll : lh
        {

                        public static lD D = new ll();
        }

        /// <summary>
        /// LT with LT reuses le's keep-the-smaller rule.
        /// </summary>
        protected sealed class la : le
        {

                        public static lD b = new la();
        }

        /// <summary>
        /// a is Equal and c is GE: "= v" satisfies "GE w" only when v &gt;= w. Example: "= 4" with
        /// "GE 5" gives nothing; "= 5" keeps "= 5".
        /// </summary>
        protected class lI : lF
        {

                        public static lD x = new lI();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                int num = a.r().gS(c.r());
                Pdf[] obj;
                if (num < 0)
                {
                    obj = new Pdf[0];
                }
                else
                {
                    obj = new Pdf[1]
                    {
                    a
                    };
                }
                return obj;
            }
        }

        /// <summary>
        /// a is Equal and c is LE: the equality stays only when its value is not above the bound.
        /// Example: "= 6" with "LE 5" gives nothing.
        /// </summary>
        protected class lm : lF
        {

                        public static lD g = new lm();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                int num = a.r().gS(c.r());
                Pdf[] obj;
                if (num > 0)
                {
                    obj = new Pdf[0];
                }
                else
                {
                    obj = new Pdf[1]
                    {
                    a
                    };
                }
                return obj;
            }
        }

        /// <summary>
        /// a is Equal and c is GT: the equality needs a value strictly above the bound, so "= 5"
        /// with "GT 5" gives nothing.
        /// </summary>
        protected class lv : lF
        {

                        public static lD q = new lv();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                int num = a.r().gS(c.r());
                Pdf[] obj;
                if (num <= 0)
                {
                    obj = new Pdf[0];
                }
                else
                {
                    obj = new Pdf[1]
                    {
                    a
                    };
                }
                return obj;
            }
        }

        /// <summary>
        /// a is Equal and c is LT: the equality needs a value strictly below the bound, so "= 5"
        /// with "LT 5" gives nothing.
        /// </summary>
        protected class lg : lF
        {

                        public static lD j = new lg();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                int num = a.r().gS(c.r());
                Pdf[] obj;
                if (num >= 0)
                {
                    obj = new Pdf[0];
                }
                else
                {
                    obj = new Pdf[1]
                    {
                    a
                    };
                }
                return obj;
            }
        }

        /// <summary>
        /// GE row, Equal column: the arguments are swapped so that lI sees the equality first, and
        /// the Equal condition is what survives.
        /// </summary>
        protected sealed class lX : lI
        {

                        public static lD p = new lX();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                Pdf[] obj = base.vd(c, a);
                return obj;
            }
        }

        /// <summary>
        /// a is GE and c is LE. Equal values collapse to one equality, a above c contradicts, and a
        /// below c keeps both. Example: "GE 2" with "LE 5" keeps both, while "GE 7" with "LE 3"
        /// gives nothing.
        /// </summary>
        protected class lO : lF
        {

                        public static lD S = new lO();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                int num = a.r().gS(c.r());
                Pdf pdf;
                Pdf[] obj;
                if (num == 0)
                {
                    // The merged equality is a new condition on a's operand with support Pdo.GE;
                    // neither input is reused.
                    pdf = new Pdf(a.r(), giu.Equal, Pdo.GE);
                    obj = new Pdf[1]
                    {
                    pdf
                    };
                }
                else
                {
                    Pdf[] obj2;
                    if (num > 0)
                    {
                        obj2 = new Pdf[0];
                    }
                    else
                    {
                        obj = new Pdf[2]
                        {
                        a,
                        c
                        };
                        obj2 = obj;
                    }
                    obj = obj2;
                }
                return obj;
            }
        }

        /// <summary>
        /// a is GE and c is GT: a strictly larger GE bound wins; otherwise GT wins, including on a
        /// tie. Example: "GE 5" with "GT 5" keeps "GT 5".
        /// </summary>
        protected class lY : lF
        {

                        public static lD b = new lY();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                int num = a.r().gS(c.r());
                Pdf[] obj;
                Pdf[] obj2;
                if (num > 0)
                {
                    obj = new Pdf[1]
                    {
                    a
                    };
                    obj2 = obj;
                }
                else
                {
                    obj = new Pdf[1]
                    {
                    c
                    };
                    obj2 = obj;
                }
                return obj2;
            }
        }

        /// <summary>
        /// a is GE and c is LT: the range is empty when a &gt;= c, so "GE 5" with "LT 5" gives
        /// nothing; otherwise both bounds stay.
        /// </summary>
        protected class lq : lF
        {

                        public static lD h = new lq();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                int num = a.r().gS(c.r());
                Pdf[] obj;
                if (num >= 0)
                {
                    obj = new Pdf[0];
                }
                else
                {
                    obj = new Pdf[2]
                    {
                    a,
                    c
                    };
                }
                return obj;
            }
        }

        /// <summary>
        /// LE row, Equal column: swapped so that lm tests the equality against the LE bound.
        /// </summary>
        protected sealed class ls : lm
        {

                        public static lD e = new ls();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                Pdf[] obj = base.vd(c, a);
                return obj;
            }
        }

        /// <summary>
        /// LE row, GE column: swapped into lO, so equal values still collapse to one equality.
        /// </summary>
        protected sealed class lt : lO
        {

                        public static lD x = new lt();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                Pdf[] obj = base.vd(c, a);
                return obj;
            }
        }

        /// <summary>
        /// a is LE and c is GT: the range needs a &gt; c, so "LE 5" with "GT 5" gives nothing;
        /// otherwise both bounds stay.
        /// </summary>
        protected class lZ : lF
        {

                        public static lD p = new lZ();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                int num = a.r().gS(c.r());
                Pdf[] obj;
                if (num <= 0)
                {
                    obj = new Pdf[0];
                }
                else
                {
                    obj = new Pdf[2]
                    {
                    a,
                    c
                    };
                }
                return obj;
            }
        }

        /// <summary>
        /// c is LE and d is LT: LE wins only when its value is strictly smaller. On a tie the
        /// stricter LT is kept: "LE 5" with "LT 5" keeps "LT 5".
        /// </summary>
        protected class aR : lF
        {

                        public static lD a = new aR();

            protected override Pdf[] vd(Pdf c, Pdf d)
            {
                int num = c.r().gS(d.r());
                Pdf[] obj = new Pdf[1]
                {
                    (num < 0) ? c : d
                };
                return obj;
            }
        }

        /// <summary>
        /// GT row, Equal column: swapped so that lv checks the equality against the GT bound.
        /// </summary>
        protected sealed class aK : lv
        {

                        public static lD I = new aK();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                Pdf[] obj = base.vd(c, a);
                return obj;
            }
        }

        /// <summary>
        /// GT row, GE column: swapped into lY, which keeps GT on a tie.
        /// </summary>
        protected sealed class aj : lY
        {

                        public static lD U = new aj();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                Pdf[] obj = base.vd(c, a);
                return obj;
            }
        }

        /// <summary>
        /// GT row, LE column: swapped into lZ, which keeps both only when the LE value is above the
        /// GT value.
        /// </summary>
        protected sealed class aU : lZ
        {

                        public static lD a = new aU();

            protected override Pdf[] vd(Pdf c, Pdf d)
            {
                Pdf[] obj = base.vd(d, c);
                return obj;
            }
        }

        /// <summary>
        /// a is GT and c is LT: an open range needs a &lt; c; "GT 5" with "LT 5" gives nothing.
        /// </summary>
        protected class aw : lF
        {

                        public static lD D = new aw();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                int num = a.r().gS(c.r());
                Pdf[] obj;
                if (num >= 0)
                {
                    obj = new Pdf[0];
                }
                else
                {
                    obj = new Pdf[2]
                    {
                    a,
                    c
                    };
                }
                return obj;
            }
        }

        /// <summary>
        /// LT row, Equal column: swapped so that lg tests the equality against the LT bound.
        /// </summary>
        protected sealed class ac : lg
        {

                        public static lD C = new ac();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                Pdf[] obj = base.vd(c, a);
                return obj;
            }
        }

        /// <summary>
        /// LT row, GE column: swapped into lq, which gives nothing when the GE value is not below
        /// the LT value.
        /// </summary>
        protected sealed class aP : lq
        {

                        public static lD G = new aP();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                Pdf[] obj = base.vd(c, a);
                return obj;
            }
        }

        /// <summary>
        /// LT row, LE column: swapped into aR, so the stricter LT still wins a tie.
        /// </summary>
        protected sealed class an : aR
        {

                        public static lD V = new an();

            protected override Pdf[] vd(Pdf c, Pdf d)
            {
                Pdf[] obj = base.vd(d, c);
                return obj;
            }
        }

        /// <summary>
        /// LT row, GT column: swapped into aw, which needs the GT value below the LT value.
        /// </summary>
        protected sealed class aD : aw
        {

                        public static lD C = new aD();

            protected override Pdf[] vd(Pdf a, Pdf c)
            {
                Pdf[] obj = base.vd(c, a);
                return obj;
            }
        }

        /// <summary>
        /// Combiner table indexed [first.k()][second.k()] in the order LT, LE, Equal, GE, GT,
        /// other. Each cell off the diagonal has its mirror as a swapping subclass of the same base
        /// rule. Row 5 and column 5 are all lF.
        /// </summary>
        private static Pdf.lD[][] b = new Pdf.lD[6][]
        {
                        new Pdf.lD[6]
                        {
                                        Pdf.la.b,
                                        Pdf.an.V,
                                        Pdf.ac.C,
                                        Pdf.aP.G,
                                        Pdf.aD.C,
                                        Pdf.lF.W
            },
                        new Pdf.lD[6]
                        {
                                        Pdf.aR.a,
                                        Pdf.le.o,
                                        Pdf.ls.e,
                                        Pdf.lt.x,
                                        Pdf.lZ.p,
                                        Pdf.lF.W
            },
                        new Pdf.lD[6]
                        {
                                        Pdf.lg.j,
                                        Pdf.lm.g,
                                        Pdf.lb.O,
                                        Pdf.lI.x,
                                        Pdf.lv.q,
                                        Pdf.lF.W
            },
                        new Pdf.lD[6]
                        {
                                        Pdf.lq.h,
                                        Pdf.lO.S,
                                        Pdf.lX.p,
                                        Pdf.lh.h,
                                        Pdf.lY.b,
                                        Pdf.lF.W
            },
                        new Pdf.lD[6]
                        {
                                        Pdf.aw.D,
                                        Pdf.aU.a,
                                        Pdf.aK.I,
                                        Pdf.aj.U,
                                        Pdf.ll.D,
                                        Pdf.lF.W
            },
                        new Pdf.lD[6]
                        {
                                        Pdf.lF.W,
                                        Pdf.lF.W,
                                        Pdf.lF.W,
                                        Pdf.lF.W,
                                        Pdf.lF.W,
                                        Pdf.lF.W
            }
        };
    }

    /// <summary>
    /// A group of conditions that are all to hold together.
    /// </summary>
    internal class PdM : gCx<Pdf>
    {
        /// <summary>
        /// Copies the conditions whose support reaches a into a new list and returns null instead
        /// of an empty list. The copy is new, so callers may add to it without changing this group.
        /// </summary>
        public PdM H(Pdo a)
        {
            PdM pdM = null;
            Pkx<Pdf> iterator = this.Q();
            try
            {
                while (iterator.MoveNext())
                {
                    Pdf current = iterator.get_Current();
                    if (!current.U(a))
                    {
                        continue;
                    }
                    if (pdM == null)
                    {
                        pdM = new PdM();
                    }
                    pdM.Add(current);
                }
            }
            finally
            {
                if (iterator != null)
                {
                    ((System.IDisposable)iterator).Dispose();
                }
            }
            return pdM;
        }

        /// <summary>
        /// Rebuilds this list in the order given by comparer a. Lists with fewer than two items are
        /// left as they are.
        /// </summary>
        private void SortBy(Pdb a)
        {
            if (Pj() < 2)
            {
                return;
            }
            // Every condition goes in as both key and value, so the Values enumeration below
            // yields them in comparer order.
            PoC<Pdf, Pdf> sortedDictionary = new PoC<Pdf, Pdf>((System.Collections.Generic.IComparer<Pdf>)a);
            Pkx<Pdf> iterator = this.Q();
            try
            {
                while (iterator.MoveNext())
                {
                    Pdf current = iterator.get_Current();
                    sortedDictionary.Rj(current, current);
                }
            }
            finally
            {
                if (iterator != null)
                {
                    ((System.IDisposable)iterator).Dispose();
                }
            }
            // The list is cleared only after all items have been copied into the sorted
            // dictionary, so none are lost while re-adding.
            Clear();
            using (System.Collections.Generic.SortedDictionary<Pdf, Pdf>.ValueCollection.Enumerator enumerator = sortedDictionary.Values.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Pdf current = enumerator.Current;
                    Add(current);
                }
            }
        }

        /// <summary>
        /// Simplifies this group against column a. The result is this same list when fewer than two
        /// conditions can merge, an empty group on a contradiction, or a new group of the
        /// unmergeable conditions plus the merged ones.
        /// </summary>
        public PdM b(PdH a, PdQ c, PiE d)
        {
            PdM pdM = null;
            PdM pdM2 = null;
            // a.gd(c) runs only for a non-null c, before any condition is examined.
            if (c != null)
            {
                a.gd(c);
            }
            Pkx<Pdf> iterator = this.Q();
            try
            {
                while (iterator.MoveNext())
                {
                    Pdf current = iterator.get_Current();
                    // r().Q() splits the conditions: those for which it is true are sorted and
                    // merged, and the rest are carried over unchanged into pdM.
                    if (current.r().Q())
                    {
                        if (pdM2 == null)
                        {
                            pdM2 = new PdM();
                        }
                        pdM2.Add(current);
                        continue;
                    }
                    if (pdM == null)
                    {
                        pdM = new PdM();
                    }
                    pdM.Add(current);
                }
            }
            finally
            {
                if (iterator != null)
                {
                    ((System.IDisposable)iterator).Dispose();
                }
            }
            PdM pdM3;
            // With zero or one mergeable condition there is nothing to fold, so the original
            // object is returned and no copy is made.
            if (pdM2 == null || pdM2.Pj() < 2)
            {
                pdM3 = this;
            }
            else
            {
                if (pdM == null)
                {
                    pdM = new PdM();
                }
                // Sorting by value first, then relation, makes each fold step compare a condition
                // with the survivor of the ones before it.
                pdM2.SortBy(d.mZ());
                // After sorting, a list of fewer than two is copied over as it stands, with no
                // fold.
                if (pdM2.Pj() < 2)
                {
                    iterator = pdM2.Q();
                    try
                    {
                        while (iterator.MoveNext())
                        {
                            Pdf current = iterator.get_Current();
                            pdM.Add(current);
                        }
                    }
                    finally
                    {
                        if (iterator != null)
                        {
                            ((System.IDisposable)iterator).Dispose();
                        }
                    }
                    pdM3 = pdM;
                }
                else
                {
                    // Gathers every condition returned by any fold step, so a result of an earlier
                    // step stays in the set even when a later step returns a tighter one.
                    System.Collections.Generic.HashSet<Pdf> hashSet = new System.Collections.Generic.HashSet<Pdf>();
                    // pdf is the running survivor; each later condition is merged against it.
                    Pdf pdf = pdM2.wj(0);
                    for (int i = 1; i < pdM2.Pj(); i++)
                    {
                        Pdf pdf2 = pdM2.wj(i);
                        // The later condition is the table row and the survivor the column; a.F()
                        // becomes J's d, so int.MinValue there skips merging.
                        Pdf[] array = pdf2.H(pdf, a.F(), d);
                        if (array == null)
                        {
                            return null;
                        }
                        // An empty merge means the group can never hold. The result is then an
                        // empty group, and the unmergeable conditions already in pdM are discarded
                        // too.
                        if (array.Length == 0)
                        {
                            pdM.Clear();
                            return pdM;
                        }
                        Pdf[] array2 = array;
                        // With one result it becomes the new survivor. Example: sorted "GE 3", "GE
                        // 5" gives ["GE 5"], so "GE 5" is carried on.
                        foreach (Pdf pdf3 in array2)
                        {
                            pdf = pdf3;
                            hashSet.Add(pdf3);
                        }
                        // When both conditions stay, the current, larger-valued condition becomes
                        // the survivor. Example: "GE 2" then "LE 5" carries "LE 5" forward.
                        if (array.Length > 1)
                        {
                            pdf = pdf2;
                        }
                    }
                    // HashSet enumeration order is not specified, so the merged conditions follow
                    // the unmergeable ones in no fixed order.
                    using (System.Collections.Generic.HashSet<Pdf>.Enumerator enumerator = hashSet.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            Pdf current = enumerator.Current;
                            pdM.Add(current);
                        }
                    }
                    pdM3 = pdM;
                }
            }
            return pdM3;
        }
    }

    /// <summary>
    /// A list of condition groups, all on the column ckw. a() writes the conditions inside a group
    /// joined by AND and the groups joined by OR.
    /// </summary>
    internal class Pdl : gCx<PdM>
    {
        /// <summary>
        /// The column every group in this list refers to; IsRangeCondition, r() and a() compare
        /// against or read it.
        /// </summary>
        public PdH ckw;

        /// <summary>
        /// Builds an empty list on column c for the methods below that add groups one at a time.
        /// </summary>
        private Pdl(PdH c)
        {
            ckw = c;
        }

        public Pdl(PdH c, PdM d)
        {
            ckw = c;
            Add(d);
        }

        public PdH J()
        {
            PdH obj = ckw;
            return obj;
        }

        /// <summary>
        /// True only for a condition on this list's own column that uses one of the five ordered
        /// relations; all other conditions are left out.
        /// </summary>
        private bool IsRangeCondition(Pdf c)
        {
            bool obj;
            if (!ckw.Equals(c.r()))
            {
                obj = false;
            }
            else
            {
                switch (c.U())
                {
                    case giu.Equal:
                    case giu.GE:
                    case giu.GT:
                    case giu.LE:
                    case giu.LT:
                        obj = true;
                        break;
                    default:
                        obj = false;
                        break;
                }
            }
            return obj;
        }

        /// <summary>
        /// Filters each group to level c and, at level GE only, also merges it. A group with no
        /// condition at level c makes the whole result null, and a group that merges to a
        /// contradiction is left out.
        /// </summary>
        private Pdl Restrict(Pdo c, PdQ d, PiE e)
        {
            Pdl pdl = null;
            PdM group = null;
            PdM kept = null;
            Pkx<PdM> iterator = this.Q();
            try
            {
                Pdl pdl2;
                while (true)
                {
                    if (iterator.MoveNext())
                    {
                        group = iterator.get_Current();
                        // H gives null when no condition in the group reaches level c, and that
                        // ends the loop with a null result.
                        kept = group.H(c);
                        if (kept == null)
                        {
                            pdl2 = null;
                            break;
                        }
                        if (kept != null)
                        {
                            // Merging runs only for Pdo.GE; at other levels the filtered
                            // conditions are kept unmerged.
                            if (c == Pdo.GE)
                            {
                                kept = kept.b(J(), d, e);
                            }
                            if (kept != null)
                            {
                                if (pdl == null)
                                {
                                    pdl = new Pdl(J());
                                }
                                // An empty group is a contradiction and is not added, so if every
                                // group contradicts, the result is an empty, non-null list.
                                if (kept.Pj() > 0)
                                {
                                    pdl.Add(kept);
                                }
                            }
                        }
                        // A null merge seen while no group has been kept yet drops the list
                        // created so far; a later group can still create a new one.
                        if (kept == null && pdl != null && pdl.Pj() == 0)
                        {
                            pdl = null;
                        }
                        continue;
                    }
                    pdl2 = pdl;
                    break;
                }
                return pdl2;
            }
            finally
            {
                if (iterator != null)
                {
                    ((System.IDisposable)iterator).Dispose();
                }
            }
        }

        /// <summary>
        /// When c is null (unrestricted), the result is null. Otherwise the groups of this list and
        /// of c are gathered into one new list, with each group filtered to level d; any group that
        /// drops out entirely makes the result null.
        /// </summary>
        public Pdl b(Pdl c, Pdo d, PdQ e, PiE f)
        {
            Pdl result;
            if (c == null)
            {
                result = null;
            }
            else
            {
                Pdl pdl = null;
                PdM obj;
                // Groups of this list are filtered first, then those of c, so the result holds
                // this list's groups before c's.
                Pkx<PdM> iterator = this.Q();
                try
                {
                    while (iterator.MoveNext())
                    {
                        obj = iterator.get_Current();
                        PdM pdM = obj.H(d);
                        if (pdM == null)
                        {
                            result = null;
                            return result;
                        }
                        if (pdl == null)
                        {
                            pdl = new Pdl(J(), pdM);
                        }
                        else
                        {
                            pdl.Add(pdM);
                        }
                    }
                }
                finally
                {
                    if (iterator != null)
                    {
                        ((System.IDisposable)iterator).Dispose();
                    }
                }
                iterator = c.Q();
                try
                {
                    while (iterator.MoveNext())
                    {
                        PdM obj2 = iterator.get_Current();
                        obj = obj2.H(d);
                        if (obj == null)
                        {
                            result = null;
                            return result;
                        }
                        if (pdl == null)
                        {
                            pdl = new Pdl(J(), obj);
                        }
                        else
                        {
                            pdl.Add(obj);
                        }
                    }
                }
                finally
                {
                    if (iterator != null)
                    {
                        ((System.IDisposable)iterator).Dispose();
                    }
                }
                // Two lists without groups give an empty list.
                if (pdl == null)
                {
                    pdl = new Pdl(J());
                }
                // Asserts that a list was produced before it is returned.
                Pov.D(pdl != null, "wrong disjunction");
                result = pdl;
            }
            return result;
        }

        /// <summary>
        /// When c is null, this list is only restricted. Otherwise every group here is paired with
        /// every group of c, giving up to n*m groups. Each pair's filtered conditions are pooled
        /// into one group, and at level GE that group is merged. A side that is null after
        /// filtering contributes nothing to the pair; if both are, the result is null.
        /// </summary>
        public Pdl W(Pdl c, Pdo d, PdQ e, PiE f)
        {
            Pdl result;
            if (c == null)
            {
                result = Restrict(d, e, f);
            }
            else
            {
                Pdl pdl = null;
                Pkx<PdM> iterator = this.Q();
                try
                {
                    while (iterator.MoveNext())
                    {
                        PdM current = iterator.get_Current();
                        Pkx<PdM> inner = c.Q();
                        try
                        {
                            while (inner.MoveNext())
                            {
                                PdM current2 = inner.get_Current();
                                // Both sides are filtered again for each pair. H returns a new
                                // list, so adding pdM2's items into pdM below leaves the source
                                // groups unchanged and keeps items from piling up across pairs.
                                PdM pdM = current.H(d);
                                PdM pdM2 = current2.H(d);
                                PdM pdM3;
                                // Only both sides filtering to null ends the whole method with
                                // null; one null side just drops out of that pair.
                                if (pdM == null)
                                {
                                    if (pdM2 == null)
                                    {
                                        return null;
                                    }
                                    pdM3 = pdM2;
                                }
                                else
                                {
                                    if (pdM2 == null)
                                    {
                                        pdM3 = pdM;
                                    }
                                    else
                                    {
                                        // The pair's conditions are pooled into pdM, the left
                                        // group's filtered copy. Example: [a] paired with [b, c]
                                        // gives the group [a, b, c].
                                        pdM3 = pdM;
                                        Pkx<Pdf> items = pdM2.Q();
                                        try
                                        {
                                            while (items.MoveNext())
                                            {
                                                Pdf current3 = items.get_Current();
                                                pdM3.Add(current3);
                                            }
                                        }
                                        finally
                                        {
                                            if (items != null)
                                            {
                                                ((System.IDisposable)items).Dispose();
                                            }
                                        }
                                    }
                                }
                                if (pdM3 != null)
                                {
                                    // At level GE the pooled group is merged, so a pair whose
                                    // bounds conflict becomes empty and is skipped below.
                                    if (d == Pdo.GE)
                                    {
                                        pdM3 = pdM3.b(J(), e, f);
                                    }
                                    if (pdM3 != null)
                                    {
                                        if (pdl == null)
                                        {
                                            pdl = new Pdl(J());
                                        }
                                        // Empty, contradictory pairs are not added; if every pair
                                        // contradicts, the list stays empty but non-null.
                                        if (pdM3.Pj() > 0)
                                        {
                                            pdl.Add(pdM3);
                                        }
                                    }
                                }
                                // A null merge while no group has been kept discards the list
                                // created so far; later pairs may create it again.
                                if (pdM3 == null && pdl != null && pdl.Pj() == 0)
                                {
                                    pdl = null;
                                }
                            }
                        }
                        finally
                        {
                            if (inner != null)
                            {
                                ((System.IDisposable)inner).Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    if (iterator != null)
                    {
                        ((System.IDisposable)iterator).Dispose();
                    }
                }
                result = pdl;
            }
            return result;
        }

        /// <summary>
        /// True when both lists are on the same column, as decided by gS returning 0.
        /// </summary>
        public bool r(Pdl c)
        {
            return ckw.gS(c.ckw) == 0;
        }

        /// <summary>
        /// Keeps only this column's range conditions in each group. Any group without such a
        /// condition, or with none at level c, makes the result null. The group that is added holds
        /// all its range conditions; the level test decides only whether the group is kept.
        /// </summary>
        public Pdl p(Pdo c)
        {
            Pdl pdl = null;
            Pkx<PdM> iterator = this.Q();
            try
            {
                Pdl result;
                while (true)
                {
                    if (iterator.MoveNext())
                    {
                        PdM current = iterator.get_Current();
                        PdM pdM = null;
                        Pkx<Pdf> items = current.Q();
                        try
                        {
                            while (items.MoveNext())
                            {
                                Pdf current2 = items.get_Current();
                                if (IsRangeCondition(current2))
                                {
                                    if (pdM == null)
                                    {
                                        pdM = new PdM();
                                    }
                                    pdM.Add(current2);
                                }
                            }
                        }
                        finally
                        {
                            if (items != null)
                            {
                                ((System.IDisposable)items).Dispose();
                            }
                        }
                        // A group with no range condition on this column cannot be expressed here,
                        // so the whole result is null.
                        if (pdM == null)
                        {
                            result = null;
                            break;
                        }
                        // pdM2 only checks that some range condition reaches level c; pdM itself,
                        // with every level, is what is added.
                        PdM pdM2 = pdM.H(c);
                        if (pdM2 == null)
                        {
                            result = null;
                            break;
                        }
                        if (pdl == null)
                        {
                            pdl = new Pdl(J(), pdM);
                        }
                        else
                        {
                            pdl.Add(pdM);
                        }
                        continue;
                    }
                    result = pdl;
                    break;
                }
                return result;
            }
            finally
            {
                if (iterator != null)
                {
                    ((System.IDisposable)iterator).Dispose();
                }
            }
        }

        /// <summary>
        /// Renders the list as one expression on this list's column through gdk.D().Kc, with AND
        /// inside groups and OR between them. Example: [[GE 2, LE 5], [= 9]] gives the tree ((GE 2
        /// AND LE 5) OR = 9). The result is null if the list has no groups or any condition cannot
        /// be rendered.
        /// </summary>
        public string a()
        {
            // The left side of every comparison is this column's own expression, taken from hR()
            // on the column's Pay value.
            gHW column = ((PdC<Pay>)J()).Q().hR();
            gHH gHH = null;
            gHH gHH2 = null;
            Pkx<PdM> iterator = this.Q();
            try
            {
                while (iterator.MoveNext())
                {
                    PdM current = iterator.get_Current();
                    gHH gHH3 = null;
                    Pkx<Pdf> items = current.Q();
                    try
                    {
                        while (items.MoveNext())
                        {
                            Pdf current2 = items.get_Current();
                            gHW gHW = current2.D();
                            // A condition with no operand expression clears gHH and stops this
                            // group; the check after the loop then returns null for the whole
                            // list.
                            if (gHW == null)
                            {
                                gHH = null;
                                break;
                            }
                            // Each condition becomes a comparison on the column; later ones are
                            // joined to the earlier ones with AND.
                            gHH = new gHM(column, current2.U(), gHW);
                            if (gHH3 == null)
                            {
                                gHH3 = gHH;
                            }
                            else
                            {
                                gHH = new gHb(gHH3, gbM.AND, gHH);
                                gHH3 = gHH;
                            }
                        }
                    }
                    finally
                    {
                        if (items != null)
                        {
                            ((System.IDisposable)items).Dispose();
                        }
                    }
                    // Null here comes from an unrenderable condition, or from a first group that
                    // is empty.
                    if (gHH == null)
                    {
                        return null;
                    }
                    if (gHH2 == null)
                    {
                        gHH2 = gHH;
                    }
                    else
                    {
                        // Each group's expression is joined to the previous groups with OR, so
                        // the OR chain nests to the left.
                        gHH = new gHb(gHH2, gbM.OR, gHH);
                        gHH2 = gHH;
                    }
                }
            }
            finally
            {
                if (iterator != null)
                {
                    ((System.IDisposable)iterator).Dispose();
                }
            }
            // gHH holds the last combined expression, which is the whole OR chain; it is null only
            // when no group was processed.
            string result = (gHH != null) ? gdk.D().Kc(gHH) : null;
            return result;
        }

        /// <summary>
        /// True when the list has no groups or every group is empty; the first group with a
        /// condition gives false.
        /// </summary>
        public bool U()
        {
            Pkx<PdM> iterator = this.Q();
            try
            {
                PdM current;
                bool result;
                while (iterator.MoveNext())
                {
                    current = iterator.get_Current();
                    if (current.Pj() <= 0)
                    {
                        continue;
                    }
                    result = false;
                    return result;
                }
                result = true;
                return result;
            }
            finally
            {
                if (iterator != null)
                {
                    ((System.IDisposable)iterator).Dispose();
                }
            }
        }
    }
}

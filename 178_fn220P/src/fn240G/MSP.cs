/*
 * Finds groups of MSO columns linked by iSA.B comparisons in the filters that msn.g derives for
 * each MNT, and keeps them in one MST. The constructor runs Initialize at once. Initialize feeds
 * every MNT through CollectEqualColumns into a shared MST; for an MNT with Wv() set, its x() and
 * A().N() parts are fed as well. It then drops one-member groups, reports the rest through mzq and
 * stores the outcome for e(). When MLM.ckp is set nothing is collected, and e() returns null.
 */
namespace fn240G
{
    using System.Collections.Generic;

    internal class MSP : iTH<MSi>
    {
        /// <summary>
        /// Null unless at least one group of two or more columns was found, so callers of e() must
        /// handle null.
        /// </summary>
        private MST equalColumns;
        public MSP(iTH<MNT> ith, MSN msn, Mcc mcc, Mzq mzq)
        {
            Initialize(ith, msn, mcc, mzq);
        }
        /// <summary>
        /// For a node with Wv() set, the x() side is handled first by recursion, and then A().N()
        /// takes the node's place. Each key column of msn's result joins the MST through J(mso,
        /// mso), which makes a one-member group or leaves an existing group alone. Each B term on a
        /// different column (q() false, s not 0) then puts that column into the key's group. For
        /// example, key a with a B term on b gives {a, b}, and key c with a B term on b then merges
        /// everything into {a, b, c}. mst may be null on entry and is created for the first key; if
        /// msn.g gives null, mst is returned unchanged.
        /// </summary>
        private MST CollectEqualColumns(MNT mnt, MSN msn, Mcc mcc, MST mst)
        {
            bool flag = mnt.Wv();
            MST mst2;
            if (flag)
            {
                MNT mnt2 = mnt.x();
                mst = CollectEqualColumns(mnt2, msn, mcc, mst);
                mnt = mnt.A().N();
            }

            MSi msi = msn.g(mnt, -1, MSM.b, mcc);
            bool flag2 = msi == null;
            if (flag2)
            {
                MST mst3 = mst;
                mst2 = mst3;
            }
            else
            {
                foreach (MSO mso in msi.Keys)
                {
                    bool flag3 = mst == null;
                    if (flag3)
                    {
                        mst = new MST();
                    }

                    // Registering the key first means J(mso2, mso) below always finds a group
                    // holding mso.
                    mst.J(mso, mso);
                    MSE mse = msi.GI(mso);
                    gEP<MSb> gep = mse.g();
                    try
                    {
                        while (gep.MoveNext())
                        {
                            MSb msb = gep.get_Current();
                            gEP<MSA> gep2 = msb.g();
                            try
                            {
                                while (gep2.MoveNext())
                                {
                                    MSA msa = gep2.get_Current();
                                    MSO mso2 = msa.R();
                                    bool flag4 = mso2.q();
                                    if (!flag4)
                                    {
                                        bool flag5 = (msa.N() == iSA.B) && mso.s(mso2) != 0;
                                        if (flag5)
                                        {
                                            mst.J(mso2, mso);
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                bool flag6 = gep2 != null;
                                if (flag6)
                                {
                                    gep2.Dispose();
                                }
                            }
                        }
                    }
                    finally
                    {
                        bool flag7 = gep != null;
                        if (flag7)
                        {
                            gep.Dispose();
                        }
                    }
                }

                mst2 = mst;
            }

            MST mst4 = mst2;
            return mst4;
        }
        /// <summary>
        /// One-member groups left by the J(mso, mso) calls are removed by V before anything is
        /// reported. The report is skipped when mzq is an MzH. It has a heading and one line per
        /// group, naming each member as mso.l(), a dot and the column's XE(), joined by " == ".
        /// </summary>
        private void Initialize(iTH<MNT> ith, MSN msn, Mcc mcc, Mzq mzq)
        {
            bool flag = MLM.ckp;
            if (!flag)
            {
                MST mst = null;
                gEP<MNT> gep = ith.g();
                try
                {
                    while (gep.MoveNext())
                    {
                        MNT mnt = gep.get_Current();
                        mst = CollectEqualColumns(mnt, msn, mcc, mst);
                    }
                }
                finally
                {
                    bool flag2 = gep != null;
                    if (flag2)
                    {
                        gep.Dispose();
                    }
                }

                bool flag3 = mst != null;
                if (flag3)
                {
                    mst.V();
                    bool flag4 = mzq is MzH;
                    if (!flag4)
                    {
                        bool flag5 = mst.SC() > 0;
                        if (flag5)
                        {
                            gEc gec2 = new gEc("ON criteria propagation (equal source columns)");
                            gEP<HashSet<MSO>> gep2 = mst.g();
                            try
                            {
                                while (gep2.MoveNext())
                                {
                                    HashSet<MSO> hashSet = gep2.get_Current();
                                    gEc gec3 = new gEc();
                                    bool flag6 = false;
                                    foreach (MSO mso in hashSet)
                                    {
                                        bool flag7 = flag6;
                                        if (flag7)
                                        {
                                            gec3.dd(" == ");
                                        }

                                        gec3.dd(mso.l()).dd(".").dd(((MSg<MFu>)mso).U().XE());
                                        flag6 = true;
                                    }

                                    gec2.dd("\n").dd(gec3);
                                }
                            }
                            finally
                            {
                                bool flag8 = gep2 != null;
                                if (flag8)
                                {
                                    gep2.Dispose();
                                }
                            }

                            mzq.Th(gec2.ToString(), MzF.e);
                        }
                    }
                }

                // An MST with no groups left is stored as null, so e() returns either null or a
                // non-empty MST.
                this.equalColumns = ((mst == null || mst.SC() == 0) ? null : mst);
            }
        }
        public MST e()
        {
            MST mst = equalColumns;
            return mst;
        }
    }
}

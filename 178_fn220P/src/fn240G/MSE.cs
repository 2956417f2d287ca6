/*
 * Holds a list of MSb branches, each a list of MSA terms, tied to one MSO column kept in Q, and
 * builds new instances from them. A joins the branches of two instances into one list. V pairs
 * every branch of one instance with every branch of another and merges the terms of each pair. XG
 * keeps only the terms that IsColumnComparison rejects. In A, XG and ReduceConjuncts, any branch
 * whose U(msm) is null makes the whole result null; V returns null only when both branches of a
 * pair reduce to null. U renders the branches as one expression string, and o tells whether no
 * branch holds a term.
 */
namespace fn240G
{
    internal class MSE : iTH<MSb>
    {
        /// <summary>
        /// The column every branch is judged against; R() returns it and IsColumnComparison
        /// compares term columns with it.
        /// </summary>
        public MSO Q;
        /// <summary>
        /// Makes an instance with no branches, which a result then fills branch by branch.
        /// </summary>
        private MSE(MSO mso)
        {
            Q = mso;
            return;
        }
        /// <summary>
        /// Makes an instance whose first branch is msb.
        /// </summary>
        public MSE(MSO mso, MSb msb)
        {
            Q = mso;
            Add(msb);
        }
        public MSO R()
        {
            MSO mso = Q;
            return mso;
        }
        /// <summary>
        /// True only when the term's column equals Q and its operator is iSA.B, D, O, Z or a; any
        /// other term, including one on another column, gives false.
        /// </summary>
        private bool IsColumnComparison(MSA msa)
        {
            bool flag;
            bool flag2 = Q.Equals(msa.R());

            if (!flag2)
            {
                flag = false;
            }
            else
            {
                switch (msa.N())
                {
                    case iSA.B:
                    case iSA.D:
                    case iSA.O:
                    case iSA.Z:
                    case iSA.a:
                        flag = true;
                        break;
                    default:
                        flag = false;
                        break;
                }
            }

            bool flag3 = flag;
            bool flag4 = flag3;
            return flag4;
        }
        /// <summary>
        /// Reduces each branch with U(msm); with MSM.b the result is reduced again through U(R(),
        /// mcc, mcb). A null from U(msm) returns null at once. When there are no branches, or when
        /// every branch is dropped in the MSM.b step, the result is null.
        /// </summary>
        private MSE ReduceConjuncts(MSM msm, Mcc mcc, Mcb mcb)
        {
            MSE mse = null;
            gEP<MSb> gep = g();
            try
            {
                while (gep.MoveNext())
                {
                    MSb msb = gep.get_Current();
                    MSb msb2 = msb.U(msm);
                    bool flag = msb2 == null;

                    if (flag)
                    {
                        MSE mse2 = null;
                        MSE mse3 = mse2;
                        return mse3;
                    }

                    bool flag2 = msm == MSM.b;
                    if (flag2)
                    {
                        // Only this second step can turn msb2 into null, so only MSM.b can drop a
                        // branch here without ending the method.
                        msb2 = msb2.U(R(), mcc, mcb);
                    }

                    bool flag3 = msb2 != null;
                    if (flag3)
                    {
                        bool flag4 = mse == null;
                        if (flag4)
                        {
                            mse = new MSE(R());
                        }

                        // A branch left with no terms is not added, yet it has already made the
                        // result non-null, so an instance with no branches can come back.
                        bool flag5 = msb2.SC() > 0;
                        if (flag5)
                        {
                            mse.Add(msb2);
                        }
                    }

                    // An empty result is reset to null only when the current branch reduced to
                    // null, so empty branches followed by a dropped one still give null.
                    bool flag6 = msb2 == null && mse != null && mse.SC() == 0;
                    if (flag6)
                    {
                        mse = null;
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

            MSE mse4 = mse;
            return mse4;
        }
        /// <summary>
        /// Returns null when mse is null. Otherwise the U(msm) results of this instance's branches
        /// come first, then those of mse, in order; for branches [a, b] and [c] the result holds
        /// the reduced forms of a, b and c. A single null U result makes the whole return null.
        /// </summary>
        public MSE A(MSE mse, MSM msm, Mcc mcc, Mcb mcb)
        {
            bool flag = mse == null;
            MSE mse2;
            if (flag)
            {
                mse2 = null;
            }
            else
            {
                MSE mse3 = null;
                gEP<MSb> gep = g();
                try
                {
                    while (gep.MoveNext())
                    {
                        MSb msb = gep.get_Current();
                        MSb msb2 = msb.U(msm);
                        bool flag2 = msb2 == null;

                        if (flag2)
                        {
                            MSE mse4 = null;
                            MSE mse5 = mse4;
                            return mse5;
                        }

                        bool flag3 = mse3 == null;
                        if (flag3)
                        {
                            mse3 = new MSE(R(), msb2);
                        }
                        else
                        {
                            mse3.Add(msb2);
                        }
                    }
                }
                finally
                {
                    bool flag4 = gep != null;
                    if (flag4)
                    {
                        gep.Dispose();
                    }
                }

                // gep is reused for the second list because the first enumerator has already been
                // disposed.
                gep = mse.g();
                try
                {
                    while (gep.MoveNext())
                    {
                        MSb msb3 = gep.get_Current();
                        MSb msb4 = msb3.U(msm);
                        bool flag5 = msb4 == null;

                        if (flag5)
                        {
                            MSE mse6 = null;
                            MSE mse7 = mse6;
                            return mse7;
                        }

                        bool flag6 = mse3 == null;
                        if (flag6)
                        {
                            mse3 = new MSE(R(), msb4);
                        }
                        else
                        {
                            mse3.Add(msb4);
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

                // Not null here: two filters with no branches give an empty filter.
                if (mse3 == null)
                {
                    mse3 = new MSE(R());
                }
                Mwu.J(mse3 != null, "wrong disjunction");
                mse2 = mse3;
            }

            MSE mse8 = mse2;
            return mse8;
        }
        /// <summary>
        /// With mse null this is ReduceConjuncts. Otherwise each branch x of this instance is
        /// paired with each branch y of mse, outer loop first, so 2 and 3 branches give up to 6
        /// pairs: x1y1, x1y2, x1y3, x2y1 and so on. Both sides of a pair are reduced with U(msm).
        /// Null on both sides returns null, null on one side keeps the other, and otherwise y's
        /// terms are appended to x's reduced branch. If either side has no branches the result is
        /// null.
        /// </summary>
        public MSE V(MSE mse, MSM msm, Mcc mcc, Mcb mcb)
        {
            bool flag = mse == null;
            MSE mse2;
            if (flag)
            {
                mse2 = ReduceConjuncts(msm, mcc, mcb);
            }
            else
            {
                MSE mse3 = null;
                gEP<MSb> gep = g();
                try
                {
                    while (gep.MoveNext())
                    {
                        MSb msb = gep.get_Current();
                        gEP<MSb> gep2 = mse.g();
                        try
                        {
                            while (gep2.MoveNext())
                            {
                                MSb msb2 = gep2.get_Current();
                                // Both reductions run again for every pair, so x is reduced once
                                // for each branch of mse.
                                MSb msb3 = msb.U(msm);
                                MSb msb4 = msb2.U(msm);
                                bool flag2 = msb3 == null;
                                MSb msb6;
                                if (flag2)
                                {
                                    if (msb4 == null)
                                    {
                                        return null;
                                    }
                                    MSb msb5 = msb4;
                                    msb6 = msb5;
                                }
                                else
                                {
                                    bool flag3 = msb4 == null;
                                    MSb msb5;
                                    if (flag3)
                                    {
                                        msb5 = msb3;
                                        msb6 = msb5;
                                    }
                                    else
                                    {
                                        msb5 = msb3;
                                        gEP<MSA> gep3 = msb4.g();
                                        try
                                        {
                                            while (gep3.MoveNext())
                                            {
                                                MSA msa = gep3.get_Current();
                                                // The terms of y go into the object U(msm) returned
                                                // for x, which then stands for the merged pair.
                                                msb5.Add(msa);
                                            }
                                        }
                                        finally
                                        {
                                            bool flag4 = gep3 != null;
                                            if (flag4)
                                            {
                                                gep3.Dispose();
                                            }
                                        }

                                        msb6 = msb5;
                                    }
                                }

                                // Each merged pair then follows the same MSM.b step, empty-branch
                                // and reset rules as ReduceConjuncts.
                                MSb msb7 = msb6;
                                bool flag5 = msb7 != null;
                                if (flag5)
                                {
                                    bool flag6 = msm == MSM.b;
                                    if (flag6)
                                    {
                                        msb7 = msb7.U(R(), mcc, mcb);
                                    }

                                    bool flag7 = msb7 != null;
                                    if (flag7)
                                    {
                                        bool flag8 = mse3 == null;
                                        if (flag8)
                                        {
                                            mse3 = new MSE(R());
                                        }

                                        bool flag9 = msb7.SC() > 0;
                                        if (flag9)
                                        {
                                            mse3.Add(msb7);
                                        }
                                    }
                                }

                                bool flag10 = msb7 == null && mse3 != null && mse3.SC() == 0;
                                if (flag10)
                                {
                                    mse3 = null;
                                }
                            }
                        }
                        finally
                        {
                            bool flag11 = gep2 != null;
                            if (flag11)
                            {
                                gep2.Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    bool flag12 = gep != null;
                    if (flag12)
                    {
                        gep.Dispose();
                    }
                }

                mse2 = mse3;
            }

            MSE mse8 = mse2;
            return mse8;
        }
        /// <summary>
        /// True when s, applied to the two Q columns, returns 0; mse must not be null.
        /// </summary>
        public bool XP(MSE mse)
        {
            bool flag = Q.s(mse.Q) == 0;
            bool flag2 = flag;
            return flag2;
        }
        /// <summary>
        /// Copies each branch without the terms IsColumnComparison accepts. For example, a branch
        /// with a B term on Q and a term on another column keeps only the second one. If a branch
        /// keeps no terms, or its copy reduces to null under U(msm3), the whole result is null.
        /// Otherwise the filtered copy itself is added, and the U result serves only as the null
        /// check. No branches also gives null.
        /// </summary>
        public MSE XG(MSM msm3)
        {
            MSE mse = null;
            gEP<MSb> gep = g();
            try
            {
                MSb msb2;
                while (gep.MoveNext())
                {
                    MSb msb = gep.get_Current();
                    msb2 = null;
                    gEP<MSA> gep2 = msb.g();
                    try
                    {
                        while (gep2.MoveNext())
                        {
                            MSA msa = gep2.get_Current();
                            bool flag = !IsColumnComparison(msa);
                            bool flag2 = flag;
                            if (flag2)
                            {
                                bool flag4 = msb2 == null;
                                if (flag4)
                                {
                                    msb2 = new MSb();
                                }

                                msb2.Add(msa);
                            }
                        }
                    }
                    finally
                    {
                        bool flag5 = gep2 != null;
                        if (flag5)
                        {
                            gep2.Dispose();
                        }
                    }

                    bool flag6 = msb2 == null;
                    if (flag6)
                    {
                        MSE mse2 = null;
                        MSE mse3 = mse2;
                        return mse3;
                    }

                    MSb msb3 = msb2.U(msm3);
                    bool flag7 = msb3 == null;
                    if (flag7)
                    {
                        MSE mse4 = null;
                        MSE mse5 = mse4;
                        return mse5;
                    }

                    bool flag8 = mse == null;
                    if (flag8)
                    {
                        mse = new MSE(R(), msb2);
                    }
                    else
                    {
                        mse.Add(msb2);
                    }
                }
            }
            finally
            {
                bool flag9 = gep != null;
                if (flag9)
                {
                    gep.Dispose();
                }
            }

            MSE mse6 = mse;
            return mse6;
        }
        /// <summary>
        /// Builds an expression tree and renders it with iDP.J().vt. Each term becomes an iXM of
        /// R()'s column expression, the term's operator and the value from msa.g(). The terms of a
        /// branch are chained with izg.a and the branches with izg.Z, both nested to the left, so
        /// b1, b2, b3 give iXN(iXN(b1, Z, b2), Z, b3). R() must be an MSg&lt;MFu&gt; for the cast
        /// to succeed.
        /// </summary>
        public string U()
        {
            iDA idA = ((MSg<MFu>)R()).U().Xk();
            iDz idz = null;
            iDz idz2 = null;
            gEP<MSb> gep = g();
            try
            {
                while (gep.MoveNext())
                {
                    MSb msb = gep.get_Current();
                    iDz idz3 = null;
                    gEP<MSA> gep2 = msb.g();
                    try
                    {
                        while (gep2.MoveNext())
                        {
                            MSA msa = gep2.get_Current();
                            iDA ida = msa.g();
                            bool flag = ida == null;
                            if (flag)
                            {
                                // Clearing idz ends this branch and, through the check after the
                                // inner loop, the whole build, so one term without a value makes
                                // the result null.
                                idz = null;
                                break;
                            }

                            idz = new iXM(idA, msa.N(), ida);
                            bool flag2 = idz3 == null;
                            if (flag2)
                            {
                                idz3 = idz;
                            }
                            else
                            {
                                idz = new iXN(idz3, izg.a, idz);
                                idz3 = idz;
                            }
                        }
                    }
                    finally
                    {
                        bool flag3 = gep2 != null;
                        if (flag3)
                        {
                            gep2.Dispose();
                        }
                    }

                    // No branches, or an empty first branch, also leaves idz null here and yields
                    // null.
                    bool flag4 = idz == null;
                    if (flag4)
                    {
                        break;
                    }

                    bool flag5 = idz2 == null;
                    if (flag5)
                    {
                        idz2 = idz;
                    }
                    else
                    {
                        idz = new iXN(idz2, izg.Z, idz);
                        idz2 = idz;
                    }
                }
            }
            finally
            {
                bool flag6 = gep != null;
                if (flag6)
                {
                    gep.Dispose();
                }
            }

            string text = (idz == null) ? null : iDP.J().vt(idz);
            string text2 = text;
            return text2;
        }
        /// <summary>
        /// True when no branch has any term, and also when there are no branches at all.
        /// </summary>
        public bool o()
        {
            gEP<MSb> gep = g();
            try
            {
                MSb msb;
                while (gep.MoveNext())
                {
                    msb = gep.get_Current();
                    bool flag = msb.SC() > 0;
                    if (flag)
                    {
                        bool flag2 = false;
                        bool flag3 = flag2;
                        return flag3;
                    }
                }
            }
            finally
            {
                bool flag4 = gep != null;
                if (flag4)
                {
                    gep.Dispose();
                }
            }

            bool flag5 = true;
            bool flag6 = flag5;
            return flag6;
        }
    }
}
